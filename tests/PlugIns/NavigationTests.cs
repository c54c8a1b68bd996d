using CR_Navigation;
using SolriNex.Tests.Core;
using Xunit;

namespace SolriNex.Tests.PlugIns
{
	public class NavigationTests
	{
		// With the caret on an interface member, the Navigation plug-in's Jump to Implementations is available and
		// puts the caret on the name of the member that implements it (the plug-in belongs to a product that loads
		// with a licence only, so the check starts it).
		[Fact]
		public void JumpToImplementationsReachesTheImplementingMember()
		{
			HostSession.Run("Jump.cs", "interface I\n{\n\tvoid M();\n}\nclass C : I\n{\n\tpublic void M()\n\t{\n\t}\n}\n", Jump);
		}
		static void Jump()
		{
			using (NavigationPlugIn plugIn = new NavigationPlugIn())
			{
				HostSession.Document.View.SetCaretPos(2, 6);
				DevExpress.SolriNex.Core.NavigationProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Navigation.Get("Jump to Implementations");
				if (!provider.IsAvailable)
					throw new System.Exception("not available");
				provider.Execute();
				DevExpress.SolriNex.Core.TextView view = DevExpress.SolriNex.Core.SolriNex.TextViews.Active;
				if (view.Caret.Line != 7 || view.Caret.Offset != 14)
					throw new System.Exception("the caret is at " + view.Caret.Line + "," + view.Caret.Offset);
				plugIn.FinalizePlugIn();
			}
		}

		// With the caret on the name of an override, Jump to Virtual Ancestor walks the base types and puts the caret
		// on the name of the virtual member that it overrides.
		[Fact]
		public void JumpToVirtualAncestorReachesTheVirtualMember()
		{
			HostSession.Run("Ancestor.cs", "class B\n{\n\tpublic virtual void M()\n\t{\n\t}\n}\nclass C : B\n{\n\tpublic override void M()\n\t{\n\t}\n}\n", Ancestor);
		}
		static void Ancestor()
		{
			using (NavigationPlugIn plugIn = new NavigationPlugIn())
			{
				HostSession.Document.View.SetCaretPos(8, 22);
				DevExpress.SolriNex.Core.NavigationProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Navigation.Get("Jump to Virtual Ancestor");
				if (!provider.IsAvailable)
					throw new System.Exception("not available");
				provider.Execute();
				DevExpress.SolriNex.Core.TextView view = DevExpress.SolriNex.Core.SolriNex.TextViews.Active;
				if (view.Caret.Line != 3 || view.Caret.Offset != 22)
					throw new System.Exception("the caret is at " + view.Caret.Line + "," + view.Caret.Offset);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
