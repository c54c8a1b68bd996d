using DevExpress.SolriNex.Core;
using Refactor_Properties;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class IntroduceSetterGuardClauseTests
	{
		// On a setter that stores value, the setter gets a check that returns when value matches the stored one;
		// once the check is there, it is not offered again.
		[Fact]
		public void TheSetterReturnsEarlyWhenTheValueIsUnchanged()
		{
			HostSession.Run("Guard.cs", "class A\n{\n\tint _x;\n\tpublic int X\n\t{\n\t\tget { return _x; }\n\t\tset { _x = value; }\n\t}\n}\n", IntroduceGuard);
		}
		static void IntroduceGuard()
		{
			using (IntroduceSetterGuardClausePlugIn plugIn = new IntroduceSetterGuardClausePlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetCaretPos(6, 3);
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				ContentProvider provider = DevExpress.SolriNex.Core.SolriNex.CodeMod.Get("Introduce Setter Guard Clause");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.CodeMod.AvailableProviders);
				provider.Execute();
				Assert.Contains("set{if(_x==value){return;}_x=value;}", System.Text.RegularExpressions.Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				Assert.DoesNotContain(provider, DevExpress.SolriNex.Core.SolriNex.CodeMod.AvailableProviders);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
