/*
 * Edits how many typed characters trigger Intellassist, as three global defaults (code, strings,
 * comments) plus per-extension overrides. The PreparePage handler loads the defaults into spinners
 * and builds one ActivationItem per Intellassist extension. Selecting an item copies its counts
 * into the override spinners, and edits there are written back into that item. The CommitChanges
 * handler saves the defaults under the "Defaults" section and each item's counts under its
 * extension name. An override value of 0 shows a label with the current default instead.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace DX_IntellassistEngine
{
    [UserLevel(UserLevel.NewUser)]
    public class OptIntellassistActivation : OptionsPage
    {
        public OptIntellassistActivation()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        #region Property statics.

        /// <summary>
        /// Format for the override-row default labels; {0} receives a default spinner's decimal
        /// Value, so a value of 3 yields "(default -- 3)".
        /// </summary>
        private const string STR_DefaultActivationLength = "(default -- {0})";
        /// <summary>
        /// Storage section for the three global counts; per-extension counts use the extension name
        /// as the section, with the same three keys.
        /// </summary>
        private const string STR_Defaults = "Defaults";

        #endregion

        #region Component Designer generated controls and methods.

        /// <summary>
        /// The three default spinners are limited to 1..100, and each raises DefaultValueChanging
        /// so the visible default labels track them.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnActivateLengthInCode;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnActivateLengthInComments;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnActivateLengthInStrings;
        private Label lblInCode;
        private Label lblInComments;
        private Label lblInStrings;
        private Label lblNumCharsInstructions;
        private Label label4;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstIntellassist;
        /// <summary>
        /// The override spinners start at 0 with a maximum of 100; a value of 0 is what makes the
        /// matching "(default ...)" label visible.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnInCode;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnInComments;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnInStrings;
        private Label lblInCodeDefault;
        private Label lblInStringsDefault;
        private Label lblInCommentsDefault;
        private Label lblInCodeOverride;
        private Label lblInCommentsOverride;
        private Label lblInStringsOverride;
        private Label lblDescriptionTitle;
        private Label lblDescription;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Builds the controls and wires the list, spinner and page events; the constructor calls
        /// it before any handler can run, because every handler reads these fields.
        /// </summary>
        private void InitializeComponent()
        {
            this.spnActivateLengthInCode = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.spnActivateLengthInComments = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.spnActivateLengthInStrings = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblInCode = new System.Windows.Forms.Label();
            this.lblInComments = new System.Windows.Forms.Label();
            this.lblInStrings = new System.Windows.Forms.Label();
            this.lblNumCharsInstructions = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.spnInCode = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.spnInComments = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.spnInStrings = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblInCodeOverride = new System.Windows.Forms.Label();
            this.lblInCommentsOverride = new System.Windows.Forms.Label();
            this.lblInStringsOverride = new System.Windows.Forms.Label();
            this.lstIntellassist = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            this.lblInCodeDefault = new System.Windows.Forms.Label();
            this.lblInStringsDefault = new System.Windows.Forms.Label();
            this.lblInCommentsDefault = new System.Windows.Forms.Label();
            this.lblDescriptionTitle = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInComments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInStrings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInComments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInStrings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // spnActivateLengthInCode
            // 
            this.spnActivateLengthInCode.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInCode.Location = new System.Drawing.Point(120, 32);
            this.spnActivateLengthInCode.Name = "spnActivateLengthInCode";
            this.spnActivateLengthInCode.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnActivateLengthInCode.Properties.IsFloatValue = false;
            this.spnActivateLengthInCode.Properties.Mask.EditMask = "n0";
            this.spnActivateLengthInCode.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnActivateLengthInCode.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInCode.Size = new System.Drawing.Size(60, 20);
            this.spnActivateLengthInCode.TabIndex = 2;
            this.spnActivateLengthInCode.EditValueChanged += new System.EventHandler(this.DefaultValueChanging);
            // 
            // spnActivateLengthInComments
            // 
            this.spnActivateLengthInComments.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInComments.Location = new System.Drawing.Point(120, 80);
            this.spnActivateLengthInComments.Name = "spnActivateLengthInComments";
            this.spnActivateLengthInComments.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnActivateLengthInComments.Properties.IsFloatValue = false;
            this.spnActivateLengthInComments.Properties.Mask.EditMask = "n0";
            this.spnActivateLengthInComments.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnActivateLengthInComments.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInComments.Size = new System.Drawing.Size(60, 20);
            this.spnActivateLengthInComments.TabIndex = 6;
            this.spnActivateLengthInComments.EditValueChanged += new System.EventHandler(this.DefaultValueChanging);
            // 
            // spnActivateLengthInStrings
            // 
            this.spnActivateLengthInStrings.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInStrings.Location = new System.Drawing.Point(120, 56);
            this.spnActivateLengthInStrings.Name = "spnActivateLengthInStrings";
            this.spnActivateLengthInStrings.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnActivateLengthInStrings.Properties.IsFloatValue = false;
            this.spnActivateLengthInStrings.Properties.Mask.EditMask = "n0";
            this.spnActivateLengthInStrings.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnActivateLengthInStrings.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInStrings.Size = new System.Drawing.Size(60, 20);
            this.spnActivateLengthInStrings.TabIndex = 4;
            this.spnActivateLengthInStrings.EditValueChanged += new System.EventHandler(this.DefaultValueChanging);
            // 
            // lblInCode
            // 
            this.lblInCode.AutoSize = true;
            this.lblInCode.Location = new System.Drawing.Point(16, 32);
            this.lblInCode.Name = "lblInCode";
            this.lblInCode.Size = new System.Drawing.Size(47, 16);
            this.lblInCode.TabIndex = 1;
            this.lblInCode.Text = "In Co&de:";
            // 
            // lblInComments
            // 
            this.lblInComments.AutoSize = true;
            this.lblInComments.Location = new System.Drawing.Point(16, 80);
            this.lblInComments.Name = "lblInComments";
            this.lblInComments.Size = new System.Drawing.Size(75, 16);
            this.lblInComments.TabIndex = 5;
            this.lblInComments.Text = "In &Comments:";
            // 
            // lblInStrings
            // 
            this.lblInStrings.AutoSize = true;
            this.lblInStrings.Location = new System.Drawing.Point(16, 56);
            this.lblInStrings.Name = "lblInStrings";
            this.lblInStrings.Size = new System.Drawing.Size(55, 16);
            this.lblInStrings.TabIndex = 3;
            this.lblInStrings.Text = "In &Strings:";
            // 
            // lblNumCharsInstructions
            // 
            this.lblNumCharsInstructions.Location = new System.Drawing.Point(8, 8);
            this.lblNumCharsInstructions.Name = "lblNumCharsInstructions";
            this.lblNumCharsInstructions.Size = new System.Drawing.Size(476, 16);
            this.lblNumCharsInstructions.TabIndex = 0;
            this.lblNumCharsInstructions.Text = "Default number of characters to match before Intellassist activates:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 120);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(476, 16);
            this.label4.TabIndex = 7;
            this.label4.Text = "Individual activation overrides for installed Intellassist plug-ins:";
            // 
            // spnInCode
            // 
            this.spnInCode.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spnInCode.Location = new System.Drawing.Point(360, 147);
            this.spnInCode.Name = "spnInCode";
            this.spnInCode.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnInCode.Properties.IsFloatValue = false;
            this.spnInCode.Properties.Mask.EditMask = "n0";
            this.spnInCode.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnInCode.Size = new System.Drawing.Size(60, 20);
            this.spnInCode.TabIndex = 10;
            this.spnInCode.EditValueChanged += new System.EventHandler(this.OverrideSettingChanged);
            // 
            // spnInComments
            // 
            this.spnInComments.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spnInComments.Location = new System.Drawing.Point(360, 195);
            this.spnInComments.Name = "spnInComments";
            this.spnInComments.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnInComments.Properties.IsFloatValue = false;
            this.spnInComments.Properties.Mask.EditMask = "n0";
            this.spnInComments.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnInComments.Size = new System.Drawing.Size(60, 20);
            this.spnInComments.TabIndex = 16;
            this.spnInComments.EditValueChanged += new System.EventHandler(this.OverrideSettingChanged);
            // 
            // spnInStrings
            // 
            this.spnInStrings.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spnInStrings.Location = new System.Drawing.Point(360, 171);
            this.spnInStrings.Name = "spnInStrings";
            this.spnInStrings.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnInStrings.Properties.IsFloatValue = false;
            this.spnInStrings.Properties.Mask.EditMask = "n0";
            this.spnInStrings.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnInStrings.Size = new System.Drawing.Size(60, 20);
            this.spnInStrings.TabIndex = 13;
            this.spnInStrings.EditValueChanged += new System.EventHandler(this.OverrideSettingChanged);
            // 
            // lblInCodeOverride
            // 
            this.lblInCodeOverride.AutoSize = true;
            this.lblInCodeOverride.Enabled = false;
            this.lblInCodeOverride.Location = new System.Drawing.Point(256, 149);
            this.lblInCodeOverride.Name = "lblInCodeOverride";
            this.lblInCodeOverride.Size = new System.Drawing.Size(47, 16);
            this.lblInCodeOverride.TabIndex = 9;
            this.lblInCodeOverride.Text = "In Co&de:";
            // 
            // lblInCommentsOverride
            // 
            this.lblInCommentsOverride.AutoSize = true;
            this.lblInCommentsOverride.Enabled = false;
            this.lblInCommentsOverride.Location = new System.Drawing.Point(256, 197);
            this.lblInCommentsOverride.Name = "lblInCommentsOverride";
            this.lblInCommentsOverride.Size = new System.Drawing.Size(75, 16);
            this.lblInCommentsOverride.TabIndex = 15;
            this.lblInCommentsOverride.Text = "In &Comments:";
            // 
            // lblInStringsOverride
            // 
            this.lblInStringsOverride.AutoSize = true;
            this.lblInStringsOverride.Enabled = false;
            this.lblInStringsOverride.Location = new System.Drawing.Point(256, 173);
            this.lblInStringsOverride.Name = "lblInStringsOverride";
            this.lblInStringsOverride.Size = new System.Drawing.Size(55, 16);
            this.lblInStringsOverride.TabIndex = 12;
            this.lblInStringsOverride.Text = "In &Strings:";
            // 
            // lstIntellassist
            // 
            this.lstIntellassist.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstIntellassist.Location = new System.Drawing.Point(10, 145);
            this.lstIntellassist.Name = "lstIntellassist";
            this.lstIntellassist.Size = new System.Drawing.Size(228, 316);
            this.lstIntellassist.TabIndex = 8;
            this.lstIntellassist.SelectedIndexChanged += new System.EventHandler(this.lstIntellassist_SelectedIndexChanged);
            // 
            // lblInCodeDefault
            // 
            this.lblInCodeDefault.AutoSize = true;
            this.lblInCodeDefault.Enabled = false;
            this.lblInCodeDefault.Location = new System.Drawing.Point(440, 149);
            this.lblInCodeDefault.Name = "lblInCodeDefault";
            this.lblInCodeDefault.Size = new System.Drawing.Size(46, 16);
            this.lblInCodeDefault.TabIndex = 11;
            this.lblInCodeDefault.Text = "(default)";
            // 
            // lblInStringsDefault
            // 
            this.lblInStringsDefault.AutoSize = true;
            this.lblInStringsDefault.Enabled = false;
            this.lblInStringsDefault.Location = new System.Drawing.Point(440, 173);
            this.lblInStringsDefault.Name = "lblInStringsDefault";
            this.lblInStringsDefault.Size = new System.Drawing.Size(46, 16);
            this.lblInStringsDefault.TabIndex = 14;
            this.lblInStringsDefault.Text = "(default)";
            // 
            // lblInCommentsDefault
            // 
            this.lblInCommentsDefault.AutoSize = true;
            this.lblInCommentsDefault.Enabled = false;
            this.lblInCommentsDefault.Location = new System.Drawing.Point(440, 197);
            this.lblInCommentsDefault.Name = "lblInCommentsDefault";
            this.lblInCommentsDefault.Size = new System.Drawing.Size(46, 16);
            this.lblInCommentsDefault.TabIndex = 17;
            this.lblInCommentsDefault.Text = "(default)";
            // 
            // lblDescriptionTitle
            // 
            this.lblDescriptionTitle.AutoSize = true;
            this.lblDescriptionTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescriptionTitle.Location = new System.Drawing.Point(256, 234);
            this.lblDescriptionTitle.Name = "lblDescriptionTitle";
            this.lblDescriptionTitle.Size = new System.Drawing.Size(63, 16);
            this.lblDescriptionTitle.TabIndex = 18;
            this.lblDescriptionTitle.Text = "Description";
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblDescription.Location = new System.Drawing.Point(256, 255);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(253, 205);
            this.lblDescription.TabIndex = 19;
            this.lblDescription.Text = "Select an extension from the list to change its activation settings and to see a " +
    "description here.";
            // 
            // OptIntellassistActivation
            // 
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblDescriptionTitle);
            this.Controls.Add(this.lblInCommentsDefault);
            this.Controls.Add(this.lblInStringsDefault);
            this.Controls.Add(this.lblInCodeDefault);
            this.Controls.Add(this.lstIntellassist);
            this.Controls.Add(this.spnInCode);
            this.Controls.Add(this.spnInComments);
            this.Controls.Add(this.spnInStrings);
            this.Controls.Add(this.lblInCodeOverride);
            this.Controls.Add(this.lblInCommentsOverride);
            this.Controls.Add(this.lblInStringsOverride);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.spnActivateLengthInCode);
            this.Controls.Add(this.spnActivateLengthInComments);
            this.Controls.Add(this.spnActivateLengthInStrings);
            this.Controls.Add(this.lblInCode);
            this.Controls.Add(this.lblInComments);
            this.Controls.Add(this.lblInStrings);
            this.Controls.Add(this.lblNumCharsInstructions);
            this.Name = "OptIntellassistActivation";
            this.Title = "Intellassist Activation";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptIntellassistActivation_PreparePage);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptIntellassistActivation_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInComments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInStrings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInComments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInStrings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Frees only the designer container; the controls were added to Controls and are left
            // to base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Options storage.

        /// <summary>
        /// Category and page name together key the storage returned by Storage, so changing either
        /// string changes where settings are read and written.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Auto Complete\Intellassist";
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public static string GetPageName()
        {
            return "Activation";
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }
        /// <summary>
        /// Returns the user level registered for this page type in the options system.
        /// </summary>
        public static UserLevel GetLevel()
        {
            return SolriNex.Options.GetLevel(typeof(OptIntellassistActivation));
        }

        /// <summary>
        /// Static so other code can read saved activation values without an instance of this page.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        #endregion

        #region PreparePage/CommitChages event handlers.

        /// <summary>
        /// Each value falls back in layers: the IntellassistSettings constant for defaults, or
        /// GetActivationCharCount for an extension, replaced by the stored value when one exists.
        /// </summary>
        private void OptIntellassistActivation_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            spnActivateLengthInCode.Value = (decimal)ea.Storage.ReadInt32(STR_Defaults, "InCode", IntellassistSettings.DEFAULT_ActivateLengthInCode);
            spnActivateLengthInStrings.Value = (decimal)ea.Storage.ReadInt32(STR_Defaults, "InStrings", IntellassistSettings.DEFAULT_ActivateLengthInStrings);
            spnActivateLengthInComments.Value = (decimal)ea.Storage.ReadInt32(STR_Defaults, "InComments", IntellassistSettings.DEFAULT_ActivateLengthInComments);

            // Entries registered under "Intellassist" that are not IntellassistExtension are
            // skipped and get no list item.
            foreach (PlugInExtension extension in SolriNex.PlugInExtensions["Intellassist"])
            {
                IntellassistExtension intellassist = extension as IntellassistExtension;
                if (intellassist == null)
                    continue;
                int defaultCodeValue = IntellassistSettings.GetActivationCharCount(ActivationType.InCode, intellassist);
                int defaultStringsValue = IntellassistSettings.GetActivationCharCount(ActivationType.InString, intellassist);
                int defaultCommentsValue = IntellassistSettings.GetActivationCharCount(ActivationType.InComment, intellassist);
                // The stored value, keyed by the extension name, replaces the computed count.
                defaultCodeValue = ea.Storage.ReadInt32(intellassist.ExtensionName, "InCode", defaultCodeValue);
                defaultStringsValue = ea.Storage.ReadInt32(intellassist.ExtensionName, "InStrings", defaultStringsValue);
                defaultCommentsValue = ea.Storage.ReadInt32(intellassist.ExtensionName, "InComments", defaultCommentsValue);

                lstIntellassist.Items.Add(new ActivationItem(intellassist.ExtensionName, intellassist.DisplayName, intellassist.Description, defaultCodeValue, defaultStringsValue, defaultCommentsValue));
            }

            // Visibility is set first because UpdateDefaultLabels writes text only into labels
            // that are already visible.
            SetSpinDefaultLabelVisibility();
            UpdateDefaultLabels();
        }

        /// <summary>
        /// Writes every list item, not just edited ones, so each extension's current counts are
        /// stored on every commit; spinner decimals are cast to int.
        /// </summary>
        private void OptIntellassistActivation_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            ea.Storage.WriteInt32(STR_Defaults, "InCode", (int)spnActivateLengthInCode.Value);
            ea.Storage.WriteInt32(STR_Defaults, "InStrings", (int)spnActivateLengthInStrings.Value);
            ea.Storage.WriteInt32(STR_Defaults, "InComments", (int)spnActivateLengthInComments.Value);
            foreach (ActivationItem activationItem in lstIntellassist.Items)
            {
                ea.Storage.WriteInt32(activationItem.ExtensionName, "InCode", activationItem.CodeActivationCount);
                ea.Storage.WriteInt32(activationItem.ExtensionName, "InStrings", activationItem.StringActivationCount);
                ea.Storage.WriteInt32(activationItem.ExtensionName, "InComments", activationItem.CommentActivationCount);
            }
        }
        #endregion

        #region Defaults handling.

        /// <summary>
        /// Hidden labels are skipped and keep whatever text they last had.
        /// </summary>
        private void UpdateDefaultLabels()
        {
            if (lblInCodeDefault.Visible)
                lblInCodeDefault.Text = string.Format(STR_DefaultActivationLength, spnActivateLengthInCode.Value);
            if (lblInStringsDefault.Visible)
                lblInStringsDefault.Text = string.Format(STR_DefaultActivationLength, spnActivateLengthInStrings.Value);
            if (lblInCommentsDefault.Visible)
                lblInCommentsDefault.Text = string.Format(STR_DefaultActivationLength, spnActivateLengthInComments.Value);
        }

        /// <summary>
        /// A label is shown only while its override spinner reads exactly 0.
        /// </summary>
        public void SetSpinDefaultLabelVisibility()
        {
            lblInCodeDefault.Visible = spnInCode.Value == 0;
            lblInStringsDefault.Visible = spnInStrings.Value == 0;
            lblInCommentsDefault.Visible = spnInComments.Value == 0;
        }
        #endregion

        #region Override controls and event handlers.

        /// <summary>
        /// Toggles the override labels and spinners together; the default labels are not touched
        /// here.
        /// </summary>
        protected void EnableOverrideControls(bool shouldEnable)
        {
            lblInCodeOverride.Enabled = shouldEnable;
            lblInStringsOverride.Enabled = shouldEnable;
            lblInCommentsOverride.Enabled = shouldEnable;
            spnInComments.Enabled = shouldEnable;
            spnInCode.Enabled = shouldEnable;
            spnInStrings.Enabled = shouldEnable;
        }

        /// <summary>
        /// Returns null for any out-of-range index, including -1 when the list has no selection.
        /// </summary>
        private ActivationItem GetActivationItem(int index)
        {
            if ((index < 0) || (index >= lstIntellassist.Items.Count))
                return null;
            return (ActivationItem)lstIntellassist.Items[index];
        }

        /// <summary>
        /// Linear scan that returns the first item whose ExtensionName matches exactly, or null if
        /// none does.
        /// </summary>
        private ActivationItem GetActivationItem(string extensionName)
        {
            for (int i = 0; i < lstIntellassist.Items.Count; i++)
            {
                ActivationItem activationItem = (ActivationItem)lstIntellassist.Items[i];
                if (activationItem.ExtensionName == extensionName)
                    return activationItem;
            }
            return null;
        }
	
        private ActivationItem GetActivationItem()
        {
            return GetActivationItem(lstIntellassist.SelectedIndex);
        }

        /// <summary>
        /// When the selection is cleared, the override controls and description keep showing the
        /// last selected item.
        /// </summary>
        private void lstIntellassist_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ActivationItem activationItem = GetActivationItem();
            if (activationItem == null)
                return;
            SetActivationItemUI(activationItem);
        }
        /// <summary>
        /// A null item disables the override controls and stops there, leaving their values and the
        /// description unchanged.
        /// </summary>
        public void SetActivationItemUI(ActivationItem activationItem)
        {
            bool shouldEnable = activationItem != null;
            EnableOverrideControls(shouldEnable);
            if (!shouldEnable)
                return;
            // Each Value assignment fires OverrideSettingChanged. Without this flag, setting
            // Comments to 5 would immediately write the spinners' stale Code and Strings values
            // into the same item before they were loaded.
            _UpdatingInternally = true;
            try
            {
                spnInComments.Value = activationItem.CommentActivationCount;
                spnInCode.Value = activationItem.CodeActivationCount;
                spnInStrings.Value = activationItem.StringActivationCount;
                lblDescriptionTitle.Text = activationItem.DisplayName;
                lblDescription.Text = activationItem.Description;
            }
            finally
            {
                // The finally block resets the flag even if an assignment throws, so later user
                // edits are not silently ignored.
                _UpdatingInternally = false;
            }
            SetSpinDefaultLabelVisibility();
        }
		
        /// <summary>
        /// True only while SetActivationItemUI loads spinner values; OverrideSettingChanged reads
        /// it.
        /// </summary>
        private bool _UpdatingInternally;
        /// <summary>
        /// Copies all three override spinners into the selected item, not only the one that
        /// changed; label visibility is refreshed before the null check, so it updates even with no
        /// selection.
        /// </summary>
        private void OverrideSettingChanged(object sender, System.EventArgs e)
        {
            if (_UpdatingInternally)
                return;
            SetSpinDefaultLabelVisibility();
            ActivationItem activationItem = GetActivationItem();
            if (activationItem == null)
                return;
            activationItem.CommentActivationCount = (int)spnInComments.Value;
            activationItem.CodeActivationCount = (int)spnInCode.Value;
            activationItem.StringActivationCount = (int)spnInStrings.Value;
        }

        /// <summary>
        /// Any default spinner change rewrites all three visible default labels.
        /// </summary>
        private void DefaultValueChanging(object sender, System.EventArgs e)
        {
            UpdateDefaultLabels();
        }
        #endregion

        /// <summary>
        /// Backing field for Settings, created on first access and then reused for the life of the
        /// page.
        /// </summary>
        private IntellassistSettings _Settings;
        private IntellassistSettings Settings
		{
			get
			{
                if (_Settings == null)
                    _Settings = new IntellassistSettings();
				return _Settings;
			}
		}

    }
}
