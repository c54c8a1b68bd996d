using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class ShortcutEngineTests
	{
		// The shortcut engine (105) that the loader starts reads its bindings from the Shortcuts page; a key
		// pressed in the editor runs the command bound to it (the smart tag engine's, on the if at the caret)
		// and is kept from the editor.
		[Fact]
		public void AKeyPressRunsTheCommandBoundToIt()
		{
			HostSession.Run("Shortcut.cs", "class A {\n\tint M(int c, int d) {\n\t\tif (c > 0)\n\t\t\tc--;\n\t\telse\n\t\t\td++;\n\t\treturn c + d;\n\t}\n}\n", PressBoundKey);
		}
		static void PressBoundKey()
		{
			using (DecoupledStorage storage = Nex.Options.GetStorage("IDE", "Shortcuts"))
			{
				storage.WriteInt32("Shortcuts", "Bindings", 1);
				storage.WriteString("Shortcuts", "Binding0.Command", "SmartTagExecute");
				storage.WriteString("Shortcuts", "Binding0.Key1", "Ctrl+Alt+K");
			}
			try
			{
				Nex.Options.Reload("IDE\\Shortcuts");
				Assert.Equal(new[] { "Ctrl+Alt+K" }, Nex.Key.ActionToKeyNames("SmartTagExecute"));
				HostSession.Document.View.SetCaretPos(2, 3);
				KeyPressedEventArgs key = new KeyPressedEventArgs(Keys.K | Keys.Control | Keys.Alt, 0);
				EventNexus.OnKeyPressed(key);
				Assert.True(key.Eaten);
				Assert.Contains("if (c <= 0)", HostSession.Document.Buffer.Text);
			}
			finally
			{
				using (DecoupledStorage storage = Nex.Options.GetStorage("IDE", "Shortcuts"))
					storage.ClearAll();
			}
		}
	}
}
