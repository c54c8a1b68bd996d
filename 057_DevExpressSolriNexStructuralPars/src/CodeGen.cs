namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of a language's code generator, which a language service hands out for a file
	/// extension (ILanguageService.GetCodeGenerator) and a language extension's GetCodeGenerator
	/// event returns.
	/// </summary>
	public abstract class CodeGen
	{
	}
}
