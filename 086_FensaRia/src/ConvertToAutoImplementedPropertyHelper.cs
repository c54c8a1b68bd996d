/*
 * Decides whether a C# property written around a backing field can become an auto-implemented
 * property, on VS2008 or later. IsAvailable applies the property-level checks.
 * IsConvertibleProperty requires both accessors and matches their bodies to a single field.
 * IsValidFieldReference then checks that field's declaration and its uses in the declaring type.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Common;
namespace FensaRia {
	internal class ConvertToAutoImplementedPropertyHelper : ContentAvailabilityHelperBase {
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IPropertyElement property = element as IPropertyElement;
			if (property == null)
				return false;
			if (property.IsAutoImplemented) {
				return false;
			}
			if (ParserServices.VSSettingsService.VersionLessThan(DevExpress.SolriNex.Core.VisualStudioVersion.VS2008)) {
				return false;
			}
			if (!ParserServices.LanguageService.IsCSharp) {
				return false;
			}
			if (property.IsOverride) {
				// An override is kept only when it has both accessors.
				if (property.SetMethod == null || property.GetMethod == null) {
					return false;
				}
			}
			if (!IsConvertibleProperty(property)) {
				return false;
			}
			return true;
		}
		private bool IsConvertibleProperty(IPropertyElement property) {
			if (property == null) {
				return false;
			}
			IMethodElement getter = property.GetMethod;
			IMethodElement setter = property.SetMethod;
			if (getter == null || setter == null) {
				return false;
			}
			IElementReferenceExpression getterRef;
			if (!IsValidGetter(getter, out getterRef)) {
				return false;
			}
			IElementReferenceExpression setterRef;
			if (!IsValidSetter(setter, out setterRef)) {
				return false;
			}
			// get { return _name; } set { _name = value; } gives two references named _name and
			// passes. Differing names, or neither side being a plain reference, reject the
			// property.
			if (getterRef == null && setterRef == null) {
				return false;
			}
			if (getterRef != null && setterRef != null && getterRef.Name != setterRef.Name) {
				return false;
			}
			return IsValidFieldReference(property, getterRef, setterRef);
		}
		private bool IsValidFieldReference(IPropertyElement property, IElementReferenceExpression getterRef, IElementReferenceExpression setterRef) {
			if (property == null) {
				return false;
			}
			IElementReferenceExpression reference = getterRef;
			if (reference == null) {
				reference = setterRef;
			}
			if (reference == null) {
				return false;
			}
			IExpression sourceExp = reference.Source;
			// A reference whose qualifier is an indexer is rejected.
			if (sourceExp is IIndexerExpression) {
				return false;
			}
			IFieldElement field = reference.GetDeclaration(false) as IFieldElement;
			if (field == null)
				return false;
			if (field.IsReadOnly)
				return false;
			if (field.IsStatic != property.IsStatic)
				return false;
			if (field.Expression != null)
				return false;
			// A public field under an internal property is rejected, as is a protected internal
			// field under a property of any other visibility.
			if (field.Visibility == MemberVisibility.Public && property.Visibility == MemberVisibility.Internal)
				return false;
			if (field.Visibility == MemberVisibility.ProtectedInternal && property.Visibility != MemberVisibility.ProtectedInternal)
				return false;
			// Any use of the field as an out or ref argument within its declaring type rejects the
			// property.
			ITypeElement type = field.ParentType;
			IElementCollection references = field.FindAllReferences(type);
			if (references != null) {
				foreach (IElement refElement in references) {
					IArgumentDirectionExpression direction = refElement.Parent as IArgumentDirectionExpression;
					if (direction != null) {
						if (direction.Direction == ArgumentDirection.Out || direction.Direction == ArgumentDirection.Ref)
							return false;
					}
				}
			}
			// For a struct, any use of the accessor's reference inside a constructor rejects the
			// property.
			if (type is IStructElement) {
				IElementCollection constructorRefs = reference.FindAllReferences(type);
				if (constructorRefs != null) {
					foreach (IElement refElement in constructorRefs) {
						IMethodElement method = refElement.ParentMethod;
						if (method != null && method.IsConstructor)
							return false;
					}
				}
			}
			return true;
		}
		private bool IsValidGetter(IMethodElement getter, out IElementReferenceExpression getterRef) {
			getterRef = null;
			if (getter == null) {
				return true;
			}
			// The getter must consist of exactly one return statement whose value is an element
			// reference.
			if (getter.CodeChildren.Count != 1) {
				return false;
			}
			IReturnStatement returnStatement = getter.CodeChildren[0] as IReturnStatement;
			if (returnStatement == null) {
				return false;
			}
			IElementReferenceExpression returnRef = returnStatement.Expression as IElementReferenceExpression;
			if (returnRef == null) {
				return false;
			}
			getterRef = returnRef;
			return true;
		}
		private bool IsValidSetter(IMethodElement setter, out IElementReferenceExpression setterRef) {
			setterRef = null;
			if (setter == null) {
				return true;
			}
			if (setter.CodeChildren.Count != 1) {
				return false;
			}
			IAssignmentStatement assignmentStatement = setter.CodeChildren[0] as IAssignmentStatement;
			if (assignmentStatement == null) {
				return false;
			}
			// The setter must be one assignment whose right side is named value in any case. A
			// left side that is not an element reference leaves setterRef null.
			if (assignmentStatement.Expression == null || assignmentStatement.Expression.Name.ToLower() != "value") {
				return false;
			}
			setterRef = assignmentStatement.LeftSide as IElementReferenceExpression;
			return true;
		}
	}
}
