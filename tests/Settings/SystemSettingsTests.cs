using DevExpress.SolriNex.Core;
using DX_SystemSettings;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Settings
{
	public class SystemSettingsTests
	{
		// The startup settings: a reset of the commands asked for the next start is done once (its flag cleared),
		// and the choice to disable clipboard monitoring turns the clipboard monitor off.
		[Fact]
		public void TheStartupSettingsApplyOnLoad()
		{
			HostSession.Run("Startup.cs", "class A\n{\n}\n", LoadStartupSettings);
		}
		static void LoadStartupSettings()
		{
			using (DecoupledStorage storage = OptStartup.Storage)
			{
				storage.WriteBoolean("Settings", "ResetCommands", true);
				storage.WriteBoolean("Settings", "DisableClipboardMonitoring", true);
			}
			new SystemSettingsPlugIn().LoadSettings();
			Assert.False(DevExpress.SolriNex.Core.SolriNex.Clipboard.MonitoringEnabled);
			using (DecoupledStorage storage = OptStartup.Storage)
			{
				Assert.False(storage.ReadBoolean("Settings", "ResetCommands", true));
				storage.WriteBoolean("Settings", "DisableClipboardMonitoring", false);
			}
		}
	}
}
