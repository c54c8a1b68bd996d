using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace Refactor_Initializers {
    /// <summary>
    /// Options page under Editor\Refactoring, in its plainest form: whether Decompose Initializer puts the
    /// assignments in a With block (Visual Basic). PreparePage shows the stored options, CommitChanges saves them,
    /// RestoreDefaults resets the control.
    /// </summary>
    public class OptConvertToCreateSet : OptionsPage {
        CheckBox chkCreateWithBlock;

        public OptConvertToCreateSet() {
            chkCreateWithBlock = new CheckBox();
            chkCreateWithBlock.Text = "Create a With block (Visual Basic).";
            chkCreateWithBlock.AutoSize = true;
            chkCreateWithBlock.Location = new System.Drawing.Point(8, 8);
            Controls.Add(chkCreateWithBlock);
            PreparePage += OptConvertToCreateSet_PreparePage;
            CommitChanges += OptConvertToCreateSet_CommitChanges;
            RestoreDefaults += OptConvertToCreateSet_RestoreDefaults;
        }
        public static string GetCategory() {
            return @"Editor\Refactoring";
        }
        public static string GetPageName() {
            return "Decompose Initializer";
        }
        public static DecoupledStorage Storage {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        public override string Category {
            get { return GetCategory(); }
        }
        public override string PageName {
            get { return GetPageName(); }
        }
        /// <summary>
        /// The storage is disposed once the options are read.
        /// </summary>
        public static ConvertToCreateSetOptions LoadOptions() {
            using (DecoupledStorage storage = Storage)
                return ConvertToCreateSetOptions.LoadFrom(storage);
        }
        void OptConvertToCreateSet_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            // The stored value, whatever the active language (CreateWithBlock reads false outside Basic).
            chkCreateWithBlock.Checked = ea.Storage.ReadBoolean("General", "CreateWithBlock", true);
        }
        void OptConvertToCreateSet_CommitChanges(object sender, CommitChangesEventArgs ea) {
            ConvertToCreateSetOptions options = ConvertToCreateSetOptions.Default;
            options.CreateWithBlock = chkCreateWithBlock.Checked;
            options.Save(ea.Storage);
        }
        void OptConvertToCreateSet_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            chkCreateWithBlock.Checked = true;
        }
    }
}
