using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_Tags;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class TagsTests
	{
		// Add End Tag gives an empty tag its close tag, Remove End Tag makes a tag with nothing inside an empty tag,
		// Surround with Tag wraps the element at the caret in a new tag pair.
		[Fact]
		public void TagsGetAndLoseTheirEndTagsAndAreSurrounded()
		{
			HostSession.Run("Tags.aspx", "<html>\n<body>\n<div id=\"a\" />\n<span></span>\n<b>Hi</b>\n</body>\n</html>\n", Tags);
		}
		static void Tags()
		{
			using (AddEndTagPlugIn add = new AddEndTagPlugIn())
			using (RemoveEndTagPlugIn remove = new RemoveEndTagPlugIn())
			using (SurroundWithTagPlugIn surround = new SurroundWithTagPlugIn())
			{
				add.InitializePlugIn();
				remove.InitializePlugIn();
				surround.InitializePlugIn();
				Run("Add End Tag", "<div", 1);
				Run("Remove End Tag", "<span", 1);
				Run("Surround with Tag", "<b>", 1);
				Assert.Equal("<html>\n<body>\n<div id=\"a\"></div>\n<span />\n<tag><b>Hi</b></tag>\n</body>\n</html>\n", Regex.Replace(HostSession.Document.Buffer.Text, @"«[^»]*»", ""));
				add.FinalizePlugIn();
				remove.FinalizePlugIn();
				surround.FinalizePlugIn();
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
