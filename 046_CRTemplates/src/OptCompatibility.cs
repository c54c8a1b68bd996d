/*
 * A settings page with one check box that edits the SupressIntellisenseDot flag of a lazily
 * created CompatibilityOptions object. When the page is prepared, the flag is loaded from the
 * event's storage and copied into the check box. On commit, the check box is copied back and
 * saved. Restoring defaults resets the flag and refreshes the box.
 */
namespace CR_Templates {
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	
	using DevExpress.SolriNex.Common;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;

	[ UserLevel(UserLevel.NewUser) ]
	public class OptCompatibility : DevExpress.SolriNex.Core.OptionsPage {
		private CompatibilityOptions _Options;
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIntellisense;

		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory() {
			return "Compatibility";
		}
		public static string GetPageName() {
			return "IntelliSense";
		}
		/// <summary>
		/// Created on first use; the same instance then serves loading, committing and resetting.
		/// </summary>
		private CompatibilityOptions Options {
			get {
				if (_Options == null) {
					_Options = new CompatibilityOptions();
				}
				return _Options;
			}
		}
		private void UpdateOptions() {
			Options.SupressIntellisenseDot = chkIntellisense.Checked;
		}
		private void UpdateControls() {
			chkIntellisense.Checked = Options.SupressIntellisenseDot;
		}
		private void OptCompatibility_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea) {
			// The storage from the event is disposed as soon as loading finishes.
			using(DecoupledStorage storage = ea.Storage) {
				Options.LoadFrom(storage);
			}
			UpdateControls();
		}
		private void OptCompatibility_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea) {
			// The check box must be copied into Options first, or the value saved would be the one
			// last loaded.
			UpdateOptions();
			using(DecoupledStorage storage = ea.Storage) {
				Options.SaveTo(storage);
			}
		}
		private void OptCompatibility_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea) {
			Options.ResetToDefaults();
			UpdateControls();
		}
		public OptCompatibility() {
			InitializeComponent();
		}
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent() {
			this.chkIntellisense = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkIntellisense.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// chkIntellisense
			this.chkIntellisense.Location = new System.Drawing.Point(17, 20);
			this.chkIntellisense.Name = "chkIntellisense";
			this.chkIntellisense.Properties.Appearance.Options.UseTextOptions = true;
			this.chkIntellisense.Properties.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
			this.chkIntellisense.Properties.AutoHeight = false;
			this.chkIntellisense.Properties.Caption = "Suppress IntelliSense acceptance when potential templates (that include the inser" +
				"ted character) exist at the caret.";
			this.chkIntellisense.Size = new System.Drawing.Size(510, 61);
			this.chkIntellisense.TabIndex = 0;
			// OptCompatibility
			this.Controls.Add(this.chkIntellisense);
			this.Name = "OptCompatibility";
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptCompatibility_PreparePage);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCompatibility_RestoreDefaults);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptCompatibility_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkIntellisense.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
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
		public static string FullPath {
			// Yields "Compatibility\IntelliSense", the path that Show passes to the Options
			// command.
			get {	return GetCategory() + "\\" + GetPageName();}
		}
		public static void Show() {
			SolriNex.Command.Execute("Options", FullPath);
		}
	}
}
