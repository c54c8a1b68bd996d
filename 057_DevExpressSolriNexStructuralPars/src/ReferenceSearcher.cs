/*
 * Entry point for reference search. It owns one resolver and an ordered list of specialised
 * searchers, and it picks the first whose Supports accepts the declaration. The scan of one scope
 * or several is delegated to that searcher. The LanguageElement overloads wrap scopes into lite
 * collections and turn the lite results back with LanguageElementRestorer. Start, ReferenceFound
 * and Stop subscriptions are forwarded to every searcher, and CheckOverriden is pushed to each
 * searcher when it changes.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Common.Processing;

namespace DevExpress.SolriNex.StructuralParser
{
	public class ReferenceSearcher
	{
		private ISourceTreeResolver _Resolver;
		/// <summary>
		/// Filled by LoadSearchers; every entry shares _Resolver.
		/// </summary>
		private System.Collections.ArrayList _Searchers;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use FindReferences instead", false)]
		public LanguageElementCollection FindAllReferences(LanguageElement scope, LanguageElement declaration)
		{
			return FindReferences(scope, declaration);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use FindReferences instead", false)]
		public LanguageElementCollection FindAllReferences(LanguageElementCollection scopes,
													LanguageElement declaration)
		{
			return FindReferences(scopes, declaration);
		}
		public LanguageElementCollection FindReferences(LanguageElement scope, LanguageElement declaration)
		{
			return FindReferences(scope, declaration, 0);
		}
		/// <summary>
		/// The shorter overloads pass a count of 0 and a null viewer through to the four-argument
		/// lite search.
		/// </summary>
		public LanguageElementCollection FindReferences(LanguageElement scope, LanguageElement declaration, int count)
		{
			IElementCollection scopes = FindLiteReferences(scope, declaration, count, null);
			return LanguageElementRestorer.ConvertToLanguageElements(scopes);
		}
		public LanguageElementCollection FindReferences(LanguageElementCollection scopes,
													LanguageElement declaration)
		{
			return FindReferences(scopes, declaration, 0);
		}
		public LanguageElementCollection FindReferences(LanguageElementCollection scopes, 
			LanguageElement declaration, int count)
		{
			// A null scope list or declaration returns the shared empty collection without
			// searching.
			if(scopes == null || declaration == null)
				return LanguageElementCollection.Empty;
			IElementCollection litescopes = new IElementCollection();
			litescopes.AddRange(scopes);
			IElementCollection result = FindLiteReferences(litescopes, declaration, count);
			return LanguageElementRestorer.ConvertToLanguageElements(result);
		}
		public IElementCollection FindLiteReferences(IElement scope, IElement declaration)
		{
			return FindLiteReferences(scope, declaration, 0, null);
		}
		public IElementCollection FindLiteReferences(IElement scope, IElement declaration, int count)
		{
			return FindLiteReferences(scope, declaration, count, null);
		}
		/// <summary>
		/// With no supporting searcher the result is a new empty collection. A non-null viewer is
		/// assigned to the chosen searcher and stays assigned for its later searches; a null viewer
		/// leaves the previous one in place.
		/// </summary>
		public IElementCollection FindLiteReferences(IElement scope, IElement declaration, 
												int count, IProcessingViewer processingViewer)
		{
			ISearcher searcher = GetAppropriateSearcher(declaration);
			if(searcher == null)
				return new IElementCollection();
			if(processingViewer != null)
				searcher.Viewer = processingViewer;
			return searcher.Search(scope, declaration, count);
		}
		public IElementCollection FindLiteReferences(IElementCollection scopes, IElement declaration)
		{
			return FindLiteReferences(scopes, declaration, 0);
		}
		public IElementCollection FindLiteReferences(IElementCollection scopes, IElement declaration, int count)
		{
			return FindLiteReferences(scopes, declaration, count, null);
		}
		public IElementCollection FindLiteReferences(IElementCollection scopes, IElement declaration, 
												int count, IProcessingViewer processingViewer)
		{
			ISearcher searcher = GetAppropriateSearcher(declaration);
			if(searcher == null)
				return new IElementCollection();
			if(processingViewer != null)
				searcher.Viewer = processingViewer;
			return searcher.Search(scopes, declaration, count);
		}

		/// <summary>
		/// Starts true; the setter pushes only real changes to the searchers, and does nothing else
		/// before they are loaded.
		/// </summary>
		private bool _CheckOverriden = true;
		public bool CheckOverriden
		{
			get { return _CheckOverriden; }
			set
			{
				if(_CheckOverriden == value)
					return;
				_CheckOverriden = value;
				if(_Searchers == null)
					return;
				int count = _Searchers.Count;
				for(int i=0; i<count; i++)
				{
					SearcherBase searcher = _Searchers[i] as SearcherBase;
					searcher.CheckOverriden = value;
				}
			}
		}
		public ReferenceSearcher() : 
						this(ParserServices.SourceModelService, ParserServices.LanguageService)
		{
		}
		public ReferenceSearcher(ILanguageService languageService) : 
						this(ParserServices.SourceModelService, languageService)
		{
		}
		/// <summary>
		/// Builds a resolver with default options over the given model and language services.
		/// </summary>
		public ReferenceSearcher(ISourceModelService sourceModelService, ILanguageService languageService)
		{
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			ISourceTreeResolver resolver = new SourceTreeResolver(options, sourceModelService, languageService);
			Initialize(resolver);
		}
		public ReferenceSearcher(ISourceTreeResolver resolver)
		{
			Initialize(resolver);
		}
		private void Initialize(ISourceTreeResolver resolver)
		{
			_Resolver = resolver;
			LoadSearchers();
		}
		/// <summary>
		/// Order matters: GetAppropriateSearcher returns the first searcher that supports a
		/// declaration, so a declaration accepted by several searchers goes to the earliest one.
		/// </summary>
		private void LoadSearchers()
		{
			_Searchers = new System.Collections.ArrayList();
			_Searchers.Add(new LocalSearcher(_Resolver));
			_Searchers.Add(new FieldSearcher(_Resolver));
			_Searchers.Add(new PropertySearcher(_Resolver));
			_Searchers.Add(new MethodCallSearcher(_Resolver));
			_Searchers.Add(new ObjectCreationSearcher(_Resolver));
			_Searchers.Add(new TypeSearcher(_Resolver));
			_Searchers.Add(new TypeDefSearcher(_Resolver));
			_Searchers.Add(new EventSearcher(_Resolver));
			_Searchers.Add(new TypeParameterSearcher(_Resolver));
			_Searchers.Add(new NamespaceSearcher(_Resolver));
			_Searchers.Add(new PreprocessorDirectiveSearcher(_Resolver));
			_Searchers.Add(new AliasDeclarationSearcher(_Resolver));
		}
		/// <summary>
		/// Returns null when no searcher supports the declaration.
		/// </summary>
		private ISearcher GetAppropriateSearcher(IElement declaration)
		{
			foreach(ISearcher searcher in _Searchers)
			{
				if(searcher.Supports(declaration))
					return searcher;
			}
			return null;
		}
		private void AddStartHandler(FarStartHandler handler)
		{
			foreach(ISearcher searcher in _Searchers)
				searcher.Start += handler;
		}
		private void RemoveStartHandler(FarStartHandler handler)
		{
			foreach(ISearcher searcher in _Searchers)
				searcher.Start -= handler;
		}
		private void AddReferenceFoundHandler(FarReferenceFoundHandler handler)
		{
			foreach(ISearcher searcher in _Searchers)
				searcher.ReferenceFound += handler;
		}
		private void RemoveReferenceFoundHandler(FarReferenceFoundHandler handler)
		{
			foreach(ISearcher searcher in _Searchers)
				searcher.ReferenceFound -= handler;
		}
		private void AddStopHandler(FarStopHandler handler)
		{
			foreach(ISearcher searcher in _Searchers)
				searcher.Stop += handler;
		}
		private void RemoveStopHandler(FarStopHandler handler)
		{
			foreach(ISearcher searcher in _Searchers)
				searcher.Stop -= handler;
		}
		/// <summary>
		/// These events have no own storage. Adding a handler attaches it to every searcher, so it
		/// fires from whichever searcher runs, and removing it detaches it from all of them.
		/// </summary>
		public event FarStartHandler Start
		{
			add { AddStartHandler(value); }
			remove { RemoveStartHandler(value); }
		}
		public event FarReferenceFoundHandler ReferenceFound
		{
			add { AddReferenceFoundHandler(value); }
			remove { RemoveReferenceFoundHandler(value); }
		}
		public event FarStopHandler Stop
		{
			add { AddStopHandler(value); }
			remove { RemoveStopHandler(value); }
		}
	}
}
