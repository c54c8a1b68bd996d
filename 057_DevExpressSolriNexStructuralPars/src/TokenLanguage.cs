/*
 * Unknown is 0, so an unset field reads as Unknown; the rest name languages.
 */
#region Usings


#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #TokenLanguage
	public enum TokenLanguage
	{
		Unknown,
		CSharp,
		Basic,
		Html,
		Css,
		Xml,
		JavaScript,
		FSharp,
		CPlusPlus
	}
#endregion
}
#endregion
