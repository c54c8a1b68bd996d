/*
 * Shows and edits hint display options for the focused node of a HintsTreeList. UpdateHintDetails
 * copies a node's FeatureGroup or HintStats into labels and check editors.
 * TransferControlsToHintStats writes the editors back into the HintStats and sets the node's
 * check. Every option editor change raises DisplayOptionsChanged. While _TransferingDataToControls
 * is set, TransferControlsToHintStats does nothing, so editor changes made during loading are not
 * written back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace TelraTia
{
	/// <summary>
	/// Summary description for HintsDisplaySettings.
	/// </summary>
	public class HintsDisplaySettings : System.Windows.Forms.UserControl
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpIndividualActionHintSettings;
		private System.Windows.Forms.Panel pnlDisplayOptions;
		/// <summary>
		/// The three rbn editors share RadioGroupIndex 0, so checking one clears the others.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnNeverShowThisActionHint;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkResetDisplayCountsForEachSession;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnAlwaysShowHint;
		private System.Windows.Forms.Label lblTimesThatThis;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtDisplayLimit;
		private System.Windows.Forms.Label lblFeatureIsUsed;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnOnlyShowHintWithDisplayLimits;
		private System.Windows.Forms.Label lblActionCount;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblDisplayOptions;

		public HintsDisplaySettings()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grpIndividualActionHintSettings = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
			this.pnlDisplayOptions = new System.Windows.Forms.Panel();
			this.lblDisplayOptions = new System.Windows.Forms.Label();
			this.rbnNeverShowThisActionHint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkResetDisplayCountsForEachSession = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnAlwaysShowHint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblTimesThatThis = new System.Windows.Forms.Label();
			this.edtDisplayLimit = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblFeatureIsUsed = new System.Windows.Forms.Label();
			this.rbnOnlyShowHintWithDisplayLimits = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblActionCount = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.grpIndividualActionHintSettings)).BeginInit();
			this.grpIndividualActionHintSettings.SuspendLayout();
			this.pnlDisplayOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnNeverShowThisActionHint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkResetDisplayCountsForEachSession.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnAlwaysShowHint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtDisplayLimit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnOnlyShowHintWithDisplayLimits.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// grpIndividualActionHintSettings
			// 
			this.grpIndividualActionHintSettings.Controls.Add(this.pnlDisplayOptions);
			this.grpIndividualActionHintSettings.Controls.Add(this.lblActionCount);
			this.grpIndividualActionHintSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpIndividualActionHintSettings.Location = new System.Drawing.Point(0, 0);
			this.grpIndividualActionHintSettings.Name = "grpIndividualActionHintSettings";
			this.grpIndividualActionHintSettings.Size = new System.Drawing.Size(324, 272);
			this.grpIndividualActionHintSettings.TabIndex = 5;
			this.grpIndividualActionHintSettings.Text = "Individual Settings";
			// 
			// pnlDisplayOptions
			// 
			this.pnlDisplayOptions.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.pnlDisplayOptions.Controls.Add(this.lblDisplayOptions);
			this.pnlDisplayOptions.Controls.Add(this.rbnNeverShowThisActionHint);
			this.pnlDisplayOptions.Controls.Add(this.chkResetDisplayCountsForEachSession);
			this.pnlDisplayOptions.Controls.Add(this.rbnAlwaysShowHint);
			this.pnlDisplayOptions.Controls.Add(this.lblTimesThatThis);
			this.pnlDisplayOptions.Controls.Add(this.edtDisplayLimit);
			this.pnlDisplayOptions.Controls.Add(this.lblFeatureIsUsed);
			this.pnlDisplayOptions.Controls.Add(this.rbnOnlyShowHintWithDisplayLimits);
			this.pnlDisplayOptions.Location = new System.Drawing.Point(11, 117);
			this.pnlDisplayOptions.Name = "pnlDisplayOptions";
			this.pnlDisplayOptions.Size = new System.Drawing.Size(300, 142);
			this.pnlDisplayOptions.TabIndex = 1;
			// 
			// lblDisplayOptions
			// 
			this.lblDisplayOptions.AutoSize = true;
			this.lblDisplayOptions.Location = new System.Drawing.Point(1, 4);
			this.lblDisplayOptions.Name = "lblDisplayOptions";
			this.lblDisplayOptions.Size = new System.Drawing.Size(87, 16);
			this.lblDisplayOptions.TabIndex = 0;
			this.lblDisplayOptions.Text = "Display Options:";
			// 
			// rbnNeverShowThisActionHint
			// 
			this.rbnNeverShowThisActionHint.Location = new System.Drawing.Point(12, 28);
			this.rbnNeverShowThisActionHint.Name = "rbnNeverShowThisActionHint";
			this.rbnNeverShowThisActionHint.Properties.Caption = "Never show this action hint.";
			this.rbnNeverShowThisActionHint.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbnNeverShowThisActionHint.Properties.RadioGroupIndex = 0;
			this.rbnNeverShowThisActionHint.Size = new System.Drawing.Size(297, 18);
			this.rbnNeverShowThisActionHint.TabIndex = 1;
			this.rbnNeverShowThisActionHint.TabStop = false;
			this.rbnNeverShowThisActionHint.CheckedChanged += new System.EventHandler(DisplayOptionChanged);
			// 
			// chkResetDisplayCountsForEachSession
			// 
			this.chkResetDisplayCountsForEachSession.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.chkResetDisplayCountsForEachSession.Location = new System.Drawing.Point(30, 90);
			this.chkResetDisplayCountsForEachSession.Name = "chkResetDisplayCountsForEachSession";
			this.chkResetDisplayCountsForEachSession.Properties.Caption = "Reset display count each time I start Visual Studio.";
			this.chkResetDisplayCountsForEachSession.Size = new System.Drawing.Size(295, 18);
			this.chkResetDisplayCountsForEachSession.TabIndex = 6;
			this.chkResetDisplayCountsForEachSession.CheckedChanged += new System.EventHandler(DisplayOptionChanged);
			// 
			// rbnAlwaysShowHint
			// 
			this.rbnAlwaysShowHint.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.rbnAlwaysShowHint.Location = new System.Drawing.Point(12, 116);
			this.rbnAlwaysShowHint.Name = "rbnAlwaysShowHint";
			this.rbnAlwaysShowHint.Properties.Caption = "Always display hint when this action is performed.";
			this.rbnAlwaysShowHint.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbnAlwaysShowHint.Properties.RadioGroupIndex = 0;
			this.rbnAlwaysShowHint.Size = new System.Drawing.Size(292, 18);
			this.rbnAlwaysShowHint.TabIndex = 7;
			this.rbnAlwaysShowHint.TabStop = false;
			this.rbnAlwaysShowHint.CheckedChanged += new System.EventHandler(DisplayOptionChanged);
			// 
			// lblTimesThatThis
			// 
			this.lblTimesThatThis.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.lblTimesThatThis.Location = new System.Drawing.Point(220, 52);
			this.lblTimesThatThis.Name = "lblTimesThatThis";
			this.lblTimesThatThis.Size = new System.Drawing.Size(74, 32);
			this.lblTimesThatThis.TabIndex = 4;
			this.lblTimesThatThis.Text = "times that this";
			// 
			// edtDisplayLimit
			// 
			this.edtDisplayLimit.EditValue = new System.Decimal(new int[] {
																			  0,
																			  0,
																			  0,
																			  0});
			this.edtDisplayLimit.Location = new System.Drawing.Point(164, 49);
			this.edtDisplayLimit.Name = "edtDisplayLimit";
			this.edtDisplayLimit.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																 new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtDisplayLimit.Properties.Mask.EditMask = "n0";
			this.edtDisplayLimit.Size = new System.Drawing.Size(47, 20);
			this.edtDisplayLimit.TabIndex = 3;
			this.edtDisplayLimit.EditValueChanged += new System.EventHandler(DisplayOptionChanged);
			// 
			// lblFeatureIsUsed
			// 
			this.lblFeatureIsUsed.AutoSize = true;
			this.lblFeatureIsUsed.Location = new System.Drawing.Point(28, 69);
			this.lblFeatureIsUsed.Name = "lblFeatureIsUsed";
			this.lblFeatureIsUsed.Size = new System.Drawing.Size(81, 16);
			this.lblFeatureIsUsed.TabIndex = 5;
			this.lblFeatureIsUsed.Text = "feature is used.";
			// 
			// rbnOnlyShowHintWithDisplayLimits
			// 
			this.rbnOnlyShowHintWithDisplayLimits.Location = new System.Drawing.Point(12, 50);
			this.rbnOnlyShowHintWithDisplayLimits.Name = "rbnOnlyShowHintWithDisplayLimits";
			this.rbnOnlyShowHintWithDisplayLimits.Properties.Caption = "Display this hint the first ";
			this.rbnOnlyShowHintWithDisplayLimits.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
			this.rbnOnlyShowHintWithDisplayLimits.Properties.RadioGroupIndex = 0;
			this.rbnOnlyShowHintWithDisplayLimits.Size = new System.Drawing.Size(175, 18);
			this.rbnOnlyShowHintWithDisplayLimits.TabIndex = 2;
			this.rbnOnlyShowHintWithDisplayLimits.TabStop = false;
			this.rbnOnlyShowHintWithDisplayLimits.CheckedChanged += new System.EventHandler(DisplayOptionChanged);
			// 
			// lblActionCount
			// 
			this.lblActionCount.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.lblActionCount.Location = new System.Drawing.Point(12, 45);
			this.lblActionCount.Name = "lblActionCount";
			this.lblActionCount.Size = new System.Drawing.Size(299, 65);
			this.lblActionCount.TabIndex = 0;
			this.lblActionCount.Text = "The action associated with this hint has been performed X times.";
			// 
			// HintsDisplaySettings
			// 
			this.Controls.Add(this.grpIndividualActionHintSettings);
			this.Name = "HintsDisplaySettings";
			this.Size = new System.Drawing.Size(324, 272);
			((System.ComponentModel.ISupportInitialize)(this.grpIndividualActionHintSettings)).EndInit();
			this.grpIndividualActionHintSettings.ResumeLayout(false);
			this.pnlDisplayOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.rbnNeverShowThisActionHint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkResetDisplayCountsForEachSession.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnAlwaysShowHint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtDisplayLimit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnOnlyShowHintWithDisplayLimits.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Set for the duration of UpdateHintDetails so that TransferControlsToHintStats ignores
		/// the editor changes it causes.
		/// </summary>
		private bool _TransferingDataToControls;

		/// <summary>
		/// Returns a session suffix, or an empty string for 0 so the caller leaves it out. For
		/// counts 1 and 2, a session total equal to the overall total gives "(in this session)".
		/// The default case does not check equality: session 3 of overall 3 gives "(3 times in this
		/// session)".
		/// </summary>
		private string GetSessionHintCountDetails(int sessionTotal, int allTotal)
		{
			switch (sessionTotal)
			{
				case 0:
					// return only the "all executions" string
					return "";
				case 1:
					return (sessionTotal == allTotal) ? "(in this session)" : "(once in this session)";
				case 2:
					return (sessionTotal == allTotal) ? "(in this session)" : "(twice in this session)";
				default:
					return string.Format("({0} times in this session)", sessionTotal);
			}
		}

		/// <summary>
		/// Returns the sentence without a final period, which UpdateFeatureGroupHintDetails
		/// appends.
		/// </summary>
		private string GetTotalHintCountDetails(FeatureGroup group, int allTotal)
		{
			switch (allTotal)
			{
				case 0:
					return string.Format("Actions in the \"{0}\" feature group have not executed yet", group.Name);
				case 1:
					return string.Format("Actions in the \"{0}\" feature group have executed once", group.Name);
				case 2:
					return string.Format("Actions in the \"{0}\" feature group have executed twice", group.Name);
				default:
					return string.Format("Actions in the \"{0}\" feature group have executed {1} times", group.Name, allTotal);
			}
		}

		/// <summary>
		/// Sums counts over every HintStats in the group and hides the per-action options panel.
		/// For example, stats of 3/1 and 2/2 (overall/session) total 5 and 3, giving "...have
		/// executed 5 times (3 times in this session)."
		/// </summary>
		private void UpdateFeatureGroupHintDetails(FeatureGroup group)
		{
			if (group == null) 
				return;
			grpIndividualActionHintSettings.Text = string.Format("Feature: \"{0}\"", group.Name);
			pnlDisplayOptions.Visible = false;
			
			int allTotal = 0;
			int sessionTotal = 0;
			foreach (HintStats stat in group)
			{
				allTotal += stat.ExecutionCount;
				sessionTotal += stat.ExecutionCountThisSession;
			}

			string hintDetails = GetSessionHintCountDetails(sessionTotal, allTotal);
			string groupDetails = GetTotalHintCountDetails(group, allTotal);
			
			if (hintDetails != "")
				lblActionCount.Text = string.Format("{0} {1}.", groupDetails, hintDetails);
			else
				lblActionCount.Text = string.Format("{0}.", groupDetails);
		}

		/// <summary>
		/// The two labels are set along with the panel.
		/// </summary>
		private void EnablePanelDisplayOptions(bool shouldEnable)
		{
			pnlDisplayOptions.Enabled = shouldEnable;
			lblTimesThatThis.Enabled = shouldEnable;
			lblFeatureIsUsed.Enabled = shouldEnable;
		}

		/// <summary>
		/// The limit spinner and the reset checkbox are usable only while the limited option is
		/// checked.
		/// </summary>
		private void EnableDisplayLimitChildControls()
		{
			edtDisplayLimit.Enabled = rbnOnlyShowHintWithDisplayLimits.Checked;
			chkResetDisplayCountsForEachSession.Enabled = rbnOnlyShowHintWithDisplayLimits.Checked;
		}

		/// <summary>
		/// Returns early if loading is in progress, no node is focused, or the focused node's tag
		/// is not a HintStats.
		/// </summary>
		public void TransferControlsToHintStats(HintsTreeList lstActionHints)
		{
			if (_TransferingDataToControls) 
				return;
			TreeListNode node = lstActionHints.TreeList.FocusedNode;
			if (node == null) 
				return;
			if (!(node.Tag is HintStats))
				return;
			HintStats stats = (HintStats)node.Tag;
			// "Never" disables the stats and clears the node's family check. Any other option
			// enables them and selects the check.
			if (rbnNeverShowThisActionHint.Checked)
			{
				stats.Enabled = false;
				// Clear the check
				lstActionHints.SetFamilyCheck(node, CheckOption.Cleared);
			}
			else
			{
				stats.Enabled = true; 

				if (rbnAlwaysShowHint.Checked)
				{
					// A limit of 0 means "always"; UpdateHintDetails reads any limit of 0 or less
					// back as the always option.
					stats.DisplayLimit = 0;
				}
				else
				{
					// An empty or "0" limit becomes "1", so the limited option never stores 0,
					// which would read back as "always".
					if (edtDisplayLimit.Text == "" || edtDisplayLimit.Text == "0")
						edtDisplayLimit.Text = "1";
					stats.DisplayLimit = (int)edtDisplayLimit.Value;
					stats.PerSessionDisplayLimits = chkResetDisplayCountsForEachSession.Checked;
				}

				// Set the check
				lstActionHints.SetFamilyCheck(node, CheckOption.Selected);
			}
			// Reloads the editors and labels from the stats just written.
			UpdateHintDetails(lstActionHints, node);
		}

		/// <summary>
		/// Sets the loading flag before anything else, then fills the panel for a group node or a
		/// hint node.
		/// </summary>
		public void UpdateHintDetails(HintsTreeList lstActionHints, TreeListNode treeListNode)
		{
			string detailText;
			_TransferingDataToControls = true;
			if (treeListNode == null) 
				return;
			if (treeListNode.Tag is FeatureGroup)
			{
				UpdateFeatureGroupHintDetails(treeListNode.Tag as FeatureGroup);
			} 
			else if (treeListNode.Tag is HintStats)
			{
				FeatureGroup group = null;
				pnlDisplayOptions.Visible = true;
				HintStats stats = (HintStats)treeListNode.Tag;
				grpIndividualActionHintSettings.Text = string.Format("Action: \"{0}\"", stats.Name);
				
				TreeListNode groupNode = treeListNode.ParentNode;
				if (groupNode != null && groupNode.Tag is FeatureGroup)
					group = (FeatureGroup)groupNode.Tag;

				// Holds an optional note appended after the execution sentence.
				detailText = "";
				// Transfer from hint class to controls...
				if (!stats.Enabled)
				{
					rbnNeverShowThisActionHint.Checked = true;
				}
				else
				{
					if (stats.DisplayLimit <= 0)
					{
						rbnAlwaysShowHint.Checked = true;
						edtDisplayLimit.Text = "0";
					}
					else
					{
						rbnOnlyShowHintWithDisplayLimits.Checked = true;
						edtDisplayLimit.Text = stats.DisplayLimit.ToString();
						chkResetDisplayCountsForEachSession.Checked = stats.PerSessionDisplayLimits;
						// Adds the exhausted-limit note only for a limited hint whose
						// DisplayWithinLimits returns false.
						if (!stats.DisplayWithinLimits())
							detailText = "This hint has exceeded its display limit and will not be shown again.";
					}
				}

				// If parent group is deselected, disable everything on the right
				// of the hints tree and give a reason why
				if (lstActionHints.GetNodeCheck(groupNode) == CheckOption.Cleared)
				{
					// A cleared group check replaces any limit note and disables the whole options
					// panel.
					detailText = string.Format("This hint's feature group (\"{0}\") is disabled and will not be shown.", group.Name);
					EnablePanelDisplayOptions(false);
				}
				else
					EnablePanelDisplayOptions(true);

				// Runs after the radio state is set, so the spinner and checkbox follow the option
				// just checked.
				EnableDisplayLimitChildControls();
				// Display executions statistics
				string executionText = "";
				// Counts 0, 1 and 2 get worded forms; larger counts are formatted, for example
				// "executed 7 times."
				switch (stats.ExecutionCount)
				{
					case 0:
						executionText = "The action associated with this hint has not executed.";
						break;
					case 1:
						executionText = "The action associated with this hint has executed once.";
						break;
					case 2:
						executionText = "The action associated with this hint has executed twice.";
						break;
					default:
						executionText = string.Format("The action associated with this hint has executed {0} times.", stats.ExecutionCount);
						break;
				}
				if (detailText != "")
					executionText = executionText + " " + detailText;
				lblActionCount.Text = executionText;
			}
			// Clears the flag so later editor changes can reach TransferControlsToHintStats again.
			_TransferingDataToControls = false;
		}

		private void DisplayOptionChanged(object sender, EventArgs e)
		{
			OnDisplayOptionsChanged();
		}

		/// <summary>
		/// Backing delegate for DisplayOptionsChanged; add and remove combine into it and remove
		/// from it explicitly.
		/// </summary>
		private System.EventHandler _DisplayOptionsChanged;
		[Browsable(true)]
		public event System.EventHandler DisplayOptionsChanged
		{
			add
			{
				_DisplayOptionsChanged = (System.EventHandler)Delegate.Combine(_DisplayOptionsChanged, value);
			}
			remove
			{
				_DisplayOptionsChanged = (System.EventHandler)Delegate.Remove(_DisplayOptionsChanged, value);
			}
		}

		/// <summary>
		/// Raised by DisplayOptionChanged for every option editor change, including changes made
		/// while UpdateHintDetails is loading.
		/// </summary>
		protected void OnDisplayOptionsChanged()
		{
			if (_DisplayOptionsChanged != null)
				_DisplayOptionsChanged(this, new EventArgs());
		}

	}
}
