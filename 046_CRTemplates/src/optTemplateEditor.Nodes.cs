/*
 * Helpers for the template options page that keep the templates tree list, its detail panels and
 * the per-language category and template collections in step. Each tree node carries a
 * TemplateWrapper in its Tag. TransferCollectionToTreeList and TransferTreeListToCollection move
 * data between _AllTemplates and the nodes, while TransferCurrentToControls and
 * TransferControlsToCurrent move the focused wrapper into and out of the editors, guarded by
 * _UpdatingInternally. Focus changes feed back and forward navigation stacks unless
 * _FocusingNodeManually is set. Check states live in each node's StateImageIndex and are pushed
 * down to children and up to ancestors, updating category Enabled flags.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace CR_Templates
{
    public partial class optTemplateEditor : OptionsPage
    {
        /// <summary>
        /// Sets _FocusingNodeManually around the focus change so LeavingNode records no history.
        /// The finally block clears the flag even if focusing throws.
        /// </summary>
        void ShowNode(TreeListNode node)
        {
            this.ExpandNode(node.ParentNode);
            this._FocusingNodeManually = true;
            try
            {
                this.tlTemplates.SetFocusedNode(node);
            }
            finally
            {
                this._FocusingNodeManually = false;
            }
        }
        /// <summary>
        /// Only deep searches highlight anything. If the text occurs anywhere in the dependent
        /// namespaces box (ignoring case), that box gets the selection and focus. Otherwise the
        /// same start and length are applied to the expansion editor.
        /// </summary>
        private void SelectFoundText(SearchType searchType, string searchText, int selStart)
        {
            if (searchType != SearchType.Deep)
                return;
            if (edDependentNamespaces.Text.ToLower().IndexOf(searchText.ToLower()) >= 0)
            {
                edDependentNamespaces.Select(selStart, searchText.Length);
                edDependentNamespaces.Focus();
            }
            else
            {
                edExpansion.Selection.SelStart = selStart;
                edExpansion.Selection.SelLength = searchText.Length;
            }
        }
        /// <summary>
        /// Delete is enabled up front, so only the None state leaves it disabled. Category and
        /// Template each dock their own panel to fill and hide the other one.
        /// </summary>
        private void EnableControls(EnableState aEnableState)
        {
            this.btnDeleteNode.Enabled = true;
            switch (aEnableState)
            {
                case EnableState.Category:
                    pnlCategory.Dock = DockStyle.Fill;
                    this.pnlTemplate.Visible = false;
                    this.pnlCategory.Visible = true;
                    pnlCategory.BringToFront();
                    break;
                case EnableState.Template:
                    pnlTemplate.Dock = DockStyle.Fill;
                    this.pnlTemplate.Visible = true;
                    this.pnlCategory.Visible = false;
                    pnlTemplate.BringToFront();
                    break;
                case EnableState.None:
                    this.pnlTemplate.Visible = false;
                    this.pnlCategory.Visible = false;
                    this.btnDeleteNode.Enabled = false;
                    break;
            }
        }
        /// <summary>
        /// A null node is accepted, so ShowNode can pass the missing parent of a root node. Direct
        /// children that hold alternate expansions are expanded too, one level deep only.
        /// </summary>
        private void ExpandNode(TreeListNode aNode)
        {
            if (aNode == null)
                return;
            aNode.Expanded = true;
            if (aNode.HasChildren)
            {
                foreach (TreeListNode node in aNode.Nodes)
                {
                    if (this.IsParentOfAlternateExpansions(node))
                        node.Expanded = true;
                }
            }
        }
        /// <summary>
        /// The top visible index is saved and restored so that collapsing a node does not scroll
        /// the list.
        /// </summary>
        private void CollapseNode(TreeListNode node)
        {
            int topVisibleNodeIndex = this.tlTemplates.TopVisibleNodeIndex;
            node.Expanded = false;
            this.tlTemplates.TopVisibleNodeIndex = topVisibleNodeIndex;
        }
        /// <summary>
        /// Searches only the top-level nodes with an exact, case-sensitive name comparison and
        /// returns the first match. Nodes whose wrapper is null are skipped, and null is returned
        /// when nothing matches.
        /// </summary>
        public TreeListNode FindRootCategory(string name)
        {
            TreeListNodes nodes = this.tlTemplates.Nodes;
            for (int i = 0; i < nodes.Count; i++)
            {
                TemplateWrapper wrapper = TemplateWrapper.FromNode(nodes[i]);
                if ((wrapper != null) && wrapper.IsCategory && (wrapper.Category.Name == name))
                {
                    return nodes[i];
                }
            }
            return null;
        }
        private void EnableBrowseButtons()
        {
            this.btnBrowseBack.Enabled = this._BackHistory.Count > 0;
            this.btnBrowseForward.Enabled = this._ForwardHistory.Count > 0;
        }
        /// <summary>
        /// Returns the root category named STR_MiscCategory, creating it at the root level (null
        /// parent) when absent.
        /// </summary>
        private TreeListNode EnsureMiscCategoryNode()
        {
            TreeListNode node = FindRootCategory(STR_MiscCategory);
            if (node == null)
            {
                node = CreateCategory(STR_MiscCategory, null);
            }
            return node;
        }

        private void FillJumpTo()
        {
            string lines = edExpansion.Text;
            lines = SolriNex.StrUtil.JoinLines(edExpansion.Document.Lines);
            // Captures, lazily, the text between TextCommandBegin followed by a colon and the
            // nearest TextCommandEnd as the alias.
            string aliasPattern = SolriNex.Constants.TextCommandBegin + @":(?<alias>.*?)" + SolriNex.Constants.TextCommandEnd;
            MatchCollection matches = Regex.Matches(lines, aliasPattern);
            // Removing any previous jump item first keeps repeated calls from stacking duplicates.
            // When no alias is found, the menu is left without one.
            if(_miJumpTo != null)
                this.cmEditor.MenuItems.Remove(_miJumpTo);
            if (matches.Count == 0)
                return;
            // With exactly one match, a single item names the alias, and _SingleJumpTo keeps the
            // stripped alias for the click handler.
            if (matches.Count == 1)
            {
                _SingleJumpTo = StripParameters(matches[0].Groups["alias"].Value);
                _miJumpTo = new MenuItem(String.Format("Jump to \"{0}\" alias", _SingleJumpTo), new EventHandler(miJumpTo_Click));
            }
            else
            {
                // With several matches, the submenu gets one entry per distinct stripped alias.
                // For example, matches "a", "b" and "a" produce two subitems.
                StringCollection aliases = new StringCollection();
                _miJumpTo = new MenuItem("Jump to Alias");
                for (int i = 0; i < matches.Count; i++)
                {
                    string alias = StripParameters(matches[i].Groups["alias"].Value);
                    if (!aliases.Contains(alias))
                    {
                        aliases.Add(alias);
                        MenuItem subItem = new MenuItem(alias, new EventHandler(miJumpTo_Click));
                        _miJumpTo.MenuItems.Add(subItem);
                    }
                }
            }
            this.cmEditor.MenuItems.Add(_miJumpTo);
            this._miJumpTo.Index = 4;
        }
        private TemplateWrapper FocusedNodeWrapper()
        {
            return TemplateWrapper.FromNode(tlTemplates.FocusedNode);
        }
        /// <summary>
        /// Allows Move only when dropping onto a different category node that is not already the
        /// dragged node's parent. Any other target gives None.
        /// </summary>
        private DragDropEffects GetDragDropEffect(TreeList tl, TreeListNode dragNode)
        {
            Point pt = tl.PointToClient(Control.MousePosition);
            TreeListNode dropNode = tl.CalcHitInfo(pt).Node;
            if ((dragNode != null) && (dropNode != null) && (dragNode != dropNode) &&
                TemplateWrapper.FromNode(dropNode).IsCategory &&
                (dragNode.ParentNode != dropNode))
                return DragDropEffects.Move;
            return DragDropEffects.None;
        }
        private TreeListNode GetDragNode(IDataObject data)
        {
            // Gives null when the drag data holds no TreeListNode.
            return (data.GetData(typeof(TreeListNode)) as TreeListNode);
        }
        private TreeListNode GetNodeAtPosition(TreeList aTreeList, Point aScreenPos)
        {
            TreeListNode result = null;
            if (aTreeList != null)
            {
                // GetNodeUnderMouse converts the mouse position to client coordinates before
                // passing it here.
                TreeListHitInfo hit = aTreeList.CalcHitInfo(aScreenPos);
                if (hit != null)
                    result = hit.Node;
            }
            return result;
        }
        private CheckOption GetNodeCheck(TreeListNode aTreeListNode)
        {
            // The check state is kept as the node's state image index; SetNodeCheck writes the
            // same integer.
            return (CheckOption) aTreeListNode.StateImageIndex;
        }
        private TreeListNode GetNodeUnderMouse(TreeList aTreeList)
        {
            return this.GetNodeAtPosition(aTreeList, aTreeList.PointToClient(Control.MousePosition));
        }
        private ExpansionTriggerOption GetTrigger()
        {
            if (this.rbnPrimaryTrigger.Checked)
                return ExpansionTriggerOption.Primary;
            if (this.rbnSecondaryTrigger.Checked)
                return ExpansionTriggerOption.Secondary;
            // Either is the fallback when neither the primary nor the secondary radio button is
            // checked.
            return ExpansionTriggerOption.Either;
        }
        private bool HitInCheckbox(TreeListHitInfo aHitInfo)
        {
            return (aHitInfo.HitInfoType == HitInfoType.StateImage);
        }
        private void InitializeContextPicker()
        {
            SolriNex.Context.PopulateContextPicker(this.ContextPicker1, base.LanguageID);
        }
        private void InitializeKeyLabels()
        {
            // Each trigger caption shows the first key bound to its action, or STR_NoBinding when
            // the action has no keys.
            string[] keyNames = SolriNex.Key.ActionToKeyNames("TemplateExpand");
            string keyName = STR_NoBinding;
            if (keyNames.Length > 0)
                keyName = keyNames[0];
            this.rbnPrimaryTrigger.Text = String.Format("Primary key ({0})", keyName);
            keyNames = SolriNex.Key.ActionToKeyNames("TemplateExpandShift");
            keyName = STR_NoBinding;
            if (keyNames.Length > 0)
                keyName = keyNames[0];
            this.rbnSecondaryTrigger.Text = String.Format("Secondary key ({0})", keyName);
        }
        /// <summary>
        /// A category reports its own Enabled flag, and a template reports its parent category's. A
        /// template with no parent category counts as enabled.
        /// </summary>
        private bool IsNodeEnabled(TreeListNode aTreeListNode)
        {
            TemplateWrapper wrapper = TemplateWrapper.FromNode(aTreeListNode);
            bool result = true;
            if (wrapper.IsCategory)
                result = wrapper.Category.Enabled;
            else if (wrapper.ParentCategory != null)
                result = wrapper.ParentCategory.Enabled;
            return result;
        }
        private bool IsParentOfAlternateExpansions(TreeListNode aTreeListNode)
        {
            return TemplateWrapper.FromNode(aTreeListNode).IsParentOfAlternateExpansions;
        }
        /// <summary>
        /// Pushes the node being left onto the back history unless focus is being set manually, the
        /// node is null, or it is already on top. The top-of-stack check prevents consecutive
        /// duplicates. A new push clears the forward history, so going A to B to C and then back to
        /// B, then focusing D, drops C from forward.
        /// </summary>
        private void LeavingNode(TreeListNode nodeLosingFocus)
        {
            if (_FocusingNodeManually)
                return;

            if (nodeLosingFocus == null)
                return;

            if ((_BackHistory.Count > 0) && (_BackHistory.Peek() == nodeLosingFocus))
                return;

            _BackHistory.Push(nodeLosingFocus);
            if (_ForwardHistory.Count > 0)
                _ForwardHistory.Clear();
            this.EnableBrowseButtons();
        }
        /// <summary>
        /// Updates only the data collections and wrappers; the tree nodes themselves are not moved
        /// here.
        /// </summary>
        private bool MoveNodeData(TreeListNode aFromNode, TreeListNode aToNode)
        {
            TemplateWrapper fromWrapper = TemplateWrapper.FromNode(aFromNode);
            TemplateWrapper toWrapper = TemplateWrapper.FromNode(aToNode);
            if (fromWrapper.IsCategory)
            {
                // A root category has no parent list to leave, so it is only added to the target
                // category.
                if (fromWrapper.ParentCategory != null)
                    fromWrapper.ParentCategory.Categories.Remove(fromWrapper.Category);
                toWrapper.Category.Categories.Add(fromWrapper.Category);
            }
            else
            {
                // Returns false without changing anything when the target has no category or
                // template list.
                if ((toWrapper.Category == null) || (toWrapper.Category.Templates == null))
                    return false;
                fromWrapper.ParentCategory.Templates.Remove(fromWrapper.Template);
                toWrapper.Category.Templates.Add(fromWrapper.Template);
                fromWrapper.Template.Category = toWrapper.Category;

                // Non-category children of a template node are its alternate expansions, so they
                // are re-pointed at the new category as well.
                for (int i = 0; i < aFromNode.Nodes.Count; i++)
                {
                    TreeListNode childNode = aFromNode.Nodes[i];
                    TemplateWrapper childWrapper = TemplateWrapper.FromNode(childNode);
                    if (!childWrapper.IsCategory)
                        childWrapper.ParentCategory = toWrapper.Category;
                }
            }
            fromWrapper.ParentCategory = toWrapper.Category;
            aFromNode.Tag = fromWrapper;
            this.tlTemplates.Refresh();
            return true;
        }
        private bool NodeIsCategory(TreeListNode aTreeListNode)
        {
            return TemplateWrapper.FromNode(aTreeListNode).IsCategory;
        }
        /// <summary>
        /// Builds a backslash-separated path from the root, for example Root\Child\Leaf. A null
        /// node gives an empty string.
        /// </summary>
        private string NodePath(TreeListNode aTreeListNode)
        {
            if (aTreeListNode == null)
                return "";
            string nodeName = (string)aTreeListNode.GetValue("Name");
            if (aTreeListNode.ParentNode != null)
                return NodePath(aTreeListNode.ParentNode) + "\\" + nodeName;
            else
                return nodeName;
        }
        /// <summary>
        /// Rebuilds the collections in tree order. Each category's child lists are cleared before
        /// recursing, so they end up holding exactly what their child nodes hold.
        /// </summary>
        private void NodesToCategories(TreeListNodes aNodes, TemplateCategory aParentCategory, TemplateCategoryCollection aCollection)
        {
            foreach (TreeListNode node in aNodes)
            {
                // Nodes whose Tag is not a TemplateWrapper are skipped.
                if (node.Tag is TemplateWrapper)
                {
                    TemplateWrapper wrapper = TemplateWrapper.FromNode(node);
                    if (wrapper.IsCategory)
                    {
                        aCollection.Add(wrapper.Category);
                        wrapper.Category.Categories.Clear();
                        // The node's expanded state is stored on the category so it can be
                        // restored later.
                        wrapper.Category.OptExpanded = node.Expanded;
                        wrapper.Category.Templates.Clear();
                        NodesToCategories(node.Nodes, wrapper.Category, wrapper.Category.Categories);
                    }
                    else
                    {
                        if (wrapper.Template != null)
                        {
                            // OptSubIndex records which alternate expansion the node stands for:
                            // DataIndex for data nodes, -1 for the master.
                            if (wrapper.IsData)
                                wrapper.Template.OptSubIndex = wrapper.DataIndex;
                            else
                                wrapper.Template.OptSubIndex = -1;       // Master expansion.
                            if (aParentCategory != null)
                            {
                                aParentCategory.Templates.Add(wrapper.Template);
                                wrapper.Template.Category = aParentCategory;
                            }
                            else
                                throw new Exception("Cannot have templates in the root!");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pastes ContextPicker.Clipboard into the last item of every template, recursing through
        /// subcategories. The method needs each template to have at least one item.
        /// </summary>
        private void PasteTemplateContexts(TemplateCategory aTemplateCategory)
        {
            foreach (Template template in aTemplateCategory.Templates)
            {
                ContextPickerData data = template.Items[template.Items.Count - 1].Context;
                if (data.Selected.Count > 0 || data.Excluded.Count > 0)
                {
                    // The user is asked only while _OverwriteAll is None, and the answer is reused
                    // for all later templates. A No answer skips only templates that already have
                    // selected or excluded contexts.
                    if (this._OverwriteAll == DialogResult.None)
                        this._OverwriteAll = MessageBox.Show("Overwrite existing template contexts?", "Paste context", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (this._OverwriteAll != DialogResult.Yes)
                        continue;
                }
                template.Items[template.Items.Count - 1].SetContext(ContextPicker.Clipboard);
            }
            foreach (TemplateCategory category in aTemplateCategory.Categories)
                this.PasteTemplateContexts(category);
        }
        private void RemoveNodeFromBrowseHistory(TreeListNode node)
        {
            this.RemoveNodeFromStack(this._BackHistory, node);
            this.RemoveNodeFromStack(this._ForwardHistory, node);
        }
        /// <summary>
        /// ToArray lists items from top to bottom, so pushing them back from the end restores the
        /// original order minus every copy of the node. For example, top-to-bottom [C, B, A]
        /// without B pushes A, then C, leaving C on top.
        /// </summary>
        private void RemoveNodeFromStack(Stack stack, TreeListNode node)
        {
            if (!stack.Contains(node))
                return;
            object[] items = stack.ToArray();
            stack.Clear();
            for (int i = items.Length - 1; i >= 0; i--)
            {
                if (items[i] != node)
                    stack.Push(items[i]);
            }
        }

        private void ResortTemplates()
        {
            // Switching the sort off and back on forces the list to re-sort after names change.
            tlcName.SortOrder = SortOrder.None;
            tlcName.SortOrder = SortOrder.Ascending;
        }
        private void SetChildNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption)
        {
            // The child count is read once. Children are updated, recursively, only when the node
            // passed in is a category, so nodes under a template keep their check.
            for (int i = aTreeListNode.Nodes.Count, j = 0; j < i; j++)
            {
                if (this.NodeIsCategory(aTreeListNode))
                {
                    this.SetNodeCheck(aTreeListNode.Nodes[j], aCheckOption);
                    this.SetChildNodeCheck(aTreeListNode.Nodes[j], aCheckOption);
                }
            }
        }
        /// <summary>
        /// Order matters: the node is set first, then its whole subtree, and then ancestors are
        /// recomputed from the updated children.
        /// </summary>
        private void SetFamilyCheck(TreeListNode aTreeListNode, CheckOption aCheckOption, bool parentHasTemplates)
        {
            this.SetNodeCheck(aTreeListNode, aCheckOption);
            this.SetChildNodeCheck(aTreeListNode, aCheckOption);
            this.SetParentNodeCheck(aTreeListNode, aCheckOption, parentHasTemplates);
        }
        private void SetFocusedNode(TreeListNode node)
        {
            // Records the currently focused node in history before focus moves.
            LeavingNode(this.tlTemplates.FocusedNode);
            this.tlTemplates.SetFocusedNode(node);
        }
        private void SetNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption)
        {
            TemplateWrapper wrapper = TemplateWrapper.FromNode(aTreeListNode);
            // Expansion nodes carry no check state and are left unchanged.
            if (wrapper.IsExpansion)
                return;
            aTreeListNode.StateImageIndex = (int)aCheckOption;
            // Ignored disables the category and Selected or Mixed enables it. Any other value
            // changes only the image.
            if (aCheckOption == CheckOption.Ignored)
                wrapper.Category.Enabled = false;
            else if ((aCheckOption == CheckOption.Selected) ||
                     (aCheckOption == CheckOption.Mixed)) 
                wrapper.Category.Enabled = true;
        }
        /// <summary>
        /// Recomputes the parent's state from all of its children and then walks up the tree. A
        /// template child prevents Ignored, and category children count by their stored check.
        /// </summary>
        private void SetParentNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption, bool hasTemplates)
        {
            TreeListNode node = aTreeListNode.ParentNode;
            if (node == null)
                return;
            // Passing hasTemplates as true starts allIgnored as false, so the parent can only
            // become Selected or Mixed.
            bool allIgnored = !hasTemplates;
            bool allSelected = true;
            int i = 0;
            while (i < node.Nodes.Count)
            {
                TreeListNode childNode = node.Nodes[i];
                if (!this.NodeIsCategory(childNode))
                    allIgnored = false;
                else
                {
                    CheckOption nodeCheck = this.GetNodeCheck(childNode);
                    if (nodeCheck != CheckOption.Ignored)
                        allIgnored = false;
                    if (nodeCheck != CheckOption.Selected)
                        allSelected = false;
                }
                // The loop stops early once neither uniform outcome is still possible.
                if (!allSelected && !allIgnored)
                    break;
                i++;
            }
            // For example, one Selected and one Ignored category child give Mixed. A parent whose
            // only child is a template, with hasTemplates false, gives Selected.
            CheckOption parentCheck = allIgnored ? CheckOption.Ignored : (allSelected ? CheckOption.Selected : CheckOption.Mixed);
            this.SetNodeCheck(node, parentCheck);
            this.SetParentNodeCheck(node, aCheckOption, false);
        }
        private void SetTrigger(ExpansionTriggerOption aExpansionTriggerOption)
        {
            switch (aExpansionTriggerOption)
            {
                case ExpansionTriggerOption.Primary:
                    this.rbnPrimaryTrigger.Checked = true;
                    break;

                case ExpansionTriggerOption.Secondary:
                    this.rbnSecondaryTrigger.Checked = true;
                    break;

                // Any value other than Primary or Secondary checks the Either button.
                default:
                    this.rbnEitherTrigger.Checked = true;
                    break;
            }
        }
        private void SetUseIn(string aText)
        {
            // The same text goes into the tooltip, and Select(0, 0) collapses the selection to the
            // start.
            this.lblUseIn.Text = aText;
            this.lblUseIn.ToolTip = aText;
            this.lblUseIn.Select(0, 0);
        }
        private void ToggleNodeCheckOption(TreeList aTreeList, TreeListNode aTreeListNode)
        {
            // Mixed and Ignored both become Selected, and any other state becomes Ignored.
            CheckOption aCheckOption;
            CheckOption oldCheckOption = GetNodeCheck(aTreeListNode);
            if (oldCheckOption != CheckOption.Mixed)
            {
                if (oldCheckOption == CheckOption.Ignored)
                    aCheckOption = CheckOption.Selected;
                else
                    aCheckOption = CheckOption.Ignored;
            }
            else
                aCheckOption = CheckOption.Selected;
            // Redraws are batched across the whole family update; the finally block ensures
            // EndUpdate runs if an exception occurs.
            aTreeList.BeginUpdate();
            try
            {
                SetFamilyCheck(aTreeListNode, aCheckOption, false);
            }
            finally
            {
                aTreeList.EndUpdate();
            }
        }
        private void TransferCollectionToTreeList(string languageID)
        {
            // Sorting is switched off while nodes are built and restored afterwards.
            // EndUnboundLoad runs in finally.
            this.tlTemplates.BeginUnboundLoad();
            try
            {
                // _NodeToSelect is reset before the build and read after it, so only a node chosen
                // during this build gets focus.
                this._NodeToSelect = null;
                tlcName.SortOrder = SortOrder.None;
                this.tlTemplates.ClearNodes();
                this.CategoriesToNodes(null, this._AllTemplates[languageID], this.tlTemplates, null, true, true, true);
                tlcName.SortOrder = SortOrder.Ascending;
                if (this._NodeToSelect != null)
                {
                    this.SetFocusedNode(this._NodeToSelect);
                    Current = TemplateWrapper.FromNode(this._NodeToSelect);
                }
                else if (this.tlTemplates.Nodes.Count > 0)
                {
                    this.SetFocusedNode(this.tlTemplates.Nodes[0]);
                    Current = TemplateWrapper.FromNode(this.tlTemplates.Nodes[0]);
                }
                else
                    Current = null;
            }
            finally
            {
                this.tlTemplates.EndUnboundLoad();
            }
        }
        private void TransferControlsToCurrent()
        {
            // Skipped while TransferCurrentToControls is filling the editors, so values being
            // loaded are not written back into the model.
            if (this._UpdatingInternally)
                return;
            if (this._Current == null)
                return;
            if (this._Current.IsCategory)
            {
                this._Current.Category.Comments = this.memoCategoryComment.Text;
                this._Current.Category.ActionHint = this.edActionHint.Text;
                this._Current.Category.ActionHintColor = this.cbActionHintColor.Color;
                this.tlTemplates.FocusedNode[("Name")] = this._Current.Category.Name;
            }
            if (this._Current.Template != null)
            {
                this._Current.Template.CaseSensitiveName = this.chkCaseSensitiveTemplateName.Checked;
                this._Current.Template.ExpansionTrigger = this.GetTrigger();
                this._Current.Template.Comment = this.edTemplateComment.Text;
                this._Current.Template.IsMultiFile = this.chkIsMultiFile.Checked;
                // The using clause is replaced by a fresh collection built from the editor's
                // lines.
                this._Current.Data.UsingClause = new StringCollection();
                this._Current.Data.UsingClause.AddRange(SolriNex.StrUtil.SplitLines(this.edDependentNamespaces.Text));
                this._Current.Data.Expansion = this.edExpansion.Document.Text;
                this._Current.Data.AutoTerminator = this.chkAutoSemiColon.Checked;
                this._Current.Data.SuppressLastChar = this.chkSuppressLast.Checked;
                this._Current.Data.UseDoubleEqualsInsideParens = this.chkAutomaticDoubleEquals.Checked;
                this._Current.Data.SetContext(this.ContextPicker1.GetData());
                string useInText = this._Current.Data.ReadableContext;
                this.SetUseIn(useInText);
                // An alternate expansion node is captioned with its readable context when that
                // text is non-empty; otherwise the node shows the template name.
                if (_Current.IsData && (useInText != ""))
                    this.tlTemplates.FocusedNode[("Name")] = useInText;
                else
                    this.tlTemplates.FocusedNode[("Name")] = this._Current.Template.Name;
            }
        }
        private void TransferCurrentToControls()
        {
            // With nothing to show, the editors are cleared and both panels hidden.
            if ((this._Current == null) || ((this._Current.Category == null) && (this._Current.Template == null)))
            {
                this.ClearControls();
                this.EnableControls(EnableState.None);
            }
            else
            {
                this._UpdatingInternally = true;
                try
                {
                    if (this._Current.IsCategory)
                    {
                        this.lblCategory.Text = this._Current.Category.Name;
                        this.memoCategoryComment.Text = this._Current.Category.Comments;
                        this.edActionHint.Text = this._Current.Category.ActionHint;
                        this.cbActionHintColor.Color = this._Current.Category.ActionHintColor;
                        this.tlCatTemplates.BeginUnboundLoad();
                        try
                        {
                            this.tlCatTemplates.ClearNodes();
                            // Lists the focused category's template children in the side list,
                            // sharing each original node's Tag.
                            foreach (TreeListNode node in this.tlTemplates.FocusedNode.Nodes)
                            {
                                TemplateWrapper wrapper = TemplateWrapper.FromNode(node);
                                if (wrapper.Template != null)
                                {
                                    TreeListNode templateNode = this.tlCatTemplates.AppendNode(new object[] { wrapper.Template.Name }, null);
                                    templateNode.Tag = node.Tag;
                                }
                            }
                        }
                        finally
                        {
                            this.tlCatTemplates.EndUnboundLoad();
                        }
                        this.EnableControls(EnableState.Category);
                    }
                    // A category with no template still clears the template editors.
                    if (this._Current.Template == null)
                        this.ClearControls();
                    else
                    {
                        this.lblTemplate.Text = this._Current.Template.Name;
                        // Places the checkbox 17 pixels right of the label after its text is set.
                        this.chkCaseSensitiveTemplateName.Left = (this.lblTemplate.Left + lblTemplate.Width) + 17;
                        this.chkCaseSensitiveTemplateName.Checked = this._Current.Template.CaseSensitiveName;
                        this.SetTrigger(this._Current.Template.ExpansionTrigger);
                        this.edTemplateComment.Text = this._Current.Template.Comment;
                        if (this._Current.Data.UsingClause != null)
                            this.edDependentNamespaces.Text = SolriNex.StrUtil.JoinLines(this._Current.Data.UsingClause);
                        this.edExpansion.Document.Text = this._Current.Data.Expansion;
                        // The caret is reset to the start of the newly loaded expansion text.
                        this.edExpansion.Caret.SetPos(new DevExpress.ZenmeRix.Controls.Compona.SourceCode.TextPoint(0, 0));
                        this.edExpansion.Caret.MoveHome(false);
                        this.chkIsMultiFile.Checked = this._Current.Template.IsMultiFile;
                        this.chkAutoSemiColon.Checked = this._Current.Data.AutoTerminator;
                        this.chkSuppressLast.Checked = this._Current.Data.SuppressLastChar;
                        this.chkAutomaticDoubleEquals.Checked = this._Current.Data.UseDoubleEqualsInsideParens;
                        this.ContextPicker1.SetData(this._Current.Data.Context);
                        this.SetUseIn(this._Current.Data.ReadableContext);
                        TreeListNode parentNode = this.tlTemplates.FocusedNode.ParentNode;
                        if (parentNode != null)
                        {
                            TemplateWrapper parentWrapper = TemplateWrapper.FromNode(parentNode);
                            // For example, a focused node at index 1 of three alternates shows
                            // "Expansion: (2 of 3)". A node without a parent leaves the label
                            // unchanged.
                            if (parentWrapper.IsParentOfAlternateExpansions)
                                this.lblExpansion.Text = string.Format("Expansion: ({0} of {1})", parentNode.Nodes.IndexOf(this.tlTemplates.FocusedNode) + 1, parentNode.Nodes.Count);
                            else
                                this.lblExpansion.Text = "Expansion: ";
                        }
                        // With priority 0 among three items, Previous and Raise are disabled,
                        // while Next and Lower stay enabled.
                        this.btnPrevExpansion.Enabled = this._Current.Data.Priority > 0;
                        this.btnNextExpansion.Enabled = this._Current.Data.Priority < (this._Current.Template.Items.Count - 1);
                        this.btnLowerPriority.Enabled = this._Current.Data.Priority < (this._Current.Template.Items.Count - 1);
                        this.btnRaisePriority.Enabled = this._Current.Data.Priority > 0;
                        // An expansion can be deleted only while the template has more than one
                        // item.
                        this.btnDeleteExpansion.Enabled = this._Current.Template.Items.Count > 1;
                        this.EnableControls(EnableState.Template);
                    }
                }
                finally
                {
                    this._UpdatingInternally = false;
                }
            }
        }
        private void TransferTreeListToCollection(string aLanguageID)
        {
            // The language's collection is cleared and refilled from the root nodes with a null
            // parent, so a template sitting at the root makes NodesToCategories throw.
            TemplateCategoryCollection templates = this._AllTemplates[aLanguageID];
            templates.Clear();
            this.NodesToCategories(this.tlTemplates.Nodes, null, templates);
        }
        /// <summary>
        /// Builds a nested menu that mirrors the category hierarchy. Each item is mapped to its
        /// node in MoveToItems for the click handler, and template nodes are left out.
        /// </summary>
        private void WalkTreeToMenu(TreeListNodes aNodes, Menu.MenuItemCollection aMenus)
        {
            foreach (TreeListNode node in aNodes)
            {
                TemplateWrapper wrapper = TemplateWrapper.FromNode(node);
                if (wrapper.IsCategory)
                {
                    MenuItem item = new MenuItem(wrapper.Category.Name, new EventHandler(this.miMoveTo_Click));
                    aMenus.Add(item);
                    this.MoveToItems.Add(item, node);
                    this.WalkTreeToMenu(node.Nodes, item.MenuItems);
                }
            }
        }
        /// <summary>
        /// Inserts the language extension before the file extension and drops any directory. For
        /// example, "dir\T.xml" with "CSharp" gives "T.CSharp.xml". A null argument gives an empty
        /// string, and an empty extension returns fileName unchanged.
        /// </summary>
        private string GetFileNameWithLanguageID(string fileName, string languageExt)
        {
            if (fileName == null || languageExt == null)
                return String.Empty;
            if (languageExt == String.Empty)
                return fileName;
            string filePath = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);
            return filePath + "." + languageExt + ext;
        }
        private void GetTemplatesPaths(out string restoreToPath, out string restoreFromPath)
        {
            // Uses the page's current LanguageID.
            GetTemplatesPaths(out restoreToPath, out restoreFromPath, this.LanguageID);
        }

    }
}
