/*
 * Matches only elements whose element type is Region; a null element never matches.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using StructuralParser;
	using EnvDTE;
	using VSLangProj;
	using DevExpress.SolriNex.Core;
	public class RegionDirectiveFilter : ElementFilterBase {
		public override bool Apply(IElement element) {
			if (element == null)
				return false;
			return element.ElementType == LanguageElementType.Region;
		}
	}
}
