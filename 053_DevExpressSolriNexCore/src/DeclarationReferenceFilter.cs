/*
 * Element filter that accepts only reference expressions that are worth checking for a missing
 * declaration. It rejects built-in type names, unqualified keywords, special or nullable type
 * references, and XML element or attribute references.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core {
	internal class DeclarationReferenceFilter : ElementFilterBase {
		public DeclarationReferenceFilter() : base() {
		}
		private bool CanCheckUndeclaredReference(IReferenceExpression reference) {
			if (reference == null)
				return false;
			ILanguageService languageService = ParserServices.LanguageService;
			if (languageService.IsBuiltInType(reference.Name))
				return false;
			// A keyword name is excluded only when it has no qualifying source expression.
			if (reference.Source == null && languageService.IsKeyword(reference.Name))
				return false;
			ITypeReferenceExpression typeReference = reference as ITypeReferenceExpression;
			// Any type reference whose TypeReferenceType is other than None is rejected here,
			// before the nullable check.
			if (typeReference != null && typeReference.TypeReferenceType != TypeReferenceType.None)
				return false;
			if (typeReference != null && typeReference.IsNullable)
				return false;
			if (reference is IXmlElementReferenceExpression)
				return false;
			if (reference is IXmlAttributeReferenceExpression)
				return false;
			return true;
		}
		public override bool Apply(IElement element) {
			IReferenceExpression reference = element as IReferenceExpression;
			if (reference == null || !CanCheckUndeclaredReference(reference))
				return false;

			return true;
		}
	}
}
