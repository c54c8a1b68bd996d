namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The C++ element kinds under the names the refactorings compare with an element's
	/// ElementType (cast to LanguageElementType).
	/// </summary>
	public enum SolriNexElementType : short
	{
		Union = (short)LanguageElementType.Union,
		StructInterface = (short)LanguageElementType.InterfaceStruct
	}
}
