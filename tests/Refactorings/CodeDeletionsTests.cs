using Code_Deletions;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class CodeDeletionsTests
	{
		// Remove Setter makes the property read-only; Remove Region Directives deletes the region's two lines and
		// keeps what they held.
		[Fact]
		public void EachProviderDeletesItsCode()
		{
			HostSession.Run("CodeDeletions.cs", "class A\n{\n\tint f;\n\t#region Members\n\tint P\n\t{\n\t\tget { return f; }\n\t\tset { f = value; }\n\t}\n\t#endregion\n}\n", RemoveEach);
		}
		static void RemoveEach()
		{
			With(delegate
			{
				Apply("Remove Setter", "P\n", 0, "intP{get{returnf;}}");
				Apply("Remove Region Directives", "#region", 1, "intf;privateintP{get{returnf;}}}");
				Assert.DoesNotContain("#", HostSession.Document.Buffer.Text);
			}, new RemoveSetterPlugIn(), new RemoveRegionDirectivesPlugIn());
		}
	}
}
