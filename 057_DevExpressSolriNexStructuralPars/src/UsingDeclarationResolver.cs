/*
 * Resolves a name through using declarations, either by walking up the element tree from a start
 * element (Resolve) or by scanning the file-level declarations that precede it (ResolveFileLevel).
 * Each candidate goes through ResolveUsing, which takes its namespace reference and rejects
 * declarations that contain the expression being resolved. ResolveUsingDeclaration then resolves
 * an alias target, or resolves the referenced namespace and looks the name up among its children.
 * The source-tree resolver is fetched lazily from the parser services on first use.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;

	using DevExpress.SolriNex.Common;

	public class UsingDeclarationResolver {
		ISourceTreeResolver _Resolver;
		/// <summary>
		/// When false, a non-alias declaration is only followed if its expression has a source and
		/// its name equals the looked-up name.
		/// </summary>
		bool _ResolveUsingNamespace;

		public UsingDeclarationResolver() {
			ResolveUsingNamespace = false;
		}

		IElement ResolveAliasUsingDeclaration(INamespaceReference reference, IElement expression, string name, bool caseSensitive) {
			if (reference == null)
				return null;
			if (string.Compare(reference.Name, name, !caseSensitive) != 0)
				return null;
			return Resolver.ResolveExpression(reference.Expression);
		}
		void CompleteElement(IElement element) {
			if (element == null)
				return;
			IAssemblyModel model = element.AssemblyModel;
			if (model != null)
				model.CompleteElementIfNeeded(element);
		}
		IElement ResolveUsingDeclaration(INamespaceReference reference, IElement expression, string name, bool caseSensitive) {
			if (reference == null)
				return null;
			// An alias resolves only when the alias name itself equals the name; its target
			// expression is then resolved directly, with no child lookup.
			if (reference.IsAlias) 
				return ResolveAliasUsingDeclaration(reference, expression, name, caseSensitive);
			IExpression expr = reference.Expression;
			if (expr == null) 
				return null;
			IWithSource ws = expr as IWithSource;
			// For example, with name "Foo" and a reference expression named "Foo", the lookup
			// continues from that expression's source; otherwise the whole namespace expression is
			// resolved, and only when ResolveUsingNamespace is set.
			if (ws != null && string.Compare(expr.Name, name, !caseSensitive) == 0) 
				expr = ws.Source;
			else {
				if (!ResolveUsingNamespace)
					return null;
			}
			IElement sourceElement = Resolver.ResolveExpression(expr);
			if (sourceElement == null)
				return null;
			IElement item = FindElementInContext(sourceElement, name, caseSensitive);
			// Gives the element's assembly model a chance to complete it before it is returned.
			CompleteElement(item);
			if (item != null)
				return item;
			return null;
		}
		

		IElement FindElementInContext(IElement context, string name, bool caseSensitive) {
			if (context == null)
				return null;
			IElementCollection elements = context.Children;
			return elements.FindElementByFullName(name, caseSensitive);
		}

		IElement FindInUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive) {
			// The default stop filter ends the upward walk at the first method, property, type or
			// namespace element the enumerator yields.
			IElementFilter[] filters = new IElementFilter[] {ElementFilters.Method, ElementFilters.Property, ElementFilters.Type, ElementFilters.Namespace};
			ComplexOrFilter filter = new ComplexOrFilter(filters);
			return FindInUsingDeclaration(start, expression, name, caseSensitive, filter);
		}

		IElement FindInUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive, IElementFilter stopFilter) {
			UsingDeclarationFilter usingDeclarationFilter = new UsingDeclarationFilter();
			UpwardTreeEnumerator enumerator = new UpwardTreeEnumerator(start, usingDeclarationFilter);
			while (enumerator.MoveNext()) {
				IElement element = enumerator.Current;
				if (stopFilter != null && stopFilter.Apply(element)) {
					break;
				}
				IElement item = ResolveUsing(element, expression, name, caseSensitive);
				if (item != null) {
					return item;
				}
			}
			return null;
		}

		IElement FindInFileLevelUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive) {
			IProjectElement project = start.Project;
			if (project == null)
				return null;
			ISourceFile file = start.FirstFile;
			if (file == null)
				return null;
			file = project.FindDiskFile(file);
			if (file == null)
				return null;
			ProjectSourceModelCache sourceModel = project.SourceModel;
			if (sourceModel == null || sourceModel.FileTables == null)
				return null;
			FileReferencesCache refs = sourceModel.FileTables[file] as FileReferencesCache;
			if (refs == null)
				return null;
			SourceRange r1 = (SourceRange)start.FirstRange;
			IElementCollection _FileElements = refs.LiteElements;
			int count = _FileElements.Count;
			// Walks backwards so the nearest preceding declaration wins, and only elements ending
			// at or before the start element's first range are tried; with declarations ending at
			// positions 10, 20 and 40 and a start at 30, the one ending at 20 is tried first, then
			// 10.
			for (int i = count - 1; i >= 0; i--) {
				IElement element = _FileElements[i];
				if (((SourceRange)element.FirstRange).End <= r1.Start) {
					IElement item = ResolveUsing(element, expression, name, caseSensitive);
					if (item != null)
						return item;
				}
			}
			return null;
		}

		public IElement ResolveUsing(IElement start, IElement expression, string name) {
			return ResolveUsing(start, expression, name, true);
		}

		public IElement ResolveUsing(IElement start, IElement expression, string name, bool caseSensitive) {
			INamespaceReference usingDeclaration = null;
			IUsingDeclarationStatement ud = start as IUsingDeclarationStatement;
			if (ud != null)
				usingDeclaration = ud.NamespaceReference;
			else 
				usingDeclaration = start as INamespaceReference;
			if (usingDeclaration == null)
				return null;
			
			SourceRange sr1, sr2;
			// A declaration that encloses the expression, by name range or by parentage, is not
			// used to resolve that expression.
			if (expression != null) {
				sr1 = (SourceRange)start.FirstNameRange;
				sr2 = (SourceRange)expression.FirstNameRange;
				if (sr1.Contains(sr2))
					return null;
				if (expression.IsParentedBy(start))
					return null;
			}

			IElement item = ResolveUsingDeclaration(usingDeclaration, expression, name, caseSensitive);
			if (item != null)
				return item;
			return null;
		}
		
		public IElement Resolve(IElement start, IElement expression, string name) {
			return FindInUsingDeclaration(start, expression, name, true);
		}
		public IElement ResolveFileLevel(IElement start, IElement expression, string name) {
			return FindInFileLevelUsingDeclaration(start, expression, name, true);
		}

		public ISourceTreeResolver Resolver {
			get {
				if (_Resolver == null)
					_Resolver = ParserServices.SourceTreeResolver;
				return _Resolver;
			}
		}
		
		public bool ResolveUsingNamespace {
			get { return _ResolveUsingNamespace; }
			set { _ResolveUsingNamespace = value; }
		}
	}
}
