/*
 * Lets the user choose how broken-apart parameters/arguments are aligned, whether the first one is
 * indented, and how many are required. Settings are stored under the page's category and page
 * name. The PreparePage, CommitChanges and RestoreDefaults handlers, hooked up in
 * InitializeComponent, move a SplitCallParametersOptions object between that storage and the
 * controls. The two alignment radios call UpdateUI on every change, so the indent-first box stays
 * usable only while declaration alignment is selected. The public static LoadOptions lets other
 * code read the saved settings without creating the page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;

namespace Refactor_SplitCallParameters
{
    public class OptSplitCallParameters : OptionsPage
    {
        /// <summary>
        /// Designer container; Dispose releases it only when it was actually created.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// cbAlignParam and cbAlignMethod share radio group 0, which is why TransferOptionsToUI
        /// only ever sets one of them to true; cbAlignMethod starts checked.
        /// </summary>
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbAlignParam;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbAlignMethod;
        System.Windows.Forms.Label label2;
        /// <summary>
        /// Limited to 2..99 with a starting value of 2, so GetOptionsFromUI always reads a count
        /// within that range.
        /// </summary>
        DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinCount;
        DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIndentFirst;
        System.Windows.Forms.Label label1;

        public OptSplitCallParameters()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return @"Editor\Refactoring";
        }

        public static string GetPageName()
        {
            return "Break Apart Parameters/Arguments";
        }

        /// <summary>
        /// Each get opens a storage object for this page's category and page name; LoadOptions()
        /// wraps it in using so it is disposed after reading.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        #region Base class member overrides
        /// <summary>
        /// Returns the same strings as the static helpers, so the host page and the static Storage
        /// property address the same settings.
        /// </summary>
        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbAlignParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cbAlignMethod = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.spinCount = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.chkIndentFirst = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAlignParam.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAlignMethod.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIndentFirst.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // cbAlignParam
            // 
            this.cbAlignParam.Location = new System.Drawing.Point(24, 89);
            this.cbAlignParam.Name = "cbAlignParam";
            this.cbAlignParam.Properties.Caption = "With first parameter/argument";
            this.cbAlignParam.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.cbAlignParam.Properties.RadioGroupIndex = 0;
            this.cbAlignParam.Size = new System.Drawing.Size(504, 18);
            this.cbAlignParam.TabIndex = 3;
            this.cbAlignParam.TabStop = false;
            this.cbAlignParam.CheckedChanged += new System.EventHandler(this.cbAlignParam_CheckedChanged);
            // 
            // cbAlignMethod
            // 
            this.cbAlignMethod.EditValue = true;
            this.cbAlignMethod.Location = new System.Drawing.Point(24, 32);
            this.cbAlignMethod.Name = "cbAlignMethod";
            this.cbAlignMethod.Properties.Caption = "With declaration +1 indent";
            this.cbAlignMethod.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.cbAlignMethod.Properties.RadioGroupIndex = 0;
            this.cbAlignMethod.Size = new System.Drawing.Size(504, 18);
            this.cbAlignMethod.TabIndex = 1;
            this.cbAlignMethod.CheckedChanged += new System.EventHandler(this.cbAlignMethod_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(520, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Align subsequent parameters/arguments:";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(8, 121);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(480, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "Required number of parameters/arguments:";
            // 
            // spinCount
            // 
            this.spinCount.EditValue = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.spinCount.Location = new System.Drawing.Point(251, 118);
            this.spinCount.Name = "spinCount";
            this.spinCount.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spinCount.Properties.MaxValue = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.spinCount.Properties.MinValue = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.spinCount.Size = new System.Drawing.Size(65, 22);
            this.spinCount.TabIndex = 4;
            // 
            // chkIndentFirst
            // 
            this.chkIndentFirst.Location = new System.Drawing.Point(43, 56);
            this.chkIndentFirst.Name = "chkIndentFirst";
            this.chkIndentFirst.Properties.Caption = "Indent first parameter/argument";
            this.chkIndentFirst.Size = new System.Drawing.Size(367, 18);
            this.chkIndentFirst.TabIndex = 2;
            // 
            // OptSplitCallParameters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkIndentFirst);
            this.Controls.Add(this.spinCount);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbAlignParam);
            this.Controls.Add(this.cbAlignMethod);
            this.Controls.Add(this.label1);
            this.Name = "OptSplitCallParameters";
            this.PreparePage += OptSplitCallParameters_PreparePage;
            this.RestoreDefaults += OptSplitCallParameters_RestoreDefaults;
            this.CommitChanges += OptSplitCallParameters_CommitChanges;
            ((System.ComponentModel.ISupportInitialize)(this.cbAlignParam.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAlignMethod.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIndentFirst.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Option Page Logic
        /// <summary>
        /// Setting a radio's Checked raises CheckedChanged and runs UpdateUI, which decides whether
        /// chkIndentFirst is enabled; any alignment other than WithMethod selects the parameter
        /// radio.
        /// </summary>
        private void TransferOptionsToUI(SplitCallParametersOptions options)
        {
            if (options == null) throw new ArgumentNullException("options");

            if (options.ParameterAlignment == ParameterAlignment.WithMethod)
                this.cbAlignMethod.Checked = true;
            else
                this.cbAlignParam.Checked = true;

            this.spinCount.Value = options.ParamsCount;
            this.chkIndentFirst.Checked = options.IndentFirst;
        }

        private SplitCallParametersOptions GetOptionsFromUI()
        {
            var options = new SplitCallParametersOptions();

            if (cbAlignMethod.Checked)
                options.ParameterAlignment = ParameterAlignment.WithMethod;
            else
                options.ParameterAlignment = ParameterAlignment.WithParam;

            // The spin editor holds a decimal; the cast is exact because the editor only allows
            // whole values from 2 to 99.
            options.ParamsCount = (int)spinCount.Value;
            options.IndentFirst = chkIndentFirst.Checked;

            return options;
        }

        /// <summary>
        /// Throws on null storage rather than returning defaults; reading is delegated to
        /// SplitCallParametersOptions.LoadFrom.
        /// </summary>
        private static SplitCallParametersOptions LoadOptions(DecoupledStorage storage)
        {
            if (storage == null) throw new ArgumentNullException("storage");

            return SplitCallParametersOptions.LoadFrom(storage);
        }

        /// <summary>
        /// Opens the page storage, reads the options and disposes the storage before returning.
        /// </summary>
        public static SplitCallParametersOptions LoadOptions()
        {
            using (var storage = OptSplitCallParameters.Storage)
                return LoadOptions(storage);
        }
        #endregion
        #region Event Handlers

        #region Button Handlers
        /// <summary>
        /// Writes the current control state into the storage supplied with the event.
        /// </summary>
        private void OptSplitCallParameters_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            GetOptionsFromUI().Save(ea.Storage);
        }

        /// <summary>
        /// Fills the controls from the stored values each time the page is prepared.
        /// </summary>
        private void OptSplitCallParameters_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            SplitCallParametersOptions options = LoadOptions(ea.Storage);
            TransferOptionsToUI(options);
        }

        /// <summary>
        /// Only resets the controls; the stored values change when a later commit saves them.
        /// </summary>
        private void OptSplitCallParameters_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            TransferOptionsToUI(SplitCallParametersOptions.Default);
        }
        #endregion

        #region Veto Change Handlers
        private void cbAlignParam_CheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateUI();
        }

        private void cbAlignMethod_CheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateUI();
        }
        #endregion

        #region UI Update Handlers
        /// <summary>
        /// Indenting the first item applies only to declaration alignment; with parameter alignment
        /// the box is disabled and cleared, so GetOptionsFromUI then saves IndentFirst as false.
        /// </summary>
        void UpdateUI()
        {
            if (this.cbAlignMethod.Checked)
                this.chkIndentFirst.Enabled = true;
            else
            {
                this.chkIndentFirst.Enabled = false;
                this.chkIndentFirst.Checked = false;
            }
        }

        private void chkIndentFirst_CheckedChanged(object sender, System.EventArgs e)
        {

        }
        #endregion


        #endregion //  Event Handlers
    }
}
