using DevExpress.SolriNex.Core.Replacement;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// A move of the text change selector (to the next or previous place, or past a committed one):
	/// the handler sets the range and the text the selector shows next.
	/// </summary>
	public delegate void TextChangeSelectorMovedEventHandler(object sender, TextChangeArgs ea);
}
