using DevExpress.SolriNex.Core;
using Refactor_Attributes;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class AttributesTests
	{
		// Remove Attribute (Pro product, its module not licensed here: the test makes the plug-in) deletes the HTML
		// attribute at the caret with the space before it.
		[Fact]
		public void TheAttributeAtTheCaretGoes()
		{
			HostSession.Run("Attributes.html", "<html>\n<body>\n<div id=\"a\" class=\"b\">Hi</div>\n</body>\n</html>\n", Remove);
		}
		static void Remove()
		{
			using (RemoveAttributePlugIn plugIn = new RemoveAttributePlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.CaretAt("class=", 2);
				ContentProvider provider = Nex.CodeMod.Get("Remove Attribute");
				Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
				provider.Execute();
				Assert.Contains("<div id=\"a\">Hi</div>", HostSession.Document.Buffer.Text);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
