using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class QuickNavTests
	{
		// Quick Nav lists the elements of the file, the typed filter narrows the list, and accepting the first
		// match puts the caret on its name.
		[Fact]
		public void AcceptingTheFilteredElementMovesTheCaretToItsName()
		{
			HostSession.Run("QuickNav.cs", "class A\n{\n\tint count;\n\tvoid Method()\n\t{\n\t}\n}\n", JumpToMethod);
		}
		static void JumpToMethod()
		{
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("QuickNav").DoExecute();
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("QuickNavSetFilter").DoExecute("meth");
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("QuickNavAccept").DoExecute();
			Assert.Equal(4, DevExpress.SolriNex.Core.SolriNex.Caret.Line);
			Assert.Equal(7, DevExpress.SolriNex.Core.SolriNex.Caret.Offset);
		}
	}
}
