using System.ComponentModel;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class CodeProviderTests
	{
		// A plug-in's code provider, set up as the designer writes it: available where its handler says.
		class TodoPlugIn : StandardPlugIn
		{
			IContainer components;
			CodeProvider cpAddTodo;

			public TodoPlugIn()
			{
				// The container owns the provider, and disposing the plug-in disposes both.
				components = new Container();
				cpAddTodo = new CodeProvider(components);
				((ISupportInitialize)(cpAddTodo)).BeginInit();
				cpAddTodo.ProviderName = "Add Todo";
				cpAddTodo.DisplayName = "Add Todo";
				// The handlers are attached between BeginInit and EndInit, as the designer writes
				// them.
				cpAddTodo.CheckAvailability += new CheckAvailabilityEventHandler(cpAddTodo_CheckAvailability);
				cpAddTodo.Apply += new ApplyRefactoringEventHandler(cpAddTodo_Apply);
				((ISupportInitialize)(cpAddTodo)).EndInit();
			}
			void cpAddTodo_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
			{
				ea.Available = !ea.TextDocument.GetLine(1).StartsWith("// TODO");
			}
			void cpAddTodo_Apply(object sender, ApplyContentEventArgs ea)
			{
				ea.TextDocument.InsertText(1, 1, "// TODO\n");
			}
			protected override void Dispose(bool disposing)
			{
				if (disposing)
					components.Dispose();
				base.Dispose(disposing);
			}
		}

		// The core asks the registered providers through their CheckAvailability handlers, and applying one
		// runs its Apply handler on the active document.
		[Fact]
		public void TheCoreAsksThePlugInsHandlersAndAppliesTheProvider()
		{
			HostSession.Run("Todo.cs", "class A\n{\n}\n", CheckAndApply);
		}
		static void CheckAndApply()
		{
			using (TodoPlugIn plugIn = new TodoPlugIn())
			{
				// Initializing registers the provider with the core, so the lookup by its
				// ProviderName below finds it.
				plugIn.InitializePlugIn();
				ContentProvider provider = DevExpress.SolriNex.Core.SolriNex.CodeMod.Get("Add Todo");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.CodeMod.AvailableProviders);
				provider.Execute();
				Assert.Equal("// TODO\nclass A\n{\n}\n", HostSession.Document.Buffer.Text);
				Assert.DoesNotContain(provider, DevExpress.SolriNex.Core.SolriNex.CodeMod.AvailableProviders);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
