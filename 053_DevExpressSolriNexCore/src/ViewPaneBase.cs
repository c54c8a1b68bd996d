using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The base of a plug-in's view pane: a control that the plug-in's assembly declares and that
	/// the loader registers with SolriNex.ViewPane.
	/// </summary>
	public abstract class ViewPaneBase : UserControl
	{
	}
}
