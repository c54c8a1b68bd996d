/*
 * Lets the user edit the colours of the target picker and the reorder selector through two
 * embedded appearance-settings controls. The host raises PreparePage, which loads both controls
 * from the page storage. CommitChanges saves both controls and then refreshes any active picker,
 * so a picker already on screen shows the new colours. RestoreDefaults only resets the controls'
 * colours. The two static Load methods apply the stored settings without creating the page.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
namespace Refactor_Engine
{
	public class OptSelectors : OptionsPage
	{
		private System.Windows.Forms.Label lblPickerAppearance;
		private System.Windows.Forms.Label lblReorderSelectorAppearance;
		private System.ComponentModel.Container components = null;
    private TargetPickerAppearanceSettings psPicker;
    private ReorderSelectorAppearanceSettings ssReorderSelector;

		public OptSelectors()
    {
			// This call is required by the Windows.Forms Designer.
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
      return @"Selectors";
    }

    public static DecoupledStorage Storage
    {
      get { return SolriNex.Options.GetStorage(OptSelectors.GetCategory(), OptSelectors.GetPageName()); }
    }

    public override string Category
    {
      get
      {
        return OptSelectors.GetCategory();
      }
    }

    public override string PageName
    {
      get
      {
        return OptSelectors.GetPageName();
      }
    }

    #region Preset OptionsPage Subroutines
    private void InitializeComponent()
    {
      this.psPicker = new Refactor_Engine.TargetPickerAppearanceSettings();
      this.lblPickerAppearance = new System.Windows.Forms.Label();
      this.lblReorderSelectorAppearance = new System.Windows.Forms.Label();
      this.ssReorderSelector = new Refactor_Engine.ReorderSelectorAppearanceSettings();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // psPicker
      // 
      this.psPicker.FillColor = System.Drawing.Color.LightCoral;
      this.psPicker.FillOpacity = 100;
      this.psPicker.LineColor = System.Drawing.Color.Red;
      this.psPicker.Location = new System.Drawing.Point(16, 32);
      this.psPicker.Name = "psPicker";
      this.psPicker.Size = new System.Drawing.Size(232, 135);
      this.psPicker.TabIndex = 7;
      // 
      // lblPickerAppearance
      // 
      this.lblPickerAppearance.AutoSize = true;
      this.lblPickerAppearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
      this.lblPickerAppearance.Location = new System.Drawing.Point(8, 8);
      this.lblPickerAppearance.Name = "lblPickerAppearance";
      this.lblPickerAppearance.Size = new System.Drawing.Size(140, 16);
      this.lblPickerAppearance.TabIndex = 8;
      this.lblPickerAppearance.Text = "Target Picker appearance";
      // 
      // lblReorderSelectorAppearance
      // 
      this.lblReorderSelectorAppearance.AutoSize = true;
      this.lblReorderSelectorAppearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
      this.lblReorderSelectorAppearance.Location = new System.Drawing.Point(8, 192);
      this.lblReorderSelectorAppearance.Name = "lblReorderSelectorAppearance";
      this.lblReorderSelectorAppearance.Size = new System.Drawing.Size(159, 16);
      this.lblReorderSelectorAppearance.TabIndex = 9;
      this.lblReorderSelectorAppearance.Text = "Reorder Selector appearance";
      // 
      // ssReorderSelector
      // 
      this.ssReorderSelector.FillOpacity = 0;
      this.ssReorderSelector.Location = new System.Drawing.Point(16, 216);
      this.ssReorderSelector.Name = "ssReorderSelector";
      this.ssReorderSelector.SelectorColor = System.Drawing.Color.Red;
      this.ssReorderSelector.Size = new System.Drawing.Size(244, 104);
      this.ssReorderSelector.TabIndex = 10;
      // 
      // OptSelectors
      // 
      this.Controls.Add(this.ssReorderSelector);
      this.Controls.Add(this.lblReorderSelectorAppearance);
      this.Controls.Add(this.lblPickerAppearance);
      this.Controls.Add(this.psPicker);
      this.Name = "OptSelectors";
      this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSelectors_RestoreDefaults);
      this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptSelectors_PreparePage);
      this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptSelectors_CommitChanges);
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose (disposing);
    }

    /// <summary>
    /// Refresh is skipped when no picker is active.
    /// </summary>
    private void RefreshActivePicker()
    {
      if (SolriNex.Refactoring.PickerIsActive)
        SolriNex.Refactoring.ActivePicker.Refresh();
    }

    public static void LoadTargetPickerOptions()
    {
      // The storage is opened from the static Storage property and disposed as soon as the
      // settings have been applied.
      using (DecoupledStorage store = Storage)
        TargetPickerAppearanceSettings.SetupPickerOptions(store);
    }

    public static void LoadReorderSelectorOptions()
    {
      using (DecoupledStorage store = Storage)
        ReorderSelectorAppearanceSettings.SetupPickerOptions(store);
    }

    private void OptSelectors_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      psPicker.ResetColors();
      ssReorderSelector.ResetColors();
    }

    private void OptSelectors_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      psPicker.LoadOptions(ea.Storage);
      ssReorderSelector.LoadOptions(ea.Storage);
    }

    private void OptSelectors_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
      psPicker.SaveOptions(ea.Storage);
      ssReorderSelector.SaveOptions(ea.Storage);
      // Refresh runs after both saves so that the picker redraws with the committed values.
      RefreshActivePicker();
    }
  }
}
