using System.Linq;
using System.Windows.Forms;
using IdeStandIn;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class SurroundWithTests
	{
		// Surround With (199) on Basic lines: the editor lists the templates in its insertion UI, and the one the user
		// picks there, Try..Catch, wraps the selected lines.
		[Fact]
		public void PickedTemplateWrapsTheSelectedLines()
		{
			HostSession.Run("SurroundWith.vb", "Class A\n\tSub M()\n\t\tDim x As Integer = 1\n\t\tx = x + 1\n\tEnd Sub\nEnd Class\n", Surround);
		}
		static void Surround()
		{
			HostSession.SelectAt("x = x + 1");
			Nex.Actions.Get("SurroundWith").DoExecute();
			InsertionUIForm insertion = Application.OpenForms.OfType<InsertionUIForm>().Single();
			ListBox templates = (ListBox)insertion.Controls.Find("list", true)[0];
			templates.SelectedIndex = templates.Items.IndexOf("Try..Catch");
			((Button)insertion.Controls.Find("ok", true)[0]).PerformClick();
			Assert.Contains("DimxAsInteger=1Tryx=x+1CatchexAsExceptionEndTryEndSub", Code);
		}
	}
}
