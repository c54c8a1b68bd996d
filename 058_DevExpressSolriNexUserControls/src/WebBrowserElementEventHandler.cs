namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event delegate used by control events that are fired for WebBrowserElements.
	/// </summary>
	public delegate void WebBrowserElementEventHandler(object sender, WebBrowserElementEventArgs ea);
}
