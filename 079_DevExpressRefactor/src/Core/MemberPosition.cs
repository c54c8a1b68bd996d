/*
 * Choices for where a new member is placed in a type.
 */
namespace DevExpress.Refactor.Core
{
	public enum MemberPosition
	{
		TopOfType,		
		BelowSource,
		UsePicker
	}
}
