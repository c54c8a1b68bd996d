/*
 * Uses the argument-aware reference matching for method declarations, leaving constructors out.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class MethodCallSearcher : MemberWithParametersSearcher { 
		public MethodCallSearcher(ISourceTreeResolver resolver) : base(resolver) { }
		public override bool Supports(IElement declaration) {
			return declaration is IMethodElement && !((IMethodElement)declaration).IsConstructor;
		}
	}
}
