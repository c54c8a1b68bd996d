using System;
using System.Threading;
using System.Windows.Forms;
using CR_CodeIssueUI;
using Code_References;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using VSLangProj;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class CodeReferencesTests
	{
		// Reference Assembly (005), on a type of a namespace that the project's references do not declare (the code
		// issues engine reports it as an undeclared element), adds the assembly of that namespace to the project.
		[Fact]
		public void TheAssemblyOfAnUndeclaredTypeIsReferenced()
		{
			HostSession.Run("ReferenceAssembly.cs", "class A\n{\n\tSystem.Windows.Forms.Form f;\n}\n", Reference);
		}
		static void Reference()
		{
			ErrorHighlightingPlugIn errorHighlighting = new ErrorHighlightingPlugIn();
			CodeSmellEnginePlugIn engine = new CodeSmellEnginePlugIn();
			With(delegate
			{
				TextDocument document = Nex.Documents.ActiveTextDocument;
				Nex.Issues.RefreshActiveDocumentIssues();
				for (DateTime deadline = DateTime.Now.AddSeconds(60); !ErrorHighlightingPlugIn.HasIssuesChecked(document) && DateTime.Now < deadline; Thread.Sleep(20))
					Application.DoEvents();
				Apply("Reference Assembly", "Form f", 1, "System.Windows.Forms.Formf;");
				VSProject project = (VSProject)HostSession.Document.ProjectItem.ContainingProject.Object;
				Assert.NotNull(project.References.Find("System.Windows.Forms"));
			}, new CodeIssueProviders(), errorHighlighting, engine, new ReferenceAssemblyPlugIn());
		}

		// Redoing a removed reference with no active project (its document closed) adds nothing and leaves no unit to undo.
		[Fact]
		public void RedoWithoutAnActiveProjectDoesNothing()
		{
			HostSession.Run("ReferenceRedo.cs", "class A\n{\n}\n", delegate
			{
				HostSession.Document.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo);
				((Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit)new RemovedReferenceUndoUnit("System.Windows.Forms")).Do(null);
			});
		}
	}
}
