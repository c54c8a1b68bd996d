/*
 * Shows a popup, placed under the editor caret, that lists candidate members as checkable rows so
 * the user can pick which ones a new constructor assigns. The constructor copies the incoming
 * list, loads the sort mode, fills and sorts the tree, then positions and sizes the window; on
 * Load a help hint opens beside it. Each node's Tag holds a FieldDescription whose UseField flag
 * is the check state, shared by painting, mouse clicks, menu commands, keys and FilterItems. Keys
 * arrive through the CREvents KeyPressed hook: Enter narrows _Items to the checked members and
 * raises Accepted, and Escape raises Canceled. Deactivation closes the popup.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.Messages;
using EnvDTE;
using Label = System.Windows.Forms.Label;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

namespace CR_SmartConstructor
{
    public class CheckFieldsDialog : MessageHintBase
    {
        /// <summary>
        /// Image indices into imList; DrawNodeIcon picks the checked or unchecked icon from a
        /// node's UseField flag.
        /// </summary>
        private const int IDX_SELECTEDICON = 1;
        private const int IDX_NOTSELECTEDICON = 0;

        /// <summary>
        /// Set by Activated and cleared by Deactivate; CREvents_KeyPressed ignores keys unless the
        /// popup is both visible and active.
        /// </summary>
        private bool _IsActive;
        /// <summary>
        /// Fills the focused row's band in DrawNodeBackground.
        /// </summary>
        private Color _FocusedNodeColor;
        private Color _SelectedNodeColor;
        /// <summary>
        /// The popup's own copy of the member list; Accept replaces it with only the checked
        /// members before raising Accepted.
        /// </summary>
        private ArrayList _Items;
        /// <summary>
        /// Upper bound on the rows GetOptimalHeight makes room for; longer lists scroll.
        /// </summary>
        private int _MaxVisibleRows;
        /// <summary>
        /// Created on demand through the Hint property; may be null or disposed between uses.
        /// </summary>
        private MessageHint _Hint;
        private const string STR_HelpLocation = @"SolriNex\Create\Code Templates\Creating Constructors";
        TextView _ActiveView;

        /// <summary>
        /// Read from saved options before the first sort; decides how trvFields_CompareNodeValues
        /// orders rows.
        /// </summary>
        private FieldSelectorSortMode _SortMode;

        private string[] _FilteredKeys;

        /// <summary>
        /// Raised by Accept with a CheckFieldsArgs holding the filtered members, before the popup
        /// is hidden and closed.
        /// </summary>
        public event AcceptedEventHandler Accepted;
        /// <summary>
        /// Raised by Cancel only after the popup has been hidden and closed.
        /// </summary>
        public event EventHandler Canceled;
        
        /// <summary>
        /// While true, the first key that reaches CREvents_KeyPressed with the popup visible and
        /// active is skipped without any action, then the flag clears.
        /// </summary>
        private bool _IsFirstKeyCatch;
        /// <summary>
        /// Source of the KeyPressed notifications wired to CREvents_KeyPressed in
        /// InitializeComponent.
        /// </summary>
        DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents CREvents;
        private ImageList imList;
        private ContextMenu cntMenu;
        private MenuItem itmSelectAll;
        private MenuItem itmInvertSelection;
        private MenuItem itmSelectNone;
        private Label label1;
        private TreeList trvFields;
        private TreeListColumn colFields;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The order matters: controls must exist before anything touches trvFields, _SortMode must
        /// be loaded before RefreshElements sorts, and Location must be set before AdjustSize clips
        /// the size to the screen that contains it.
        /// </summary>
        public CheckFieldsDialog(ArrayList items)
        {
            InitializeComponent();
            _Items = CopyItems(items);
            InitializeVariables();
            LoadOptions();
            RefreshElements();
            AdjustLocation();
            AdjustSize();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CheckFieldsDialog));
            this.cntMenu = new System.Windows.Forms.ContextMenu();
            this.itmSelectAll = new System.Windows.Forms.MenuItem();
            this.itmInvertSelection = new System.Windows.Forms.MenuItem();
            this.itmSelectNone = new System.Windows.Forms.MenuItem();
            this.CREvents = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.imList = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.trvFields = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colFields = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this.CREvents)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trvFields)).BeginInit();
            this.SuspendLayout();
            // 
            // cntMenu
            // 
            this.cntMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.itmSelectAll,
            this.itmInvertSelection,
            this.itmSelectNone});
            // 
            // itmSelectAll
            // 
            this.itmSelectAll.Index = 0;
            this.itmSelectAll.Text = "Select All";
            this.itmSelectAll.Click += new System.EventHandler(this.itmSelectAll_Click);
            // 
            // itmInvertSelection
            // 
            this.itmInvertSelection.Index = 1;
            this.itmInvertSelection.Text = "Invert Selection";
            this.itmInvertSelection.Click += new System.EventHandler(this.itmInvertSelection_Click);
            // 
            // itmSelectNone
            // 
            this.itmSelectNone.Index = 2;
            this.itmSelectNone.Text = "Select None";
            this.itmSelectNone.Click += new System.EventHandler(this.itmSelectNone_Click);
            // 
            // CREvents
            // 
            this.CREvents.KeyPressed += new DevExpress.SolriNex.Core.KeyPressedEventHandler(this.CREvents_KeyPressed);
            // 
            // imList
            // 
            this.imList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imList.ImageSize = new System.Drawing.Size(16, 16);
            this.imList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imList.ImageStream")));
            this.imList.TransparentColor = System.Drawing.Color.Lime;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(184, 23);
            this.label1.TabIndex = 5;
            this.label1.Text = "Fields to Assign in Constructor";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // trvFields
            // 
            this.trvFields.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.trvFields.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colFields});
            this.trvFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvFields.Location = new System.Drawing.Point(0, 23);
            this.trvFields.Name = "trvFields";
            this.trvFields.OptionsBehavior.AutoSelectAllInEditor = false;
            this.trvFields.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.trvFields.OptionsBehavior.Editable = false;
            this.trvFields.OptionsBehavior.MoveOnEdit = false;
            this.trvFields.OptionsView.AutoWidth = false;
            this.trvFields.OptionsView.ShowButtons = false;
            this.trvFields.OptionsView.ShowColumns = false;
            this.trvFields.OptionsView.ShowFocusedFrame = false;
            this.trvFields.OptionsView.ShowHorzLines = false;
            this.trvFields.OptionsView.ShowIndicator = false;
            this.trvFields.OptionsView.ShowRoot = false;
            this.trvFields.OptionsView.ShowVertLines = false;
            this.trvFields.RowHeight = 20;
            this.trvFields.Size = new System.Drawing.Size(184, 121);
            this.trvFields.TabIndex = 12;
            this.trvFields.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.trvFields_CompareNodeValues);
            this.trvFields.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trvFields_MouseDown);
            this.trvFields.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.trvFields_CustomDrawNodeCell);
            // 
            // colFields
            // 
            this.colFields.Caption = "Fields";
            this.colFields.FieldName = "Fields";
            this.colFields.Name = "colFields";
            this.colFields.OptionsColumn.AllowEdit = false;
            this.colFields.OptionsColumn.AllowFocus = false;
            this.colFields.OptionsColumn.AllowMove = false;
            this.colFields.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.colFields.OptionsColumn.AllowSort = false;
            this.colFields.OptionsColumn.ReadOnly = true;
            this.colFields.VisibleIndex = 0;
            // 
            // CheckFieldsDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
            this.ClientSize = new System.Drawing.Size(184, 144);
            this.Controls.Add(this.trvFields);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(168, 0);
            this.Name = "CheckFieldsDialog";
            this.Load += new System.EventHandler(this.CheckFieldsDialog_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CheckFieldsDialog_KeyUp);
            this.Activated += new System.EventHandler(this.CheckFieldsDialog_Activated);
            this.Deactivate += new System.EventHandler(this.CheckFieldsDialog_Deactivate);
            ((System.ComponentModel.ISupportInitialize)(this.CREvents)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trvFields)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void InitializeVariables()
        {
            _IsActive = false;
            _FocusedNodeColor = Color.Lavender;
            _SelectedNodeColor = Color.Green;
            _FilteredKeys = null;

            _IsFirstKeyCatch = true;

            // At most ten rows are counted when sizing the popup's height.
            _MaxVisibleRows = 10;
        }
        private void TransferOptionsToFields(SmartConstructorOptions options)
        {
            _SortMode = options.SortMode;
        }

        private void LoadOptions()
        {
            // Only the sort mode is taken from the loaded options.
            SmartConstructorOptions options = OptSmartConstructor.LoadOptions();
            TransferOptionsToFields(options);
        }

        /// <summary>
        /// A null list yields an empty one. The copy holds the same element references, so the
        /// Clear in FilterItems empties this copy and not the caller's list.
        /// </summary>
        private ArrayList CopyItems(ArrayList items)
        {
            ArrayList resultList = new ArrayList();
            if (items == null)
                return resultList;
            resultList.AddRange(items);
            return resultList;
        }
        /// <summary>
        /// Measures the drawn extent of the whole string inside the given rectangle by measuring
        /// one character range that covers it. The format is copied so the caller's StringFormat
        /// keeps its ranges unchanged. An empty string returns a zero-size rectangle at the
        /// rectangle's origin.
        /// </summary>
        private RectangleF StringRectF(Graphics aGraphics, string aStr, Font aFont, Rectangle aRectangle, StringFormat aStringFormat)
        {
            RectangleF resultRect = new RectangleF(aRectangle.X, aRectangle.Y, aRectangle.Width, aRectangle.Height);
            if (aStr == "")
            {
                resultRect.Width = 0;
                resultRect.Height = 0;
                return resultRect;
            }
            CharacterRange[] ranges = new CharacterRange[1] { new CharacterRange(0, aStr.Length) };
            StringFormat stringFormat = new StringFormat(aStringFormat);
            stringFormat.SetMeasurableCharacterRanges(ranges);

            Region[] regions = new Region[1];
            regions = aGraphics.MeasureCharacterRanges(aStr, aFont, resultRect, stringFormat);
            return regions[0].GetBounds(aGraphics);
        }
        /// <summary>
        /// Draws the text, then moves the rectangle's left edge past it so the next piece starts
        /// right after. For example, a measured width of 37.2 rounds up to 38, so X grows by 38 and
        /// Width shrinks by 38. An empty string draws nothing and leaves the rectangle as it was.
        /// </summary>
        private void DrawSubText(CustomDrawNodeCellEventArgs e, string aStr, Font aFont, Brush aBrush, ref Rectangle aRectangle)
        {
            if (aStr == "")
                return;
            e.Graphics.DrawString(aStr, aFont, aBrush, aRectangle, e.Appearance.GetStringFormat());
            RectangleF rectF = StringRectF(e.Graphics, aStr, aFont, aRectangle, e.Appearance.GetStringFormat());
            int containsWidth = (int)Math.Ceiling(rectF.Width);
            aRectangle.X += containsWidth;
            aRectangle.Width -= containsWidth;
        }

        /// <summary>
        /// Draws the check icon at the left of bounds, centred vertically, then shifts bounds right
        /// by the icon width so text follows it. For example, with an 18-pixel-high rectangle and a
        /// 16-pixel icon, dy = (18 - 2 - 16) / 2 = 0. With no node, no Tag or no images it returns
        /// early and leaves bounds unshifted.
        /// </summary>
        public void DrawNodeIcon(CustomDrawNodeCellEventArgs e, ref Rectangle bounds)
        {
            if ((e.Node == null) || (e.Node.Tag == null) || (imList.Images.Count < 1))
                return;

            FieldDescription lDescription = (FieldDescription)e.Node.Tag;

            int dy, dx, h;

            h = imList.ImageSize.Height;
            dx = imList.ImageSize.Width;

            if (h > bounds.Height)
                h = bounds.Height;
            dy = (bounds.Height - 2 - h) / 2;

            if (lDescription.UseField)
                imList.Draw(e.Graphics, bounds.Left, bounds.Top + dy, IDX_SELECTEDICON);
            else
                imList.Draw(e.Graphics, bounds.Left, bounds.Top + dy, IDX_NOTSELECTEDICON);

            bounds.Offset(dx, 0);
        }
        private void DrawNodeText(CustomDrawNodeCellEventArgs e)
        {
            if (e.Node.Tag == null || !(e.Node.Tag is FieldDescription))
                return;

            FieldDescription lDescription = (FieldDescription)e.Node.Tag;

            // Inset one pixel at top and bottom, matching the band that DrawNodeBackground paints.
            Rectangle lRect = new Rectangle( e.Bounds.Left, 
                                             e.Bounds.Top + 1,
                                             e.Bounds.Width,
                                             e.Bounds.Height - 2);


            Font lFont = this.trvFields.Font;
            // A description with an empty FieldName gets neither icon nor text.
            if (lDescription.FieldName.Length > 0)
            {
                string lStr = lDescription.DisplayText;
                DrawNodeIcon(e, ref lRect);
                // Paints the description's DisplayText rather than the cell's stored value.
                DrawSubText(e, lStr, lFont, new SolidBrush(SystemColors.WindowText), ref lRect);
            }           
        }
        private void DrawNodeBackground(CustomDrawNodeCellEventArgs e)
        {
            if (e.Node.Tag == null) 
                return;

            FieldDescription description = (FieldDescription)e.Node.Tag;

            Rectangle lRect = new Rectangle( e.Bounds.Left, 
                                             e.Bounds.Top + 1,
                                             e.Bounds.Width,
                                             e.Bounds.Height - 2);

            // Clears the whole cell first, so unfocused rows show a plain window background.
            e.Graphics.FillRectangle(new SolidBrush(SystemColors.Window), e.Bounds);

            bool isFocused = (e.Node == e.Node.TreeList.FocusedNode);
            // The focused row gets a coloured band in the inset rectangle, edged by a line at its
            // top and bottom.
            if (isFocused)
            {
                e.Graphics.FillRectangle( new SolidBrush(_FocusedNodeColor), lRect);
                e.Graphics.DrawLine(new Pen(Color.LightSteelBlue, 1), lRect.Left, lRect.Top , lRect.Right, lRect.Top );
                e.Graphics.DrawLine(new Pen(Color.LightSteelBlue, 1), lRect.Left, lRect.Bottom, lRect.Right, lRect.Bottom); 
            }
        }
        /// <summary>
        /// Closing is wrapped in log calls; any exception from Close is logged and swallowed, so
        /// callers such as the key handler keep running.
        /// </summary>
        private void CloseFieldsDialog()
        {
            Log.IncreaseLevel("CloseFieldsDialog");
            try
            {
                Log.SendStackTrace("CloseFieldsDialog call stack");
                Close();
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
            finally
            {
                Log.DecreaseLevel();
            }
        }
        private void HidePopup()
        {
            Hide();
            CloseFieldsDialog();
        }
        /// <summary>
        /// FilterItems must run before the event so the arguments carry only the checked members.
        /// </summary>
        private void Accept()
        {
            FilterItems();
            if (Accepted != null)
                Accepted(this, new CheckFieldsArgs(_Items));
            HidePopup();
        }
        /// <summary>
        /// The popup is already closed when Canceled subscribers run.
        /// </summary>
        private void Cancel()
        {
            HidePopup();
            if (Canceled != null)
                Canceled(this, new EventArgs());
        }

        /// <summary>
        /// Linear search by Name that returns the first match, so with duplicate names the earlier
        /// member wins; returns null when nothing matches.
        /// </summary>
        private Member FindInItems(string fieldName)
        {
            for (int i = 0; i < _Items.Count; i++)
            {
                Member member = (Member)_Items[i];
                if (fieldName == member.Name)
                    return member;
            }
            return null;
        }
        /// <summary>
        /// Builds a new list of the members whose node is checked, matched back by field name;
        /// unchecked rows and names with no matching member are dropped.
        /// </summary>
        private void FilterItems()
        {
            if (trvFields == null || trvFields.Nodes == null)
                return;

            ArrayList newList = new ArrayList();

            for (int i = 0; i < trvFields.Nodes.Count; i++)
            {
                FieldDescription description = (FieldDescription)trvFields.Nodes[i].Tag;
                if (description.UseField)
                {
                    Member member = FindInItems(description.FieldName);
                    if (member != null)
                        newList.Add(member);
                }
            }
            // The old copy is emptied and then replaced by the filtered list.
            _Items.Clear();
            _Items = newList;
        }
        /// <summary>
        /// Hit test in cell-relative coordinates against the 16x16 icon square; both axes are
        /// compared with the image width. For example, (10, 5) is on the icon, while (20, 5) falls
        /// in the text and does not toggle.
        /// </summary>
        private bool IsButton(int X, int Y)
        {
            return ( (X >= 0) && (X <= imList.ImageSize.Width) &&
                     (Y >= 0) && (Y <= imList.ImageSize.Width) );
        }
        private void InvertFocusedNodeSelection()
        {
            if (trvFields == null)
                return;

            InvertNodeSelection(trvFields.FocusedNode);
        }
        /// <summary>
        /// Flips the node's check flag and repaints, since the check state is drawn only in custom
        /// painting.
        /// </summary>
        private void InvertNodeSelection(TreeListNode node)
        {
            if (trvFields == null || node == null)
                return;

            FieldDescription description = (FieldDescription)node.Tag;
            description.UseField = !description.UseField;

            trvFields.Invalidate();
        }
        /// <summary>
        /// Handler target of the Select All menu item; nodes without a Tag are skipped.
        /// </summary>
        private void SelectAllNodes()
        {
            if (trvFields == null)
                return;
            for (int i = 0; i < trvFields.Nodes.Count; i++)
            {
                if (trvFields.Nodes[i].Tag != null)
                {
                    FieldDescription description = (FieldDescription)trvFields.Nodes[i].Tag;
                    description.UseField = true;
                }

            }
            trvFields.Invalidate();
        }
        /// <summary>
        /// Flips every tagged node independently, so checked rows become unchecked and the reverse.
        /// </summary>
        private void InvertSelection()
        {
            if (trvFields == null)
                return;

            for (int i = 0; i < trvFields.Nodes.Count; i++)
            {
                if (trvFields.Nodes[i].Tag != null)
                {
                    FieldDescription description = (FieldDescription)trvFields.Nodes[i].Tag;
                    description.UseField = !description.UseField;
                }

            }
            trvFields.Invalidate();
        }
        /// <summary>
        /// Clears the flag on every tagged node, so Accept would then pass an empty list.
        /// </summary>
        private void UnSelectAllNodes()
        {
            if (trvFields == null)
                return;
            for (int i = 0; i < trvFields.Nodes.Count; i++)
            {
                if (trvFields.Nodes[i].Tag != null)
                {
                    FieldDescription description = (FieldDescription)trvFields.Nodes[i].Tag;
                    description.UseField = false;
                }

            }
            trvFields.Invalidate();
        }
        /// <summary>
        /// Uses String.Compare with its default culture-sensitive rules; the sign of the result
        /// sets the row order.
        /// </summary>
        private void CompareDescriptionsByName(CompareNodeValuesEventArgs e,
                                               FieldDescription lDescription1,
                                               FieldDescription lDescription2)
        {
            e.Result = String.Compare(lDescription1.FieldName, lDescription2.FieldName);
        }

        private void CompareDescriptionsByType(CompareNodeValuesEventArgs e,
                                               FieldDescription lDescription1,
                                               FieldDescription lDescription2)
        {
            e.Result = String.Compare(lDescription1.FieldType, lDescription2.FieldType);
        }
        /// <summary>
        /// Rebuilds the rows: one node per Member in _Items, skipping entries that are not Member.
        /// An InitializedVariable starts unchecked. The node value is "type name", while the Tag
        /// carries the description used for painting and filtering.
        /// </summary>
        private void FillFieldDescriptions()
        {
            trvFields.Nodes.Clear();

            if (_Items == null || _Items.Count == 0)
                return;

            for (int i = 0; i < _Items.Count; i++)
            {
                Member member = _Items[i] as Member;
                if (member != null)
                {
                    FieldDescription lDescription = new FieldDescription(member);
                    if (member is InitializedVariable)
                        lDescription.UseField = false;

                    string displaytext = lDescription.FieldType + " " + lDescription.FieldName;
                    TreeListNode node = trvFields.AppendNode(new object[] { displaytext }, null);
                    node.Tag = lDescription;
                }
            }
        }
        /// <summary>
        /// Reapplies the ascending sort inside BeginSort/EndSort, then focuses the first row.
        /// </summary>
        private void ResortFields()
        {
            trvFields.BeginSort();
            try
            {
                colFields.SortOrder = SortOrder.Ascending;
            }
            finally
            {
                trvFields.EndSort();
                trvFields.FocusedNode = trvFields.Nodes[0];
            }
        }
        /// <summary>
        /// Fills the rows inside an unbound load with a wait cursor that is always restored.
        /// Setting SortOrder afterwards runs trvFields_CompareNodeValues with the loaded _SortMode,
        /// and the first row is then focused and scrolled into view.
        /// </summary>
        private void RefreshElements()
        {
            if (trvFields == null)
                return;
            trvFields.BeginUnboundLoad();
            try
            {
                Cursor currCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    FillFieldDescriptions();
                }
                finally
                {
                    Cursor.Current = currCursor;
                }
            }
            finally
            {
                trvFields.EndUnboundLoad();
                colFields.SortOrder = SortOrder.Ascending;
                trvFields.SetFocusedNode(trvFields.Nodes.FirstNode);
                trvFields.MakeNodeVisible(trvFields.Nodes.FirstNode);
            }
        }

        /// <summary>
        /// Places the popup one text line below the caret's screen position. It returns without
        /// moving when there is no caret or active view, and keeps the old Location if the computed
        /// point is Point.Empty.
        /// </summary>
        private void AdjustLocation()
        {
            if (SolriNex.Caret == null || SolriNex.TextViews.Active == null)
                return;

            Point location = SolriNex.Caret.ScreenPosition;
            if (SolriNex.TextViews != null)
                location.Offset(0, SolriNex.TextViews.LineHeight);
            if (location != Point.Empty)
                this.Location = location;
        }
        /// <summary>
        /// Row height times the visible row count, capped at _MaxVisibleRows, plus 6. For example,
        /// 3 rows of 20 give 66, and 25 rows are capped at 10, giving 206.
        /// </summary>
        private int GetOptimalHeight()
        {
            int aRowsVisible = Math.Min(_MaxVisibleRows, trvFields.VisibleNodesCount);
            int lRowHeight = trvFields.RowHeight;
            return lRowHeight * (aRowsVisible) + 6;
        }
        /// <summary>
        /// Widens the column to the widest DisplayText measured in the tree's font; the width only
        /// grows, never shrinking below its current value.
        /// </summary>
        private void SetColumnWidth()
        {
            Graphics graphics = Graphics.FromHwnd(trvFields.Handle);
            int columnWidth = colFields.Width;
            for (int i = 0; i < trvFields.Nodes.Count; i++)
            {
                FieldDescription description = trvFields.Nodes[i].Tag as FieldDescription;
                if (description != null)
                {
                    SizeF size = graphics.MeasureString(description.DisplayText, trvFields.Font);
                    int width = (int)size.Width;
                    if (width > columnWidth)
                        columnWidth = width;
                }
            }
            colFields.Width = columnWidth;
        }
        /// <summary>
        /// Column width plus 15, but no less than MinimumSize.Width. For example, a 120-wide column
        /// gives 168 (the minimum), and a 200-wide column gives 215.
        /// </summary>
        private int GetOptimalWidth()
        {
            return Math.Max(colFields.Width + 15, this.MinimumSize.Width);
        }
        /// <summary>
        /// The height adds the caption label to the rows' height, then both sizes are clipped to
        /// the working area of the screen under Location. For example, with Location.Y at 900 and a
        /// working-area bottom of 1040, a 229 height shrinks to 140.
        /// </summary>
        private void AdjustSize()
        {
            SetColumnWidth();
            int lRight = GetOptimalWidth();
            int lBottom = GetOptimalHeight() + label1.Height;

            Screen screen = Screen.FromPoint(this.Location);
            if (this.Location.Y + lBottom > screen.WorkingArea.Bottom)
                lBottom = screen.WorkingArea.Bottom - this.Location.Y;
            if (this.Location.X + lRight > screen.WorkingArea.Right)
                lRight = screen.WorkingArea.Right - this.Location.X;
            this.Size = new Size(lRight, lBottom);

            // If the clipped tree is still as wide as the column, AutoWidth stretches the column
            // to fill it; otherwise the column keeps its measured width and the tree can scroll
            // sideways.
            bool showScrollBar = trvFields.Width < colFields.Width;
            if (!showScrollBar)
                trvFields.OptionsView.AutoWidth = true;
        }

        private MessageHint RequestNewHint()
        {
            return new MessageHint();
        }

        /// <summary>
        /// A hint is usable only while it exists and has not been disposed.
        /// </summary>
        private bool HintIsValid()
        {
            return _Hint != null && !_Hint.IsDisposed;
        }

        /// <summary>
        /// Puts the hint 10 pixels to the right of the popup, aligned with its top.
        /// </summary>
        private Point GetBestHintLocation()
        {
            int interval = 10;
            Point location = this.Location;
            return new Point(location.X + this.Size.Width + interval, this.Location.Y);
        }

        /// <summary>
        /// Every property goes through the Hint getter, which creates a fresh hint if the current
        /// one is gone; BestLayout runs last so it can lay out the content set above.
        /// </summary>
        private void PrepareHint()
        {
            Hint.Title = "Smart Constructor";
            Hint.Text = "Select the fields to initialize through parameters to this new constructor." +
                         "\r\nPress Enter to commit your selection, or press Escape to cancel.";
            Hint.HasBorder = true;
            Hint.BorderColor = Color.BlanchedAlmond;
            // Passes zero as the display time.
            Hint.DisplayTime = 0;
            Hint.UserGuidePage = STR_HelpLocation;
            Hint.BestLayout();
        }

        private void DisplayHint()
        {
            Point location = GetBestHintLocation();
            PrepareHint();
            Hint.ShowAt(location);
        }

        /// <summary>
        /// Unlike CloseHint, this never creates a hint: it acts only on an existing, live one.
        /// </summary>
        private void HideHint()
        {
            if (HintIsValid())
                _Hint.Hide();
        }

        /// <summary>
        /// If the hint is already gone, the Hint getter creates a new one just to close it. _Hint
        /// is then cleared, so the next access builds another.
        /// </summary>
        private void CloseHint()
        {
            HideHint();
            Hint.Close();
            _Hint = null;
        }

        /// <summary>
        /// Moves the focus for navigation keys. A page is the client height divided by the row
        /// height; for example, 200 / 20 gives 10 rows. From index 3, PageUp goes to -7, clamped to
        /// 0, and PageDown clamps to the last index. Up and Down step one row and scroll it into
        /// view.
        /// </summary>
        private void FileNodesKeyDown(KeyPressedEventArgs e)
        {
            if (trvFields == null)
                return;

            trvFields.Focus();

            int rowsPerPage = trvFields.ClientRectangle.Height / trvFields.RowHeight;
            int page;

            switch ((Keys)e.KeyCode)
            {
                case Keys.PageUp:
                    trvFields.MakeNodeVisible(trvFields.FocusedNode);
                    page = trvFields.GetNodeIndex(trvFields.FocusedNode) - rowsPerPage;
                    if (page < 0) page = 0;
                    trvFields.FocusedNode = trvFields.Nodes[page];
                    break;

                case Keys.PageDown:
                    trvFields.MakeNodeVisible(trvFields.FocusedNode);
                    page = trvFields.GetNodeIndex(trvFields.FocusedNode) + rowsPerPage;
                    if (page > trvFields.Nodes.Count - 1) page = trvFields.Nodes.Count - 1;
                    trvFields.FocusedNode = trvFields.Nodes[page];
                    break;

                case Keys.Up:
                    trvFields.MovePrev();
                    trvFields.MakeNodeVisible(trvFields.FocusedNode);
                    break;

                case Keys.Down:
                    trvFields.MoveNext();
                    trvFields.MakeNodeVisible(trvFields.FocusedNode);
                    break;

                case Keys.Right:
                    break;
            }

        }
        private void CheckFieldsDialog_Activated(object sender, EventArgs e)
        {
            _IsActive = true;
        }

        /// <summary>
        /// Leaving the popup hides the hint and closes the popup without raising Canceled.
        /// </summary>
        private void CheckFieldsDialog_Deactivate(object sender, EventArgs e)
        {
            _IsActive = false;
            HideHint();
            CloseFieldsDialog();
        }

        /// <summary>
        /// Records the active text view, focuses the list and opens the help hint beside the popup.
        /// </summary>
        private void CheckFieldsDialog_Load(object sender, EventArgs e)
        {
            _ActiveView = SolriNex.TextViews.Active;
            trvFields.Focus();
            DisplayHint();
        }

        private void trvFields_CustomDrawNodeCell(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            DrawNodeBackground(e);
            DrawNodeText(e);
            // Marks the event handled so only the custom painting appears.
            e.Handled = true;
        }

        /// <summary>
        /// Only a left click on a row's icon area toggles it. The point comes from the current
        /// cursor position converted to tree coordinates, then made relative to the hit cell's
        /// bounds.
        /// </summary>
        private void trvFields_MouseDown(object sender, MouseEventArgs e)
        {
            if ( e.Button != MouseButtons.Left )
                return;
            
            TreeList tree = (TreeList)sender;
            Point lPt = tree.PointToClient(Cursor.Position);
            
            TreeListHitInfo lHI = tree.CalcHitInfo(lPt);

            if ((lHI == null) || (lHI.Node == null) || (lHI.Node.Tag == null))
                return;

            int X = lPt.X - lHI.Bounds.Left;
            int Y = lPt.Y - lHI.Bounds.Top; 

            if (!IsButton(X, Y))
                return;

            InvertNodeSelection(lHI.Node);
        }

        private void trvFields_CompareNodeValues(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventArgs e)
        {
            // A zero result (equal) is the default, so FieldSelectorSortMode.None leaves every
            // pair unordered.
            e.Result = 0;

            if (_SortMode == FieldSelectorSortMode.None)
                return;

            FieldDescription lDescription1 = e.Node1.Tag as FieldDescription;
            FieldDescription lDescription2 = e.Node2.Tag as FieldDescription;

            // Rows with a description sort before rows without one; two rows without descriptions
            // compare equal.
            if (lDescription1 == null || lDescription2 == null)
            {
                if (lDescription1 != null && lDescription2 == null)
                    e.Result = -1;
                else if (lDescription1 == null && lDescription2 != null)
                    e.Result = +1;
                else
                    e.Result = 0;
                return;
            }

            switch (_SortMode)
            {
                case FieldSelectorSortMode.ByName:
                    CompareDescriptionsByName(e, lDescription1, lDescription2);
                    break;
                case FieldSelectorSortMode.ByType:
                    CompareDescriptionsByType(e, lDescription1, lDescription2);
                    break;
            }
        }

        private void itmSelectAll_Click(object sender, EventArgs e)
        {
            SelectAllNodes();
        }

        private void itmInvertSelection_Click(object sender, EventArgs e)
        {
            InvertSelection();
        }

        private void itmSelectNone_Click(object sender, EventArgs e)
        {
            UnSelectAllNodes();
        }

        /// <summary>
        /// Acts only while the popup is visible and active, and skips the first key caught. Enter
        /// accepts, Escape cancels, Space toggles the focused row, and navigation keys move the
        /// focus. Every key that reaches the switch is eaten; any other key also closes the popup,
        /// and no event is raised for it.
        /// </summary>
        private void CREvents_KeyPressed(KeyPressedEventArgs ea)
        {
            if (!(this.Visible && _IsActive))
                return;

            if (_IsFirstKeyCatch)
            {
                _IsFirstKeyCatch = false;
                return;  
            }

            switch ((Keys)ea.KeyCode)
            {
                case Keys.Escape:
                    Cancel();
                    ea.EatKey();
                    break;

                case Keys.Return:
                    Accept();
                    ea.EatKey();
                    break;

                case Keys.Space:
                    InvertFocusedNodeSelection();
                    ea.EatKey();
                    break;

                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Up:
                case Keys.Down:
                    FileNodesKeyDown(ea);
                    ea.EatKey();
                    break;

                default:
                    ea.EatKey();
                    CloseFieldsDialog();
                    break;
            }
        }

        /// <summary>
        /// Alt+Tab, seen on key up, closes the popup.
        /// </summary>
        private void CheckFieldsDialog_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Tab:
                    if (e.Modifiers == Keys.Alt)
                        CloseFieldsDialog();
                    break;
            }
        }

        #region API
        /// <summary>
        /// Stores the array as given, with null allowed, which matches the initial value.
        /// </summary>
        public void SetFilteredKeys(string[] keys)
        {
            _FilteredKeys = keys;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Creates a hint on first use or after the previous one was disposed or cleared by
        /// CloseHint.
        /// </summary>
        private MessageHintBase Hint
        {
            get
            {
                if (!HintIsValid())
                    _Hint = RequestNewHint();
                return _Hint;
            }
        }
        #endregion
    }
}
