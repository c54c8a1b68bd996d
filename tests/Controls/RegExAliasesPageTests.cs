using System.IO;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Settings;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DX_RegExAliasOptions;
using Xunit;
using Assert = Xunit.Assert;
using CoreSolriNex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Controls
{
    public class RegExAliasesPageTests
    {
        // The user's regular expression aliases page, made and prepared for a language as the options
        // dialog does it, in a window under Xvfb: its tree list shows the stored aliases of that
        // language as rows, sorted by name, and the editors show the first one stored.
        [Fact]
        public void RegExAliasesPageShowsTheStoredAliasesOfItsLanguageInItsTreeList() {
            SettingsManager.SettingsPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            SettingsManager.OverrideReadPath = SettingsManager.SettingsPath;
            CoreSolriNex.SetupServiceManager(new ServiceManager());
            AliasCollection stored = new AliasCollection();
            foreach(string name in new[] { "Number", "Identifier" }) {
                Alias alias = new Alias();
                alias.Name = name;
                alias.Value = name == "Number" ? @"\d+" : @"[A-Za-z_]\w*";
                stored.Add(alias);
            }
            using(DecoupledStorage storage = OptRegExAliases.Storage) {
                storage.LanguageID = "CSharp";
                stored.Save(storage);
            }
            CoreSolriNex.Options.Register(typeof(OptRegExAliases));

            using(Form form = new Form()) {
                OptionsPage page = CoreSolriNex.Options.GetPage(@"Core\Aliases\Regular Expressions\User");
                form.Controls.Add(page);
                form.Show();
                page.OnPreparePage("CSharp");
                Application.DoEvents();

                TreeList list = (TreeList)page.Controls["trlsRegEx"];
                list.LayoutChanged();
                RowInfo[] rows = (RowInfo[])list.ViewInfo.RowsInfo.Rows.ToArray(typeof(RowInfo));
                Assert.Equal(new[] { "Identifier", "Number" }, System.Array.ConvertAll(rows, row => row.Node.GetDisplayText("Name")));
                Assert.Equal("Number", page.Controls["txtName"].Text);
            }
        }
    }
}
