/*
 * Shows the shortcut hints stored as suppressed, plus a master Enabled checkbox, as an options
 * page. PreparePage reads the key names under Suppress into the list, each checked. It also reads
 * the Enabled flag from Settings, which defaults to true. CommitChanges writes the flag back,
 * deletes every Suppress key and then writes one entry per still-checked item, so clearing an
 * item's checkbox un-suppresses that hint. Toggling the checkbox greys or restores the label and
 * list through EnableShortcuts.
 */
using DevExpress.SolriNex.Core;
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace TelraTia {

   [UserLevel(UserLevel.NewUser)]
   public class OptShortcutHints : OptionsPage {

      /// <summary>
      /// Serves as both the checkbox caption and the value name under the Settings section.
      /// </summary>
      const string REG_Enabled = "Enabled";
      const string REG_Settings = "Settings";
      /// <summary>
      /// Section whose key names are the suppressed hints; only the names are read back, not the
      /// stored values.
      /// </summary>
      const string REG_Suppress = "Suppress";
      CheckEdit chkEnabled;
      CheckedListBoxControl lstShortcutHints;
      Label lblInstructions;
      private System.ComponentModel.Container components;

      public OptShortcutHints() {
         // This call is required by the Windows.Forms Designer.
         InitializeComponent();
      }
      protected override void Initialize() {
         base.Initialize();
      }
      public static string GetCategory() {
         return "Hinting";
      }
      public static string GetPageName() {
         return "Shortcut Hints";
      }
      public static UserLevel GetLevel() {
         return SolriNex.Options.GetLevel(typeof(OptShortcutHints));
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
      private void InitializeComponent() {
         this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
         this.lstShortcutHints = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl();
         this.lblInstructions = new System.Windows.Forms.Label();

         ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         this.SuspendLayout();

         // chkEnabled
         this.chkEnabled.Location = new System.Drawing.Point(4, 4);
         this.chkEnabled.Name = "chkEnabled";
         this.chkEnabled.Properties.Caption = REG_Enabled;
         this.chkEnabled.Size = new System.Drawing.Size(75, 18);
         this.chkEnabled.TabIndex = 0;
         this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);

         // lstShortcutHints
         this.lstShortcutHints.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
         this.lstShortcutHints.Location = new System.Drawing.Point(20, 84);
         this.lstShortcutHints.Name = "lstShortcutHints";
         this.lstShortcutHints.Size = new System.Drawing.Size(266, 379);
         this.lstShortcutHints.TabIndex = 2;

         // lblInstructions
         this.lblInstructions.Location = new System.Drawing.Point(20, 34);
         this.lblInstructions.Name = "lblInstructions";
         this.lblInstructions.Size = new System.Drawing.Size(267, 44);
         this.lblInstructions.TabIndex = 1;
         this.lblInstructions.Text = "The following shortcut hints are suppressed. To restore the appearance of a shortc" +
       "ut hint, clear the associated checkbox.";

         // OptShortcutHints
         this.Controls.Add(this.lblInstructions);
         this.Controls.Add(this.lstShortcutHints);
         this.Controls.Add(this.chkEnabled);
         this.Name = "OptShortcutHints";
         this.Title = "Shortcut Hints";
         this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptShortcutHints_RestoreDefaults);
         this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptShortcutHints_PreparePage);
         this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptShortcutHints_CommitChanges);

         ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
         this.ResumeLayout(false);
      }
      protected override void Dispose(bool disposing) {
         if (disposing){
            if (components != null){
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }
      public void EnableShortcuts(bool shouldEnable) {
         lblInstructions.Enabled = shouldEnable;
         lstShortcutHints.Enabled = shouldEnable;
      }
      private void chkEnabled_CheckedChanged(object sender, System.EventArgs e) {
         EnableShortcuts(chkEnabled.Checked);
      }
      private void OptShortcutHints_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea) {
         // Clearing first keeps a repeated prepare from adding duplicate items.
         lstShortcutHints.Items.Clear();
         string[] Keys = ea.Storage.GetKeys(REG_Suppress);
         foreach (string key in Keys) {
            lstShortcutHints.Items.Add(key, CheckState.Checked);
         }
         chkEnabled.Checked = ea.Storage.ReadBoolean(REG_Settings, REG_Enabled, true);
         // Called explicitly because assigning an unchanged Checked value may not raise
         // CheckedChanged, which would leave the controls' enabled state stale.
         EnableShortcuts(chkEnabled.Checked);
      }
      private void OptShortcutHints_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea) {
         ea.Storage.WriteBoolean(REG_Settings, REG_Enabled, chkEnabled.Checked);
         // Removing all old keys first means unchecked hints drop out; for example, stored A and B
         // with B cleared leaves only A.
         string[] Keys = ea.Storage.GetKeys(REG_Suppress);
         foreach (string key in Keys) {
            ea.Storage.DeleteKey(REG_Suppress, key);
         }
         foreach (object item in lstShortcutHints.CheckedItems) {
            ea.Storage.WriteBoolean(REG_Suppress, item.ToString(), true);
         }
      }
      private void OptShortcutHints_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea) {
         chkEnabled.Checked = true;
         // Items stay in the list but unchecked, so a following commit removes every suppression.
         for (int i=0;i<lstShortcutHints.Items.Count;i++) {
            lstShortcutHints.SetItemCheckState(i, CheckState.Unchecked);
         }
      }
   }
}
