using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class ChangeVisibilityTests
	{
		// The scope helper's job in the core: a member's visibility keywords give way to the active
		// language's keywords for the new visibility, and a member without any gets them before it. With an
		// expression selected (no element taken whole), Scope Cycle (034) cycles the visibility of the member
		// around it and Expression Focus (014) moves on to the next expression, their plug-ins created as the
		// loader creates them (their product has no licence here).
		[Fact]
		public void VisibilityKeywordsAreWrittenInTheMembersDocument()
		{
			HostSession.Run("Scope.cs", "class A\n{\n\tprivate int f;\n\tint M(int a) { int s = f * a; return s; }\n}\n", ChangeBoth);
		}
		static void ChangeBoth()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			TypeDeclaration type = (TypeDeclaration)document.FileNode.Nodes[0];
			AccessSpecifiedElement field = (AccessSpecifiedElement)type.Nodes[0];
			AccessSpecifiedElement method = (AccessSpecifiedElement)type.Nodes[1];
			DevExpress.SolriNex.Core.SolriNex.Source.ChangeVisibility(new[] { field, method }, MemberVisibility.Protected);
			Assert.Equal("class A\n{\n\tprotected int f;\n\tprotected int M(int a) { int s = f * a; return s; }\n}\n", HostSession.Document.Buffer.Text);

			string plugIns = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../core/bin/Debug/PlugIns/");
			using ((System.IDisposable)System.Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(plugIns + "CR_ScopeHelper.dll").GetType("CR_ScopeHelper.ScopeHelperPlugIn")))
			using ((System.IDisposable)System.Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(plugIns + "CR_ExpressionFocus.dll").GetType("CR_ExpressionFocus.ExpressionFocusPlugIn")))
			{
				HostSession.SelectAt("f * a");
				DevExpress.SolriNex.Core.SolriNex.Command.Execute("ScopeCycleDown");
				Assert.Contains("\tprotected internal int M(int a)", HostSession.Document.Buffer.Text);
				HostSession.SelectAt("f * a");
				DevExpress.SolriNex.Core.SolriNex.Command.Execute("ExpressionFocusNext");
				Assert.Equal("s", DevExpress.SolriNex.Core.SolriNex.Selection.Text);
			}
		}
	}
}
