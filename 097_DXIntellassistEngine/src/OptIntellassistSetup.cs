/*
 * An options page for the Intellassist setup settings, shown under the category and page name this
 * class returns. PreparePage loads an IntellassistSettings object and copies it into the
 * checkboxes, spin editors and color swatch through UpdateUI. RestoreDefaults resets that object
 * and refreshes the controls. CommitChanges copies the controls back through UpdateSettings and
 * then stores them. The Enabled checkbox drives EnablePage, and EnableCaseInsensitiveOptions
 * further limits the case options to when exact-match-only is unchecked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.UserControls;

namespace DX_IntellassistEngine
{
	[UserLevel(UserLevel.NewUser)]
	public class OptIntellassistSetup : DevExpress.SolriNex.Core.OptionsPage
	{
		#region Windows Designer generated controls
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDeactivateByTime;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDeactivateOnIgnore;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnActivateInterval;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnDeactivateInterval;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnDeactivateIgnoreCount;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSortOrderAlpha;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSortOrderLength;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSortRecentFirst;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkExactMatchesOnly;
		private System.Windows.Forms.Label lblHighlightCaseMismatchedLetters;
		private DevExpress.SolriNex.UserControls.ColorSwatch clrInexactMatchHighlightColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkExactMatchesOnlyWhenUppercaseCharsExist;
		private System.Windows.Forms.Label lblActivate;
		private System.Windows.Forms.Label lblActivateInstructions;
		private System.Windows.Forms.Label lblIdleTime;
		private System.Windows.Forms.Label lblDeactivate;
		private System.Windows.Forms.Label lblMilliseconds;
		private System.Windows.Forms.Label lblTimesInARow;
		private System.Windows.Forms.Label lblCaseSensitivity;
		private System.Windows.Forms.Label lblSuggestionOrder;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbEnabled;
		#endregion
		
		/// <summary>
		/// Backing field for Settings; it stays null until the first access, and after that all
		/// three page events share the one instance.
		/// </summary>
		private IntellassistSettings _Settings;
		
		public static string GetCategory()
		{
			// The doubled backslashes are C# escapes, so the stored path uses single backslashes
			// between levels.
			return "Editor\\Auto Complete\\Intellassist";			
		}

		public static string GetPageName()
		{
			return "Setup";			
		}
		/// <summary>
		/// Looks up storage under the same category and page name that Category and PageName
		/// report, so both point at one options location.
		/// </summary>
		public static DevExpress.SolriNex.Core.DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		
		public override string Category
		{
            get { return GetCategory(); }
		}
		public override string PageName
		{
            get { return GetPageName(); }
		}
		
		public OptIntellassistSetup()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblActivate = new System.Windows.Forms.Label();
			this.lblActivateInstructions = new System.Windows.Forms.Label();
			this.lblIdleTime = new System.Windows.Forms.Label();
			this.lblDeactivate = new System.Windows.Forms.Label();
			this.chkDeactivateByTime = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblMilliseconds = new System.Windows.Forms.Label();
			this.lblTimesInARow = new System.Windows.Forms.Label();
			this.chkDeactivateOnIgnore = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.spnActivateInterval = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.spnDeactivateInterval = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.spnDeactivateIgnoreCount = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblCaseSensitivity = new System.Windows.Forms.Label();
			this.chkSortOrderAlpha = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkSortOrderLength = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkSortRecentFirst = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkExactMatchesOnly = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblHighlightCaseMismatchedLetters = new System.Windows.Forms.Label();
			this.clrInexactMatchHighlightColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.chkExactMatchesOnlyWhenUppercaseCharsExist = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblSuggestionOrder = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.cbEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDeactivateByTime.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDeactivateOnIgnore.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spnActivateInterval.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spnDeactivateInterval.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spnDeactivateIgnoreCount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSortOrderAlpha.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSortOrderLength.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSortRecentFirst.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExactMatchesOnly.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrInexactMatchHighlightColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExactMatchesOnlyWhenUppercaseCharsExist.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// cbEnabled
			// 
			this.cbEnabled.Location = new System.Drawing.Point(8, 8);
			this.cbEnabled.Name = "cbEnabled";
			this.cbEnabled.Properties.Caption = "Enabled";
			this.cbEnabled.Size = new System.Drawing.Size(88, 18);
			this.cbEnabled.TabIndex = 0;
			this.cbEnabled.CheckedChanged += new System.EventHandler(this.cbEnabled_CheckedChanged);
			// 
			// lblActivate
			// 
			this.lblActivate.AutoSize = true;
			this.lblActivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblActivate.Location = new System.Drawing.Point(8, 36);
			this.lblActivate.Name = "lblActivate";
			this.lblActivate.Size = new System.Drawing.Size(38, 13);
			this.lblActivate.TabIndex = 1;
			this.lblActivate.Text = "Show";
			// 
			// lblActivateInstructions
			// 
			this.lblActivateInstructions.Location = new System.Drawing.Point(16, 56);
			this.lblActivateInstructions.Name = "lblActivateInstructions";
			this.lblActivateInstructions.Size = new System.Drawing.Size(440, 32);
			this.lblActivateInstructions.TabIndex = 2;
			this.lblActivateInstructions.Text = "Specify the amount of idle time (in milliseconds) that should pass before suggest" +
				"ions are automatically offered:";
			// 
			// lblIdleTime
			// 
			this.lblIdleTime.AutoSize = true;
			this.lblIdleTime.Location = new System.Drawing.Point(24, 92);
			this.lblIdleTime.Name = "lblIdleTime";
			this.lblIdleTime.Size = new System.Drawing.Size(53, 13);
			this.lblIdleTime.TabIndex = 3;
			this.lblIdleTime.Text = "&Idle Time:";
			// 
			// lblDeactivate
			// 
			this.lblDeactivate.AutoSize = true;
			this.lblDeactivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDeactivate.Location = new System.Drawing.Point(8, 120);
			this.lblDeactivate.Name = "lblDeactivate";
			this.lblDeactivate.Size = new System.Drawing.Size(33, 13);
			this.lblDeactivate.TabIndex = 5;
			this.lblDeactivate.Text = "Hide";
			// 
			// chkDeactivateByTime
			// 
			this.chkDeactivateByTime.Location = new System.Drawing.Point(20, 140);
			this.chkDeactivateByTime.Name = "chkDeactivateByTime";
			this.chkDeactivateByTime.Properties.Caption = "After idle time passes:";
			this.chkDeactivateByTime.Size = new System.Drawing.Size(304, 18);
			this.chkDeactivateByTime.TabIndex = 6;
			// 
			// lblMilliseconds
			// 
			this.lblMilliseconds.AutoSize = true;
			this.lblMilliseconds.Location = new System.Drawing.Point(376, 144);
			this.lblMilliseconds.Name = "lblMilliseconds";
			this.lblMilliseconds.Size = new System.Drawing.Size(66, 13);
			this.lblMilliseconds.TabIndex = 8;
			this.lblMilliseconds.Text = "milliseconds.";
			// 
			// lblTimesInARow
			// 
			this.lblTimesInARow.AutoSize = true;
			this.lblTimesInARow.Location = new System.Drawing.Point(348, 168);
			this.lblTimesInARow.Name = "lblTimesInARow";
			this.lblTimesInARow.Size = new System.Drawing.Size(74, 13);
			this.lblTimesInARow.TabIndex = 11;
			this.lblTimesInARow.Text = "times in a row.";
			// 
			// chkDeactivateOnIgnore
			// 
			this.chkDeactivateOnIgnore.Location = new System.Drawing.Point(20, 164);
			this.chkDeactivateOnIgnore.Name = "chkDeactivateOnIgnore";
			this.chkDeactivateOnIgnore.Properties.Caption = "When a suggestion is repeatedly ignored:";
			this.chkDeactivateOnIgnore.Size = new System.Drawing.Size(304, 18);
			this.chkDeactivateOnIgnore.TabIndex = 9;
			// 
			// spnActivateInterval
			// 
			this.spnActivateInterval.EditValue = new decimal(new int[] {
																		   0,
																		   0,
																		   0,
																		   0});
			this.spnActivateInterval.Location = new System.Drawing.Point(128, 91);
			this.spnActivateInterval.Name = "spnActivateInterval";
			this.spnActivateInterval.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																												 new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spnActivateInterval.Properties.DisplayFormat.FormatString = "n0";
			this.spnActivateInterval.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.spnActivateInterval.Properties.Increment = new System.Decimal(new int[] {
																							  10,
																							  0,
																							  0,
																							  0});
			this.spnActivateInterval.Properties.IsFloatValue = false;
			this.spnActivateInterval.Properties.Mask.EditMask = "n0";
			this.spnActivateInterval.Size = new System.Drawing.Size(75, 20);
			this.spnActivateInterval.TabIndex = 4;
			// 
			// spnDeactivateInterval
			// 
			this.spnDeactivateInterval.EditValue = new decimal(new int[] {
																			 0,
																			 0,
																			 0,
																			 0});
			this.spnDeactivateInterval.Location = new System.Drawing.Point(296, 140);
			this.spnDeactivateInterval.Name = "spnDeactivateInterval";
			this.spnDeactivateInterval.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																													new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spnDeactivateInterval.Properties.DisplayFormat.FormatString = "n0";
			this.spnDeactivateInterval.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.spnDeactivateInterval.Properties.Increment = new System.Decimal(new int[] {
																							   10,
																							   0,
																							   0,
																							   0});
			this.spnDeactivateInterval.Properties.IsFloatValue = false;
			this.spnDeactivateInterval.Properties.Mask.EditMask = "n0";
			this.spnDeactivateInterval.Size = new System.Drawing.Size(75, 20);
			this.spnDeactivateInterval.TabIndex = 7;
			// 
			// spnDeactivateIgnoreCount
			// 
			this.spnDeactivateIgnoreCount.EditValue = new decimal(new int[] {
																				0,
																				0,
																				0,
																				0});
			this.spnDeactivateIgnoreCount.Location = new System.Drawing.Point(296, 164);
			this.spnDeactivateIgnoreCount.Name = "spnDeactivateIgnoreCount";
			this.spnDeactivateIgnoreCount.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																													   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spnDeactivateIgnoreCount.Properties.DisplayFormat.FormatString = "n0";
			this.spnDeactivateIgnoreCount.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.spnDeactivateIgnoreCount.Properties.IsFloatValue = false;
			this.spnDeactivateIgnoreCount.Properties.Mask.EditMask = "n0";
			this.spnDeactivateIgnoreCount.Size = new System.Drawing.Size(48, 20);
			this.spnDeactivateIgnoreCount.TabIndex = 10;
			// 
			// lblCaseSensitivity
			// 
			this.lblCaseSensitivity.AutoSize = true;
			this.lblCaseSensitivity.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaseSensitivity.Location = new System.Drawing.Point(8, 200);
			this.lblCaseSensitivity.Name = "lblCaseSensitivity";
			this.lblCaseSensitivity.Size = new System.Drawing.Size(97, 13);
			this.lblCaseSensitivity.TabIndex = 12;
			this.lblCaseSensitivity.Text = "Case Sensitivity";
			// 
			// chkSortOrderAlpha
			// 
			this.chkSortOrderAlpha.Location = new System.Drawing.Point(20, 320);
			this.chkSortOrderAlpha.Name = "chkSortOrderAlpha";
			this.chkSortOrderAlpha.Properties.Caption = "Sort alphabetically";
			this.chkSortOrderAlpha.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.chkSortOrderAlpha.Properties.RadioGroupIndex = 1;
			this.chkSortOrderAlpha.Size = new System.Drawing.Size(292, 18);
			this.chkSortOrderAlpha.TabIndex = 18;
			this.chkSortOrderAlpha.TabStop = false;
			// 
			// chkSortOrderLength
			// 
			this.chkSortOrderLength.Location = new System.Drawing.Point(20, 340);
			this.chkSortOrderLength.Name = "chkSortOrderLength";
			this.chkSortOrderLength.Properties.Caption = "Sort by suggestion length";
			this.chkSortOrderLength.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.chkSortOrderLength.Properties.RadioGroupIndex = 1;
			this.chkSortOrderLength.Size = new System.Drawing.Size(320, 18);
			this.chkSortOrderLength.TabIndex = 19;
			this.chkSortOrderLength.TabStop = false;
			// 
			// chkSortRecentFirst
			// 
			this.chkSortRecentFirst.Location = new System.Drawing.Point(20, 364);
			this.chkSortRecentFirst.Name = "chkSortRecentFirst";
			this.chkSortRecentFirst.Properties.Caption = "Offer recently-accepted suggestions first.";
			this.chkSortRecentFirst.Size = new System.Drawing.Size(372, 18);
			this.chkSortRecentFirst.TabIndex = 20;
			// 
			// chkExactMatchesOnly
			// 
			this.chkExactMatchesOnly.Location = new System.Drawing.Point(20, 220);
			this.chkExactMatchesOnly.Name = "chkExactMatchesOnly";
			this.chkExactMatchesOnly.Properties.Caption = "Suggest only exact matches (case sensitive)";
			this.chkExactMatchesOnly.Size = new System.Drawing.Size(338, 18);
			this.chkExactMatchesOnly.TabIndex = 13;
			this.chkExactMatchesOnly.CheckedChanged += new System.EventHandler(this.chkExactMatchesOnly_CheckedChanged);
			// 
			// lblHighlightCaseMismatchedLetters
			// 
			this.lblHighlightCaseMismatchedLetters.Location = new System.Drawing.Point(36, 248);
			this.lblHighlightCaseMismatchedLetters.Name = "lblHighlightCaseMismatchedLetters";
			this.lblHighlightCaseMismatchedLetters.Size = new System.Drawing.Size(361, 23);
			this.lblHighlightCaseMismatchedLetters.TabIndex = 14;
			this.lblHighlightCaseMismatchedLetters.Text = "Highlight letters which don\'t match case with this color:";
			// 
			// clrInexactMatchHighlightColor
			// 
			this.clrInexactMatchHighlightColor.Color = System.Drawing.Color.Red;
			this.clrInexactMatchHighlightColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrInexactMatchHighlightColor.DropDownOnMouseHover = false;
			this.clrInexactMatchHighlightColor.EditValue = "colorSwatch1";
			this.clrInexactMatchHighlightColor.InternalCloseOnLostFocus = true;
			this.clrInexactMatchHighlightColor.InternalCloseOnOuterMouseClick = true;
			this.clrInexactMatchHighlightColor.Location = new System.Drawing.Point(379, 244);
			this.clrInexactMatchHighlightColor.Name = "clrInexactMatchHighlightColor";
			this.clrInexactMatchHighlightColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																				new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrInexactMatchHighlightColor.Properties.PopupSizeable = false;
			this.clrInexactMatchHighlightColor.Properties.ShowPopupCloseButton = false;
			this.clrInexactMatchHighlightColor.ShowColorName = false;
			this.clrInexactMatchHighlightColor.Size = new System.Drawing.Size(123, 20);
			this.clrInexactMatchHighlightColor.TabIndex = 15;
			this.clrInexactMatchHighlightColor.ToolTip = null;
			// 
			// chkExactMatchesOnlyWhenUppercaseCharsExist
			// 
			this.chkExactMatchesOnlyWhenUppercaseCharsExist.Location = new System.Drawing.Point(36, 268);
			this.chkExactMatchesOnlyWhenUppercaseCharsExist.Name = "chkExactMatchesOnlyWhenUppercaseCharsExist";
			this.chkExactMatchesOnlyWhenUppercaseCharsExist.Properties.Caption = "Suggest only exact matches when code I type contains uppercase characters";
			this.chkExactMatchesOnlyWhenUppercaseCharsExist.Size = new System.Drawing.Size(535, 18);
			this.chkExactMatchesOnlyWhenUppercaseCharsExist.TabIndex = 16;
			// 
			// lblSuggestionOrder
			// 
			this.lblSuggestionOrder.AutoSize = true;
			this.lblSuggestionOrder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSuggestionOrder.Location = new System.Drawing.Point(8, 300);
			this.lblSuggestionOrder.Name = "lblSuggestionOrder";
			this.lblSuggestionOrder.Size = new System.Drawing.Size(105, 13);
			this.lblSuggestionOrder.TabIndex = 17;
			this.lblSuggestionOrder.Text = "Suggestion Order";
			// 
			// OptIntellassistSetup
			// 
			this.Controls.Add(this.lblSuggestionOrder);
			this.Controls.Add(this.chkExactMatchesOnlyWhenUppercaseCharsExist);
			this.Controls.Add(this.clrInexactMatchHighlightColor);
			this.Controls.Add(this.chkExactMatchesOnly);
			this.Controls.Add(this.chkSortRecentFirst);
			this.Controls.Add(this.chkSortOrderLength);
			this.Controls.Add(this.chkSortOrderAlpha);
			this.Controls.Add(this.lblCaseSensitivity);
			this.Controls.Add(this.spnDeactivateIgnoreCount);
			this.Controls.Add(this.spnDeactivateInterval);
			this.Controls.Add(this.spnActivateInterval);
			this.Controls.Add(this.lblTimesInARow);
			this.Controls.Add(this.chkDeactivateOnIgnore);
			this.Controls.Add(this.lblMilliseconds);
			this.Controls.Add(this.chkDeactivateByTime);
			this.Controls.Add(this.lblDeactivate);
			this.Controls.Add(this.lblIdleTime);
			this.Controls.Add(this.lblActivateInstructions);
			this.Controls.Add(this.lblActivate);
			this.Controls.Add(this.cbEnabled);
			this.Controls.Add(this.lblHighlightCaseMismatchedLetters);
			this.Name = "OptIntellassistSetup";
			this.Size = new System.Drawing.Size(508, 480);
			this.Title = "Intellassist Setup";
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptIntellassistSetup_PreparePage);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptIntellassistSetup_RestoreDefaults);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptIntellassistSetup_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.cbEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDeactivateByTime.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDeactivateOnIgnore.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spnActivateInterval.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spnDeactivateInterval.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spnDeactivateIgnoreCount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSortOrderAlpha.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSortOrderLength.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSortRecentFirst.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExactMatchesOnly.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrInexactMatchHighlightColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkExactMatchesOnlyWhenUppercaseCharsExist.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Toggling exact-match-only re-evaluates the dependent highlight color and uppercase
		/// options.
		/// </summary>
		private void chkExactMatchesOnly_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableCaseInsensitiveOptions();
		}

		private void cbEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			EnablePage();
		}

		/// <summary>
		/// UpdateSettings must run before Store, or the stored values would not include the user's
		/// latest edits.
		/// </summary>
		private void OptIntellassistSetup_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			UpdateSettings();
			Settings.Store();
        }

		/// <summary>
		/// Load runs first so that UpdateUI copies the stored values into the controls rather than
		/// whatever the settings object held before.
		/// </summary>
		private void OptIntellassistSetup_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			Settings.Load();
			UpdateUI();
		}

		/// <summary>
		/// Only the shared settings object is reset here, and the controls are then redrawn from
		/// it.
		/// </summary>
		private void OptIntellassistSetup_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs e)
		{
			Settings.SetToDefaults();
			UpdateUI();
		}
		private void EnableCaseInsensitiveOptions()
		{
			// With Enabled checked and exact-match-only unchecked this yields true. Checking
			// exact-match-only or clearing Enabled yields false.
			lblHighlightCaseMismatchedLetters.Enabled = !chkExactMatchesOnly.Checked && cbEnabled.Checked;
			// The color swatch and uppercase checkbox mirror the label's state, so all three are
			// enabled or disabled together.
			clrInexactMatchHighlightColor.Enabled = lblHighlightCaseMismatchedLetters.Enabled;
			chkExactMatchesOnlyWhenUppercaseCharsExist.Enabled = lblHighlightCaseMismatchedLetters.Enabled;
		}
		private void EnablePage()
		{
			// cbEnabled itself is never disabled, so the user can always turn the page back on.
			bool Enabled = cbEnabled.Checked;
			chkDeactivateByTime.Enabled = Enabled;
			chkDeactivateOnIgnore.Enabled = Enabled;
			spnActivateInterval.Enabled = Enabled;
			spnDeactivateInterval.Enabled = Enabled;
			spnDeactivateIgnoreCount.Enabled = Enabled;
			chkSortOrderAlpha.Enabled = Enabled;
			chkSortOrderLength.Enabled = Enabled;
			chkSortRecentFirst.Enabled = Enabled;
			chkExactMatchesOnly.Enabled = Enabled;
			lblActivate.Enabled = Enabled;
			lblActivateInstructions.Enabled = Enabled;
			lblIdleTime.Enabled = Enabled;
			lblDeactivate.Enabled = Enabled;
			lblMilliseconds.Enabled = Enabled;
			lblTimesInARow.Enabled = Enabled;
			lblCaseSensitivity.Enabled = Enabled;
			lblSuggestionOrder.Enabled = Enabled;
			// Called last because the case options depend on both cbEnabled and exact-match-only,
			// not on cbEnabled alone.
			EnableCaseInsensitiveOptions();
		}
		private IntellassistSettings Settings
		{
			get
			{
				if(_Settings == null)
					_Settings = new IntellassistSettings();
				return _Settings;
			}
		}
		private void UpdateSettings()
		{
			Settings.Enabled = cbEnabled.Checked;
			// The decimal spin value is cast to int, which drops any fractional part.
			Settings.ActivateInterval = (int) spnActivateInterval.Value;
			Settings.DeactivateByTime = chkDeactivateByTime.Checked;
			Settings.DeactivateInterval = (int) spnDeactivateInterval.Value;
			Settings.DeactivateOnIgnore = chkDeactivateOnIgnore.Checked;
			Settings.DeactivateIgnoreCount = (int) spnDeactivateIgnoreCount.Value;
			Settings.ExactMatchesOnly = chkExactMatchesOnly.Checked;
			Settings.ExactMatchesOnlyWhenUppercaseCharsExist = chkExactMatchesOnlyWhenUppercaseCharsExist.Checked;
			Settings.InexactMatchHighlightColor = clrInexactMatchHighlightColor.Color;
			// Only two orders exist here. Any state with the alpha radio unchecked is saved as
			// ByLength, including when neither radio is checked.
			if(chkSortOrderAlpha.Checked)
				Settings.SortOrder = DevExpress.SolriNex.Extensions.IntellassistOrder.Alpha;
			else
				Settings.SortOrder = DevExpress.SolriNex.Extensions.IntellassistOrder.ByLength;
			Settings.SortRecentFirst = chkSortRecentFirst.Checked;
		}
		private void UpdateUI() 
		{
			cbEnabled.Checked = Settings.Enabled;
			spnActivateInterval.Value = Settings.ActivateInterval;
			chkDeactivateByTime.Checked = Settings.DeactivateByTime;
			spnDeactivateInterval.Value = Settings.DeactivateInterval;
			chkDeactivateOnIgnore.Checked = Settings.DeactivateOnIgnore;
			spnDeactivateIgnoreCount.Value = Settings.DeactivateIgnoreCount;
			chkExactMatchesOnly.Checked = Settings.ExactMatchesOnly;
			chkExactMatchesOnlyWhenUppercaseCharsExist.Checked = Settings.ExactMatchesOnlyWhenUppercaseCharsExist;
			clrInexactMatchHighlightColor.Color = Settings.InexactMatchHighlightColor;
			// A sort order other than Alpha or ByLength leaves both radio boxes as they were.
			switch(Settings.SortOrder)
			{
				case DevExpress.SolriNex.Extensions.IntellassistOrder.Alpha :
					chkSortOrderAlpha.Checked = true;
					break;
				case DevExpress.SolriNex.Extensions.IntellassistOrder.ByLength :
					chkSortOrderLength.Checked = true;
					break;
			}
			chkSortRecentFirst.Checked = Settings.SortRecentFirst;
			// Called explicitly because assigning cbEnabled.Checked its current value raises no
			// CheckedChanged, so the enabled states would otherwise stay stale.
			EnablePage();
		}
	}
}
