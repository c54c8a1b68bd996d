/*
 * Declares ControlHelper as a public class that has no members.
 */
namespace DevExpress.Refactor.Core.ASP.ASPHelpers
{
	public class ControlHelper
	{
	}
}
