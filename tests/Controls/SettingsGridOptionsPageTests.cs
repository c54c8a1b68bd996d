using System.IO;
using System.Windows.Forms;
using CR_SmartConstructor;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Settings;
using Xunit;
using Assert = Xunit.Assert;
using CoreSolriNex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Controls
{
    public class SettingsGridOptionsPageTests
    {
        // A settings page as the options dialog uses it: prepared, its grid shows the stored settings;
        // an edit in the grid, committed, is what the plug-in reads from the page's storage next.
        [Fact]
        public void SettingsPageShowsTheStoredSettingsAndSavesTheEditedOnes() {
            SettingsManager.SettingsPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            SettingsManager.OverrideReadPath = SettingsManager.SettingsPath;
            CoreSolriNex.SetupServiceManager(new ServiceManager());
            CoreSolriNex.Options.Register(typeof(OptSmartConstructor));

            OptionsPage page = CoreSolriNex.Options.GetPage(@"Editor\Code Style\Smart Constructor");
            page.OnPreparePage(null);
            SmartConstructorOptions shown = (SmartConstructorOptions)((PropertyGrid)page.Controls[0]).SelectedObject;
            Assert.Equal(5, shown.FieldsCount);
            shown.FieldsCount = 9;
            bool close = true;
            page.OnCommitChanges(ref close);
            Assert.Equal(9, OptSmartConstructor.LoadOptions().FieldsCount);
        }
    }
}
