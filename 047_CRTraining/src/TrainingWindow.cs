/*
 * Shows context-sensitive shortcut and template hints as HTML in an embedded browser inside a tool
 * window. The caret, text-change and language-element handlers only raise "recently" flags. The
 * idle handler checks those flags and calls UpdateContext once the editor has been idle long
 * enough and has focus. Setting TemplateContext recalculates the left-hand text and calls
 * UpdateHint, which sends the context to one Show method that fills the browser. The filter label
 * opens a namespace filter dialog, and accepting it marks the filters changed and refreshes the
 * window.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;

using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.PlugInCore;

namespace CR_Training
{
    partial class TrainingWindow : ToolWindowPlugIn
    {
        /// <summary>
        /// The answer goes back through the out parameter and comes straight from
        /// Context.TypeCanBeInherited for the full type name.
        /// </summary>
        private void ehTypeCanBeInherited(string fullTypeName, out bool okayToAdd)
        {
            okayToAdd = Context.TypeCanBeInherited(fullTypeName);
        }

        /// <summary>
        /// True whenever the editor selection is in any state other than None.
        /// </summary>
        private bool CanReduceSelection
        {
            get
            {
                return SolriNex.Selection.State != SelectedState.None;
            }
        }

        private void ShowCamelCaseNavShortcuts()
        {
            // Any of the four rows may come back empty, so the combined string can stay empty.
            string shortcuts = string.Empty;
            shortcuts += ExplicitShortcutRow(ShortcutFormat("Alt+Left"), "camel-case left");
            shortcuts += ExplicitShortcutRow(ShortcutFormat("Alt+Right"), "camel-case right");
            shortcuts += ExplicitShortcutRow(ShortcutFormat("Shift+Alt+Left"), "select camel-case left");
            shortcuts += ExplicitShortcutRow(ShortcutFormat("Shift+Alt+Right"), "select camel-case right");
            // When no camel-case row was produced, a random tip is shown instead of an empty
            // table.
            if (shortcuts == string.Empty)
            {
                ShowRandomTip();
                return;
            }
            // The camel-case table is closed with LastRowOfTable and followed by the
            // selection-navigation table (passed false), the markers table and the providers
            // table.
            Browser.HTML = GetFieldLinkTable() + GetTitle("Camel Case Navigation") + GetTable(shortcuts + LastRowOfTable) + GetSelectionNavTable(false) + GetMarkersTable() + GetProvidersTable();
        }

        private void ShowStructuralNavShortcuts()
        {
            // mainTable is never filled here, so it adds nothing to the concatenation below.
            string mainTable = string.Empty;
            string selectionExtendingTable = string.Empty;
            string selectionExtensionTable = string.Empty;
            selectionExtendingTable += ShortcutsRow("SelectionIncludeNextElement", "extend to next element");
            selectionExtendingTable += ShortcutsRow("SelectionIncludePreviousElement", "extend to previous element");
            // The "Selection Extend" title and table are built only if at least one of the two
            // commands produced a row, so no heading appears over an empty table.
            if (selectionExtendingTable != string.Empty)
                selectionExtensionTable = GetTitle("Selection Extend") + GetTable(selectionExtendingTable + LastRowOfTable);
            Browser.HTML = mainTable + GetStructuralNavTable() + selectionExtensionTable + GetClipboardOpsTable() + GetProvidersTable();
        }

        private void ShowRegionShortcuts()
        {
            string regionTable = string.Empty;
            string regionTableHtml = string.Empty;
            regionTable += ShortcutsRow("Edit.ToggleOutliningExpansion", "expand/collapse region");
            if (regionTable != string.Empty)
                regionTableHtml = GetTitle("Regions") + GetTable(regionTable + LastRowOfTable);
            string html = regionTableHtml + GetStructuralNavTable() + GetClipboardOpsTable();
            // If the region section and both shared tables are all empty, a random tip is shown
            // rather than blank HTML.
            if (html != string.Empty)
                Browser.HTML = html;
            else
                ShowRandomTip();
        }

        private void UpdateHint()
        {
            // The filter's table ID is reset before the expansion check, so it happens even when
            // the method returns early.
            _Filter.ResetTableID();
            // Nothing is rebuilt while a text expansion is running, which also keeps its variables
            // from being cleared partway through.
            if (SolriNex.TextExpansions.IsExpanding)
                return;

            SolriNex.TextExpansions.Variables.Clear();
            // Each known context shows its own view and returns; any other value falls through to
            // a random tip.
            switch (_TemplateContext)
            {
                case TemplateContext.TypeDeclarations:
                    ShowTypeDeclarationTemplates();
                    return;

                case TemplateContext.NestedTypesAndMembers:
                    ShowMembersAndNestedTypes(false);
                    return;

                // Interface contexts reuse the member view with the flag set to true.
                case TemplateContext.InterfaceMembersOnly:
                    ShowMembersAndNestedTypes(true);
                    return;

                case TemplateContext.Parameters:
                    ShowParameterTemplates();
                    return;

                case TemplateContext.Expressions:
                    ShowExpressionTemplates();
                    return;

                case TemplateContext.Statements:
                    ShowStatementTemplates();
                    return;

                case TemplateContext.MultiLineSelection:
                    ShowMultiLineSelectionShortcuts();
                    return;

                case TemplateContext.LineFragmentSelection:
                    ShowSingleLineSelectionShortcuts();
                    return;

                case TemplateContext.CamelCase:
                    ShowCamelCaseNavShortcuts();
                    return;

                case TemplateContext.AtStartOfNode:
                    ShowStructuralNavShortcuts();
                    return;

                case TemplateContext.AtRegion:
                    ShowRegionShortcuts();
                    return;

                case TemplateContext.WcfConfig:
                    ShowWcfTemplates();
                    return;

                case TemplateContext.Html:
                    ShowHtmlTemplates();
                    return;

                default:
                    ShowRandomTip();
                    break;
            }
        }

        #region SolriNex events

        private void events_EditorFontChanged(EventArgs ea)
        {
            _Filter.EditorFontChanged();
        }

        private bool ShouldUpdateContext
        {
            get
            {
                // True if the line was empty at the last update, the line text changed, or the
                // filters changed; caret moves are not counted here.
                return _OnEmptyLineAtLastUpdate || _RecentlyChangedLineText || _RecentlyChangedFilters;
            }
        }


        private void events_CaretMoved(CaretMovedEventArgs ea)
        {
            _RecentlyMovedCaret = true;
        }

        private void events_LanguageElementActivated(LanguageElementActivatedEventArgs ea)
        {
            _RecentlyActivatedLanguageElement = true;
        }

        private void events_EditorIdle(EditorIdleEventArgs ea)
        {
            // Idle time must be strictly greater than the threshold and the editor must have
            // focus; the flags are not cleared in this handler.
            if (ea.MillisecondsIdle > _MinMillisecondsIdle && SolriNex.Editor.HasFocus)
                if (_RecentlyActivatedLanguageElement || _RecentlyMovedCaret || _RecentlyChangedLineText || _RecentlyChangedFilters)
                    UpdateContext();
        }

        private void events_TextChanged(TextChangedEventArgs ea)
        {
            _RecentlyChangedLineText = true;
        }

        private void events_BeginShutdown()
        {
            // The browser is disposed when shutdown begins.
            Browser.Dispose();
        }


        #endregion

        private void UpdateFilterLabel()
        {
            // "off" means no types are hidden, so the tooltip is cleared; otherwise the tooltip
            // shows the hiding status.
            if (Filters.ShowingAll)
            {
                lblFilter.Text = "off";
                toolTip1.SetToolTip(lblFilter, "");
            }
            else
            {
                lblFilter.Text = "on";
                toolTip1.SetToolTip(lblFilter, Filters.GetHidingStatus());
            }
        }

        private void lblFilter_Click(object sender, System.EventArgs e)
        {
            FrmFilterNamespaces frm = new FrmFilterNamespaces();
            // The dialog is given the full type list so the user can choose which namespaces to
            // hide.
            ArrayList types = ListHelper.CollectTypes("", MnemonicModifier.None, true, true);
            frm.AllTypes = types;
            DialogResult rslt = frm.ShowDialog();

            if (rslt == DialogResult.OK)
            {
                // The flag is set before UpdateContext, and the TemplateContext setter also counts
                // it as a reason to rebuild the hint when the context itself is unchanged.
                _RecentlyChangedFilters = true;
                UpdateContext();
                UpdateFilterLabel();
            }

            // The form is disposed whether the dialog was accepted or cancelled.
            frm.Dispose();
        }

        public static void ToggleWindowVisibility()
        {
            // The window is looked up by this class's GUID; it is shown if it does not exist or is
            // hidden, and hidden if it is visible.
            EnvDTE.Window window = SolriNex.Windows.GetWindow(typeof(TrainingWindow).GUID);
            if (window == null)
                ShowWindow();
            else
                if (window.Visible == false)
                    ShowWindow();
                else
                    HideWindow();
        }

        private TemplateContext TemplateContext
        {
            get
            {
                return _TemplateContext;
            }
            set
            {
                // The comparison must happen before the assignment, or a real context change would
                // go unnoticed.
                bool contextChanged = _TemplateContext != value;
                _TemplateContext = value;
                // The hint is rebuilt on a context change or on any recent edit, caret, element or
                // filter flag; none of the flags are reset here.
                if (contextChanged || _RecentlyChangedLineText || _RecentlyMovedCaret || _RecentlyActivatedLanguageElement || _RecentlyChangedFilters)
                {
                    // Parameters use '(' and ',' as delimiters, expressions add assignment and
                    // arithmetic/logical operators, and every other context calls
                    // CalculateLeftText with no delimiters.
                    if (_TemplateContext == TemplateContext.Parameters)
                        CalculateLeftText('(', ',');
                    else if (_TemplateContext == TemplateContext.Expressions)
                        CalculateLeftText('(', '=', ',', '+', '-', '*', '/', '&', '|');
                    else
                        CalculateLeftText();
                    UpdateHint();
                }
            }
        }
    }
}
