/*
 * Runs the rotate plug-in's code providers on small C# documents in a host session and compares
 * the rewritten buffer text. Each test selects a span, looks a provider up by name, asserts it is
 * offered, then executes it; the first test calls the plug-in's initialize and finalize itself,
 * the second passes a new plug-in to a helper.
 */
using Code_Rotate;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class RotatePlugInTests
	{
		// Rotate 90 Degrees turns the word of the selected declaration's name a quarter: Left to Top.
		[Fact]
		public void Rotate90TurnsTheWordOfTheSelectedName()
		{
			HostSession.Run("Rotate.cs", "class A\n{\n\tint Left;\n}\n", Rotate90);
		}
		static void Rotate90()
		{
			using (RotatePlugIn plugIn = new RotatePlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetSelection(2, 1, 2, 10);
				ContentProvider provider = DevExpress.SolriNex.Core.SolriNex.CodeMod.Get("Rotate 90 Degrees");
				// Fails here, before any edit, unless the provider is available for this
				// selection.
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.CodeMod.AvailableProviders);
				provider.Execute();
				Assert.Equal("class A\n{\n\tint Top;\n}\n", HostSession.Document.Buffer.Text);
				// Runs inside the using block, before the plug-in is disposed.
				plugIn.FinalizePlugIn();
			}
		}

		// Mirror Code turns the selected statement's words and its operator the other way: left += 1 to right -= 1.
		[Fact]
		public void MirrorTurnsTheWordsAndTheOperator()
		{
			HostSession.Run("Mirror.cs", "class A\n{\n\tvoid M(int left)\n\t{\n\t\tleft += 1;\n\t}\n}\n", Mirror);
		}
		static void Mirror()
		{
			SolriNex.Tests.Refactorings.CodeProviderJobs.With(delegate
			{
				HostSession.Document.View.SetSelection(4, 2, 4, 12);
				ContentProvider provider = DevExpress.SolriNex.Core.SolriNex.CodeMod.Get("Mirror Code");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.CodeMod.AvailableProviders);
				provider.Execute();
				Assert.Contains("\t\tright -= 1;\n", HostSession.Document.Buffer.Text);
			}, new RotatePlugIn());
		}
	}
}
