using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The source model of the active document: its file node, project and solution, the
	/// elements and regions at a place, the elements in the view, and the references of a scope.
	/// </summary>
	public sealed partial class SourceModelServices
	{
		/// <summary>
		/// The parsed file node of the document, or null.
		/// </summary>
		public LanguageElement GetFileNode(TextDocument document)
		{
			return document == null ? null : document.FileNode;
		}
		public LanguageElement ActiveFileNode
		{
			get { return GetFileNode(SolriNex.Documents.ActiveTextDocument); }
		}
		public SourceFile ActiveSourceFile
		{
			get { return ActiveFileNode as SourceFile; }
		}
		public ProjectElement ActiveProject
		{
			get
			{
				LanguageElement fileNode = ActiveFileNode;
				return fileNode == null ? null : fileNode.Project;
			}
		}
		public SolutionElement ActiveSolution
		{
			get
			{
				ProjectElement project = ActiveProject;
				return project == null ? null : project.Solution;
			}
		}
		/// <summary>
		/// The deepest element of the active file at the place, or null.
		/// </summary>
		public LanguageElement GetNodeAt(int line, int offset)
		{
			LanguageElement fileNode = ActiveFileNode;
			return fileNode == null ? null : fileNode.GetNodeAt(new SourcePoint(line, offset));
		}
		/// <summary>
		/// The innermost region of the active file that holds the place, or null.
		/// </summary>
		public RegionDirective GetRegionAt(int line, int offset)
		{
			SourceFile file = ActiveSourceFile;
			if (file == null)
				return null;
			SourcePoint point = new SourcePoint(line, offset);
			return file.RegionRootNode.FindInnermostRegion(new SourceRange(point, point));
		}
		/// <summary>
		/// True for a region of a file; the file's root region, which stands for no directive,
		/// and anything else are not.
		/// </summary>
		public bool RegionNodeIsValid(LanguageElement element)
		{
			return element is RegionDirective && element.Parent is RegionDirective;
		}
		/// <summary>
		/// Hands the handler each element of the painted file that shows in the view, parents
		/// before their children, until it asks to stop.
		/// </summary>
		public void IterateNodesInView(BaseEditorPaintEventArgs e, NodeIterationEventHandler handler, NodeIterationEventArgs args)
		{
			if (e == null || handler == null || args == null || e.FileNode == null)
				return;
			IterateNodesInView(e.FileNode, e, handler, args);
		}
		bool IterateNodesInView(LanguageElement parent, BaseEditorPaintEventArgs e, NodeIterationEventHandler handler, NodeIterationEventArgs args)
		{
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement node = parent.Nodes[i] as LanguageElement;
				if (node == null || node.Range.End.Line < e.TopLine || node.Range.Start.Line > e.BottomLine)
					continue;
				if (e.ElementIsVisible(node))
				{
					args.SetLanguageElement(node);
					handler(args);
					if (args.StopIteration)
						return false;
				}
				if (!IterateNodesInView(node, e, handler, args))
					return false;
			}
			return true;
		}
		/// <summary>
		/// The references made inside the scope, resolved.
		/// </summary>
		public ScopeResolveResult ResolveScope(IElement scope)
		{
			return new ScopeReferencesResolver().Resolve(scope);
		}
		/// <summary>
		/// The type's name without its namespace: "System.Collections.Generic.List&lt;System.Int32&gt;"
		/// gives "List&lt;System.Int32&gt;".
		/// </summary>
		public string StripNamespace(string typeFullName)
		{
			if (String.IsNullOrEmpty(typeFullName))
				return typeFullName;
			int end = typeFullName.IndexOf('<');
			if (end < 0)
				end = typeFullName.Length;
			int dot = end == 0 ? -1 : typeFullName.LastIndexOf('.', end - 1);
			return dot < 0 ? typeFullName : typeFullName.Substring(dot + 1);
		}
	}
}
