// IDE stand-in (stubs/Ide): a project item's language object (VSLangProj's VSProjectItem, a project item's Object) and
// the custom tool it runs, the IDE's ResXFileCodeGenerator: it writes a resource file's strongly typed class, in the
// project's language and root namespace, into the designer file beside it (Name.Designer.cs), which it adds to the
// project. An item added from a template that names that tool has it run at once, as the IDE does.
namespace IdeStandIn {
	using System;
	using System.CodeDom.Compiler;
	using System.IO;
	using System.Resources.Tools;
	using EnvDTE;
	using VSLangProj;

	public class VSProjectItemObject : VSProjectItem {
		public const string STR_ResXFileCodeGenerator = "ResXFileCodeGenerator";
		ProjectItemObject _Item;

		public VSProjectItemObject(ProjectItemObject item) {
			_Item = item;
		}
		public ProjectItem ProjectItem { get { return _Item; } }
		public Project ContainingProject { get { return _Item.ContainingProject; } }
		public DTE DTE { get { return _Item.DTE; } }

		/// <summary>Runs the item's custom tool (none but the resource files' one is installed here).</summary>
		public void RunCustomTool() {
			if (_Item.CustomTool != STR_ResXFileCodeGenerator)
				return;
			ProjectObject project = (ProjectObject)_Item.ContainingProject;
			CodeDomProvider provider = CodeDomProvider.CreateProvider(project.FullName.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase) ? "VisualBasic" : "CSharp");
			string[] unmatchable;
			System.CodeDom.CodeCompileUnit unit = StronglyTypedResourceBuilder.Create(_Item.FullPath, Path.GetFileNameWithoutExtension(_Item.FullPath), project.Name, provider, true, out unmatchable);
			StringWriter code = new StringWriter();
			provider.GenerateCodeFromCompileUnit(unit, code, new CodeGeneratorOptions());
			string designer = Path.ChangeExtension(_Item.FullPath, ".Designer." + provider.FileExtension);
			File.WriteAllText(designer, code.ToString());
			DocumentObject open = ((DteObject)DTE).FindDocument(designer);
			if (open != null) {
				open.Buffer.Replace(0, open.Buffer.Text.Length, code.ToString());
				open.Save();
			}
			if (DTE.Solution.FindProjectItem(designer) == null)
				project.ProjectItems.AddFromFile(designer);
		}
	}
}
