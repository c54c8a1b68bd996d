/*
 * Builds an options page with one Enabled checkbox and a settings object that stores a single
 * boolean, using category "Editor\Auto Complete" and page "Smart Enter". The page loads its
 * SmartEnterOptions from Storage the first time Options is read. PreparePage copies the stored
 * value into the checkbox. CommitChanges copies the checkbox back and writes it to the storage
 * given by the event. RestoreDefaults sets the value back to false. SmartEnterOptions reads and
 * writes that value under section "Preferences", key "Enabled".
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_SmartEnter
{
	public class OptSmartEnter : OptionsPage
	{
		private CheckEdit chkEnabled;

		private System.ComponentModel.Container components = null;

		private SmartEnterOptions _Options;

		public OptSmartEnter()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		public static string GetCategory()
		{
			return @"Editor\Auto Complete";
		}

		public static string GetPageName()
		{
			return "Smart Enter";
		}

		/// <summary>
		/// Each get calls GetStorage again with the static category and page name, so code can
		/// reach these settings without creating a page.
		/// </summary>
		public static DevExpress.SolriNex.Core.DecoupledStorage Storage
		{
			get
			{
				return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName());
			}
		}

		#region Explicity Implemented Abstract Members

		public override string Category
		{
			get	{ return GetCategory(); }
		}

		public override string PageName
		{
			get	{ return GetPageName(); }
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(9, 10);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.Text = "Enabled";
			this.Controls.Add(this.chkEnabled);
			this.Name = "OptSmartEnter";
			this.Title = "Smart Enter";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartEnter_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptSmartEnter_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartEnter_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void OptSmartEnter_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			Options.Enabled = chkEnabled.Checked;
			// Writes to the storage supplied by the event, not to the static Storage property.
			Options.SaveTo(ea.Storage);
		}

		private void OptSmartEnter_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			chkEnabled.Checked = Options.Enabled;
		}

		private void OptSmartEnter_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			Options.ResetToDefaults();
			chkEnabled.Checked = Options.Enabled;
		}

		/// <summary>
		/// Loaded only once per page instance, so later changes to storage are not seen here.
		/// </summary>
		public SmartEnterOptions Options
		{
			get
			{
				if (_Options == null)
					_Options = SmartEnterOptions.Load(Storage);
				return _Options;
			}
		}
	}

	public class SmartEnterOptions
	{
		private const string STR_Preferences = "Preferences";

		private const string STR_Enabled = "Enabled";
		private const bool BOOL_EnabledDefault = false;

		private bool _Enabled;

		public SmartEnterOptions()
		{
			ResetToDefaults();
		}

		public static SmartEnterOptions Load(DevExpress.SolriNex.Core.DecoupledStorage storage)
		{
			SmartEnterOptions result = new SmartEnterOptions();
			result.LoadFrom(storage);
			return result;
		}

		public void ResetToDefaults()
		{
			_Enabled = BOOL_EnabledDefault;
		}

		public void LoadFrom(DevExpress.SolriNex.Core.DecoupledStorage storage)
		{
			// A null storage leaves current values as they are, so Load(null) returns an object
			// holding the defaults.
			if (storage == null) return;
			_Enabled = storage.ReadBoolean(STR_Preferences, STR_Enabled, BOOL_EnabledDefault);
		}

		public void SaveTo(DevExpress.SolriNex.Core.DecoupledStorage storage)
		{
			if (storage == null) return;
			storage.WriteBoolean(STR_Preferences, STR_Enabled, _Enabled);
		}

		#region Properties
		public bool Enabled
		{
			get { return _Enabled; }
			set
			{
				if (_Enabled == value) return;
				_Enabled = value;
			}
		}
		#endregion
	}

}
