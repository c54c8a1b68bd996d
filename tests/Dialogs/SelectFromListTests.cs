using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Dialogs
{
	public class SelectFromListTests
	{
		[Serializable]
		class Item : IFilterable
		{
			readonly string _Text;
			public Item(string text) { _Text = text; }
			public string DisplayText { get { return _Text; } }
			public string FilterText { get { return _Text; } }
		}

		// A plug-in asks the user to pick from a list through the dialog engine the core dialogs plug-in registers:
		// what the user types filters the list, and OK picks the first item left.
		[Fact]
		public void TheTypedFilterPicksTheItem()
		{
			HostSession.Run("Pick.cs", "class A\n{\n}\n", PickByFilter);
		}
		static void PickByFilter()
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.AcceptButton == null)
						continue;
					timer.Stop();
					foreach (Control control in form.Controls)
						if (control is TextBox)
							control.Text = "ta";
					form.AcceptButton.PerformClick();
					return;
				}
			};
			timer.Start();
			object picked = DevExpress.SolriNex.Core.SolriNex.Dialogs.SelectFromList(new Item[] { new Item("Alpha"), new Item("Beta"), new Item("Gamma") }, "Pick one", "Pick");
			timer.Dispose();
			Assert.Equal("Beta", ((IFilterable)picked).DisplayText);
		}
	}
}
