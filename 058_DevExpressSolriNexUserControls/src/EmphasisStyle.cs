	
namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Describes a strategy for code de-emphasis.
	/// </summary>
	public enum EmphasisStyle {
    /// <summary>
    /// Emphasis has no effect.
    /// </summary>
		None,
    /// <summary>
    /// Emphasis is achieved by reducing the code's contrast.
    /// </summary>
		UseContrast,
    /// <summary>
    /// Emphasis is achieved by highlighting.
    /// </summary>
		Highlight,
    /// <summary>
    /// The name the code previews options page gives UseContrast.
    /// </summary>
		AdjustContrast = UseContrast
	}
}
