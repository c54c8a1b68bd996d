using System.ComponentModel;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// The change representor that the refactorings put in their plug-in's components.
	/// </summary>
	[ToolboxItem(true)]
	public class InteractiveChangeRepresentor : ChangeRepresentor
	{
	}
}
