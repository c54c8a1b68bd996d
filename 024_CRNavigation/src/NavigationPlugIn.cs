/*
 * Registers one navigation provider for each kind of jump, each with a factory that builds a
 * helper for the element at the caret. When availability is checked, the factory gets null event
 * arguments and only the helper's IsAvailable is used. On navigation it gets the event arguments,
 * and Jump then takes the helper to its target, runs its command, or lists several targets in a
 * popup menu. The providers live in components, so Dispose releases them with the plug-in.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Library;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using CR_Navigation.NavExt;

namespace CR_Navigation {
  /// <summary>
  /// The navigation providers of the jumps from the element at the caret: each is available where
  /// its helper finds a target, and goes to it; with several targets, a menu lists them.
  /// </summary>
  public class NavigationPlugIn : StandardPlugIn {
    /// <summary>
    /// Called with null while availability is checked and with the real arguments when navigating,
    /// so a helper must accept a null argument.
    /// </summary>
    delegate NavigationHelperBase CreateHelper(NavigationEventArgs ea);

    System.ComponentModel.IContainer components;

    public NavigationPlugIn() {
      InitializeComponent();
    }

    void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      ((ISupportInitialize)(this)).BeginInit();
      AddProvider("Implementations", "Moves the caret to a member that implements the interface member at the caret.", ea => new JumpToImplementationsHelper(ActiveMember, ea));
      AddProvider("Overrides", "Moves the caret to a member that overrides the member at the caret.", ea => new JumpToOverridesNavHelper(ActiveMember, ea));
      AddProvider("Overloads", "Moves the caret to an overload of the member at the caret.", ea => new JumpToOverloadsNavHelper(Active as IMemberElement, ea));
      AddProvider("Overloads Within Ancestors", "Moves the caret to an overload of the member at the caret, in its type or its ancestors.", ea => new JumpToOverloadsWithinAncestorsNavHelper(Active as IMemberElement, ea));
      AddProvider("Virtual Ancestor", "Moves the caret to the virtual member in an ancestor that the member at the caret overrides.", ea => new JumpToVirtualMemberAncestorNavHelper(Active as IMemberElement, ea));
      AddProvider("Abstract Ancestor", "Moves the caret to the abstract member in an ancestor that the member at the caret overrides.", ea => new JumpToAbstractMemberAncestorNavHelper(Active as IMemberElement, ea));
      AddProvider("Inheritors", "Moves the caret to a type that descends from the class at the caret.", ea => new JumpToInheritorsNavHelper(Active as ITypeElement, ea));
      AddProvider("Implementors", "Moves the caret to a type that implements the interface at the caret.", ea => new JumpToImplementorsNavHelper(Active as ITypeElement, ea));
      AddProvider("Members", "Moves the caret to a member of the type at the caret.", ea => new JumpToMembersNavHelper(Active, ea));
      AddProvider("Enum Elements", "Moves the caret to an element of the enumeration at the caret.", ea => new JumpToEnumElementsNavHelper(Active, ea));
      AddProvider("Statements", "Moves the caret to a statement of the member at the caret.", ea => new JumpToStatementsNavHelper(Active, ea));
      AddProvider("Flow Breaks", "Moves the caret to the end of a flow break (return, break, continue, throw) in the member or switch at the caret.", ea => new JumpToFlowBreaksNavHelper(Active, ea));
      AddProvider("Parent", "Moves the caret to the element that holds the element at the caret.", ea => new JumpToParentNavHelper(Active, ea));
      AddProvider("Parent Type", "Selects the name of the type that holds the element at the caret.", ea => new JumpToParentTypeNavHelper(Active, ea));
      AddProvider("Parent Member", "Selects the name of the member that holds the element at the caret.", ea => new JumpToParentMemberNavHelper(Active, ea));
      AddProvider("Children", "Moves the caret to an element that the element at the caret holds.", ea => new JumpToChildrenNavHelper(Active, ea));
      AddProvider("Next Reference", "Moves to the next reference of the linked identifier at the caret.", ea => new JumpToNextReferenseNavHelper(Active, ea));
      AddProvider("Previous Reference", "Moves to the previous reference of the linked identifier at the caret.", ea => new JumpToPrevReferenseNavHelper(Active, ea));
      ((ISupportInitialize)(this)).EndInit();
    }

    /// <summary>
    /// Each provider is named "Jump to " plus the name, so "Parent" becomes "Jump to Parent", and
    /// it shows the plain name as its display name.
    /// </summary>
    void AddProvider(string name, string description, CreateHelper create) {
      NavigationProvider provider = new NavigationProvider(this.components);
      ((ISupportInitialize)(provider)).BeginInit();
      provider.ProviderName = "Jump to " + name;
      provider.DisplayName = name;
      provider.Description = description;
      // A fresh helper is built for every check, so it reads Active or ActiveMember as they are at
      // that moment.
      provider.CheckAvailability += delegate(object sender, CheckContentAvailabilityEventArgs ea) {
        ea.Available = create(null).IsAvailable;
      };
      provider.Navigate += delegate(object sender, NavigationEventArgs ea) {
        Jump(create(ea));
      };
      ((ISupportInitialize)(provider)).EndInit();
    }

    /// <summary>
    /// The providers were created inside components, so disposing that container releases them all.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Read anew on each call, so a factory always sees the element at the caret as it is now.
    /// </summary>
    static IElement Active {
      get { return SolriNex.Source.Active; }
    }

    /// <summary>
    /// The as cast gives null when the active member is not an IMemberElement, and that null
    /// reaches the helper.
    /// </summary>
    static IMemberElement ActiveMember {
      get { return SolriNex.Source.ActiveMember as IMemberElement; }
    }

    /// <summary>
    /// Goes to the one target (or runs the jump's command); several targets are listed in a menu
    /// below the caret, and the one accepted is reached.
    /// </summary>
    static void Jump(NavigationHelperBase helper) {
      // A helper with a command is handed its first target, or null when it has none; a single
      // target is reached directly.
      if (helper.ExecCommand != null || helper.NavigableElements.Count == 1) {
        helper.Navigate(helper.NavigableElements.Count > 0 ? helper.NavigableElements[0] : null);
        return;
      }
      // Reached only when there is no command and the count is not 1, so zero means there is
      // nowhere to go.
      if (helper.NavigableElements.Count == 0)
        return;
      // The menu is created and shown at the same screen point, the caret's position.
      Point point = PointsHelper.GetCaretPositionScreenPoint(true);
      PopupMenu menu = PopupMenu.CreateInstance(point, helper);
      menu.Accepted += delegate(object sender, object item, NavigationHelperBase accepted) {
        accepted.Navigate((IElement)item);
      };
      menu.MenuClosed += delegate { menu.Close(); };
      menu.ShowPopup(point);
    }
  }
}
