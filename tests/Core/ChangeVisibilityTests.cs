using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class ChangeVisibilityTests
	{
		// The scope helper's job in the core: a member's visibility keywords give way to the active
		// language's keywords for the new visibility, and a member without any gets them before it.
		[Fact]
		public void VisibilityKeywordsAreWrittenInTheMembersDocument()
		{
			HostSession.Run("Scope.cs", "class A\n{\n\tprivate int f;\n\tint M() { return f; }\n}\n", ChangeBoth);
		}
		static void ChangeBoth()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			TypeDeclaration type = (TypeDeclaration)document.FileNode.Nodes[0];
			AccessSpecifiedElement field = (AccessSpecifiedElement)type.Nodes[0];
			AccessSpecifiedElement method = (AccessSpecifiedElement)type.Nodes[1];
			DevExpress.SolriNex.Core.SolriNex.Source.ChangeVisibility(new[] { field, method }, MemberVisibility.Protected);
			Assert.Equal("class A\n{\n\tprotected int f;\n\tprotected int M() { return f; }\n}\n", HostSession.Document.Buffer.Text);
		}
	}
}
