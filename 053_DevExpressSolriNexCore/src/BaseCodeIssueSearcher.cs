/*
 * Helpers shared by issue searchers whose subclasses implement CheckCodeIssues. The helpers answer
 * structural questions about parsed elements: whether a body holds anything besides throw
 * statements, whether a thrown exception's type is declared in the user's own source, whether a
 * project is case sensitive, and whether a member carries the interop DllImport attribute.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core {
	public abstract class BaseCodeIssueSearcher {
		const string STR_InitializeComponent = "InitializeComponent";
		#region Abstract methods
		public abstract void CheckCodeIssues(CheckCodeIssuesEventArgs ea);
		#endregion
		#region Base members
		/// <summary>
		/// Strips any nesting of parentheses and returns the created type, so both throw new X()
		/// and throw ((new X())) yield X; a thrown variable or call yields null.
		/// </summary>
		ITypeReferenceExpression GetExceptionTypeReference(IExpression throwExp)
		{
			if (throwExp == null)
				return null;

			while (throwExp is IParenthesizedExpression)
				throwExp = ((IParenthesizedExpression)throwExp).Expression;

			IObjectCreationExpression creation = throwExp as IObjectCreationExpression;
			if (creation != null)
				return creation.ObjectType;
			else
				return null;
		}
		#endregion

		protected bool HasCode(IElement element)
		{
			return HasCode(element, true);
		}
		protected bool HasCode(ScopeResolveResult resolveResult, IElement element)
		{
			return HasCode(resolveResult, element, true);
		}
		protected bool HasCode(IElement element, bool ignoreThrow)
		{
			return HasCode(null, element, ignoreThrow);
		}
		protected bool HasCode(ScopeResolveResult resolveResult, IElement element, bool ignoreThrow)
		{
			if (element == null)
				return false;
			IElementCollection children = element.CodeChildren;
			return HasCode(resolveResult, children, ignoreThrow);
		}
		/// <summary>
		/// With ignoreThrow false, any non-empty collection returns true on its first child; with
		/// it true, the result is true only if some child is not a throw, so a body holding just
		/// throw statements counts as empty.
		/// </summary>
		protected bool HasCode(ScopeResolveResult resolveResult, IElementCollection children, bool ignoreThrow)
		{
			if (children == null || children.Count == 0)
				return false;
			foreach (IElement element in children)
			{
				IThrowStatement throwStatement = element as IThrowStatement;
				if (throwStatement == null)
					return true;
				if (!ignoreThrow)
					return true;
			}
			return false;
		}
		/// <summary>
		/// A thrown type counts as a user exception when its declaration resolves and is not in a
		/// referenced assembly.
		/// </summary>
		protected bool IsUserException(ScopeResolveResult resolveResult, IExpression throwExp)
		{
			if (throwExp == null)
				return false;
			ITypeReferenceExpression typeReference = GetExceptionTypeReference(throwExp);
			IElement resolvedTypeReference = null;
			// A supplied resolveResult is used through its cached mapping; if that mapping is
			// null, nothing resolves and the result is false.
			if (resolveResult != null)
			{
				ReferenceDeclarationMapping _mapping = resolveResult.GetReferenceDeclarationMapping();
				if (_mapping != null)
					resolvedTypeReference = _mapping[typeReference];
			}
			else if (typeReference != null)
			{
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				resolvedTypeReference = typeReference.Resolve(resolver);
			}
			return resolvedTypeReference != null && (!resolvedTypeReference.InReferencedAssembly);
		}
		protected bool IsUserException(ScopeResolveResult resolveResult, IThrowStatement throwStatement)
		{
			return throwStatement != null && IsUserException(resolveResult, throwStatement.Expression);
		}
		/// <summary>
		/// Returns false when the element or its project is missing.
		/// </summary>
		protected bool IsCaseSensitive(IElement element)
		{
			if (element == null)
				return false;
			IProjectElement project = element.Project;
			if (project == null)
				return false;
			return project.IsCaseSensitive(element);
		}
		protected bool IsInitializeComponent(IElement declaration) {
			IMethodElement method = declaration as IMethodElement;
			return method != null && method.IsInitializeComponent();
		}
		protected bool HasDllImportAttribute(IMemberElement member) {
			if (member == null)
				return false;
			IAttributeElementCollection attributes = member.Attributes;
			if (attributes == null)
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			foreach (IAttributeElement attribute in attributes) {
				// The short-name match is a cheap filter; the resolved full name then confirms it
				// is the interop attribute rather than another type with the same name.
				if (attribute.Name == "DllImport") {
					ITypeElement attrDeclaration = resolver.FindAttributeDeclaration(attribute) as ITypeElement;
					if (attrDeclaration != null && attrDeclaration.FullName == "System.Runtime.InteropServices.DllImportAttribute")
						return true;
				}
			}
			return false;
		}
	}
}
