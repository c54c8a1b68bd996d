using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using JalmeVo;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class SmartTagMenuTests
	{
		// Where more than one refactoring is available, the smart tag engine's command opens a menu of them
		// (the menu's designer failed before it showed), and choosing one runs it. A selection left idle shows the
		// IDE's smart tag (the add-in asked the host for the window and threw), whose menu runs the item clicked.
		[Fact]
		public void TheMenuListsTheAvailableRefactoringsAndRunsTheChosenOne()
		{
			HostSession.Run("SmartTagMenu.cs", "class A\n{\n\tint M(int count)\n\t{\n\t\tif (count > 0)\n\t\t\treturn 1;\n\t\telse\n\t\t\treturn 2;\n\t}\n\tbool Check(int a, int b)\n\t{\n\t\tbool ready = a > b;\n\t\treturn ready;\n\t}\n}\n", delegate
			{
				ChooseReverseConditional();
				IntroduceLocalFromTheTag();
			});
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
		// A menu whose dialog-result item is followed by an ordinary one still has a special item.
		[Fact]
		public void ADialogResultItemMarksTheMenuAsHavingSpecialItems()
		{
			HostSession.Run("SpecialItems.cs", "class A\n{\n}\n", delegate
			{
				SmartTagProvider provider = new SmartTagProvider();
				provider.GetSmartTagItems += delegate(object sender, GetSmartTagItemsEventArgs ea)
				{
					ea.Add(new SmartTagItem("Dialog") { ItemType = SmartTagItemType.DialogResult });
					ea.Add(new SmartTagItem("Plain"));
				};
				using (SmartTagPopupMenu menu = SmartTagPopupMenu.Create(System.Drawing.Point.Empty, new SmartTagProviderBase[] { provider }))
					Assert.True(menu.HasSpecialItems);
			});
		}
		static void IntroduceLocalFromTheTag()
		{
			HostSession.SelectAt("a > b");
			for (int waited = 0; HostSession.Document.View.SmartTagWindow == null && waited < 5000; waited += 10)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			Assert.NotNull(HostSession.Document.View.SmartTagWindow);
			foreach (ToolStripItem item in HostSession.Document.View.SmartTagWindow.ShowMenu().Items)
				if (item.Text == "Introduce Local")
					item.PerformClick();
			Assert.Contains("boolnewVariable=a>b;boolready=newVariable;", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
