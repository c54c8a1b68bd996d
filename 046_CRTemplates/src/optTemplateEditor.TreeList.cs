/*
 * Builds the template tree from the category model and handles its events: CategoriesToNodes walks
 * categories recursively and appends a node for each category, template and (for multi-item
 * templates) each alternate expansion, tagging every node with a TemplateWrapper that the handlers
 * read back through the node's Tag. Focus changes set Current, CompareNodeValues supplies the sort
 * order, and the custom draw handlers and ShownEditor shift non-category text and editors 15
 * pixels left. Several handlers coordinate through fields: tlTemplates_DoubleClick sets
 * _CanExpandNode for tlTemplates_BeforeExpand, ShowingEditor tracks _LastEditedNode, and
 * FocusedNodeChanged keeps _LastFocusedNode for LeavingNode. The Create methods add the model
 * object first, then its node, then resort and focus it, while DoSearch walks the tree outward
 * from the focused node.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Common;

namespace CR_Templates {
    public partial class optTemplateEditor : OptionsPage {
        /// <summary>
        /// Does nothing; all focus handling happens in tlTemplates_FocusedNodeChanged.
        /// </summary>
        private void tlTemplates_AfterFocusNode(object aSender, NodeEventArgs ea) {
        }
        /// <summary>
        /// LeavingNode must run before the fields change so it receives the node being left;
        /// _LastFocusedNode is updated last so the next focus change passes this node along.
        /// </summary>
        private void tlTemplates_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            LeavingNode(_LastFocusedNode);
            _FocusedNode = e.Node;
            // Nodes without a TemplateWrapper tag, or a cleared focus, leave no current item.
            if((e.Node != null) && (e.Node.Tag is TemplateWrapper))
                Current = ((TemplateWrapper)e.Node.Tag);
            else
                Current = null;

            _LastFocusedNode = _FocusedNode;
        }
        /// <summary>
        /// A node whose wrapper is the parent of alternate expansions cannot be collapsed while it
        /// has children, so its data nodes stay visible.
        /// </summary>
        private void tlTemplates_BeforeCollapse(object sender, BeforeCollapseEventArgs e) {
            TemplateWrapper lWrapper = TemplateWrapper.FromNode(e.Node);

            if(lWrapper.IsParentOfAlternateExpansions)
                if(e.Node.HasChildren)
                    e.CanCollapse = false;
        }
        /// <summary>
        /// Only the two checked cases block dragging; nodes without a TemplateWrapper tag keep the
        /// default CanDrag value.
        /// </summary>
        private void tlTemplates_BeforeDragNode(object sender, BeforeDragNodeEventArgs ea) {
            if(ea.Node.Tag is TemplateWrapper) {
                TemplateWrapper lWrapper = (TemplateWrapper)ea.Node.Tag;

                // Alternate-expansion (data) nodes stay under their template.
                if(lWrapper.IsData)
                    ea.CanDrag = false;

                // The STR_MiscCategory category cannot be moved.
                if(lWrapper.IsCategory)
                    if(lWrapper.Category.Name == STR_MiscCategory)
                        ea.CanDrag = false;
            }
        }
        /// <summary>
        /// _CanExpandNode is set by tlTemplates_DoubleClick, so the first expansion request for
        /// that node after a double click is refused. The field is cleared on every BeforeExpand,
        /// whatever the node, so the veto applies only once.
        /// </summary>
        private void tlTemplates_BeforeExpand(object sender, BeforeExpandEventArgs ea) {
            ea.CanExpand = _CanExpandNode == null || _CanExpandNode != ea.Node;
            _CanExpandNode = null;
        }
        /// <summary>
        /// Shows drag image 1 while the focused node can be dropped here, and no image (-1) when
        /// GetDragDropEffect reports None.
        /// </summary>
        private void tlTemplates_CalcNodeDragImageIndex(object sender, CalcNodeDragImageIndexEventArgs e) {

            TreeList lList = sender as TreeList;

            if(GetDragDropEffect(lList, lList.FocusedNode) == DragDropEffects.None)
                e.ImageIndex = -1;
            else
                e.ImageIndex = 1;
        }
        /// <summary>
        /// Writes the edited cell text back into the model; the cell value is cast to string.
        /// </summary>
        private void tlTemplates_CellValueChanged(object sender, CellValueChangedEventArgs ea) {
            TemplateWrapper lWrapper = TemplateWrapper.FromNode(ea.Node);

            if(lWrapper == null)
                return;
            else if(lWrapper.IsCategory)
                lWrapper.Category.Name = (string)ea.Value;
            // This check is separate from the category branch, so any wrapper that also holds a
            // Template gets the new name on its template.
            if(lWrapper.Template != null)
                lWrapper.Template.Name = (string)ea.Value;
        }
        /// <summary>
        /// Sort comparer for the tree. Categories come before templates, the STR_MiscCategory
        /// category comes after every other category, and the remaining categories are ordered by
        /// String.Compare on their names. Data nodes are ordered by Priority. Other templates are
        /// ordered by name ignoring case; when two names differ only in case, the case-sensitive
        /// template sorts first, e.g. case-sensitive "If" before plain "if".
        /// </summary>
        private void tlTemplates_CompareNodeValues(object sender, CompareNodeValuesEventArgs ea) {
            TemplateWrapper lWrapper1 = null;
            // A node without a wrapper compares equal to anything, so it is left in place.
            if(ea.Node1.Tag is TemplateWrapper)
                lWrapper1 = (TemplateWrapper)ea.Node1.Tag;
            else {
                ea.Result = 0;
                return;
            }

            TemplateWrapper lWrapper2 = null;
            if(ea.Node2.Tag is TemplateWrapper)
                lWrapper2 = (TemplateWrapper)ea.Node2.Tag;
            else {
                ea.Result = 0;
                return;
            }

            // A category sorts before any non-category node (-1).
            if(lWrapper1.IsCategory) {
                if(lWrapper2.IsCategory) {
                    // Misc is checked on the left operand first, so it gets 1 and sorts last.
                    if(lWrapper1.Category.Name == STR_MiscCategory)
                        ea.Result = 1;
                    else if(lWrapper2.Category.Name == STR_MiscCategory)
                        ea.Result = -1;
                    else {
                        ea.Result = String.Compare(lWrapper1.Category.Name, lWrapper2.Category.Name);
                    }
                } else
                    ea.Result = -1;
            } else if(lWrapper1.Template != null) {
                if(lWrapper2.Template != null) {
                    // Alternate expansions sort by ascending Priority, e.g. priority 0 before
                    // priority 2; equal priorities give 0.
                    if(lWrapper1.IsData) {
                        if(lWrapper1.Data.Priority == lWrapper2.Data.Priority) {
                            ea.Result = 0;
                        } else if(lWrapper1.Data.Priority < lWrapper2.Data.Priority)
                            ea.Result = -1;
                        else
                            ea.Result = 1;
                    } else {
                        // Names that are equal ignoring case, such as "For" and "for", are ordered
                        // by the CaseSensitiveName flag before falling back to an ordinal-style
                        // String.Compare.
                        if(lWrapper1.Template.Name.ToLower() == lWrapper2.Template.Name.ToLower()) {

                            if(lWrapper1.Template.CaseSensitiveName) {
                                if(lWrapper2.Template.CaseSensitiveName)
                                    ea.Result = String.Compare(lWrapper1.Template.Name, lWrapper2.Template.Name);
                                else
                                    ea.Result = -1;

                            } else {
                                if(lWrapper2.Template.CaseSensitiveName)
                                    ea.Result = 1;
                                else
                                    ea.Result = String.Compare(lWrapper1.Template.Name, lWrapper2.Template.Name);
                            }
                        } else
                            ea.Result = String.Compare(lWrapper1.Template.Name, lWrapper2.Template.Name, true);
                    }
                } else
                    ea.Result = 1;
            } else
                ea.Result = 0;
        }
        /// <summary>
        /// Paints the name cell in full and sets Handled so default drawing is skipped.
        /// Non-category nodes get a rectangle widened 15 pixels to the left, the same offset
        /// tlTemplates_ShownEditor applies to the editor. The right edge is pulled in by the tree's
        /// LeftMargin. Disabled nodes are drawn in GrayText, and the focused node gets a focus
        /// rectangle.
        /// </summary>
        private void tlTemplates_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) {
            int nDeltaFromLeft = 0;
            if(!NodeIsCategory(e.Node))
                nDeltaFromLeft = 15;

            Rectangle r;
            r = Rectangle.FromLTRB(
                e.Bounds.Left - nDeltaFromLeft,
                e.Bounds.Top,
                e.Bounds.Right - tlTemplates.LeftMargin,
                e.Bounds.Bottom);
            // The background is filled over the whole widened rectangle before the text, so the
            // shifted text does not overlap stale pixels.
            e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), r);
            Brush brush;
            if(IsNodeEnabled(e.Node))
                brush = e.Appearance.GetForeBrush(e.Cache);
            else
                brush = new SolidBrush(SystemColors.GrayText);

            e.Graphics.DrawString(e.Node.GetDisplayText(tlcName), e.Appearance.GetFont(), brush, r, e.Appearance.GetStringFormat());
            if(e.Node == tlTemplates.FocusedNode) {
                ControlPaint.DrawFocusRectangle(e.Graphics, r);

            }
            e.Handled = true;
        }
        /// <summary>
        /// Draws the select and state images through the painter's default helper and sets Handled
        /// so the default image drawing is skipped. Each image is drawn only when the painter
        /// reports that its rectangle needs a redraw, and the clip region is saved before each draw
        /// and restored after it.
        /// </summary>
        private void tlTemplates_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs ea) {
            new DevExpress.ZenmeRix.Controls.Utils.Drawing.GraphicsCache(ea.Graphics);

            CustomDrawNodeImagesEventArgs e = ea;
            DevExpress.ZenmeRix.Controls.Utils.Paint.Clipping clipping = new DevExpress.ZenmeRix.Controls.Utils.Paint.Clipping();

            if(tlTemplates.Painter.NeedsRedraw(e.SelectRect)) {
                IntPtr saveClip = clipping.MySaveClip(ea.Graphics);
                tlTemplates.Painter.DefaultPaintHelper.DrawNodeSelectImage(e);
                clipping.MyRestoreClip(ea.Graphics, saveClip);
            }
            if(tlTemplates.Painter.NeedsRedraw(e.StateRect)) {
                IntPtr saveClip = clipping.MySaveClip(ea.Graphics);
                tlTemplates.Painter.DefaultPaintHelper.DrawNodeStateImage(e);
                clipping.MyRestoreClip(ea.Graphics, saveClip);
            }
            ea.Handled = true;
        }
        /// <summary>
        /// Remembers the node under the mouse so that tlTemplates_BeforeExpand refuses the next
        /// expansion of that node.
        /// </summary>
        private void tlTemplates_DoubleClick(object sender, EventArgs e) {
            _CanExpandNode = GetNodeUnderMouse(sender as TreeList);
        }
        /// <summary>
        /// Handles drops from two sources. A node from this tree is moved by MoveNodeData onto the
        /// node under the cursor. A node from tlCatTemplates is matched by == against the wrappers
        /// of the focused node's children; the matching tree node is moved, the source node is
        /// deleted from tlCatTemplates, and then its data is moved.
        /// </summary>
        private void tlTemplates_DragDrop(object sender, DragEventArgs ea) {

            TreeListNode lDrag = GetDragNode(ea.Data);
            // Begin node moved within the templates tree

            if(lDrag.TreeList == tlTemplates) {
                // The mouse position is converted to client coordinates for hit testing; the hit
                // node is null over empty space.
                TreeListNode lDrop = tlTemplates.CalcHitInfo(tlTemplates.PointToClient(Control.MousePosition)).Node;

                if(!MoveNodeData(lDrag, lDrop))
                    return;
            }
            // Begin node moved from category list box
            if(lDrag.TreeList == tlCatTemplates) {
                TemplateWrapper lWrapper1 = TemplateWrapper.FromNode(lDrag);
                // Only children of the currently focused node are searched for the dragged
                // wrapper; if none matches, the drop does nothing.
                foreach(TreeListNode lNode in tlTemplates.FocusedNode.Nodes) {
                    TemplateWrapper lWrapper2 = TemplateWrapper.FromNode(lNode);
                    if(lWrapper1 == lWrapper2) {
                        TreeListNode lDrop = tlTemplates.CalcHitInfo(tlTemplates.PointToClient(Control.MousePosition)).Node;
                        // The tree node is moved before MoveNodeData so both the tree and the
                        // model end up at lDrop.
                        tlTemplates.MoveNode(lNode, lDrop);
                        tlCatTemplates.DeleteNode(lDrag);
                        MoveNodeData(lNode, lDrop);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The drag effect is recomputed on every move, so the cursor shows whether the current
        /// position accepts the dragged node.
        /// </summary>
        private void tlTemplates_DragOver(object sender, DragEventArgs ea) {
            ea.Effect = GetDragDropEffect(sender as TreeList, GetDragNode(ea.Data));

        }
        private void tlTemplates_KeyUp(object sender, KeyEventArgs e) {
            // tlTemplates_ShowingEditor can still cancel this request.
            if(e.KeyCode == Keys.F2) // edit tag key
            {
                tlTemplates.ShowEditor();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Left click on a category: a hit on the folder image toggles expansion and a hit on the
        /// checkbox toggles the check option; other hits fall through to default handling. Right
        /// click on any tagged node records it in _LastCategoryHinted and focuses it. Nodes with a
        /// null Tag are ignored for both buttons.
        /// </summary>
        private void tlTemplates_MouseDown(object sender, MouseEventArgs ea) {
            if(ea.Button == MouseButtons.Left) {
                TreeListHitInfo lHitInfo = tlTemplates.CalcHitInfo(new Point(ea.X, ea.Y));

                if((lHitInfo.Node != null) && (lHitInfo.Node.Tag != null)) {
                    TreeListNode lNode = lHitInfo.Node;
                    TemplateWrapper lWrapper = TemplateWrapper.FromNode(lNode);
                    if(lWrapper.IsCategory) {
                        if(HitInFolder(lHitInfo)) {
                            if(!lNode.Expanded)
                                ExpandNode(lNode);
                            else
                                CollapseNode(lNode);
                        } else if(HitInCheckbox(lHitInfo))
                            ToggleNodeCheckOption(tlTemplates, lHitInfo.Node);
                    }
                }

            } else if(ea.Button == MouseButtons.Right) {
                TreeListHitInfo lHitInfo = tlTemplates.CalcHitInfo(new Point(ea.X, ea.Y));
                if((lHitInfo.Node != null) && (lHitInfo.Node.Tag != null)) {
                    TreeListNode lCurrentNode = lHitInfo.Node;
                    _LastCategoryHinted = lCurrentNode;
                    SetFocusedNode(lCurrentNode);
                }
            }

        }
        /// <summary>
        /// The editor opens only when it is requested again on the node already recorded in
        /// _LastEditedNode: the first request on a newly focused node is cancelled but records that
        /// node. For example, the first F2 on node A is cancelled and the second one opens the
        /// editor. Data nodes are never edited.
        /// </summary>
        private void tlTemplates_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e) {
            if(_LastEditedNode != tlTemplates.FocusedNode || FocusedNodeWrapper().IsData)
                e.Cancel = true;
            _LastEditedNode = tlTemplates.FocusedNode;
        }
        /// <summary>
        /// Moves the in-place editor 15 pixels left and widens it by the same amount for
        /// non-category nodes, matching the rectangle drawn in tlTemplates_CustomDrawNodeCell so
        /// the editor covers the drawn text.
        /// </summary>
        private void tlTemplates_ShownEditor(object sender, EventArgs e) {
            int nDeltaFromLeft = 0;
            if(!NodeIsCategory(tlTemplates.FocusedNode))
                nDeltaFromLeft = 15;
            tlTemplates.ActiveEditor.Left -= nDeltaFromLeft;
            tlTemplates.ActiveEditor.Width += nDeltaFromLeft;
        }

        /// <summary>
        /// Returns true if any root-level node is expanded; nested nodes are not checked, and an
        /// empty tree gives false.
        /// </summary>
        private bool CanCollapseNodes() {
            int nCount = tlTemplates.Nodes.Count;
            if(nCount < 1) return false;

            for(int lChild = 0; lChild < nCount; lChild++) {
                if(tlTemplates.Nodes[lChild].Expanded)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Appends one node per category under node, tagged with a wrapper whose parent is
        /// parentCategory, then recurses into its subcategories. After the category loop it appends
        /// parentCategory's own templates under node, so at every level subcategories come before
        /// templates and a root call with a null parentCategory adds no templates. Along the way it
        /// records in _NodeToSelect the node whose path matches _SelectNodePath.
        /// </summary>
        private void CategoriesToNodes(TemplateCategory parentCategory, TemplateCategoryCollection categories, TreeList treeList, TreeListNode node, bool assignStateInfo, bool createItems, bool usePreviousExpansionInfo) {
            int count = categories.Count;
            for(int i = 0; i < count; i++) {
                TemplateCategory lCategory = categories[i];
                TemplateWrapper lWrapper = new TemplateWrapper(lCategory, parentCategory);
                TreeListNode lNode = treeList.AppendNode(new object[] { lCategory.Name }, node);
                lNode.SelectImageIndex = 0; //ico_CatOpen
                lNode.Tag = lWrapper;
                // Enabled categories are checked without refreshing the parent; disabled ones are
                // marked Ignored.
                if(assignStateInfo) {
                    if(lCategory.Enabled)
                        SetFamilyCheck(lNode, CheckOption.Selected, false);
                    else {
                        // The parent's check display is refreshed only when the parent is enabled
                        // and holds templates of its own.
                        bool refreshParent = parentCategory != null && parentCategory.Enabled && parentCategory.Templates.Count > 0;
                        SetFamilyCheck(lNode, CheckOption.Ignored, refreshParent);
                    }
                }

                // HasChildren is set from the model counts, so the expand button appears even
                // while the node is collapsed.
                if(lCategory.Categories.Count > 0 || lCategory.Templates.Count > 0)
                    lNode.HasChildren = true;

                // Saved expansion (OptExpanded) is honoured only when usePreviousExpansionInfo is
                // set; otherwise every category starts collapsed.
                if(usePreviousExpansionInfo && lCategory.OptExpanded)
                    ExpandNode(lNode);
                else
                    lNode.Expanded = false;

                if(NodePath(lNode) == _SelectNodePath)
                    _NodeToSelect = lNode;

                CategoriesToNodes(lCategory, lCategory.Categories, treeList, lNode, assignStateInfo, createItems, usePreviousExpansionInfo);
            }

            if(parentCategory != null) {
                count = parentCategory.Templates.Count;
                for(int i = 0; i < count; i++) {
                    Template lTemplate = parentCategory.Templates[i];
                    TemplateWrapper lTemplateWrapper = new TemplateWrapper(lTemplate);
                    // Items[0] is read unconditionally, so every template must hold at least one
                    // item; the template node represents its first expansion.
                    lTemplateWrapper.Data = lTemplateWrapper.Template.Items[0];
                    lTemplateWrapper.ParentCategory = parentCategory;
                    lTemplateWrapper.DataIndex = 0;

                    TreeListNode lNode = treeList.AppendNode(new object[] { lTemplate.Name }, node);
                    lNode.ImageIndex = 3;
                    lNode.SelectImageIndex = 2; //ico_TemplOpen;

                    if(assignStateInfo)
                        lNode.StateImageIndex = 3;
                    lNode.Tag = lTemplateWrapper;
                    int dataCount = lTemplate.Items.Count;

                    if(NodePath(lNode) == _SelectNodePath)
                        _NodeToSelect = lNode;

                    // A suffix match on _SelectNodePath picks the first such node unless a
                    // template matching _SelectTemplate on all seven compared properties appears,
                    // in which case that node wins.
                    if(NodePath(lNode).EndsWith(_SelectNodePath)) {
                        if(_NodeToSelect == null)
                            _NodeToSelect = lNode;
                        if(_SelectTemplate != null)
                            if(lTemplate.ActionHint == _SelectTemplate.ActionHint
                                && lTemplate.CaseSensitiveName == _SelectTemplate.CaseSensitiveName
                                && lTemplate.Comment == _SelectTemplate.Comment
                                && lTemplate.Enabled == _SelectTemplate.Enabled
                                && lTemplate.ExpansionTrigger == _SelectTemplate.ExpansionTrigger
                                && lTemplate.IsPrimaryTriggered == _SelectTemplate.IsPrimaryTriggered
                                && lTemplate.IsSecondaryTriggered == _SelectTemplate.IsSecondaryTriggered)
                                _NodeToSelect = lNode;
                    }

                    // Child data nodes are built only when a template has more than one item and
                    // createItems is set; such template nodes get icons 7 and 6 instead of 3 and
                    // 2.
                    if(dataCount > 1) {
                        if(createItems) {
                            lNode.ImageIndex = 7;
                            lNode.SelectImageIndex = 6;

                            bool reIndex = false;

                            for(int j = 0; j < dataCount; j++) {
                                TemplateWrapper lDataWrapper = new TemplateWrapper();
                                lDataWrapper.IsData = true;
                                lDataWrapper.DataIndex = j;
                                lDataWrapper.Template = parentCategory.Templates[i];
                                lDataWrapper.Data = lTemplate.Items[j];
                                lDataWrapper.ParentCategory = parentCategory;

                                // Priorities must equal their item index. Any mismatch triggers
                                // renumbering after the loop, e.g. priorities 0, 2, 5 become 0, 1,
                                // 2, so the Priority sort in tlTemplates_CompareNodeValues follows
                                // the item order.
                                if(lTemplate.Items[j].Priority != j)
                                    reIndex = true;

                                TreeListNode lDataNode = treeList.AppendNode(new object[] { lTemplate.Items[j].ReadableContext }, lNode);
                                lDataNode.ImageIndex = 3;
                                lDataNode.SelectImageIndex = 2;

                                if(assignStateInfo)
                                    lDataNode.StateImageIndex = 3;
                                lDataNode.Tag = lDataWrapper;

                                if(NodePath(lDataNode) == _SelectNodePath)
                                    _NodeToSelect = lDataNode;
                            }
                            if(reIndex)
                                for(int j = 0; j < dataCount; j++)
                                    lTemplate.Items[j].Priority = j;

                            // Templates with alternate expansions open expanded so their data
                            // nodes are visible.
                            if(dataCount > 1)
                                lNode.Expanded = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// _UpdatingInternally stays true while the detail controls are reset, and the finally
        /// block clears it even if a setter throws. Check boxes go to Indeterminate, the trigger to
        /// Both, and the text fields to empty.
        /// </summary>
        private void ClearControls() {
            _UpdatingInternally = true;
            try {
                chkCaseSensitiveTemplateName.CheckState = CheckState.Indeterminate;
                SetTrigger(ExpansionTriggerOption.Both);
                edTemplateComment.Text = "";
                edExpansion.Document.Text = "";
                chkAutoSemiColon.CheckState = CheckState.Indeterminate;
                chkIsMultiFile.CheckState = CheckState.Indeterminate;
                chkAutomaticDoubleEquals.CheckState = CheckState.Indeterminate;
                ContextPicker1.Clear();
                SetUseIn("");
            } finally {
                _UpdatingInternally = false;
            }
        }
        /// <summary>
        /// Clearing _LastFocusedNode means the next focus change passes null to LeavingNode instead
        /// of a node from before the reset.
        /// </summary>
        private void ClearHistory() {
            _BackHistory.Clear();
            _ForwardHistory.Clear();
            _LastFocusedNode = null;
        }
        private void CopyContext() {
            ContextPicker1.CopyContext();
        }
        /// <summary>
        /// Adds the category to the model before creating its node: to the root list of
        /// _AllTemplates for LanguageID when parent is null, otherwise to the parent's Categories.
        /// If the new node is the only root node, it becomes Current. The tree is then resorted and
        /// the node focused and returned.
        /// </summary>
        public TreeListNode CreateCategory(string name, TreeListNode parent) {
            TemplateWrapper lWrapper = new TemplateWrapper();
            lWrapper.Category = new TemplateCategory();
            lWrapper.Category.Name = name;

            if(parent == null)
                _AllTemplates[LanguageID].Add(lWrapper.Category);
            else {
                TemplateWrapper parentWrapper = TemplateWrapper.FromNode(parent);
                parentWrapper.Category.Categories.Add(lWrapper.Category);
                lWrapper.ParentCategory = parentWrapper.Category;
            }

            TreeListNode lNode = tlTemplates.AppendNode(new object[] { lWrapper.Category.Name }, parent);
            lNode.ImageIndex = 0;
            lNode.SelectImageIndex = 0;
            lNode.StateImageIndex = 2;
            lNode.Tag = lWrapper;

            if(tlTemplates.Nodes.Count == 1)
                Current = lWrapper;

            ResortTemplates();

            SetFocusedNode(lNode);

            return lNode;
        }
        /// <summary>
        /// Prompts until a name passes the checks or the user cancels. The name is passed by ref,
        /// so a rejected name is shown again.
        /// </summary>
        private void CreateCategory(TreeListNode aParent) {
            bool lOkToAdd = false;
            bool lFirstRun = true;
            string lName = "";
            TreeListNodes iterationParent;
            string lType;
            string lParentName;
            if(aParent == null) {
                iterationParent = tlTemplates.Nodes;
                lParentName = "";
                lType = "Root Category";
            } else {
                iterationParent = aParent.Nodes;
                lParentName = TemplateWrapper.FromNode(aParent).Category.Name;
                lType = "Category";
            }

            while(lOkToAdd == false) {
                if(NewItemForm.AskFor(lType, lParentName, "New category:", ref lName, false) == false)
                    return;
                else {
                    // The reserved Misc name is accepted only when no root Misc category exists,
                    // and it is then always created at the root whatever parent was chosen.
                    if(lName == STR_MiscCategory)
                        if(FindRootCategory(STR_MiscCategory) == null)
                            aParent = null;
                        else {
                            MessageBox.Show("The category {Misc} is reserved. Please try again.", "Information");
                            continue;
                        }

                    lOkToAdd = true;

                    // Duplicate names are checked only among the siblings under the parent chosen
                    // on entry.
                    for(int i = 0; i < iterationParent.Count; i++) {
                        TemplateWrapper lWrapper = TemplateWrapper.FromNode(iterationParent[i]);
                        if(lWrapper.IsCategory)
                            if(lWrapper.Category.Name == lName) {
                                MessageBox.Show("A category with that name already exists. Please try again.", "Information");
                                lOkToAdd = false;
                            }
                    }
                }
            }
            CreateCategory(lName, aParent);
        }
        /// <summary>
        /// Adds an alternate expansion to the focused template; on a data node it works on the
        /// parent template node. If the template has only one item, a data node is first created
        /// for that existing item, so both expansions appear as children. The new item gets
        /// Priority equal to the item count before it is added, e.g. 2 when two items exist,
        /// matching the index-based priorities CategoriesToNodes enforces.
        /// </summary>
        private void CreateExpansion(string aExpansion) {
            if(FocusedNodeWrapper().Template == null)
                return;

            TreeListNode lCurrentNode = tlTemplates.FocusedNode;

            if(TemplateWrapper.FromNode(lCurrentNode).IsData)
                lCurrentNode = lCurrentNode.ParentNode;

            TemplateWrapper lFocusedWrapper = FocusedNodeWrapper();

            // The item count is read before the new item is added, so this is the single-item
            // case.
            if(TemplateWrapper.FromNode(lCurrentNode).Template.Items.Count == 1) {
                TemplateWrapper lWrapper1 = new TemplateWrapper();
                lWrapper1.ParentCategory = lFocusedWrapper.ParentCategory;
                lWrapper1.Template = lFocusedWrapper.Template;
                lWrapper1.Data = lFocusedWrapper.Data;
                lWrapper1.IsData = true;
                
                TreeListNode lNode1 = tlTemplates.AppendNode(new object[] { lWrapper1.Template.Name }, lCurrentNode);
                lNode1.ImageIndex = 7;
                lNode1.SelectImageIndex = 6;
                lNode1.StateImageIndex = 3;
                
                lNode1.Tag = lWrapper1;
            }
            
            TemplateWrapper lWrapper2 = new TemplateWrapper();
            lWrapper2.ParentCategory = lFocusedWrapper.ParentCategory;
            lWrapper2.Template = lFocusedWrapper.Template;
            lWrapper2.Data = new TemplateData();
            lWrapper2.Data.Priority = lWrapper2.Template.Items.Count;
            lWrapper2.Data.Expansion = aExpansion;
            lWrapper2.Template.Items.Add(lWrapper2.Data);
            lWrapper2.IsData = true;

            TreeListNode lNode2 = tlTemplates.AppendNode(new object[] { lWrapper2.Template.Name }, lCurrentNode);
            lNode2.Tag = lWrapper2;
            lNode2.ImageIndex = 7;
            lNode2.SelectImageIndex = 6;
            lNode2.StateImageIndex = 3;

            actionHint1.Text = "Alternate template expansion created";

            SetFocusedNode(lNode2);
        }
        /// <summary>
        /// Creates a template with one item holding aExpansion and adds it to the Templates of
        /// aParent's category, so aParent must be a category node. Its node is then appended, the
        /// tree resorted and the node focused; the Template is returned.
        /// </summary>
        private Template CreateTemplate(string aTemplateName, string aExpansion, TreeListNode aParent) {

            TemplateWrapper lWrapper = new TemplateWrapper();
            lWrapper.Template = new Template(aTemplateName);
            lWrapper.Data = new TemplateData();
            lWrapper.Data.Expansion = aExpansion;
            lWrapper.Template.Items.Add(lWrapper.Data);

            lWrapper.ParentCategory = TemplateWrapper.FromNode(aParent).Category;
            lWrapper.ParentCategory.Templates.Add(lWrapper.Template);
            
            TreeListNode lNode = tlTemplates.AppendNode(new object[] { lWrapper.Template.Name }, aParent);
            lNode.ImageIndex = 3;
            lNode.SelectImageIndex = 2;
            lNode.StateImageIndex = 3;
            lNode.Tag = lWrapper;

            ResortTemplates();

            SetFocusedNode(lNode);

            return lWrapper.Template;

        }
        /// <summary>
        /// Creates a template whose single expansion is empty.
        /// </summary>
        private Template CreateTemplate(string aTemplateName, TreeListNode aParent) {
            return CreateTemplate(aTemplateName, "", aParent);
        }
        /// <summary>
        /// Removing the node from browse history keeps back and forward navigation from returning
        /// to a deleted node.
        /// </summary>
        private void DeleteNode(TreeListNode node) {
            // delete the node
            tlTemplates.DeleteNode(node);
            // delete any backnodes
            RemoveNodeFromBrowseHistory(node);
        }
        /// <summary>
        /// Runs a non-exact name search using the text in edSearch.
        /// </summary>
        private void DoSearch() {
            DoSearch(edSearch.Text, false, SearchType.Name);
        }
        /// <summary>
        /// Empty text returns at once. A Deep search first looks in the visible expansion editor,
        /// starting one character past the selection start, and selects the match if one is found.
        /// Otherwise the tree is searched outward from the focused node: its children if it is a
        /// category, then the siblings after it, then the siblings after each ancestor in turn. If
        /// nothing is found, the search wraps to the whole tree from the top.
        /// </summary>
        private void DoSearch(string searchText, bool exactMatch, SearchType searchType) {
            if(searchText == "")
                return;
            // keep track of where we started searching

            TreeListNode foundNode = null;
            string lUpperSearchName;

            lUpperSearchName = searchText.ToUpper();

            if(searchType == SearchType.Deep && edExpansion.Visible) {
                int startPos = edExpansion.Selection.SelStart;
                string lExpansionText = sdExpansion.Text;

                if(startPos >= 0 && startPos < lExpansionText.Length) {
                    // Both sides are upper-cased, so the match inside the expansion ignores case.
                    int pos = lExpansionText.ToUpper().IndexOf(lUpperSearchName, startPos + 1);
                    if(pos > 0) {
                        edExpansion.Selection.SelStart = pos;
                        edExpansion.Selection.SelLength = searchText.Length;
                        edExpansion.Refresh();
                        return;
                    }
                }
            }

            TreeListNode startNode = tlTemplates.FocusedNode;
            if(startNode == null) return;
            TreeListNode lLastNode = startNode;
            bool searchChildren = TemplateWrapper.FromNode(startNode).IsCategory;
            int matchCharCount = 0;
            int start = 0;


            while(startNode != null) {
                int desiredNodeIndex;
                TreeListNodes nodeEnum;

                if(TemplateWrapper.FromNode(startNode).IsCategory) {
                    if(searchChildren) {
                        nodeEnum = startNode.Nodes;
                        desiredNodeIndex = 0;
                    } else {
                        // Root categories use the tree's top-level nodes as their sibling list.
                        if(startNode.ParentNode == null) {
                            nodeEnum = tlTemplates.Nodes;
                        } else {
                            nodeEnum = startNode.ParentNode.Nodes;
                        }
                        // Siblings are searched from the index after the current node, e.g. from
                        // index 4 when the node is at index 3.
                        desiredNodeIndex = TreeListUtils.GetNodeIndex(startNode) + 1;
                    }
                } else {
                    nodeEnum = startNode.ParentNode.Nodes;
                    desiredNodeIndex = TreeListUtils.GetNodeIndex(startNode) + 1;
                }

                foundNode = TreeListUtils.SearchTreeFrom(nodeEnum, desiredNodeIndex, lUpperSearchName, searchText, exactMatch, searchType, out start, out matchCharCount);

                if(foundNode != null)
                    break;

                // The first pass over a category's children only clears searchChildren, so that
                // category's following siblings are searched next before the walk climbs to the
                // parent.
                if(searchChildren)
                    searchChildren = false;
                else
                    startNode = startNode.ParentNode;
            }

            if(foundNode == null) {
                // Wrap-around pass over the whole tree from the first root node.
                foundNode = TreeListUtils.SearchTreeFrom(tlTemplates.Nodes, 0, lUpperSearchName, searchText, exactMatch, searchType, out start, out matchCharCount);
            }

            if(foundNode == null) return;

            // The starting node is left before ShowNode moves focus, and then the matched
            // characters are highlighted using the count returned by the search.
            LeavingNode(lLastNode);

            ShowNode(foundNode);

            SelectFoundText(searchType, searchText, matchCharCount);
        }
    }
}
