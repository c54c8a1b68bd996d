using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using Refactor_ReorderAttributes;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class ReorderAttributesTests
	{
		// With the caret on a tag's attribute, Reorder Attributes selects it; moving it right swaps it with the
		// next attribute, and accepting keeps the new order.
		[Fact]
		public void AnAttributeMovesRight()
		{
			HostSession.Run("Reorder.aspx", "<html>\n<body>\n<div id=\"a\" class=\"b\">Hi</div>\n</body>\n</html>\n", MoveRight);
		}
		static void MoveRight()
		{
			With(delegate
			{
				HostSession.CaretAt("id=", 1);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Reorder Attributes");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				WaitForIdle();
				Nex.Actions.Get("Refactor Target Move Right").DoExecute();
				WaitForIdle();
				Nex.Actions.Get("Refactor Accept").DoExecute();
				Assert.Equal("<html>\n<body>\n<div class=\"b\" id=\"a\">Hi</div>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new ReorderAttributesPlugIn());
		}
		// The user's pause between two keys.
		static void WaitForIdle()
		{
			for (int start = Environment.TickCount; Environment.TickCount - start < 300; )
				Application.DoEvents();
		}
	}
}
