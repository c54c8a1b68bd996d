/*
 * Runs the push-down refactoring through its events: availability check, preview and Apply. Apply
 * resolves the active member and target descendant type into shared fields, then either waits for
 * the user to pick a spot with the target picker or applies at once. The picker's TargetSelected
 * handler applies using those stored fields, and Canceled clears them. _TargetPickerActive keeps
 * the availability check from clearing the fields while picking is under way. Each apply groups
 * all its edits under one multi-file compound action named after the provider.
 */
using System;
using System.ComponentModel;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_MoveMembers
{
    partial class PushMemberDownPlugIn
    {
        /// <summary>
        /// True from the moment Apply starts the target picker until the picker reports a selection
        /// or a cancel; while it is set, CleanUp is skipped so _ActiveMember and _TargetType
        /// survive until tpPushDown_TargetSelected reads them.
        /// </summary>
        private bool _TargetPickerActive;

        #region Plugin events

        private void rpPushDown_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Fields from an earlier, unfinished run are cleared before each availability check,
            // unless the target picker is still active.
            if (!_TargetPickerActive)
                CleanUp();
            ea.Available = IsAvailable(ea);
        }

        private void rpPushDown_Apply(object sender, ApplyContentEventArgs ea)
        {
            _ActiveMember = RefactoringHelper.GetActiveMember(ea.Element);
            if (_ActiveMember == null)
            {
                DevExpress.SolriNex.Diagnostics.General.Log.SendErrorWithStackTrace("Active member is null.");
                return;
            }

            _TargetType = GetTargetType(_ActiveMember, ea.SelectedSubMenuItem);
            if (_TargetType == null)
            {
                DevExpress.SolriNex.Diagnostics.General.Log.SendErrorWithStackTrace("Could not find target type declaration.");
                return;
            }
            // Set before the picker starts, so a CheckAvailability raised during picking leaves
            // the stored member and target type in place.
            _TargetPickerActive = true;
            bool targetPickerStarted = RefactoringHelper.StartTargetPicker(tpPushDown, _TargetType);
            // When the picker cannot start, the flag is reset and the move runs at once with a
            // null location, which makes GetTargetTypePoint insert at the end of the target type's
            // block.
            if (!targetPickerStarted)
            {
                _TargetPickerActive = false;
                ApplyRefactoring(_TargetType, _ActiveMember, null);
            }
        }

        private void rpPushDown_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            // Works on locals, not the shared fields, so previewing never disturbs state held for
            // a pending Apply.
            Member activeMember = RefactoringHelper.GetActiveMember(ea.Element);
            TypeDeclaration targetType = GetTargetType(activeMember, ea.SelectedSubMenuItem);

            System.Collections.Generic.List<string> namespaces;
            IElementCollection dependencies = GetDependencies(targetType, activeMember, out namespaces);
            LanguageElementCollection members = GetMembersToMove(activeMember, dependencies);
            if (members == null)
                return;

            // Preview ranges come from GetFullBlockRange (isPreview true), not the cut range that
            // the real removal uses.
            SourceRangeCollection removeRanges = new SourceRangeCollection();
            foreach (LanguageElement member in members)
                removeRanges.Add(GetElementRemoveRange(member, true));

            //...minus one because we cannot refactor the member itself
            int memberCount = members.Count - 1;
            // Examples: 3 members give memberCount 2 and " (with 2 dependencies)"; 2 give " (with
            // 1 dependency)"; 1 gives " (with no dependencies)".
            string countBadge = String.Format(" (with {0} {1})", memberCount == 0 ? "no" : memberCount.ToString(), memberCount == 1 ? "dependency" : "dependencies");
            ea.HintCaption = rpPushDown.DisplayName + "\r\n" + countBadge;

            foreach (SourceRange range in removeRanges)
                ea.AddStrikethrough(range);
        }

        private void tpPushDown_Canceled(object sender, EventArgs e)
        {
            _TargetPickerActive = false;
            CleanUp();
        }

        private void tpPushDown_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            _TargetPickerActive = false;
            ApplyRefactoring(_TargetType, _ActiveMember, ea.Location);
        }
        #endregion

        #region Private functions

        private void CleanUp()
        {
            _ActiveMember = null;
            _TargetType = null;
            _SourceTreeResolver = null;
        }

        /// <summary>
        /// The insertion range is taken before any edit and reused afterwards to scroll the target
        /// type into view. Dependencies are the members that move with the active one.
        /// FilterDependencies yields the referenced members that stay behind, whose visibility may
        /// be widened. The moved members are cloned for insertion, and namespaces are declared only
        /// after the move.
        /// </summary>
        private void PushMemberDown(TypeDeclaration targetType, Member activeMember, TargetPickerLocation location)
        {
            if (targetType == null || activeMember == null)
                return;

            System.Collections.Generic.List<string> namespaces;
            SourceRange targetRange = GetTargetTypePoint(location, targetType);

            IElementCollection dependencies = GetDependencies(targetType, activeMember, out namespaces);
            LanguageElementCollection unusedMembers = FilterDependencies(targetType, activeMember, dependencies);
            LanguageElementCollection membersToMove = GetMembersToMove(activeMember, dependencies);
            LanguageElementCollection membersToAdd = CorrectMembers(targetType, membersToMove);
            MoveMembers(targetType, activeMember, membersToMove, membersToAdd, unusedMembers, location);
            DeclareNamespaces(targetType, namespaces);
            RefactoringHelper.MakeTargetTypeVisible(targetType, targetRange);
        }

        private void ApplyRefactoring(TypeDeclaration targetType, Member activeMember, TargetPickerLocation location)
        {
            // Closed in the finally block, so the compound action ends even when PushMemberDown
            // throws.
            ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpPushDown.DisplayName, true);
            try
            {
                PushMemberDown(targetType, activeMember, location);
            }
            finally
            {
                compoundAction.Close();
            }
        }
        #endregion
    }
}
