	
namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Line emphasis (depth of code) relative to surrounding code.
	/// </summary>
	public enum LineEmphasis
	{
    /// <summary>
    /// Normal emphasis. Depth of the line matches that of lines immediately prior to it.
    /// </summary>
		Normal,
    /// <summary>
    /// Mixed emphasis. Depth of this line is different than depth of lines immediately above it.
    /// </summary>
		Mixed,
    /// <summary>
    /// Low contrast.
    /// </summary>
		LowContrast
	}
}
