/*
 * Adds two editor actions that raise or lower the visibility of the member at the caret or of the
 * members in the selection. Both actions share one availability check and lead into
 * CycleVisibility(direction). That method gathers the target elements and steps each element's
 * visibility through its list of valid visibilities, wrapping at the ends. It applies the change
 * through the language or source service, then restores the saved selection and points a hint at
 * the first element. When selected elements differ in visibility, a dialog offering only the
 * visibilities all of them allow lets the user choose.
 */
using System;
using System.Collections;
using System.Drawing;

using DevExpress.SolriNex.Core; 
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser; 
using DevExpress.SolriNex.Menus;

namespace CR_ScopeHelper
{
  public class ScopeHelperPlugIn : StandardPlugIn
  {
    internal bool _OrderAsProtectedInternal = true;

    #region Class enumerations / structures
    enum CycleDirection
    {
      Up,
      Down
    }
    #endregion

    #region Data Members
    private DevExpress.SolriNex.Core.Action cmdScopeCycleDown;
    private DevExpress.SolriNex.Core.Action cmdScopeCycleUp;

    /// <summary>
    /// Holds the selection taken just before a change so it can be put back afterwards; null when
    /// nothing is pending.
    /// </summary>
    private DevExpress.SolriNex.Core.SelectionState _SelectionState;

    /// <summary>
    /// Hint shown after a change, pointed at the start position of the first changed element.
    /// </summary>
    private ActionHint actVisibilityChange;

    private System.ComponentModel.IContainer components;
    #endregion

    public ScopeHelperPlugIn()
    {
      // Required for Windows.Forms Class Composition Designer support
      InitializeComponent();
    }

    #region PlugIn methods
    public override void InitializePlugIn()
    {
      LoadSettings();
    }
    #endregion

