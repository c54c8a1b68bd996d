namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The services of the structural parser that other parts register: the source tree resolver,
	/// the expression simplifier, the refactoring service, the host's code model and the loader engine.
	/// </summary>
	public static partial class ParserServices
	{
		static DevExpress.SolriNex.Common.ILoaderService _LoaderService;
		static ISourceTreeResolver _SourceTreeResolver;
		static IExpressionSimplifier _ExpressionSimplifier;
		static IRefactoringService _RefactoringService;
		static ICodeModelService _CodeModelService;

		public static void RegisterSourceTreeResolver(ISourceTreeResolver resolver)
		{
			_SourceTreeResolver = resolver;
		}
		public static void UnregisterSourceTreeResolver()
		{
			_SourceTreeResolver = null;
		}
		/// <summary>
		/// The resolver that references are resolved with, or null while none is registered.
		/// </summary>
		public static ISourceTreeResolver SourceTreeResolver
		{
			get { return _SourceTreeResolver; }
		}
		public static bool HasSourceTreeResolver
		{
			get { return _SourceTreeResolver != null; }
		}

		public static void RegisterExpressionSimplifier(IExpressionSimplifier simplifier)
		{
			_ExpressionSimplifier = simplifier;
		}
		public static void UnregisterExpressionSimplifier()
		{
			_ExpressionSimplifier = null;
		}
		/// <summary>
		/// The simplifier that Expression.Simplify uses, or null while none is registered.
		/// </summary>
		public static IExpressionSimplifier ExpressionSimplifier
		{
			get { return _ExpressionSimplifier; }
		}

		public static void RegisterRefactoringService(IRefactoringService service)
		{
			_RefactoringService = service;
		}
		public static void UnregisterRefactoringService()
		{
			_RefactoringService = null;
		}
		/// <summary>
		/// The service that finds the references to a declaration, or null while none is
		/// registered.
		/// </summary>
		public static IRefactoringService RefactoringService
		{
			get { return _RefactoringService; }
		}
		public static bool HasRefactoringService
		{
			get { return _RefactoringService != null; }
		}

		public static void RegisterCodeModelService(ICodeModelService service)
		{
			_CodeModelService = service;
		}
		public static void UnregisterCodeModelService()
		{
			_CodeModelService = null;
		}
		/// <summary>
		/// The host's code model, or null while none is registered.
		/// </summary>
		public static ICodeModelService CodeModelService
		{
			get { return _CodeModelService; }
		}

		/// <summary>
		/// The loader engine, which the core registers once it has one.
		/// </summary>
		public static void RegisterLoaderService(DevExpress.SolriNex.Common.ILoaderService service)
		{
			_LoaderService = service;
		}
		public static void UnregisterLoaderService()
		{
			_LoaderService = null;
		}
		/// <summary>
		/// The loader engine, or null while none is registered.
		/// </summary>
		public static DevExpress.SolriNex.Common.ILoaderService LoaderService
		{
			get { return _LoaderService; }
		}
	}
}
