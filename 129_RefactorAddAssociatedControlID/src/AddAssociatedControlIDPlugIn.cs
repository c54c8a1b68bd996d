/*
 * Offers a code action on an asp:label server control in markup that adds an AssociatedControlID
 * attribute pointing at another element's ID. The action is available when nothing is selected,
 * the caret is on the label's tag name or attributes, the attribute can be inserted, and the file
 * holds at least one element with an id. Each such ID becomes a submenu item. Previewing and
 * applying both build the same insertion from the chosen item's caption. The preview window lives
 * in a field shared between the preview and hide handlers.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.PlugInCore;
using System.Collections.Generic;
using DevExpress.Refactor.Core.ASP.ASPHelpers;

namespace Refactor_AddAssociatedControlID
{

    public partial class AddAssociatedControlIdPlugIn : StandardPlugIn
	{
		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion
        /// <summary>
        /// Set by PreparePreview and kept until the HidePreview handler hides it and resets it to
        /// null, so null means no preview is open.
        /// </summary>
        CodePreviewWindow _AddPreview;

        #region Private methods
        /// <summary>
        /// Each ID is used as both the item's name and its caption, so the selected item's Caption
        /// later becomes the attribute value.
        /// </summary>
        void AddSubMenuItems(List<string> controlsIDs, CheckAvailabilityEventArgs ea)
        {
            foreach(string controlsID in controlsIDs)
                ea.AddSubMenuItem(controlsID, controlsID, "Associate with selected control.");
        }

        /// <summary>
        /// Checks stop at the first failure, and submenu items are added only after every check
        /// passes, so an unavailable result adds no items.
        /// </summary>
        bool CheckAvailability(CheckAvailabilityEventArgs ea)
        {
            if(!IsValidSelection(ea))
                return false;

            ServerControlElement active = GetActiveLabelContol(ea.CodeActive);
            if(active == null)
                return false;

            if(!IsValidCaretPosition(ea.Caret, active))
                return false;

            // Built with an empty value only to learn whether the label can take the attribute,
            // since the real value is known only after a submenu item is chosen.
            HtmlAttributeInsertion insertAttrib = new HtmlAttributeInsertion(active, "associatedcontrolid", "");
            if(insertAttrib == null || !insertAttrib.CanInsert)
                return false;

            List<string> controlsIDs = GetControlIDsList(active);

            // An empty list means there is no control to associate with, so the action is hidden
            // rather than offered with no choices.
            if(controlsIDs == null || controlsIDs.Count <= 0)
                return false; ;

            AddSubMenuItems(controlsIDs, ea);

            return true;
        }

        void DoApply(SubMenuItem selectedSubMenuItem, ServerControlElement active, TextDocument document)
        {
            if(selectedSubMenuItem == null || active == null)
                return;

            HtmlAttributeInsertion insertAttrib = new HtmlAttributeInsertion(active, "AssociatedControlID", selectedSubMenuItem.Caption);
            if(insertAttrib == null || !insertAttrib.CanInsert || String.IsNullOrEmpty(insertAttrib.InsertionText) || insertAttrib.InsertionPoint.IsEmpty)
                return;

            // The parent undo unit, named after the provider's DisplayName, groups the insertion
            // so it can be undone as one step. The finally block commits it even if Insert throws.
            DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit unit = SolriNex.UndoStack.OpenParentUnit(rpAddAssociatedControlID.DisplayName, true);
            try                
            {
                insertAttrib.Insert();
            }
            finally
            {
                if(unit != null)
                    SolriNex.UndoStack.CommitParentUnit(unit);
            }
        }

        /// <summary>
        /// Accepts either the label element itself or an element inside it, found through
        /// GetParent. The name is lowercased before comparing, so "ASP:Label" matches, while any
        /// other control gives null.
        /// </summary>
        ServerControlElement GetActiveLabelContol(LanguageElement codeActive)
        {
            if(codeActive == null)
                return null;

            ServerControlElement active = null;

            if(codeActive is ServerControlElement)
                active = codeActive as ServerControlElement;
            else
                active = codeActive.GetParent(LanguageElementType.ServerControlElement) as ServerControlElement;

            if(active != null && active.Name.ToLower() == "asp:label")
                return active;

            return null;
        }

        List<string> GetControlIDsList(ServerControlElement active)
        {
            if(active == null)
                return null;

            SourceFile sourceFile = active.FileNode;
            if(sourceFile == null)
                return null;

            // Only the "id" attribute criterion is filled in. The matching elements from the whole
            // source file are passed to IDHelper, which returns the list of IDs.
            TagSearchParameters tagParameters = new TagSearchParameters(default(HtmlElementType), string.Empty, string.Empty, "id", string.Empty);
            List<HtmlElement> htmlElements = HtmlHelper.GetSpecificTagsList(sourceFile.Nodes, tagParameters);
            return IDHelper.GetAllElementIdInScope(htmlElements);
        }

        /// <summary>
        /// The caret counts when it lies in the tag name, for example on "asp:Label", or anywhere
        /// within the full attribute range. A position outside both ranges returns false.
        /// </summary>
        bool IsValidCaretPosition(SourcePoint caret, ServerControlElement active)
        {
            if(active == null)
                return false;

            SourceRange range = active.NameRange;
            if(range.Contains(caret))
                return true;
            
            range = HtmlHelper.GetAttributesFullRange(active);
            if(range.Contains(caret))
                return true;

            return false;
        }

        /// <summary>
        /// A null SelectedNodes array also returns false, so the action needs a known selection
        /// that is empty.
        /// </summary>
        bool IsValidSelection(CheckAvailabilityEventArgs ea)
        {
            // Nothing selected
            if(ea.SelectedNodes != null && ea.SelectedNodes.Length <= 0)
                return true;

            return false;
        }

        void PreparePreview(PrepareRefactoringPreviewEventArgs ea)
        {
            if(ea == null || ea.CodeActive == null || ea.SelectedSubMenuItem == null)
                return;

            ServerControlElement active = GetActiveLabelContol(ea.CodeActive);
            if(active == null)
                return;

            // Same insertion as DoApply uses, so the preview shows the text and position that
            // Apply will insert.
            HtmlAttributeInsertion insertAttrib = new HtmlAttributeInsertion(active, "AssociatedControlID", ea.SelectedSubMenuItem.Caption);
            if(insertAttrib == null || !insertAttrib.CanInsert || String.IsNullOrEmpty(insertAttrib.InsertionText) || insertAttrib.InsertionPoint.IsEmpty)
                return;

            // The window is kept in the field so that the HidePreview handler can close it later.
            _AddPreview = new CodePreviewWindow();
            _AddPreview.InsertionPoint = insertAttrib.InsertionPoint;
            _AddPreview.AddCode(insertAttrib.InsertionText);
            _AddPreview.ShowPreview();
        }

        private void rpAddAssociatedControlID_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Available = CheckAvailability(ea);
        }

        private void rpAddAssociatedControlID_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // The label is found again from CodeActive instead of reusing anything from the
            // availability check.
            ServerControlElement active = GetActiveLabelContol(ea.CodeActive);
            if(active == null)
                return;

            DoApply(ea.SelectedSubMenuItem, active, ea.TextDocument);
        }

        private void rpAddAssociatedControlID_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }

        private void rpAddAssociatedControlID_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if(_AddPreview != null)
            {
                _AddPreview.HidePreview();
                _AddPreview = null;
            }
        }

        private void rpAddAssociatedControlID_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Handled becomes true for the "HTML", "HTML/XML" and "CSS" language IDs and false for
            // every other ID.
            ea.Handled = (ea.LanguageID == "HTML") || (ea.LanguageID == "HTML/XML") || (ea.LanguageID == "CSS");
        }

        #endregion

        #region Constructor
        public AddAssociatedControlIdPlugIn()
        {
            // Must run first because it creates rpAddAssociatedControlID, which
            // LoadUserInterfaceText then writes to.
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #endregion

        #region LoadUserInterfaceText
        public void LoadUserInterfaceText()
        {
            // Overwrites the description and hint text set in InitializeComponent with the
            // DevExpress.Refactor.Core.UI values, and sets the DisplayName that DoApply uses to
            // name the undo unit.
            rpAddAssociatedControlID.Description = DevExpress.Refactor.Core.UI.AddAssociatedControlID.Description;
            rpAddAssociatedControlID.DisplayName = DevExpress.Refactor.Core.UI.AddAssociatedControlID.Name;

			rpAddAssociatedControlID.ActionHintText =  DevExpress.Refactor.Core.UI.AddAssociatedControlID.ActionHintText;
        }
        #endregion
    }
}
