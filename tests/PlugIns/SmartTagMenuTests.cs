using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class SmartTagMenuTests
	{
		// Where more than one refactoring is available, the smart tag engine's command opens a menu of them
		// (the menu's designer failed before it showed), and choosing one runs it.
		[Fact]
		public void TheMenuListsTheAvailableRefactoringsAndRunsTheChosenOne()
		{
			HostSession.Run("SmartTagMenu.cs", "class A\n{\n\tint M(int count)\n\t{\n\t\tif (count > 0)\n\t\t\treturn 1;\n\t\telse\n\t\t\treturn 2;\n\t}\n}\n", ChooseReverseConditional);
		}
		static void ChooseReverseConditional()
		{
			HostSession.Document.View.SetCaretPos(4, 3);
			DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("SmartTagExecute").DoExecute();
			PopupMenu menu = null;
			foreach (Form form in Application.OpenForms)
				foreach (Control control in form.Controls)
					if (form is SubMenuControlForm && control is PopupMenuBarControl)
						menu = ((PopupMenuBarControl)control).Menu;
			Assert.NotNull(menu);
			BarItemLink reverse = null;
			foreach (BarItemLink link in menu.ItemLinks)
				if (link.DisplayCaption == "Reverse Conditional")
					reverse = link;
			Assert.True(menu.ItemLinks.Count > 1);
			reverse.Item.PerformClick();
			Assert.Contains("if(count<=0){return2;}else{return1;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
