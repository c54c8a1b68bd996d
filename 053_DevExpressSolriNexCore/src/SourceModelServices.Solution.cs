using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The source model of the IDE's solution: loaded once the plug-ins (the languages' project
	/// loaders) are in and whenever a solution opens, dropped when it closes. A document that one
	/// of its projects holds is parsed into that project.
	/// </summary>
	public sealed partial class SourceModelServices
	{
		SolutionElement _Solution;
		bool _PlugInsLoaded;

		void AttachSolutionEvents()
		{
			EventNexus.ZenmeRixLoaded += ehZenmeRixLoaded;
			EventNexus.SolutionOpened += ehSolutionOpened;
			EventNexus.AfterSolutionClosing += ehAfterSolutionClosing;
			EventNexus.ProjectItemAdded += ehProjectItemAdded;
		}
		void DetachSolutionEvents()
		{
			EventNexus.ZenmeRixLoaded -= ehZenmeRixLoaded;
			EventNexus.SolutionOpened -= ehSolutionOpened;
			EventNexus.AfterSolutionClosing -= ehAfterSolutionClosing;
			EventNexus.ProjectItemAdded -= ehProjectItemAdded;
			CloseSolution();
		}
		void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
			_PlugInsLoaded = true;
			if (LoadSolution())
				EventNexus.OnSolutionParsed();
		}
		void ehSolutionOpened()
		{
			if (!_PlugInsLoaded || !LoadSolution())
				return;
			// The parse is reported after the opening's later listeners (the unit test runner, the loader), which clear
			// what it sets, once the parse thread has read what the load gave it (the projects' references).
			ParseWorkerThread.Instance.Finished += ehParseThreadFinished;
			if (!ParseWorkerThread.Instance.IsParsing && !ParseWorkerThread.Instance.HasFilesToParse)
				ehParseThreadFinished(null, EventArgs.Empty);
		}
		void ehParseThreadFinished(object sender, EventArgs e)
		{
			ParseWorkerThread.Instance.Finished -= ehParseThreadFinished;
			SolriNex.Synchronization.BeginInvoke(new SynchronizedInvoker(EventNexus.OnSolutionParsed), null);
		}
		void ehAfterSolutionClosing()
		{
			CloseSolution();
		}
		/// <summary>
		/// A file added to a project of the IDE's solution joins the model's project.
		/// </summary>
		void ehProjectItemAdded(EnvDTE.ProjectItem item)
		{
			ProjectElement project = _Solution == null ? null : _Solution.GetProjectByFullName(item.ContainingProject.FullName);
			if (project != null)
				project.AddProjectItem(item);
		}
		/// <summary>
		/// Builds the model of the IDE's open solution (its projects and their files); the
		/// documents parsed before it are parsed again into their projects. False when no solution is open.
		/// </summary>
		bool LoadSolution()
		{
			CloseSolution();
			EnvDTE.DTE ide = SolriNex.ApplicationObject;
			EnvDTE.Solution solution = ide == null ? null : ide.Solution;
			if (solution == null || !solution.IsOpen)
				return false;
			SolutionElement element = new SolutionElement(solution.FullName);
			element.LoadSolution(solution);
			_Solution = element;
			foreach (object item in SolriNex.Documents.AllTextDocuments)
			{
				TextDocument document = item as TextDocument;
				if (document != null && document.FileNodeWithoutParse != null)
					document.FullParse();
			}
			return true;
		}
		void CloseSolution()
		{
			ParseWorkerThread.Instance.Finished -= ehParseThreadFinished;
			if (_Solution == null)
				return;
			SolutionElement solution = _Solution;
			_Solution = null;
			solution.CloseSolution();
		}
		/// <summary>
		/// The project of the loaded solution that holds the file, or null.
		/// </summary>
		ProjectElement FindProjectOf(string path)
		{
			if (_Solution == null || String.IsNullOrEmpty(path))
				return null;
			foreach (object node in _Solution.ProjectElements)
			{
				ProjectElement project = node as ProjectElement;
				if (project != null && project.FindDiskFile(path) != null)
					return project;
			}
			return null;
		}
		/// <summary>
		/// Puts the freshly parsed file of the document in its project, in place of the file the
		/// project held for its path, so that the project's symbols and searches read it; a file
		/// that no project holds stays on its own.
		/// </summary>
		internal LanguageElement AttachToProject(TextDocument document, LanguageElement fileNode)
		{
			SourceFile file = fileNode as SourceFile;
			ProjectElement project = file == null ? null : FindProjectOf(document.FullName);
			if (project == null)
				return fileNode;
			SourceFile previous = project.FindDiskFile(document.FullName);
			if (previous.Parent == project)
				project.RemoveSourceFile(previous);
			project.RemoveDiskFile(previous);
			project.AddDiskFile(file);
			project.OpenDiskFile(document.FullName);
			project.InvalidateProjectSymbols(file);
			return file;
		}
	}
}
