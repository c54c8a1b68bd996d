using System;
using DevExpress.SolriNex.StructuralParser;


namespace DevExpress.SolriNex.Core {
	/// <summary>
	/// Reports an "Undeclared element" error on the first name of each reference in the scope that
	/// resolves to no declaration, after removing the known cases that legitimately lack one.
	/// </summary>
	public class UndeclaredElementIssueSearcher : BaseCodeIssueSearcher {
		static void AddUndeclaredElementError(CheckCodeIssuesEventArgs ea, IElement element) {
			// The error spans only the first name, not the whole qualified expression.
			ea.AddError(element.FirstNameRange, "Undeclared element");
		}
		static void AddUndeclaredElementError(CheckCodeIssuesEventArgs ea, IElementCollection elements) {
			if (elements == null)
				return;
			foreach (IElement element in elements)
				AddUndeclaredElementError(ea, element);
		}
		static IElementCollection GetUndeclaredElements(CheckCodeIssuesEventArgs ea, IElement scope) {
			if (scope == null)
				return null;
			ScopeResolveResult resolveResult = ea.ResolveScope();
			if (resolveResult == null)
				return null;
			// Late binding is on only for a source file with Option Strict Off; any other scope
			// keeps it off.
			bool lateBinding = IsLateBindingEnabled(scope);
			return GetUndeclaredElements(resolveResult, resolveResult.References, lateBinding);
		}
		static bool IsGlobalReferenceExpression(IReferenceExpression expression) {
			return SourceModelUtils.IsGlobalReferenceExpression(expression);
		}
		static bool IsEmptyTypeReference(IReferenceExpression expression) {
			if (expression == null)
				return false;
			ITypeReferenceExpression referenceExpression = expression as ITypeReferenceExpression;
			if (referenceExpression == null)
				return false;
			// A type reference with a null or empty name has nothing to look up and is ignored.
			return string.IsNullOrEmpty(referenceExpression.Name);
		}
		static bool IsAliasNameExpression(IReferenceExpression expression) {
			if (expression == null)
				return false;
			INamespaceReference namespaceReference = expression.Parent as INamespaceReference;
			if (namespaceReference == null)
				return false;
			// The alias name in an "alias = Namespace" import is a declaration, not a reference,
			// so it is skipped.
			if (namespaceReference.IsAlias && namespaceReference.NameExpression == expression)
				return true;
			return false;
		}
		static bool IsXmlNamespaceReference(IReferenceExpression expression) {
			if (expression == null)
				return false;
			INamespaceReference namespaceReference = expression.Parent as INamespaceReference;
			if ((namespaceReference != null) && namespaceReference is IXmlNamespaceReference)
				return true;
			return false;
		}
		static bool IsXmlNamespaceOperator(IReferenceExpression expression) {
			if (expression == null)
				return false;
			IGetXmlNamespaceOperator namespaceOperator = expression.Parent as IGetXmlNamespaceOperator;
			return namespaceOperator != null;
		}
		/// <summary>
		/// Basic only: treats My.Computer, My.Application and My.Project chains as references to
		/// generated members that are not in the parsed source.
		/// </summary>
		static bool IsGeneratedCodeReference(IReferenceExpression expression) {
			ILanguageService languageService = ParserServices.LanguageService;
			string languageId = languageService.GetLanguageID(expression);
			if (languageId != "Basic")
				return false;
			IExpression myExprSymbol, computerExprSymbol;
			GetStartElements(expression, out myExprSymbol, out computerExprSymbol);
			return (myExprSymbol != null) && (computerExprSymbol != null) &&
				(myExprSymbol.Name == "My") &&
				(computerExprSymbol.Name == "Computer" ||
				computerExprSymbol.Name == "Application" ||
				computerExprSymbol.Name == "Project");
		}
		/// <summary>
		/// Follows the Source chain to its leftmost reference; first is that start and second is
		/// its parent, the next link toward the original expression. Both stay null when the
		/// expression has no reference source.
		/// </summary>
		static void GetStartElements(IReferenceExpression expression, out IExpression first, out IExpression second) {
			first = null;
			second = null;
			if (expression == null)
				return;
			IExpression source = expression.Source;
			IReferenceExpression reference = source as IReferenceExpression;
			IReferenceExpression prevReference = null;
			while (reference != null) {
				prevReference = reference;
				source = reference.Source;
				reference = source as IReferenceExpression;
			}
			first = prevReference;
			// An expression that is its own start has no second element.
			if ((prevReference != null) && (prevReference != expression))
				second = prevReference.Parent as IExpression;
		}
		static bool IsAttributeVariableInitializerName(IReferenceExpression expression) {
			if (expression == null)
				return false;
			IAttributeVariableInitializer initializerExpression = expression.Parent as IAttributeVariableInitializer;
			return initializerExpression != null && initializerExpression.LeftSide == expression;
		}
		static bool IsAggregateElement(IReferenceExpression expression) {
			if (expression == null)
				return false;
			if (expression.ElementType == LanguageElementType.AggregateElementReferenceExpression)
				return true;
			IExpression parentExpression = expression.Parent as IExpression;
			if (parentExpression == null)
				return false;
			if (parentExpression.ElementType == LanguageElementType.AggregateExpression)
				return true;
			return false;
		}
		/// <summary>
		/// Basic only: a name inside an indexer argument is skipped, because Basic indexer and call
		/// syntax look alike there.
		/// </summary>
		static bool IsInsideBasicIndexerExpression(IReferenceExpression expression) {
			if (expression == null)
				return false;
			ILanguageService languageService = ParserServices.LanguageService;
			if (languageService == null)
				return false;
			if (!languageService.IsBasic)
				return false;
			IIndexerExpression indexerExpression = expression.GetParent(
				LanguageElementType.IndexerExpression) as IIndexerExpression;
			if (indexerExpression == null)
				return false;
			SourceRange range = expression.FirstNameRange;
			foreach (IExpression e in indexerExpression.Arguments) {
				SourceRange r = e.FirstNameRange;
				if (r.Contains(range))
					return true;
			}
			return indexerExpression != null;
		}
		static bool IsLateBindingEnabled(IElement scope) {
			if (scope == null)
				return false;
			SourceFile sourceFile = scope as SourceFile;
			if (sourceFile == null)
				return false;
			return sourceFile.OptionStrict == OptionStrict.Off;
		}
		/// <summary>
		/// With late binding, a member access may be resolved at run time when its qualifier has no
		/// known declaration or type, or is typed as Object.
		/// </summary>
		static bool CanBeLateBoundReference(ScopeResolveResult resolved, IReferenceExpression expression) {
			if (resolved == null || expression == null)
				return false;
			IExpression reference = expression.Source;
			if (reference == null)
				return false;
			ReferenceDeclarationMapping mapping = resolved.GetReferenceDeclarationMapping();
			if (mapping == null)
				return false;
			IElement declaration = mapping[reference];
			if (declaration == null)
				return true;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement declType = resolver.ResolveElementType(declaration);
			if (declType == null)
				return true;
			PrimitiveType primitiveType = PrimitiveTypeUtils.ToPrimitiveType(declType);
			return primitiveType == PrimitiveType.Object;
		}
		static IElementCollection GetUndeclaredElements(ScopeResolveResult resolved,
			ResolvedReferenceCollection references, bool lateBinding) {
			ILanguageService languageService = ParserServices.LanguageService;
			IElementCollection results = new IElementCollection();
			// Only references with a null declaration are examined; the checks below run in order
			// and stop at the first one that explains the missing declaration.
			foreach (ResolvedReference item in references) {
				if (item.Declaration == null) {
					IExpression reference = item.Reference as IExpression;
					if (reference is IQualifiedAliasExpression)
						continue;
					IReferenceExpression refExpression = reference as IReferenceExpression;
					if (IsGlobalReferenceExpression(refExpression))
						continue;
					if (IsEmptyTypeReference(refExpression))
						continue;
					if (IsAliasNameExpression(refExpression))
						continue;
					if (IsXmlNamespaceReference(refExpression))
						continue;
					if (IsXmlNamespaceOperator(refExpression))
						continue;
					if (IsGeneratedCodeReference(refExpression))
						continue;
					if (IsAttributeVariableInitializerName(refExpression))
						continue;
					if (IsAggregateElement(refExpression))
						continue;
					if (IsInsideBasicIndexerExpression(refExpression))
						continue;
					if (lateBinding && CanBeLateBoundReference(resolved, refExpression))
						continue;
					// Same keyword rule as the filter: only an unqualified name that is a keyword
					// is skipped.
					if (refExpression != null && refExpression.Source == null && languageService.IsKeyword(refExpression.Name))
						continue;
					if (reference != null)
						results.Add(reference);
					// Attributes are added from item.Reference as well; an attribute that is also
					// an expression reaches the results twice.
					if (item.Reference is IAttributeElement)
						results.Add(item.Reference);
				}
			}
			return results;
		}
		
		/// <summary>
		/// Null scope reports nothing; so does a scope whose resolve result is null.
		/// </summary>
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElement scope = ea.Scope;
			if (scope == null)
				return;
			AddUndeclaredElementError(ea, GetUndeclaredElements(ea, scope));
		}
	}
}
