using System.ComponentModel;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Extensions
{
	/// <summary>
	/// The test extension that a test fixture plug-in puts in its components: it runs the fixture's
	/// test methods (its Target's) under its ProviderName.
	/// </summary>
	[ToolboxItem(true)]
	public class TestProvider : TestProviderBase
	{
		public TestProvider()
			: base()
		{
		}

		public TestProvider(IContainer container)
			: base(container)
		{
		}
	}
}
