/*
 * Shows and saves the Extract Method refactoring settings as an options page under
 * Editor\Refactoring. When the host prepares the page, settings are loaded from the storage it
 * supplies and copied into the controls. On commit, the controls are read back into a new
 * ExtractMethodOptions and saved to that storage, while restore defaults copies
 * ExtractMethodOptions.Default into the controls. Check-box handlers enable or disable dependent
 * controls whenever their controlling box is toggled. The static LoadOptions lets other code read
 * the saved settings without creating the page.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;

namespace Refactor_Extractions {
	public class OptExtractMethod : OptionsPage {
		private System.ComponentModel.Container components = null;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkOneOutParam;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkMoreThanOneOutParam;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbFirstAssignOutParam;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbLastAssignOutParam;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbFirstOutParam;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbLastOutParam;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAllowReturns;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit edReturnFlag;
		private System.Windows.Forms.Label lblReturnFlag;
		private System.Windows.Forms.Label lblInsertCode;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbBefore;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAfter;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUsePicker;
		private System.Windows.Forms.Label lblMaxNameLength;
		private System.Windows.Forms.NumericUpDown nudMaxNameLength;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblNewLine;
		private System.Windows.Forms.ComboBox cmbNewLine;
		private System.Windows.Forms.Label lblA;
		private System.Windows.Forms.Label lblB;
		private System.Windows.Forms.Label lblC;
		private System.Windows.Forms.Label lblGenFunc;
		private System.Windows.Forms.Label lblOut;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblSelectTheOutParamToReturn;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIsStatic;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSmartPaste;

		public OptExtractMethod() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Initialize() {
			base.Initialize();
		}

		public static string GetCategory() {
			return @"Editor\Refactoring";
		}

		public static string GetPageName() {
			return "Extract Method";
		}

		/// <summary>
		/// Each get asks the options service for a new storage keyed by category and page name.
		/// LoadOptions disposes what it receives, so fetch a new one for every use.
		/// </summary>
		public static DecoupledStorage Storage {
			get { return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category {
			get { return GetCategory(); }
		}
		public override string PageName {
			get { return GetPageName(); }
		}
		#region InitializeComponent()
		/// <summary>
		/// The three placement radios share RadioGroupIndex 0 and the four return-param radios
		/// share RadioGroupIndex 2, so each set acts as one choice.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptExtractMethod));
			this.chkOneOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkMoreThanOneOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbFirstAssignOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbLastAssignOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbFirstOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbLastOutParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkAllowReturns = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.edReturnFlag = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
			this.lblReturnFlag = new System.Windows.Forms.Label();
			this.chkSmartPaste = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblInsertCode = new System.Windows.Forms.Label();
			this.rbBefore = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbAfter = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbUsePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblMaxNameLength = new System.Windows.Forms.Label();
			this.nudMaxNameLength = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.lblNewLine = new System.Windows.Forms.Label();
			this.cmbNewLine = new System.Windows.Forms.ComboBox();
			this.lblA = new System.Windows.Forms.Label();
			this.lblB = new System.Windows.Forms.Label();
			this.lblC = new System.Windows.Forms.Label();
			this.lblGenFunc = new System.Windows.Forms.Label();
			this.lblOut = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblSelectTheOutParamToReturn = new System.Windows.Forms.Label();
			this.chkIsStatic = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkOneOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkMoreThanOneOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbFirstAssignOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbLastAssignOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbFirstOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbLastOutParam.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAllowReturns.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edReturnFlag.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartPaste.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBefore.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbAfter.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxNameLength)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIsStatic.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkOneOutParam
			// 
			this.chkOneOutParam.Location = new System.Drawing.Point(18, 228);
			this.chkOneOutParam.Name = "chkOneOutParam";
			this.chkOneOutParam.Properties.Caption = @"When the extraction requires only one ""out"" parameter.";
			this.chkOneOutParam.Size = new System.Drawing.Size(452, 18);
			this.chkOneOutParam.TabIndex = 10;
			this.chkOneOutParam.TabStop = false;
			// 
			// chkMoreThanOneOutParam
			// 
			this.chkMoreThanOneOutParam.EditValue = (object)true;
			this.chkMoreThanOneOutParam.Location = new System.Drawing.Point(18, 248);
			this.chkMoreThanOneOutParam.Name = "chkMoreThanOneOutParam";
			this.chkMoreThanOneOutParam.Properties.Caption = @"When the extraction requires more than one ""out"" parameter.";
			this.chkMoreThanOneOutParam.Size = new System.Drawing.Size(452, 18);
			this.chkMoreThanOneOutParam.TabIndex = 11;
			this.chkMoreThanOneOutParam.CheckedChanged += new System.EventHandler(this.chkMoreThanOneOutParam_CheckedChanged);
			// 
			// rbFirstAssignOutParam
			// 
			this.rbFirstAssignOutParam.Location = new System.Drawing.Point(27, 284);
			this.rbFirstAssignOutParam.Name = "rbFirstAssignOutParam";
			this.rbFirstAssignOutParam.Properties.Caption = "The first out parameter receiving an assignment.";
			this.rbFirstAssignOutParam.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbFirstAssignOutParam.Properties.RadioGroupIndex = 2;
			this.rbFirstAssignOutParam.Size = new System.Drawing.Size(326, 18);
			this.rbFirstAssignOutParam.TabIndex = 13;
			this.rbFirstAssignOutParam.TabStop = false;
			// 
			// rbLastAssignOutParam
			// 
			this.rbLastAssignOutParam.EditValue = (object)true;
			this.rbLastAssignOutParam.Location = new System.Drawing.Point(27, 304);
			this.rbLastAssignOutParam.Name = "rbLastAssignOutParam";
			this.rbLastAssignOutParam.Properties.Caption = "The last out parameter receiving an assignment.";
			this.rbLastAssignOutParam.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbLastAssignOutParam.Properties.RadioGroupIndex = 2;
			this.rbLastAssignOutParam.Size = new System.Drawing.Size(328, 18);
			this.rbLastAssignOutParam.TabIndex = 14;
			// 
			// rbFirstOutParam
			// 
			this.rbFirstOutParam.Location = new System.Drawing.Point(27, 324);
			this.rbFirstOutParam.Name = "rbFirstOutParam";
			this.rbFirstOutParam.Properties.Caption = "The first out parameter declared.";
			this.rbFirstOutParam.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbFirstOutParam.Properties.RadioGroupIndex = 2;
			this.rbFirstOutParam.Size = new System.Drawing.Size(326, 18);
			this.rbFirstOutParam.TabIndex = 15;
			this.rbFirstOutParam.TabStop = false;
			// 
			// rbLastOutParam
			// 
			this.rbLastOutParam.Location = new System.Drawing.Point(27, 344);
			this.rbLastOutParam.Name = "rbLastOutParam";
			this.rbLastOutParam.Properties.Caption = "The last out parameter declared.";
			this.rbLastOutParam.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbLastOutParam.Properties.RadioGroupIndex = 2;
			this.rbLastOutParam.Size = new System.Drawing.Size(320, 18);
			this.rbLastOutParam.TabIndex = 16;
			this.rbLastOutParam.TabStop = false;
			// 
			// chkAllowReturns
			// 
			this.chkAllowReturns.Location = new System.Drawing.Point(8, 412);
			this.chkAllowReturns.Name = "chkAllowReturns";
			this.chkAllowReturns.Properties.Caption = "Extract method should be available even when the selection contains return"
				+ " statements.";
			this.chkAllowReturns.Size = new System.Drawing.Size(633, 18);
			this.chkAllowReturns.TabIndex = 22;
			this.chkAllowReturns.CheckedChanged += new System.EventHandler(this.chkAllowReturns_CheckedChanged);
			// 
			// edReturnFlag
			// 
			this.edReturnFlag.EditValue = "shouldReturn";
			this.edReturnFlag.Location = new System.Drawing.Point(286, 432);
			this.edReturnFlag.Name = "edReturnFlag";
			this.edReturnFlag.Size = new System.Drawing.Size(140, 22);
			this.edReturnFlag.TabIndex = 24;
			// 
			// lblReturnFlag
			// 
			this.lblReturnFlag.AutoSize = true;
			this.lblReturnFlag.Location = new System.Drawing.Point(28, 432);
			this.lblReturnFlag.Name = "lblReturnFlag";
			this.lblReturnFlag.Size = new System.Drawing.Size(209, 13);
			this.lblReturnFlag.TabIndex = 23;
			this.lblReturnFlag.Text = "Name of variable to hold Return flag value:";
			// 
			// chkSmartPaste
			// 
			this.chkSmartPaste.Location = new System.Drawing.Point(8, 456);
			this.chkSmartPaste.Name = "chkSmartPaste";
			this.chkSmartPaste.Properties.Caption = "Enable Extract Method Smart Paste.";
			this.chkSmartPaste.Size = new System.Drawing.Size(242, 18);
			this.chkSmartPaste.TabIndex = 25;
			this.chkSmartPaste.CheckedChanged += new System.EventHandler(this.chkSmartPaste_CheckedChanged);
			// 
			// lblInsertCode
			// 
			this.lblInsertCode.AutoSize = true;
			this.lblInsertCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblInsertCode.Location = new System.Drawing.Point(8, 4);
			this.lblInsertCode.Name = "lblInsertCode";
			this.lblInsertCode.Size = new System.Drawing.Size(121, 13);
			this.lblInsertCode.TabIndex = 0;
			this.lblInsertCode.Text = "Insert new methods:";
			// 
			// rbBefore
			// 
			this.rbBefore.Location = new System.Drawing.Point(24, 24);
			this.rbBefore.Name = "rbBefore";
			this.rbBefore.Properties.Caption = "Above the source method or property.";
			this.rbBefore.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbBefore.Properties.RadioGroupIndex = 0;
			this.rbBefore.Size = new System.Drawing.Size(340, 18);
			this.rbBefore.TabIndex = 1;
			this.rbBefore.TabStop = false;
			// 
			// rbAfter
			// 
			this.rbAfter.Location = new System.Drawing.Point(24, 43);
			this.rbAfter.Name = "rbAfter";
			this.rbAfter.Properties.Caption = "Below the source method or property.";
			this.rbAfter.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbAfter.Properties.RadioGroupIndex = 0;
			this.rbAfter.Size = new System.Drawing.Size(344, 18);
			this.rbAfter.TabIndex = 2;
			this.rbAfter.TabStop = false;
			// 
			// rbUsePicker
			// 
			this.rbUsePicker.EditValue = (object)true;
			this.rbUsePicker.Location = new System.Drawing.Point(24, 62);
			this.rbUsePicker.Name = "rbUsePicker";
			this.rbUsePicker.Properties.Caption = "At the location I choose with the target picker.";
			this.rbUsePicker.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbUsePicker.Properties.RadioGroupIndex = 0;
			this.rbUsePicker.Size = new System.Drawing.Size(384, 18);
			this.rbUsePicker.TabIndex = 3;
			// 
			// lblMaxNameLength
			// 
			this.lblMaxNameLength.AutoSize = true;
			this.lblMaxNameLength.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblMaxNameLength.Location = new System.Drawing.Point(8, 384);
			this.lblMaxNameLength.Name = "lblMaxNameLength";
			this.lblMaxNameLength.Size = new System.Drawing.Size(202, 13);
			this.lblMaxNameLength.TabIndex = 17;
			this.lblMaxNameLength.Text = "Limit comment suggested name to:";
			// 
			// nudMaxNameLength
			// 
			this.nudMaxNameLength.Location = new System.Drawing.Point(216, 380);
			this.nudMaxNameLength.Minimum = new decimal(new int[] {
																	  2,
																	  0,
																	  0,
																	  0});
			this.nudMaxNameLength.Name = "nudMaxNameLength";
			this.nudMaxNameLength.Size = new System.Drawing.Size(61, 20);
			this.nudMaxNameLength.TabIndex = 18;
			this.nudMaxNameLength.Value = new decimal(new int[] {
																	2,
																	0,
																	0,
																	0});
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(276, 384);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(22, 13);
			this.label1.TabIndex = 19;
			this.label1.Text = "ch.";
			// 
			// lblNewLine
			// 
			this.lblNewLine.AutoSize = true;
			this.lblNewLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblNewLine.Location = new System.Drawing.Point(308, 384);
			this.lblNewLine.Name = "lblNewLine";
			this.lblNewLine.Size = new System.Drawing.Size(99, 13);
			this.lblNewLine.TabIndex = 20;
			this.lblNewLine.Text = "Add line breaks:";
			// 
			// cmbNewLine
			// 
			this.cmbNewLine.Items.AddRange(new object[] {
															"None",
															"Before",
															"After",
															"BeforeAndAfter"});
			this.cmbNewLine.Location = new System.Drawing.Point(424, 380);
			this.cmbNewLine.Name = "cmbNewLine";
			this.cmbNewLine.Size = new System.Drawing.Size(114, 21);
			this.cmbNewLine.TabIndex = 21;
			// 
			// lblA
			// 
			this.lblA.AutoSize = true;
			this.lblA.Location = new System.Drawing.Point(23, 112);
			this.lblA.Name = "lblA";
			this.lblA.Size = new System.Drawing.Size(187, 13);
			this.lblA.TabIndex = 5;
			this.lblA.Text = "A. Uninitialized *before* the extraction,";
			// 
			// lblB
			// 
			this.lblB.AutoSize = true;
			this.lblB.Location = new System.Drawing.Point(23, 128);
			this.lblB.Name = "lblB";
			this.lblB.TabIndex = 6;
			this.lblB.Text = "B. Modified *inside* the extraction, and";
			this.lblB.Size = new System.Drawing.Size(189, 13);
			// 
			// lblC
			// 
			this.lblC.AutoSize = true;
			this.lblC.Location = new System.Drawing.Point(23, 148);
			this.lblC.Name = "lblC";
			this.lblC.Size = new System.Drawing.Size(178, 13);
			this.lblC.TabIndex = 7;
			this.lblC.Text = "C. Referenced *after* the extraction.";
			// 
			// lblGenFunc
			// 
			this.lblGenFunc.AutoSize = true;
			this.lblGenFunc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblGenFunc.Location = new System.Drawing.Point(8, 212);
			this.lblGenFunc.Name = "lblGenFunc";
			this.lblGenFunc.Size = new System.Drawing.Size(310, 13);
			this.lblGenFunc.TabIndex = 9;
			this.lblGenFunc.Text = "Generate functions instead of void procs (Sub in VB):";
			// 
			// lblOut
			// 
			this.lblOut.Location = new System.Drawing.Point(11, 84);
			this.lblOut.Name = "lblOut";
			this.lblOut.Size = new System.Drawing.Size(509, 29);
			this.lblOut.TabIndex = 4;
			this.lblOut.Text = @"When extracting new methods, local variables will become ""out"" parameters (pass By Ref in VB) when they are:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(13, 164);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(505, 48);
			this.label2.TabIndex = 8;
			this.label2.Text = resources.GetString("label2.Text");
			// 
			// lblSelectTheOutParamToReturn
			// 
			this.lblSelectTheOutParamToReturn.AutoSize = true;
			this.lblSelectTheOutParamToReturn.Location = new System.Drawing.Point(17, 268);
			this.lblSelectTheOutParamToReturn.Name = "lblSelectTheOutParamToReturn";
			this.lblSelectTheOutParamToReturn.Size = new System.Drawing.Size(280, 13);
			this.lblSelectTheOutParamToReturn.TabIndex = 26;
			this.lblSelectTheOutParamToReturn.Text = "Select the out param to return (when more than one exist):";
			// 
			// chkIsStatic
			// 
			this.chkIsStatic.Location = new System.Drawing.Point(267, 457);
			this.chkIsStatic.Name = "chkIsStatic";
			this.chkIsStatic.Properties.Caption = "Create shared/static method if possible.";
			this.chkIsStatic.Size = new System.Drawing.Size(251, 18);
			this.chkIsStatic.TabIndex = 27;
			this.chkIsStatic.CheckedChanged += new System.EventHandler(this.chkIsStatic_CheckedChanged);
			// 
			// OptExtractMethod
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chkIsStatic);
			this.Controls.Add(this.lblSelectTheOutParamToReturn);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblGenFunc);
			this.Controls.Add(this.lblC);
			this.Controls.Add(this.lblB);
			this.Controls.Add(this.lblA);
			this.Controls.Add(this.cmbNewLine);
			this.Controls.Add(this.lblNewLine);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nudMaxNameLength);
			this.Controls.Add(this.lblMaxNameLength);
			this.Controls.Add(this.chkSmartPaste);
			this.Controls.Add(this.edReturnFlag);
			this.Controls.Add(this.chkAllowReturns);
			this.Controls.Add(this.lblInsertCode);
			this.Controls.Add(this.rbBefore);
			this.Controls.Add(this.rbAfter);
			this.Controls.Add(this.rbUsePicker);
			this.Controls.Add(this.chkMoreThanOneOutParam);
			this.Controls.Add(this.chkOneOutParam);
			this.Controls.Add(this.rbFirstOutParam);
			this.Controls.Add(this.rbLastAssignOutParam);
			this.Controls.Add(this.rbFirstAssignOutParam);
			this.Controls.Add(this.rbLastOutParam);
			this.Controls.Add(this.lblReturnFlag);
			this.Controls.Add(this.lblOut);
			this.Name = "OptExtractMethod";
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptExtractMethod_PreparePage);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptExtractMethod_RestoreDefaults);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptExtractMethod_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkOneOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkMoreThanOneOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbFirstAssignOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbLastAssignOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbFirstOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbLastOutParam.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAllowReturns.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edReturnFlag.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartPaste.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBefore.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbAfter.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxNameLength)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIsStatic.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		protected override void Dispose(bool disposing) {
			if (disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		public void EnableReturnParamOptions(bool enable) {
			lblSelectTheOutParamToReturn.Enabled = enable;
			rbFirstAssignOutParam.Enabled = enable;
			rbLastAssignOutParam.Enabled = enable;
			rbFirstOutParam.Enabled = enable;
			rbLastOutParam.Enabled = enable;
		}
		/// <summary>
		/// Return-param choices apply only when more than one out parameter can become the return
		/// value. They are therefore enabled only when enable is true and chkMoreThanOneOutParam is
		/// checked.
		/// </summary>
		public void EnableAllowFunctions(bool enable) {
			chkOneOutParam.Enabled = enable;
			chkMoreThanOneOutParam.Enabled = enable;
			EnableReturnParamOptions(enable && chkMoreThanOneOutParam.Checked);
		}

		public void EnableAllowReturns(bool enable) {
			edReturnFlag.Enabled = enable;
		}

		/// <summary>
		/// Selects the combo item whose text equals the enum member name. For example, After
		/// matches item 2. A name with no matching item leaves index 0, which is None.
		/// </summary>
		private void TransferInsertNewLineOption(ExtractMethodOptions options) {
			string inserNewLineOption = options.NewLine.ToString();
			int selectedIndex = 0;
			for (int i = 0; i < cmbNewLine.Items.Count; i++) {
				object item = cmbNewLine.Items[i];
				if (item.ToString() == inserNewLineOption) {
					selectedIndex = i;
					break;
				}
			}
			cmbNewLine.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// A value outside the three handled members returns without touching the radios, so the
		/// previously checked one stays checked.
		/// </summary>
		private void TransferInsertCodeOptions(ExtractMethodOptions options) {
			switch(options.InsertCode) {
				case InsertCode.BeforeMember:
					rbBefore.Checked = true;
					break;
				case InsertCode.AfterMember:
					rbAfter.Checked = true;
					break;
				case InsertCode.UsePicker:
					rbUsePicker.Checked = true;
					break;
				default: 
					return;
			}
		}

		/// <summary>
		/// As with placement, an unhandled value leaves the current radio choice unchanged.
		/// </summary>
		private void TransferReturnParamOptions(ExtractMethodOptions options) {
			switch(options.ReturnParam) {
				case ReturnParam.FirstAssignOut:
					rbFirstAssignOutParam.Checked = true;
					break;
				case ReturnParam.LastAssignOut:
					rbLastAssignOutParam.Checked = true;
					break;
				case ReturnParam.FirstOut:
					rbFirstOutParam.Checked = true;
					break;
				case ReturnParam.LastOut:
					rbLastOutParam.Checked = true;
					break;
				default: 
					return;
			}
		}
		/// <summary>
		/// A null options object leaves every control as it is.
		/// </summary>
		private void TransferToControls(ExtractMethodOptions options) {
			if (options == null) {
				return;
			}
			TransferInsertCodeOptions(options);
			chkOneOutParam.Checked = options.ReturnIfOneOutParam;
			// When the value changes, setting Checked raises
			// chkMoreThanOneOutParam_CheckedChanged, which enables or disables the return-param
			// radios. chkAllowReturns on the next line does the same for edReturnFlag.
			chkMoreThanOneOutParam.Checked = options.ReturnIfMoreThanOneOutParam;
			chkAllowReturns.Checked = options.AllowReturns;
			edReturnFlag.EditValue = options.ReturnFlagName;
			chkSmartPaste.Checked = options.SmartPasteIsEnabled;
			// NumericUpDown throws ArgumentOutOfRangeException for values below its Minimum of 2
			// or above its Maximum, which is left at the default of 100.
			nudMaxNameLength.Value = options.MaxNameLength;
			TransferReturnParamOptions(options);
			TransferInsertNewLineOption(options);
			this.chkIsStatic.Checked = options.IsStaticMethod;
		}

		/// <summary>
		/// Parsing ignores case. If nothing is selected or the text names no member, the exception
		/// is swallowed and None is returned.
		/// </summary>
		private InsertNewLine GetInsertNewLineOption() {
			string textValue = (string)cmbNewLine.SelectedItem;
			InsertNewLine value = InsertNewLine.None;
			try {
				value = (InsertNewLine)Enum.Parse(typeof(InsertNewLine), textValue, true);
			}
			catch {}
			return value;
		}

		private InsertCode GetInsertCodeOptions() {
			if (rbBefore.Checked)
				return InsertCode.BeforeMember;
			else if (rbAfter.Checked)
				return InsertCode.AfterMember;
			else if (rbUsePicker.Checked)
				return InsertCode.UsePicker;
			// If no placement radio is checked, AfterMember is used.
			return InsertCode.AfterMember;
		}
		private ReturnParam GetReturnParamOptions() {
			if (this.rbFirstAssignOutParam.Checked)
				return ReturnParam.FirstAssignOut;
			else if (this.rbLastAssignOutParam.Checked)
				return ReturnParam.LastAssignOut;
			else if (this.rbFirstOutParam.Checked)
				return ReturnParam.FirstOut;
			else if (this.rbLastOutParam.Checked)
				return ReturnParam.LastOut;
			// If no return-param radio is checked, LastAssignOut is used.
			return ReturnParam.LastAssignOut;
		}
		private ExtractMethodOptions GetFromControls() {
			ExtractMethodOptions options = new ExtractMethodOptions();
			options.InsertCode = GetInsertCodeOptions();
			// Functions are allowed when either case is checked. For example, one-out checked and
			// more-than-one unchecked gives true.
			options.AllowFunctions = chkOneOutParam.Checked || chkMoreThanOneOutParam.Checked;
			options.ReturnIfOneOutParam = chkOneOutParam.Checked;
			options.ReturnIfMoreThanOneOutParam = chkMoreThanOneOutParam.Checked;
			options.ReturnParam = GetReturnParamOptions();
			options.AllowReturns = chkAllowReturns.Checked;
			options.ReturnFlagName = (string)edReturnFlag.EditValue;
			options.SmartPasteIsEnabled = chkSmartPaste.Checked;
			// The cast is exact because the control has no decimal places.
			options.MaxNameLength = (int)nudMaxNameLength.Value;
			options.NewLine = this.GetInsertNewLineOption();
			options.IsStaticMethod = this.chkIsStatic.Checked;
			return options;
		}
		/// <summary>
		/// The using block disposes the storage passed in after LoadFrom reads it. This applies
		/// whether the storage came from Storage or from the host's event args, so callers must not
		/// use it afterwards.
		/// </summary>
		private static ExtractMethodOptions LoadOptions(DecoupledStorage storage) {
			ExtractMethodOptions options = new ExtractMethodOptions();
			using (DecoupledStorage pageOptions = storage) {
				options = ExtractMethodOptions.LoadFrom(pageOptions);
			}
			return options;
		}
		public static ExtractMethodOptions LoadOptions() {
			return LoadOptions(Storage);
		}
		/// <summary>
		/// Loads from the storage the host passes with the event rather than the static Storage
		/// property.
		/// </summary>
		private void OptExtractMethod_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea) {
			TransferToControls(LoadOptions(ea.Storage));
		}

		private void OptExtractMethod_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea) {
			ExtractMethodOptions options = GetFromControls();
			// The host's storage is disposed right after Save writes the settings.
			using (DecoupledStorage pageOptions = ea.Storage) {
				options.Save(pageOptions);
			}
		}

		private void OptExtractMethod_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea) {
			// Only the controls change here. Nothing reaches storage until the host raises
			// CommitChanges.
			TransferToControls(ExtractMethodOptions.Default);
		}

		/// <summary>
		/// Keeps the return-param radios enabled only while the more-than-one-out option is
		/// checked.
		/// </summary>
		private void chkMoreThanOneOutParam_CheckedChanged(object sender, System.EventArgs e) {
			EnableReturnParamOptions(chkMoreThanOneOutParam.Checked);
		}

		/// <summary>
		/// Keeps the return flag name editable only while returns are allowed.
		/// </summary>
		private void chkAllowReturns_CheckedChanged(object sender, System.EventArgs e) {
			EnableAllowReturns(chkAllowReturns.Checked);
		}

		private void chkSmartPaste_CheckedChanged(object sender, System.EventArgs e) {
		
		}

		private void chkIsStatic_CheckedChanged(object sender, System.EventArgs e) {
		}
	}
}
