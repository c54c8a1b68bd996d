namespace DevExpress.SolriNex.Core
{
	// The events a ShortcutsHint raises to let a handler size and draw its rows and icons.
	public delegate void CalcRowSizeEventHandler(object sender, CalcRowSizeEventArgs ea);
	public delegate void CalcIconSizeEventHandler(object sender, CalcIconSizeEventArgs ea);
	public delegate void DrawRowEventHandler(object sender, DrawRowEventArgs ea);
	public delegate void DrawIconEventHandler(object sender, DrawIconEventArgs ea);
}
