/*
 * Finds uses of a preprocessor directive by scanning each source file's recorded macro ranges, not
 * by checking elements, so CheckElement always returns false and PerformFar does the work. For
 * each scope it gathers source files: all files of a solution's projects, a project's files, a
 * single file, or the element's own files. In each file it keeps MacroInfo entries whose
 * definition path and name range equal the directive's. Each hit becomes a new
 * ElementReferenceExpression at the use's range, parented to the file node. Scopes other than
 * solution, project or file also limit hits to the scope's range.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class PreprocessorDirectiveSearcher : SearcherBase
	{
		public PreprocessorDirectiveSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		/// <summary>
		/// The path comparison ignores case; the definition name range must be equal exactly.
		/// </summary>
		private bool IsSameMacroInfo(string path, SourceRange nameRange, MacroInfo dst)
		{
			return (string.Compare(dst.MacroDefinitionFilePath, path, true) == 0) &&
				(dst.MacroDefinitionNameRange == nameRange);
		}
		private void GetMacroRanges(IElementCollection references,
			string path, SourceRange nameRange, string name, SourceFile fileNode, SourceRange scopeRange, bool
			filterByRange)
		{
			// A null collection, path or file node, or an empty name range, adds nothing.
			if((references == null) || (path == null) || nameRange.IsEmpty || (fileNode == null))
				return;
            MacroInfoCollection macroRanges = fileNode.MacroRanges;
            foreach (MacroInfo mi in macroRanges.Values)
            {
                if (IsSameMacroInfo(path, nameRange, mi))
                {
                    if ((!filterByRange) || (scopeRange.Contains(mi.MacroNameRange)))
                    {
                        ElementReferenceExpression reference = new ElementReferenceExpression(name, mi.MacroNameRange);
                        reference.SetParent(fileNode);
                        references.Add(reference);
                    }
                }
            }
		}
		private void CollectFilesFromProject(LiteSourceFileCollection files, IProjectElement proj)
		{
			if((files == null) || (proj == null))
				return;
			// Only ProjectElement instances expose AllFiles; other project types contribute no
			// files.
			ProjectElement project = proj as ProjectElement;
			if(project == null)
				return;
			for(int i = 0; i < project.AllFilesCount; i++)
			{
				SourceFile sourceFile = project.AllFiles[i] as SourceFile;
				if(sourceFile != null)
					files.Add(sourceFile);
			}
		}
		private ISourceFileCollection GetFilesFromProject(IProjectElement proj)
		{
			if(proj == null)
				return null;
			LiteSourceFileCollection result = new LiteSourceFileCollection();
			CollectFilesFromProject(result, proj);
			return result;
		}
		private ISourceFileCollection GetFilesFromSolution(ISolutionElement s)
		{
			if(s == null)
				return null;
			LiteSourceFileCollection result = new LiteSourceFileCollection();
			foreach(IProjectElement project in s.Projects)
			{
				CollectFilesFromProject(result, project);
			}
			return result;
		}
		private ISourceFileCollection GetFilesForElement(IElement e)
		{
			if(e == null)
				return null;
			if(e is ISolutionElement)
				return GetFilesFromSolution((ISolutionElement) e);
			if(e is IProjectElement)
				return GetFilesFromProject((IProjectElement) e);
			// A single file is wrapped in a one-item collection; any other element supplies its
			// own Files.
			if(e is ISourceFile)
				return new LiteSourceFileCollection() {(ISourceFile) e};
			return e.Files;
		}
		private void GetMacroRanges(IElementCollection references, IElement scope, PreprocessorDirective directive)
		{
			ISourceFileCollection sourceFiles = GetFilesForElement(scope);
			if((sourceFiles == null) || (sourceFiles.Count == 0))
				return;
			var ranges = scope.Ranges;
			// Solutions, projects and files are searched whole; any other scope, such as a type or
			// method, restricts hits to its range in each file.
			bool filterByRange = !((scope is ISolutionElement) || (scope is IProjectElement)
				|| (scope is ISourceFile));
			int count = sourceFiles.Count;
			for(int i = 0; i < count; i++)
			{
				SourceFile sourceFile = sourceFiles[i] as SourceFile;
				if(sourceFile != null)
				{
					SourceRange scopeRange = SourceRange.Empty;
					if(filterByRange)
						scopeRange = (SourceRange) scope.Ranges[i];
					GetMacroRanges(references, directive.FileNode.Name, directive.NameRange, 
						directive.Name, sourceFile, scopeRange, filterByRange);
				}
			}
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			return false;
		}
		public override bool Supports(IElement declaration)
		{
			return declaration is PreprocessorDirective;
		}
		/// <summary>
		/// Unsupported declarations or null scopes give an empty collection; otherwise the hits
		/// from every scope accumulate in one collection, in scope order.
		/// </summary>
		protected override IElementCollection PerformFar(IElementCollection scopes, 
													IElement declaration, int count)
		{
			IElementCollection result = new IElementCollection();
			if(!Supports(declaration))
				return result;
			PreprocessorDirective directive = declaration as PreprocessorDirective;
			if( (scopes == null) || (directive == null) )
				return result;
			int scopesCount = scopes.Count;
			for(int i=0; i < scopesCount; i++)
			{
				IElement scope = scopes[i];
				GetMacroRanges(result, scope, directive);
			}
			return result;
		}
	}
}
