	
namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Color layer used by highlighted text.
	/// </summary>
	public enum TextLayer
	{
    /// <summary>
    /// No special layer.
    /// </summary>
		None,
    /// <summary>
    /// Text is drawn using the control's background color.
    /// </summary>
    Background,
    /// <summary>
    /// Text is drawn using the control's foreground color. 
    /// </summary>
		Foreground
	}
}
