	
namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Describes the depth (emphasis) of code.
	/// </summary>
	public enum CodeEmphasis
	{
    /// <summary>
    /// Emphasize text.
    /// </summary>
		IncreaseEmphasis,
    /// <summary>
    /// De-emphasize text.
    /// </summary>
    DecreaseEmphasis,
    /// <summary>
    /// Normal text display.
    /// </summary>
    Normal,
    Muted = DecreaseEmphasis
	}
}
