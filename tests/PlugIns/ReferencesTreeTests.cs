/*
 * Finds all references to the field count in a small class, adds each one to a tree list grouped
 * by location, and checks the shape of the result. The references end up three levels down, under
 * file, type and member M, each shown by its line's text with the field's name as the centre text.
 * The total count read on the top node confirms that both uses were added.
 */
using CR_References;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class ReferencesTreeTests
	{
		// The references window hangs each reference of a declaration under its file, type and member, and shows
		// it by the text of its line, the reference's name set apart.
		[Fact]
		public void EachReferenceHangsUnderItsMemberWithItsLine()
		{
			HostSession.Run("Refs.cs", "class A\n{\n\tint count;\n\tvoid M()\n\t{\n\t\tcount = 1;\n\t\tcount++;\n\t}\n}\n", Group);
		}
		static void Group()
		{
			// The file's first node is class A, and the class's first child is the field count.
			LanguageElement field = ((LanguageElement)DevExpress.SolriNex.Core.SolriNex.Source.ActiveFileNode.Nodes[0]).Nodes[0] as LanguageElement;
			ReferencesInfo info = new ReferencesInfo();
			// Only the references of this one field are added, so the file found at index 0 is the
			// session's file.
			info.AddReferences(field.FindAllReferences());
			SourceFile file = info.GetFile(0);
			TreeList list = new TreeList();
			LineReaderBase reader = new TextBufferLineReader(DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument);
			NodeCache.Clear();
			foreach (IElement reference in info.GetReferences(file))
				TreeListUtils.AddReferenceToList(list, reader, reference, false, false, true, true, true, GroupingOption.ByLocation, 0);
			// The tree nests file, then type, then member, so three steps from the root reach the
			// node for method M.
			TreeListNode member = list.Nodes[0].Nodes[0].Nodes[0];
			NodeInfo first = (NodeInfo)member.Nodes[0].Tag;
			if (((NodeInfo)member.Tag).NodeType != NodeType.Member || member.Nodes.Count != 2 || first.Text != "count = 1;" || first.CenterText != "count" || first.Line != 6)
				throw new System.Exception("grouped wrongly: " + ((NodeInfo)member.Tag).Text + " " + member.Nodes.Count + " " + first.Text + " " + first.CenterText + " " + first.Line);
			// The total is counted from the top node down and takes in both references under M.
			Assert.Equal(2, ((NodeInfo)list.Nodes[0].Tag).GetTotalRefCount(list.Nodes[0]));
		}
	}
}
