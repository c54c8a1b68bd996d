using System.Windows.Forms;
using CR_MemberMover;
using SolriNex.Tests.Core;
using SolriNex.Tests.Refactorings;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class MemberMoverTests
	{
		// Move to Region (022), created as the loader creates it, shows the regions of the member's class in a menu at
		// the member, and the member moves into the region the user picks there.
		[Fact]
		public void TheMemberMovesToTheRegionPicked()
		{
			HostSession.Run("MemberMover.cs", "class A\n{\n\t#region Fields\n\t#endregion\n\t#region Methods\n\t#endregion\n\tvoid M()\n\t{\n\t}\n}\n", PickMethods);
		}
		static void PickMethods()
		{
			CodeProviderJobs.With(delegate
			{
				Timer timer = new Timer();
				timer.Interval = 50;
				timer.Tick += delegate
				{
					ToolStripDropDown menu = (ToolStripDropDown)ToolStripManager.FindToolStrip("ctxMemberMenu");
					if (menu == null || !menu.Visible)
						return;
					timer.Stop();
					foreach (ToolStripItem item in menu.Items)
						if (item.Text == "Methods")
							item.PerformClick();
					menu.Close();
				};
				timer.Start();
				HostSession.CaretAt("void M");
				DevExpress.SolriNex.Core.SolriNex.Actions.Get("MoveToRegion").DoExecute();
				timer.Dispose();
				Assert.Equal("class A\n{\n\t#region Fields\n\t#endregion\n\t#region Methods\n\tvoid M()\n\t{\n\t}\n\t#endregion\n}\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
			}, new MemberMoverPlugIn());
		}
	}
}
