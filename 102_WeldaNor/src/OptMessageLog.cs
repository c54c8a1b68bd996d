/*
 * Provides an options page for the message log: a maximum entry count and three logging switches.
 * On PreparePage the settings are loaded from the storage passed in the event and copied into the
 * controls. On CommitChanges the control values are copied back, saved to that storage, and
 * MessageLogOptions.SetAll is called. RestoreDefaults resets the held options and refreshes the
 * controls.
 */
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace WeldaNor {

	[UserLevel(UserLevel.Expert)]
	public class OptMessageLog : OptionsPage
	{
		private	Container	components = null;
		private Label lblMaxCount;
		private SpinEdit speMaxItemCount;
		private CheckEdit chkLogVsCommands;
		private CheckEdit chkLogToolWindowEvents;
		private CheckEdit chkLogToDisk;
		/// <summary>
		/// Working copy that every transfer between controls and storage goes through; PreparePage
		/// replaces it with the loaded instance.
		/// </summary>
		private MessageLogOptions _Options = new MessageLogOptions();

		public OptMessageLog()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		static public string	GetCategory()
		{
			return "Diagnostics";
		}
		static public string	GetPageName()
		{
			return "Message Log";	
		}
		static public DecoupledStorage Storage
		{
			// Uses the same category and page-name pair the page reports, so both point at one
			// storage.
			get{return SolriNex.Options.GetStorage(GetCategory(), GetPageName());} 
		}
		public override string Category
		{
			get{return GetCategory();}
		}
		public override string PageName
		{
			get{return GetPageName();}
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMaxCount = new System.Windows.Forms.Label();
			this.speMaxItemCount = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.chkLogVsCommands = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkLogToolWindowEvents = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkLogToDisk = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.speMaxItemCount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLogVsCommands.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLogToolWindowEvents.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLogToDisk.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblMaxCount
			// 
			this.lblMaxCount.AutoSize = true;
			this.lblMaxCount.Location = new System.Drawing.Point(16, 26);
			this.lblMaxCount.Name = "lblMaxCount";
			this.lblMaxCount.Size = new System.Drawing.Size(88, 13);
			this.lblMaxCount.TabIndex = 0;
			this.lblMaxCount.Text = "Maximum entries:";
			// 
			// speMaxItemCount
			// 
			this.speMaxItemCount.EditValue = new decimal(new int[] {
            2000,
            0,
            0,
            0});
			this.speMaxItemCount.Location = new System.Drawing.Point(120, 23);
			this.speMaxItemCount.Name = "speMaxItemCount";
			this.speMaxItemCount.Properties.Buttons.AddRange(new EditorButton[] {new EditorButton()});
			this.speMaxItemCount.Properties.DisplayFormat.FormatString = "n0";
			this.speMaxItemCount.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.speMaxItemCount.Properties.Increment = 100;
			this.speMaxItemCount.Properties.IsFloatValue = false;
			this.speMaxItemCount.Properties.Mask.EditMask = "n0";
			this.speMaxItemCount.Properties.MaxValue = new decimal(new int[] {
            100000000,
            0,
            0,
            0});
			this.speMaxItemCount.Size = new System.Drawing.Size(96, 20);
			this.speMaxItemCount.TabIndex = 1;
			this.speMaxItemCount.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// chkLogVsCommands
			// 
			this.chkLogVsCommands.Location = new System.Drawing.Point(16, 56);
			this.chkLogVsCommands.Name = "chkLogVsCommands";
			this.chkLogVsCommands.Properties.Caption = " Log Visual Studio commands";
			this.chkLogVsCommands.Size = new System.Drawing.Size(184, 21);
			this.chkLogVsCommands.TabIndex = 2;
			this.chkLogVsCommands.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// chkLogToolWindowEvents
			// 
			this.chkLogToolWindowEvents.Location = new System.Drawing.Point(16, 83);
			this.chkLogToolWindowEvents.Name = "chkLogToolWindowEvents";
			this.chkLogToolWindowEvents.Properties.Caption = " Log internal tool window events";
			this.chkLogToolWindowEvents.Size = new System.Drawing.Size(184, 21);
			this.chkLogToolWindowEvents.TabIndex = 3;
			this.chkLogToolWindowEvents.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// chkLogToDisk
			// 
			this.chkLogToDisk.Location = new System.Drawing.Point(16, 110);
			this.chkLogToDisk.Name = "chkLogToDisk";
			this.chkLogToDisk.Properties.Caption = " Log messages to disk";
			this.chkLogToDisk.Size = new System.Drawing.Size(285, 21);
			this.chkLogToDisk.TabIndex = 4;
			this.chkLogToDisk.CheckedChanged += new System.EventHandler(this.ValueChanged);
			// 
			// OptMessageLog
			// 
			this.AutoModify = false;
			this.Controls.Add(this.chkLogToDisk);
			this.Controls.Add(this.chkLogToolWindowEvents);
			this.Controls.Add(this.chkLogVsCommands);
			this.Controls.Add(this.speMaxItemCount);
			this.Controls.Add(this.lblMaxCount);
			this.Name = "OptMessageLog";
			this.PreparePage += new PreparePageEventHandler(this.OptMessageLog_PreparePage);
			this.RestoreDefaults += new RestoreDefaultsEventHandler(this.OptMessageLog_RestoreDefaults);
			this.CommitChanges += new CommitChangesEventHandler(this.OptMessageLog_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.speMaxItemCount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLogVsCommands.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLogToolWindowEvents.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLogToDisk.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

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
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void OptionsToControls()
		{
			speMaxItemCount.Value = _Options.MaxItemCount;
			chkLogVsCommands.Checked = _Options.LogVsCommands;
			chkLogToolWindowEvents.Checked = _Options.LogToolWindowInfo;
			chkLogToDisk.Checked = _Options.LogToDisk;
		}
		private void ControlsToOptions()
		{
			// The editor holds a decimal, but IsFloatValue is false and MaxValue is 100,000,000,
			// below int.MaxValue, so the cast keeps the whole number.
			_Options.MaxItemCount = (int)speMaxItemCount.Value;
			_Options.LogVsCommands = chkLogVsCommands.Checked;
			_Options.LogToolWindowInfo = chkLogToolWindowEvents.Checked;
			_Options.LogToDisk = chkLogToDisk.Checked;
		}

		private void OptMessageLog_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			_Options = MessageLogOptions.Load(ea.Storage);
			OptionsToControls();
		}

		private void OptMessageLog_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			// Copies the controls first, otherwise the save would write the values from the last
			// load.
			ControlsToOptions();
			_Options.SaveTo(ea.Storage);
			MessageLogOptions.SetAll();
		}

		private void OptMessageLog_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// This handler writes nothing to storage; saving happens only in the commit handler.
			_Options.ResetToDefaults();
			OptionsToControls();
		}

		private void ValueChanged(object sender, System.EventArgs e)
		{
			// AutoModify is false, so this shared handler for all four controls is what marks the
			// page as changed.
			Modified = true;
		}
	}
}
