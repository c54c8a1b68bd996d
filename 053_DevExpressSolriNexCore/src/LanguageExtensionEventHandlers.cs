using DevExpress.SolriNex.StructuralParser;
using EnvDTE;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The events a language extension raises to let its language plug-in answer for the language:
	/// the checks answer through result, the formatters through their ref strings.
	/// </summary>
	public delegate string AddTypeSuffixEventHandler(LanguageElement element, string fullTypeName, string suffix);
	public delegate void ChangeElementSectionVisibilityEventHandler(AccessSpecifiedElement element, MemberVisibility newVisibility);
	public delegate void CheckBuiltInTypeEventHandler(string typeName, ref bool result);
	public delegate void CheckExtensionMethodEventHandler(IMethodElement method, ref bool result);
	public delegate void CheckKeywordEventHandler(string keyword, ref bool result);
	public delegate void CheckNativeTypeEventHandler(TypeDeclaration type, ref bool result);
	public delegate void CheckNumberEventHandler(string number, ref bool result);
	public delegate void CheckProjectEventHandler(Project project, ref bool result);
	public delegate void CreateLanguageElementEventHandler(CreateLanguageElementEventArgs ea);
	public delegate void EscapedStringEventHandler(string value, bool isVerbatim, ref string escapedValue);
	public delegate void FormatRegionEventHandler(string caption, ref string header, ref string footer);
	public delegate void FormatUsingDirectiveEventHandler(string ns, ref string usingDirective);
	/// <summary>
	/// Returns the language of the code at caret, or null or empty for the active language.
	/// </summary>
	public delegate string GetActiveLanguageIDHandler(IElement activeElement, SourcePoint caret);
}
