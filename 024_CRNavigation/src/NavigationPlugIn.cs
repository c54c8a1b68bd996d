using System.ComponentModel;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Library;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using CR_Navigation.NavExt;

namespace CR_Navigation {
  /// <summary>
  /// The navigation providers of the jumps from the member at the caret: each is available where
  /// its helper finds a target, and goes to the first one.
  /// </summary>
  public class NavigationPlugIn : StandardPlugIn {
    System.ComponentModel.IContainer components;
    NavigationProvider npJumpToImplementations;

    public NavigationPlugIn() {
      InitializeComponent();
    }

    void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.npJumpToImplementations = new NavigationProvider(this.components);
      ((ISupportInitialize)(this.npJumpToImplementations)).BeginInit();
      ((ISupportInitialize)(this)).BeginInit();
      this.npJumpToImplementations.ProviderName = "Jump to Implementations";
      this.npJumpToImplementations.DisplayName = "Implementations";
      this.npJumpToImplementations.Description = "Moves the caret to a member that implements the interface member at the caret.";
      this.npJumpToImplementations.CheckAvailability += new CheckAvailabilityEventHandler(this.npJumpToImplementations_CheckAvailability);
      this.npJumpToImplementations.Navigate += new NavigationEventHandler(this.npJumpToImplementations_Navigate);
      ((ISupportInitialize)(this.npJumpToImplementations)).EndInit();
      ((ISupportInitialize)(this)).EndInit();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    static IMemberElement ActiveMember {
      get { return SolriNex.Source.ActiveMember as IMemberElement; }
    }

    void npJumpToImplementations_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
      ea.Available = new JumpToImplementationsHelper(ActiveMember, null).IsAvailable;
    }

    void npJumpToImplementations_Navigate(object sender, NavigationEventArgs ea) {
      JumpToImplementationsHelper helper = new JumpToImplementationsHelper(ActiveMember, ea);
      if (helper.NavigableElements.Count > 0)
        helper.Navigate(helper.NavigableElements[0]);
    }
  }
}
