namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The brace placement settings that a language service loads (ILanguageService.LoadBraceSettings).
	/// </summary>
	public class BraceSettings
	{
	}
}
