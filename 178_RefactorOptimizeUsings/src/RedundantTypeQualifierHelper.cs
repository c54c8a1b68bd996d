/*
 * Finds the source ranges of namespace qualifiers that a filter judges redundant within a scope.
 * GetRedundantQualifiers uses GetSource to walk a qualified reference and find the part that
 * resolves to a namespace. It then runs a RedundantTypeQualifierFilter through a
 * ScopeReferencesResolver, and FilterResolveResult turns the matching references into ranges. Each
 * call overwrites the fields behind NamespaceReference, SourceReference and ShouldIntroduceAlias,
 * so those properties describe only the latest call.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_OptimizeUsings
{
	public class RedundantTypeQualifierHelper
	{
		/// <summary>
		/// Shared by every instance and created on first use by the Resolver property.
		/// </summary>
		static SourceTreeResolver _Resolver;
		string _NamespaceReferenceFullName;
		string _SourceReferenceFullName;
		bool _ShouldIntroduceAlias;

		/// <summary>
		/// Returns null when the result has no references, and otherwise one range per kept
		/// reference. With allowTypes every reference is kept with its whole first range. Without
		/// it, only references to the given declaration are kept, and each range runs from the
		/// reference's start to the start of its parent's name, which covers the qualifier text in
		/// front of the name.
		/// </summary>
		SourceRange[] FilterResolveResult(ScopeResolveResult resolveResult, IElement declaration, bool onlyOne, bool allowTypes) {
			if (resolveResult.References == null)
				return null;
			ArrayList rangeList = new ArrayList();
			int iCount = resolveResult.References.Count;
			for (int i = 0; i < iCount; i++) {
				ResolvedReference reference = resolveResult.References[i];
				if (allowTypes || reference.Declaration == declaration) {
					IElement el = reference.Reference;
					SourceRange range;
					if (allowTypes)
						range = (SourceRange)(el.Ranges[0]);
					else {
						IElement el1 = el.Parent;
						// A reference with no parent has no name to end the range at, so it is
						// skipped.
						if (el1 == null)
							continue;
						range = 
							new SourceRange(
								el.Ranges[0].Start, 
								el1.NameRanges[0].Start);
					}
					rangeList.Add(range);
				}
			}
			return (SourceRange[])rangeList.ToArray(typeof(SourceRange));
		}

		/// <summary>
		/// Returns null for expressions that are not plain reference chains, so only those are
		/// resolved against the shared Resolver.
		/// </summary>
		INamespaceElement GetNamespace(Expression expr) {
			if (expr == null || !(expr is ReferenceExpressionBase))
				return null;
			if (!QualifiedExpressionHelper.HasCleanReferences(expr))
				return null;
			return expr.Resolve(Resolver) as INamespaceElement;
		}
		ReferenceExpressionBase GetSource(Expression reference, bool allowTypes, out IElement declaration) {
			declaration = null;
			if (reference == null)
				return null;
			ReferenceExpressionBase source = null;
			Expression lastExpr = QualifiedExpressionHelper.GetEndExpression(reference) as Expression;
			if (lastExpr != null)
				reference = lastExpr;
			//we start reference checking from the left to right
			int top = (lastExpr == null ? reference.Level : lastExpr.Level);
			for (int curLevel = 1; curLevel <= top; curLevel++) {
				Expression curExpr = QualifiedExpressionHelper.GetByLevel(reference, curLevel) as Expression;
				INamespaceElement refBuf = GetNamespace(curExpr);
				if (refBuf == null) {
					// Without allowTypes the last namespace prefix found is kept as the source.
					if (!allowTypes)
						break;
					source = curExpr as ReferenceExpressionBase;
					break;
				}
				else {
					source = (curExpr as ReferenceExpressionBase);
					declaration = refBuf;
				}
			}
			return source;
		}
		string CorrectTypeOperator(string fullName) {
			if (fullName == null || fullName.Length == 0)
				return String.Empty;
			// Swaps dots for the current language's type access operator so the names match that
			// language's syntax.
			return fullName.Replace(".", ParserServices.LanguageService.TypeAccessOperator);
		}

		/// <summary>
		/// Returns the range of text visible in the active view, or Empty when there is no active
		/// view.
		/// </summary>
		public SourceRange GetActiveTextViewRange() {
			TextView textView = null;
			if (SolriNex.TextViews != null)
				textView = SolriNex.TextViews.Active;
			if (textView == null)
				return SourceRange.Empty;
			System.Drawing.Rectangle textViewRect = textView.Bounds;
			return textView.GetRangeFromRectangle(textViewRect);
		}
		public SourceRange[] GetRedundantQualifiers(LanguageElement scope, Expression reference, bool onlyOne, bool resolveTypes, bool allowTypes) {
			return GetRedundantQualifiers(scope, GetActiveTextViewRange(), reference, onlyOne, resolveTypes, allowTypes);
		}
		public SourceRange[] GetRedundantQualifiers(LanguageElement scope, SourceRange textViewRange, Expression reference, bool onlyOne, bool resolveTypes, bool allowTypes) {

			IElement declaration;
			//get the referencing part of the source reference
			ReferenceExpressionBase source = GetSource(reference, allowTypes, out declaration);
			// With no namespace prefix there is nothing to remove, so an empty array is returned.
			if (source == null || declaration == null)
				return new SourceRange[0];

			// The visible range limits the search only when onlyOne is set.
			SourceRange viewRange = (onlyOne ? textViewRange : SourceRange.Empty);
			SourceRange scopeRange = (scope == null ? SourceRange.Empty : scope.Range);
			RedundantTypeQualifierFilter filter = 
				new RedundantTypeQualifierFilter(
				source, 
				viewRange, 
				scopeRange, 
				resolveTypes, 
				allowTypes);

			ScopeReferencesResolver resolver = new ScopeReferencesResolver(filter);
			// The filter needs this reference back to the resolver, so it must be set before
			// Resolve runs.
			filter.Resolver = resolver;
			LanguageElement resolveScope = scope;
			// With resolveTypes the search covers the whole file rather than just the scope.
			if (resolveTypes)
				resolveScope = reference.FileNode;
			//relove the found namespace
			ScopeResolveResult result = resolver.Resolve(resolveScope);
			// These are set after resolving, so the properties reflect this call.
			_NamespaceReferenceFullName = CorrectTypeOperator(declaration.FullName);
			_SourceReferenceFullName = CorrectTypeOperator(source.FullSignature);
			_ShouldIntroduceAlias = filter.ShouldIntroduceAlias;
			return FilterResolveResult(result, declaration, onlyOne, allowTypes);
		}
		#region Public Properties		
		/// <summary>
		/// Resolver for filtering
		/// </summary>
		public static SourceTreeResolver Resolver {
			get {
				if (_Resolver == null)
					_Resolver = new SourceTreeResolver();
				return _Resolver;
			}
		}
		public string NamespaceReference {
			get { return _NamespaceReferenceFullName; }
		}
		public string SourceReference {
			get { return _SourceReferenceFullName; }
		}
		public bool ShouldIntroduceAlias {
			get { return _ShouldIntroduceAlias; }
		}
		#endregion
	}
}
