/*
 * Edits the locator-beacon options on an options page. PreparePage loads a Settings object from
 * the page's storage, copies its values into the controls, then sets which controls are enabled
 * and the duration label. CommitChanges copies the control values back into Settings and stores
 * them, and RestoreDefaults resets Settings and refreshes the controls. Clicking the test label
 * plays a beacon centred on it, using the chosen color and duration.
 */
#region Using
using System;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.Controls.XtraEditors;
#endregion

namespace DX_MarkerEngine {
  public class OptMarkers : OptionsPage {
    #region Designer Stuff
    private Label label5;

    private CheckEdit rbnBeaconColorMatchesMarker;
    private CheckEdit chkBeaconsEnabled;
    private ColorSwatch clrCustomColor;
    private CheckEdit rbnUseCustomBeaconColor;
    private TrackBarControl trkBeaconDuration;
    private Label lblDuration;
    private Label lblBeaconColor;
    private Label lblSelectedDuration;
    private Panel panel1;
    private Label lblTest;
    private LocatorBeacon beacon;
    
    #region Designer Wizardry
    private System.ComponentModel.IContainer components;
    public OptMarkers() {
      InitializeComponent();
    }
    protected override void Initialize() {
      base.Initialize();
    }
    public static string GetCategory() {
      return "Editor\\Navigation";
    }
    public static string GetPageName() {
      return "Markers";
    }
    /// <summary>
    /// Fetches the storage keyed by this page's category and page name.
    /// </summary>
    public static DecoupledStorage Storage {
      get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
    }
    public override string Category { get { return OptMarkers.GetCategory(); } }
    public override string PageName { get { return OptMarkers.GetPageName(); } }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.clrCustomColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
      this.label5 = new System.Windows.Forms.Label();
      this.lblDuration = new System.Windows.Forms.Label();
      this.lblBeaconColor = new System.Windows.Forms.Label();
      this.rbnBeaconColorMatchesMarker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.rbnUseCustomBeaconColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkBeaconsEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.trkBeaconDuration = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
      this.lblSelectedDuration = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.lblTest = new System.Windows.Forms.Label();
      this.beacon = new DevExpress.SolriNex.PlugInCore.LocatorBeacon(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.clrCustomColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnBeaconColorMatchesMarker.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnUseCustomBeaconColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkBeaconsEnabled.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration.Properties)).BeginInit();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.beacon)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // clrCustomColor
      // 
      this.clrCustomColor.Color = System.Drawing.Color.SlateBlue;
      this.clrCustomColor.Cursor = System.Windows.Forms.Cursors.Hand;
      this.clrCustomColor.DropDownOnMouseHover = false;
      this.clrCustomColor.EditValue = "colorSwatch2";
      this.clrCustomColor.InternalCloseOnLostFocus = true;
      this.clrCustomColor.InternalCloseOnOuterMouseClick = true;
      this.clrCustomColor.Location = new System.Drawing.Point(133, 107);
      this.clrCustomColor.Name = "clrCustomColor";
      this.clrCustomColor.Properties.PopupSizeable = false;
      this.clrCustomColor.Properties.ShowPopupCloseButton = false;
      this.clrCustomColor.ShowColorName = false;
      this.clrCustomColor.Size = new System.Drawing.Size(152, 20);
      this.clrCustomColor.TabIndex = 5;
      this.clrCustomColor.ToolTip = null;
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(8, 7);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(89, 16);
      this.label5.TabIndex = 0;
      this.label5.Text = "Locator Beacons";
      // 
      // lblDuration
      // 
      this.lblDuration.AutoSize = true;
      this.lblDuration.Location = new System.Drawing.Point(20, 144);
      this.lblDuration.Name = "lblDuration";
      this.lblDuration.Size = new System.Drawing.Size(50, 16);
      this.lblDuration.TabIndex = 6;
      this.lblDuration.Text = "Duration:";
      // 
      // lblBeaconColor
      // 
      this.lblBeaconColor.AutoSize = true;
      this.lblBeaconColor.Location = new System.Drawing.Point(20, 56);
      this.lblBeaconColor.Name = "lblBeaconColor";
      this.lblBeaconColor.Size = new System.Drawing.Size(76, 16);
      this.lblBeaconColor.TabIndex = 2;
      this.lblBeaconColor.Text = "Beacon Color:";
      // 
      // rbnBeaconColorMatchesMarker
      // 
      this.rbnBeaconColorMatchesMarker.Location = new System.Drawing.Point(42, 80);
      this.rbnBeaconColorMatchesMarker.Name = "rbnBeaconColorMatchesMarker";
      this.rbnBeaconColorMatchesMarker.Properties.Caption = "Match marker color";
      this.rbnBeaconColorMatchesMarker.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Circular));
      this.rbnBeaconColorMatchesMarker.Properties.RadioGroupIndex = 0;
      this.rbnBeaconColorMatchesMarker.Size = new System.Drawing.Size(222, 18);
      this.rbnBeaconColorMatchesMarker.TabIndex = 3;
      // 
      // rbnUseCustomBeaconColor
      // 
      this.rbnUseCustomBeaconColor.Location = new System.Drawing.Point(42, 108);
      this.rbnUseCustomBeaconColor.Name = "rbnUseCustomBeaconColor";
      this.rbnUseCustomBeaconColor.Properties.Caption = "Custom:";
      this.rbnUseCustomBeaconColor.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Circular));
      this.rbnUseCustomBeaconColor.Properties.RadioGroupIndex = 0;
      this.rbnUseCustomBeaconColor.Size = new System.Drawing.Size(142, 18);
      this.rbnUseCustomBeaconColor.TabIndex = 4;
      // 
      // chkBeaconsEnabled
      // 
      this.chkBeaconsEnabled.Location = new System.Drawing.Point(23, 30);
      this.chkBeaconsEnabled.Name = "chkBeaconsEnabled";
      this.chkBeaconsEnabled.Properties.Caption = "Enabled";
      this.chkBeaconsEnabled.Size = new System.Drawing.Size(75, 18);
      this.chkBeaconsEnabled.TabIndex = 1;
      this.chkBeaconsEnabled.CheckedChanged += new System.EventHandler(this.chkBeaconsEnabled_CheckedChanged);
      // 
      // trkBeaconDuration
      // 
      this.trkBeaconDuration.EditValue = 700;
      this.trkBeaconDuration.Location = new System.Drawing.Point(77, 138);
      this.trkBeaconDuration.Name = "trkBeaconDuration";
      this.trkBeaconDuration.Properties.AllowFocused = false;
      this.trkBeaconDuration.Properties.LargeChange = 500;
      this.trkBeaconDuration.Properties.Maximum = 3000;
      this.trkBeaconDuration.Properties.Minimum = 100;
      this.trkBeaconDuration.Properties.SmallChange = 100;
      this.trkBeaconDuration.Properties.TickFrequency = 100;
      this.trkBeaconDuration.Size = new System.Drawing.Size(435, 45);
      this.trkBeaconDuration.TabIndex = 7;
      this.trkBeaconDuration.Value = 700;
      this.trkBeaconDuration.ValueChanged += new System.EventHandler(this.trkBeaconDuration_ValueChanged);
      // 
      // lblSelectedDuration
      // 
      this.lblSelectedDuration.AutoSize = true;
      this.lblSelectedDuration.Location = new System.Drawing.Point(84, 176);
      this.lblSelectedDuration.Name = "lblSelectedDuration";
      this.lblSelectedDuration.Size = new System.Drawing.Size(49, 16);
      this.lblSelectedDuration.TabIndex = 8;
      this.lblSelectedDuration.Text = "(700 ms)";
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
      this.panel1.Controls.Add(this.lblTest);
      this.panel1.Location = new System.Drawing.Point(78, 211);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(421, 223);
      this.panel1.TabIndex = 9;
      // 
      // lblTest
      // 
      this.lblTest.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lblTest.BackColor = System.Drawing.SystemColors.Control;
      this.lblTest.Location = new System.Drawing.Point(2, 2);
      this.lblTest.Name = "lblTest";
      this.lblTest.Size = new System.Drawing.Size(417, 219);
      this.lblTest.TabIndex = 0;
      this.lblTest.Text = "(click to test)";
      this.lblTest.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblTest.Click += new System.EventHandler(this.lblTest_Click);
      // 
      // beacon
      // 
      this.beacon.Color = System.Drawing.Color.SlateBlue;
      // 
      // OptMarkers
      // 
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.clrCustomColor);
      this.Controls.Add(this.lblSelectedDuration);
      this.Controls.Add(this.trkBeaconDuration);
      this.Controls.Add(this.chkBeaconsEnabled);
      this.Controls.Add(this.rbnUseCustomBeaconColor);
      this.Controls.Add(this.rbnBeaconColorMatchesMarker);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.lblDuration);
      this.Controls.Add(this.lblBeaconColor);
      this.Name = "OptMarkers";
      this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptMarkers_RestoreDefaults);
      this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptMarkers_PreparePage);
      this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptMarkers_CommitChanges);
      ((System.ComponentModel.ISupportInitialize)(this.clrCustomColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnBeaconColorMatchesMarker.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rbnUseCustomBeaconColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkBeaconsEnabled.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration.Properties)).EndInit();
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.beacon)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
    }
    protected override void Dispose(bool aDisposing) {
      if (aDisposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(aDisposing);
    }
    #endregion
    #endregion

    /// <summary>
    /// The custom color is saved even when "Match marker color" is selected, so it survives
    /// switching between the two options.
    /// </summary>
    private void OptMarkers_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
      Settings.BeaconsEnabled = chkBeaconsEnabled.Checked;
      Settings.BeaconColorMatchesMarker = rbnBeaconColorMatchesMarker.Checked;
      Settings.BeaconColor = clrCustomColor.Color;
      Settings.BeaconDuration = trkBeaconDuration.Value;
      Settings.Store(ea.Storage);
    }

    /// <summary>
    /// Load must run before RefreshFromSettings so the controls show the stored values.
    /// EnableControls and UpdateDurationLabel are called directly because their change handlers
    /// fire only when a value actually changes.
    /// </summary>
    private void OptMarkers_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      Settings.Load(ea.Storage);
      lblTest.BackColor = SolriNex.VSSettings.BackgroundColor;
      lblTest.ForeColor = SolriNex.VSSettings.PlainText.ForegroundColor;
      RefreshFromSettings();
      EnableControls();
      UpdateDurationLabel();
    }

    private void OptMarkers_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      Settings.ResetToDefaults();
      RefreshFromSettings();
    }

    /// <summary>
    /// Setting the checkbox and trackbar here can fire their change handlers, which update the
    /// enabled state and the duration label.
    /// </summary>
    void RefreshFromSettings() {
      chkBeaconsEnabled.Checked = Settings.BeaconsEnabled;
      rbnBeaconColorMatchesMarker.Checked = Settings.BeaconColorMatchesMarker;
      // Sets the custom option to the opposite value so exactly one option of the pair is checked.
      rbnUseCustomBeaconColor.Checked = !rbnBeaconColorMatchesMarker.Checked;
      clrCustomColor.Color = Settings.BeaconColor;
      trkBeaconDuration.Value = Settings.BeaconDuration;
    }

    private Settings _Settings;
    /// <summary>
    /// Created lazily on first access; the same instance is shared by load, commit and reset.
    /// </summary>
    public Settings Settings {
      get {
        if (_Settings == null)
          _Settings = new Settings();
        return _Settings;
      }
    }

    private void chkBeaconsEnabled_CheckedChanged(object sender, EventArgs e) {
      EnableControls();
    }

    /// <summary>
    /// Every control below the Enabled checkbox follows its checked state.
    /// </summary>
    public void EnableControls() {
      bool flag = chkBeaconsEnabled.Checked;
      rbnBeaconColorMatchesMarker.Enabled = flag;
      clrCustomColor.Enabled = flag;
      rbnUseCustomBeaconColor.Enabled = flag;
      trkBeaconDuration.Enabled = flag;
      lblDuration.Enabled = flag;
      lblBeaconColor.Enabled = flag;
      lblSelectedDuration.Enabled = flag;
    }

    public void UpdateDurationLabel() {
      // A trackbar value of 700 gives "(700 ms)".
      lblSelectedDuration.Text = string.Format("({0} ms)", trkBeaconDuration.Value);
    }

    private void trkBeaconDuration_ValueChanged(object sender, EventArgs e) {
      UpdateDurationLabel();
    }

    /// <summary>
    /// With "Match marker color" selected, the preview uses red.
    /// </summary>
    private void lblTest_Click(object sender, EventArgs e) {
      if (rbnBeaconColorMatchesMarker.Checked) {
        beacon.Color = Color.Red;
      } else {
        beacon.Color = clrCustomColor.Color;
      }

      beacon.Duration = trkBeaconDuration.Value;
      // Stops a beacon that is still running so the new one starts from the beginning.
      if (beacon.PercentRemaining > 0)
        beacon.Stop();
      const int BEACON_SIZE = 150;
      int locationX = lblTest.Width/2;
      int locationY = lblTest.Height/2;
      // Centres a 150-pixel square on the label. For a 417x219 label the centre is (208,109), so
      // the square's corner is at (133,34).
      Rectangle boundingRectangle = new Rectangle(locationX - BEACON_SIZE/2, locationY - BEACON_SIZE/2, BEACON_SIZE, BEACON_SIZE);
      beacon.Start((HWND)lblTest.Handle, boundingRectangle);
    }
  }
}