    #region InitializeComponent
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ScopeHelperPlugIn));
      this.cmdScopeCycleDown = new DevExpress.SolriNex.Core.Action(this.components);
      this.cmdScopeCycleUp = new DevExpress.SolriNex.Core.Action(this.components);
      this.actVisibilityChange = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.cmdScopeCycleDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cmdScopeCycleUp)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actVisibilityChange)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

      // 
      // cmdScopeCycleDown
      // 
      this.cmdScopeCycleDown.ActionName = "ScopeCycleDown";
      this.cmdScopeCycleDown.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.cmdScopeCycleDown.Description = "Decreases the visibility (e.g., moving from public to private) of the member at t" +
        "he caret.";
      this.cmdScopeCycleDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdScopeCycleDown.Image")));
      this.cmdScopeCycleDown.ImageBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
      this.cmdScopeCycleDown.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdScopeCycleDown_Execute);
      this.cmdScopeCycleDown.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.cmdScopeCycle_CheckAvailability);
    
      // 
      // cmdScopeCycleUp
      // 
      this.cmdScopeCycleUp.ActionName = "ScopeCycleUp";
      this.cmdScopeCycleUp.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.cmdScopeCycleUp.Description = "Increases the visibility (e.g., moving from private to public) of the member at " +
        "the caret.";
      this.cmdScopeCycleUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdScopeCycleUp.Image")));
      this.cmdScopeCycleUp.ImageBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
      this.cmdScopeCycleUp.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdScopeCycleUp_Execute);
      this.cmdScopeCycleUp.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.cmdScopeCycle_CheckAvailability);
    
      // 
      // actVisibilityChange
      // 
      this.actVisibilityChange.Color = System.Drawing.Color.DarkSalmon;
      this.actVisibilityChange.Distance = 80;
      this.actVisibilityChange.Feature = "Code Creation";
      this.actVisibilityChange.OptionsPath = null;
      this.actVisibilityChange.ResetDisplayCountOnStartup = false;
      this.actVisibilityChange.Text = "Visibility Change";

      ((System.ComponentModel.ISupportInitialize)(this.cmdScopeCycleDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cmdScopeCycleUp)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actVisibilityChange)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    #region Action handlers
    private void cmdScopeCycleDown_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
    {
      CycleVisibility(CycleDirection.Down);
    }

    private void cmdScopeCycleUp_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
    {
      CycleVisibility(CycleDirection.Up);
    }

    #endregion

    private void LoadSettings()
    {
    }

    private void SaveSelection()
    {
      _SelectionState = SolriNex.Selection.Save();
    }

    private void RestoreSelection()
    {
      // The field is cleared after restoring, so a later call cannot reapply an old selection.
      if(_SelectionState != null)
      {
        SolriNex.Selection.Restore(_SelectionState);
        _SelectionState = null;
      }
    }

    /// <summary>
    /// Up takes the next entry in possibilities and Down the previous one, both wrapping around the
    /// ends of the array.
    /// </summary>
    private MemberVisibility CycleVisibility(MemberVisibility current, MemberVisibility [] possibilities, CycleDirection direction)
    {
      if(direction == CycleDirection.Up)
        return NextVisibility(current, possibilities);
      else
        return PreviousVisibility(current, possibilities);
    }

    private MemberVisibility CycleVisibility(AccessSpecifiedElement element, CycleDirection direction)
    {
      if(direction == CycleDirection.Up)
        return NextVisibility(element);
      else
        return PreviousVisibility(element);
    }

    private void CycleVisibility(CycleDirection direction)
    {
      if(!ActiveLanguageSupportsVisibilityChange)
        return;
      AccessSpecifiedElement [] lElements = GetElements();

      // Null means there is no active selection or no eligible element. GetElements never returns
      // an empty array, so lElements[0] exists below.
      if(lElements == null)
        return;

      // The first element's start is read before any edit so the hint can point there once the
      // change is done.
      int lNewLine = -1;
      int lNewOffset = -1;
      if (lElements.Length > 0)
      {
        lNewLine = lElements[0].StartLine;
        lNewOffset = lElements[0].StartOffset;
      }
      
      SaveSelection();

      if(lElements.Length > 1)
      {
        // Only visibilities valid for every selected element can be offered in the dialog.
        MemberVisibility [] lStandardVisibilities = IntersectVisibilities(lElements);
        MemberVisibility lNewVisibility;
        // When all elements share a visibility, the first element's own list decides the new
        // value. Otherwise the dialog opens, preselected with the result of cycling the first
        // element's visibility within the common list.
        if(ElementsHaveSameVisibility(lElements))
          lNewVisibility = CycleVisibility(lElements[0], direction);
        else
          lNewVisibility	= ScopeChoiceForm.ChooseVisibility(lStandardVisibilities,
                                                         CycleVisibility(lElements[0].Visibility, lStandardVisibilities, direction));
        // Illegal comes from a cancelled dialog, an empty common list or an element without a
        // visibility list; the code is then left unchanged.
        if(lNewVisibility == MemberVisibility.Illegal)
          return;
        // For C++ each element's section visibility is changed separately, from the last element
        // back to the first; other languages change all elements in one call.
        if(SolriNex.Language.IsCPlusPlus)
          for(int i = lElements.Length - 1; i >= 0; i--)
            SolriNex.Language.ChangeElementSectionVisibility(lElements[i], lNewVisibility);
        else
          SolriNex.Source.ChangeVisibility(lElements, lNewVisibility);
      }
      else
      {
        MemberVisibility lNewVisibility = CycleVisibility(lElements[0], direction);
        if(lNewVisibility == MemberVisibility.Illegal)
          return;
        if(SolriNex.Language.IsCPlusPlus)
          SolriNex.Language.ChangeElementSectionVisibility(lElements[0], lNewVisibility);
        else
          SolriNex.Source.ChangeVisibility(lElements[0], lNewVisibility);
      }
      RestoreSelection();
      actVisibilityChange.PointTo(lNewLine, lNewOffset);
    }

    /// <summary>
    /// False for null or empty input; otherwise every element is compared with the first one's
    /// visibility.
    /// </summary>
    private bool ElementsHaveSameVisibility(AccessSpecifiedElement [] aElements)
    {
      if(aElements == null || aElements.Length == 0)
        return false;
      MemberVisibility lVisibility = aElements[0].Visibility;
      for(int i = 1; i < aElements.Length; i++)
        if(aElements[i].Visibility != lVisibility)
          return false;
      return true;
    }

    /// <summary>
    /// An element is added only if it is access-specified, its visibility is not fixed and it has
    /// more than one valid visibility, so cycling can actually change it. Returns whether it was
    /// added.
    /// </summary>
    private bool AddValidElement(ArrayList list, LanguageElement element)
    {
      if(list == null)
        return false;
      if(element is AccessSpecifiedElement)
      {
        AccessSpecifiedElement lElement = (AccessSpecifiedElement)element;
        if (!lElement.VisibilityIsFixed)
        {
          MemberVisibility [] lVisibilities = lElement.ValidVisibilities; ;
          if(lVisibilities != null && lVisibilities.Length > 1)
          {
            list.Add(lElement);
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Nodes in a non-empty selection are tried first. If none qualify, the walk starts at the
    /// active element and climbs through its parents, taking only the innermost element that
    /// qualifies. No result gives null, not an empty array.
    /// </summary>
    private AccessSpecifiedElement [] GetElements()
    {
      TextSelection lSelection = SolriNex.Selection.Active;
      if(lSelection == null)
        return null;
      ArrayList lElements = new ArrayList();
      if(!lSelection.IsEmpty)
      {
        LanguageElement [] lSelectedNodes = SolriNex.Source.GetSelectedNodes();
        for(int i = 0; i < lSelectedNodes.Length; i++)
          AddValidElement(lElements, lSelectedNodes[i]);
      }
      if (lElements.Count == 0)
      {
        LanguageElement lCurrentElement = SolriNex.Source.Active;
        while (lCurrentElement != null)
        {
          if (AddValidElement(lElements, lCurrentElement))
            break;
          lCurrentElement = lCurrentElement.Parent;
        }
      }
      if (lElements.Count > 0)
      {
        AccessSpecifiedElement [] lResult = new AccessSpecifiedElement[lElements.Count];
        lElements.CopyTo(lResult);
        return lResult;
      }
      else
        return null;
    }

    /// <summary>
    /// Linear search returning the first matching index, or -1 when the value is absent.
    /// </summary>
    private int IndexOfVisibility(MemberVisibility toFind, MemberVisibility [] toSearch)
    {
      for(int i = 0; i < toSearch.Length; i++)
        if(toSearch[i] == toFind)
          return i;
      return -1;
    }

    /// <summary>
    /// Starts from the first list and removes each entry missing from any later list, so the result
    /// keeps the first list's order. Example: {Private, Protected, Public} and {Protected, Public}
    /// give {Protected, Public}. The inner loop runs backwards so RemoveAt does not skip the next
    /// entry. An empty intersection is possible.
    /// </summary>
    private MemberVisibility [] IntersectVisibilities(MemberVisibility [][] aVisibilities)
    {
      if(aVisibilities == null || aVisibilities.Length == 0)
        return null;
      ArrayList lIntersection = new ArrayList();
      lIntersection.AddRange(aVisibilities[0]);
      for(int i = 1; i < aVisibilities.Length; i++)
      {
        for(int i1 = lIntersection.Count-1; i1 >= 0; i1--)
        {
          MemberVisibility lVis = (MemberVisibility)lIntersection[i1];
          bool lFoundIt = false;
          for(int i2 = aVisibilities[i].Length-1; i2 >= 0; i2--)
          {
            if(aVisibilities[i][i2] == lVis)
            {
              lFoundIt = true;
              break;
            }
          }
          if(!lFoundIt)
            lIntersection.RemoveAt(i1);
        }
      }
      MemberVisibility [] lResult = new MemberVisibility[lIntersection.Count];
      lIntersection.CopyTo(lResult);
      return lResult;
    }

    private MemberVisibility [] IntersectVisibilities(AccessSpecifiedElement [] lElements)
    {
      if(lElements == null || lElements.Length == 0)
        return null;
      MemberVisibility [][] lVisibilities = new MemberVisibility[lElements.Length][];
      for(int i = 0; i < lElements.Length; i++)
        lVisibilities[i] = lElements[i].GetValidVisibilities();
      return IntersectVisibilities(lVisibilities);
    }

    /// <summary>
    /// An empty list returns current and a single entry is always returned. A found value moves to
    /// the next index, wrapping: in [A, B, C], C yields A. If current is absent, the smallest entry
    /// whose enum value is greater than current is chosen, or the first entry when none is greater.
    /// Illegal marks "none found yet".
    /// </summary>
    private MemberVisibility NextVisibility(MemberVisibility current, MemberVisibility [] possibilities)
    {
      if(possibilities == null)
        throw new ArgumentNullException("possibilities");
      if(possibilities.Length == 0)
        return current;
      if(possibilities.Length == 1)
        return possibilities[0];
      int lCurrentIndex = IndexOfVisibility(current, possibilities);
      if(lCurrentIndex != -1)
      {
        lCurrentIndex++;
        if(lCurrentIndex == possibilities.Length)
          lCurrentIndex = 0;
      }
      else
      {
        MemberVisibility lClosestVis = MemberVisibility.Illegal;
        for(int i = 0; i < possibilities.Length; i++)
          if(possibilities[i] > current)
            if(possibilities[i] < lClosestVis || lClosestVis == MemberVisibility.Illegal)
              lClosestVis = possibilities[i];
        if(lClosestVis == MemberVisibility.Illegal)
          lClosestVis = possibilities[0];
        lCurrentIndex = IndexOfVisibility(lClosestVis, possibilities);
      }
      return possibilities[lCurrentIndex];
    }

    /// <summary>
    /// A null list gives Illegal, which CycleVisibility(direction) treats as no change.
    /// </summary>
    private MemberVisibility NextVisibility(AccessSpecifiedElement element)
    {
      MemberVisibility [] lPossibilities = element.ValidVisibilities;
      if(lPossibilities == null)
        return MemberVisibility.Illegal;
      return NextVisibility(element.Visibility, lPossibilities);
    }

    /// <summary>
    /// Mirror of NextVisibility: a found value steps back one index, so index 0 of three wraps to
    /// index 2. An absent value takes the largest entry below current, or the last entry when none
    /// is lower.
    /// </summary>
    private MemberVisibility PreviousVisibility(MemberVisibility current, MemberVisibility [] possibilities)
    {
      if(possibilities == null)
        throw new ArgumentNullException("possibilities");
      if(possibilities.Length == 0)
        return current;
      if(possibilities.Length == 1)
        return possibilities[0];
      int lCurrentIndex = IndexOfVisibility(current, possibilities);
      if(lCurrentIndex != -1)
      {
        lCurrentIndex--;
        if(lCurrentIndex == -1)
          lCurrentIndex = possibilities.Length-1;
      }
      else
      {
        MemberVisibility lClosestVis = MemberVisibility.Illegal;
        for(int i = 0; i < possibilities.Length; i++)
          if(possibilities[i] < current)
            if(possibilities[i] > lClosestVis || lClosestVis == MemberVisibility.Illegal)
              lClosestVis = possibilities[i];
        if(lClosestVis == MemberVisibility.Illegal)
          lClosestVis = possibilities[possibilities.Length-1];
        lCurrentIndex = IndexOfVisibility(lClosestVis, possibilities);

        
      }
      return possibilities[lCurrentIndex];
    }

    /// <summary>
    /// A null list gives Illegal, so the caller leaves the element unchanged.
    /// </summary>
    private MemberVisibility PreviousVisibility(AccessSpecifiedElement element)
    {
      MemberVisibility [] lPossibilities = element.ValidVisibilities;
      if(lPossibilities == null)
        return MemberVisibility.Illegal;
      return PreviousVisibility(element.Visibility, lPossibilities);
    }

    /// <summary>
    /// Uses the same language check and element gathering as the execute path, so an action is
    /// offered only when it has something to act on.
    /// </summary>
    private bool GetAvailability()
    {
      if(!ActiveLanguageSupportsVisibilityChange)
        return false;
      AccessSpecifiedElement [] lElements = GetElements();
      if(lElements == null || lElements.Length == 0)
        return false;
      return true;
    }

    /// <summary>
    /// False when no language extension is active.
    /// </summary>
    private bool ActiveLanguageSupportsVisibilityChange
    {
      get
      {
        LanguageExtensionBase lLanguage = SolriNex.Language.ActiveExtension;
        return (lLanguage != null && lLanguage.SupportsVisibility);
      }
    }

    #region Dispose
    protected override void Dispose(bool aDisposing)
    {
      if(aDisposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(aDisposing);
    }
    #endregion

    /// <summary>
    /// Both cycle actions use this handler, so their availability is always identical.
    /// </summary>
    private void cmdScopeCycle_CheckAvailability(DevExpress.SolriNex.Core.CheckActionAvailabilityEventArgs ea)
    {
      ea.Available = GetAvailability();
    }
  }
}
