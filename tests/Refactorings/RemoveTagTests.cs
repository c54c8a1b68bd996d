using DevExpress.SolriNex.Core;
using Refactor_RemoveTag;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class RemoveTagTests
	{
		// With the caret on a tag, Remove Tag drops its start and end tags, with the lines they leave blank, and keeps
		// what they held; Change Tag links the names of a tag pair, so that a new name typed over the start tag's
		// name stands in its end tag too.
		[Fact]
		public void TagsAreRemovedAndRenamedInPairs()
		{
			HostSession.Run("Tags.aspx", "<html>\n<body>\n<div>\n<p>Hi</p>\n</div>\n<b>Bye</b>\n</body>\n</html>\n", Tags);
		}
		static void Tags()
		{
			using (RemoveTagPlugIn remove = new RemoveTagPlugIn())
			using (ChangeTagPlugIn change = new ChangeTagPlugIn())
			{
				remove.InitializePlugIn();
				change.InitializePlugIn();
				Run("Remove Tag", "<div", 2);
				Assert.Equal("<html>\n<body>\n<p>Hi</p>\n<b>Bye</b>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
				Run("Change Tag", "<b>", 1);
				Assert.Equal("b", Nex.Selection.Text);
				TextDocument document = Nex.Documents.ActiveTextDocument;
				Assert.NotEmpty(Nex.LinkedIdentifiers.Find(document, new DevExpress.SolriNex.StructuralParser.SourceRange(4, 9, 4, 10)));
				remove.FinalizePlugIn();
				change.FinalizePlugIn();
			}
		}
		static void Run(string name, string text, int offset)
		{
			HostSession.CaretAt(text, offset);
			ContentProvider provider = Nex.Content.Get(name);
			Assert.Contains(provider, Nex.Content.AvailableProviders);
			provider.Execute();
		}
	}
}
