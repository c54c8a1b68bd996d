/*
 * Shows an ordered list of Embedding items in a user control with a toolbar and a context menu,
 * and lets the user add, duplicate, reorder, delete and flag them. SetCollection attaches an
 * EmbeddingCollection, copies its items into the list box and subscribes to its change event. Each
 * later add, move or delete is applied to the collection and to the list box at the same index, so
 * the two stay in step. Selection changes push the index back to the collection, update the
 * buttons and raise SelectedItemChanged. An update counter keeps the check-button handlers and the
 * selection write-back quiet while the control sets state itself.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using General = DevExpress.SolriNex.Diagnostics.General;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_Embedding
{
    internal class CtlMenuBuilder : UserControl
    {
        private BarManager BarManager;
        private BarDockControl barDockControl1;
        private BarDockControl barDockControl2;
        private BarDockControl barDockControl3;
        private BarDockControl barDockControl4;
        private Bar barStandard;
        private BarButtonItem btnDelete;
        private ListBoxControl lstMenu;
        private BarButtonItem btnMoveDown;
        private BarButtonItem btnMoveUp;
        private BarButtonItem btnBeginGroup;
        private BarButtonItem btnNewEmbedding;
        private PopupMenu popMenu;
        private BarButtonItem btnVisibleOnMenu;
        private BarButtonItem btnDuplicate;
        private BarAndDockingController Controller;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The collection mirrored by lstMenu: edits keep index i of the list box holding the same
        /// Embedding as _Collection[i]. It is null until SetCollection is called.
        /// </summary>
        private EmbeddingCollection _Collection;
        /// <summary>
        /// The previous selection, kept so OnSelectedItemChanged can report the old item together
        /// with the new one.
        /// </summary>
        private Embedding _SelectedItem;
        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate calls; IsUpdating is true while it is above zero.
        /// </summary>
        private int _UpdateCount;

        public CtlMenuBuilder()
        {
            InitializeComponent();

            // Builds the bar manager's bars and links now rather than on first display.
            BarManager.ForceInitialize();
            // Keeps lstMenu enabled only while it holds items (see ehItemsListChanged).
            lstMenu.Items.ListChanged += new ListChangedEventHandler(ehItemsListChanged);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CtlMenuBuilder));
            BarManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(components);
            barStandard = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            btnNewEmbedding = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            btnVisibleOnMenu = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            btnBeginGroup = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            btnDelete = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            barDockControl1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControl2 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControl3 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControl4 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            btnDuplicate = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            btnMoveUp = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            btnMoveDown = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            lstMenu = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            popMenu = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(components);
            Controller = new DevExpress.ZenmeRix.Controls.XtraBars.BarAndDockingController(components);
            ((System.ComponentModel.ISupportInitialize)(BarManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lstMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(popMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(Controller)).BeginInit();
            this.SuspendLayout();
            // 
            // BarManager
            // 
            this.BarManager.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.barStandard});
            this.BarManager.Categories.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarManagerCategory[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.BarManagerCategory("Standard", new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d"))});
            this.BarManager.DockControls.Add(this.barDockControl1);
            this.BarManager.DockControls.Add(this.barDockControl2);
            this.BarManager.DockControls.Add(this.barDockControl3);
            this.BarManager.DockControls.Add(this.barDockControl4);
            this.BarManager.Form = this;
            this.BarManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.btnNewEmbedding,
            this.btnDuplicate,
            this.btnVisibleOnMenu,
            this.btnBeginGroup,
            this.btnMoveUp,
            this.btnMoveDown,
            this.btnDelete});
            this.BarManager.MaxItemId = 9;
            // 
            // barStandard
            // 
            this.barStandard.BarName = "Standard";
            this.barStandard.DockCol = 0;
            this.barStandard.DockRow = 0;
            this.barStandard.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.barStandard.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnNewEmbedding),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnVisibleOnMenu, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnBeginGroup),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnDelete, true)});
            this.barStandard.OptionsBar.AllowQuickCustomization = false;
            this.barStandard.OptionsBar.DisableClose = true;
            this.barStandard.OptionsBar.DisableCustomization = true;
            this.barStandard.OptionsBar.DrawDragBorder = false;
            this.barStandard.OptionsBar.RotateWhenVertical = false;
            this.barStandard.OptionsBar.UseWholeRow = true;
            this.barStandard.Text = "Standard";
            // 
            // btnNewEmbedding
            // 
            this.btnNewEmbedding.Caption = "&New Embedding";
            this.btnNewEmbedding.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnNewEmbedding.Glyph = ((System.Drawing.Image)(resources.GetObject("btnNewEmbedding.Glyph")));
            this.btnNewEmbedding.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("btnNewEmbedding.GlyphDisabled")));
            this.btnNewEmbedding.Hint = "New embedding";
            this.btnNewEmbedding.Id = 4;
            this.btnNewEmbedding.Name = "btnNewEmbedding";
            this.btnNewEmbedding.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnEmbedding_ItemClick);
            // 
            // btnVisibleOnMenu
            // 
            this.btnVisibleOnMenu.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnVisibleOnMenu.Caption = "&Visible on menu";
            this.btnVisibleOnMenu.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnVisibleOnMenu.Glyph = ((System.Drawing.Image)(resources.GetObject("btnVisibleOnMenu.Glyph")));
            this.btnVisibleOnMenu.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("btnVisibleOnMenu.GlyphDisabled")));
            this.btnVisibleOnMenu.Hint = "Visible on menu";
            this.btnVisibleOnMenu.Id = 7;
            this.btnVisibleOnMenu.Name = "btnVisibleOnMenu";
            this.btnVisibleOnMenu.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnVisibleOnMenu_DownChanged);
            // 
            // btnBeginGroup
            // 
            this.btnBeginGroup.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnBeginGroup.Caption = "&Begin Group";
            this.btnBeginGroup.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnBeginGroup.Enabled = false;
            this.btnBeginGroup.Glyph = ((System.Drawing.Image)(resources.GetObject("btnBeginGroup.Glyph")));
            this.btnBeginGroup.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("btnBeginGroup.GlyphDisabled")));
            this.btnBeginGroup.Hint = "Begin group";
            this.btnBeginGroup.Id = 3;
            this.btnBeginGroup.Name = "btnBeginGroup";
            this.btnBeginGroup.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnBeginGroup_DownChanged);
            // 
            // btnDelete
            // 
            this.btnDelete.Caption = "&Delete";
            this.btnDelete.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnDelete.Enabled = false;
            this.btnDelete.Glyph = ((System.Drawing.Image)(resources.GetObject("btnDelete.Glyph")));
            this.btnDelete.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("btnDelete.GlyphDisabled")));
            this.btnDelete.Hint = "Delete";
            this.btnDelete.Id = 0;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDelete_ItemClick);
            // 
            // btnDuplicate
            // 
            this.btnDuplicate.Caption = "&Duplicate Embedding";
            this.btnDuplicate.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnDuplicate.Hint = "Duplicatie Embedding";
            this.btnDuplicate.Id = 8;
            this.btnDuplicate.Name = "btnDuplicate";
            this.btnDuplicate.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnDuplicate_ItemClick);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Caption = "Move &Up";
            this.btnMoveUp.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnMoveUp.Enabled = false;
            this.btnMoveUp.Glyph = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.Glyph")));
            this.btnMoveUp.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.GlyphDisabled")));
            this.btnMoveUp.Hint = "Move up";
            this.btnMoveUp.Id = 2;
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnMoveUp_ItemClick);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Caption = "Move Do&wn";
            this.btnMoveDown.CategoryGuid = new Guid("f98bd3ff-023a-41e1-bd12-06ec9d69613d");
            this.btnMoveDown.Enabled = false;
            this.btnMoveDown.Glyph = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.Glyph")));
            this.btnMoveDown.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.GlyphDisabled")));
            this.btnMoveDown.Hint = "Move down";
            this.btnMoveDown.Id = 1;
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnMoveDown_ItemClick);
            // 
            // lstMenu
            // 
            this.lstMenu.Dock = DockStyle.Fill;
            this.lstMenu.ItemHeight = 24;
            this.lstMenu.Location = new System.Drawing.Point(0, 24);
            this.lstMenu.Name = "lstMenu";
            this.BarManager.SetPopupContextMenu(this.lstMenu, this.popMenu);
            this.lstMenu.Size = new System.Drawing.Size(200, 288);
            this.lstMenu.TabIndex = 4;
            this.lstMenu.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.lstMenu_MeasureItem);
            this.lstMenu.SelectedIndexChanged += new EventHandler(this.lstMenu_SelectedIndexChanged);
            this.lstMenu.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lstMenu_DrawItem);
            // 
            // popMenu
            // 
            this.popMenu.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnNewEmbedding),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnDuplicate),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnVisibleOnMenu, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnBeginGroup),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnMoveUp, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnMoveDown),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnDelete, true)});
            this.popMenu.Manager = this.BarManager;
            this.popMenu.Name = "popMenu";
            // 
            // Controller
            // 
            this.Controller.PaintStyleName = "OfficeXP";
            // 
            // CtlMenuBuilder
            // 
            this.Controls.Add(this.lstMenu);
            this.Controls.Add(this.barDockControl3);
            this.Controls.Add(this.barDockControl4);
            this.Controls.Add(this.barDockControl2);
            this.Controls.Add(this.barDockControl1);
            this.Name = "CtlMenuBuilder";
            this.Size = new System.Drawing.Size(200, 312);
            ((System.ComponentModel.ISupportInitialize)(BarManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lstMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(popMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(Controller)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Writes the toggle into the selected item, but not while IsUpdating is true, so
        /// CheckButtonState can set Down from the item without writing it straight back.
        /// </summary>
        private void btnBeginGroup_DownChanged(object aSender, ItemClickEventArgs ea)
        {
            if (IsUpdating)
                return;
            if (SelectedItem == null)
                return;
            SelectedItem.BeginGroup = btnBeginGroup.Down;
            // Cycling the list's update bracket makes the items be measured and drawn again, so
            // the group separator and its extra 3 pixels appear or go.
            RefreshItems();
        }

        private void btnDelete_ItemClick(object aSender, ItemClickEventArgs ea)
        {
            // The index is removed from the collection first and then from the list box; a failure
            // in the list-box removal is only logged, so the collection change stands.
            Embedding item = SelectedItem;
            if (MessageBox.Show(String.Format("Are you sure that you want to delete \"{0}\"?", item.Caption), "Delete Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                int index = lstMenu.Items.IndexOf(item);
                _Collection.RemoveAt(index);
                try
                {
                    lstMenu.Items.RemoveAt(index);
                }
                catch (Exception ex)
                {
                    General.Log.SendException(ex);
                }
            }
        }

        private void btnDuplicate_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Adds a Clone of the selected item, placed by the same index rules as a new
            // embedding.
            this.NewEmbedding((Embedding)this.lstMenu.SelectedValue);
        }

        /// <summary>
        /// Moves the selection one slot down in both lists and reselects it, e.g. index 2 becomes
        /// 3; CheckButtonState enables this button only when the selection is not the last row.
        /// </summary>
        private void btnMoveDown_ItemClick(object aSender, ItemClickEventArgs ea)
        {
            // Batches the remove and the insert so the list box repaints once.
            lstMenu.Items.BeginUpdate();
            try
            {
                Embedding item = SelectedItem;
                int index = lstMenu.SelectedIndex;
                _Collection.Move(index, index + 1);
                lstMenu.Items.RemoveAt(index);
                lstMenu.Items.Insert(index + 1, item);
                lstMenu.SelectedIndex = index + 1;
            }
            finally
            {
                lstMenu.Items.EndUpdate();
            }
        }

        /// <summary>
        /// Mirror of move down: index 2 becomes 1; CheckButtonState disables this button when the
        /// selection is at index 0.
        /// </summary>
        private void btnMoveUp_ItemClick(object aSender, ItemClickEventArgs ea)
        {
            lstMenu.Items.BeginUpdate();
            try
            {
                Embedding item = SelectedItem;
                int index = lstMenu.SelectedIndex;
                _Collection.Move(index, index - 1);
                lstMenu.Items.RemoveAt(index);
                lstMenu.Items.Insert(index - 1, item);
                lstMenu.SelectedIndex = index - 1;
            }
            finally
            {
                lstMenu.Items.EndUpdate();
            }
        }

        private void btnEmbedding_ItemClick(object aSender, ItemClickEventArgs ea)
        {
            NewEmbedding();
        }

        /// <summary>
        /// Same guard as Begin Group: the button only writes to the item when the user toggles it,
        /// not while CheckButtonState is syncing it.
        /// </summary>
        private void btnVisibleOnMenu_DownChanged(object aSender, ItemClickEventArgs ea)
        {
            if (IsUpdating)
                return;
            if (SelectedItem == null)
                return;
            SelectedItem.VisibleOnMenu = btnVisibleOnMenu.Down;
            RefreshItems();
        }

        /// <summary>
        /// Null when nothing is selected; hidden from the designer's property grid.
        /// </summary>
        [Browsable(false)]
        public Embedding SelectedItem
        {
            get { return (Embedding)lstMenu.SelectedValue; }
        }

        private void NewEmbedding()
        {
            NewEmbedding(null);
        }
        /// <summary>
        /// A new item gets a name from the collection's GetUniqueName based on "New Embedding" and
        /// Normal style; a duplicate is a Clone of the source.
        /// </summary>
        private void NewEmbedding(Embedding cloneFrom)
        {
            Embedding embedding;

            // copy from duplicated or create new
            if (cloneFrom == null)
            {
                embedding = new Embedding(_Collection.GetUniqueName("New Embedding"));
                embedding.Style = EmbeddingStyle.Normal;
            }
            else
            {
                embedding = cloneFrom.Clone();
            }

            // With 5 items, no selection (-1) or a selection at 4 appends at index 5; a selection
            // at 2 inserts at 2, before the selected item, which shifts to 3.
            int index = lstMenu.SelectedIndex;
            // if the selected index is not valid (i.e. not on the list) or selected index is the last item
            if (index == -1 || index >= lstMenu.Items.Count - 1)
            {
                // add it to the end of the list
                lstMenu.Items.Add(embedding);
                _Collection.Add(embedding);
                // it will be our new selected item
                lstMenu.SelectedIndex = lstMenu.Items.Count - 1;
            }
            else
            {
                // insert the embedding in the list, we know that should not be the last item
                lstMenu.Items.Insert(index, embedding);
                _Collection.Insert(index, embedding);
                // it will be our new selected item
                lstMenu.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Called by the attached collection when one of its embeddings changes; repaints and
        /// forwards the embedding to this control's EmbeddingChanged subscribers.
        /// </summary>
        private void ehEmbedding_Changed(object sender, Embedding embedding)
        {
            Refresh();
            OnEmbeddingChanged(embedding);
        }

        /// <summary>
        /// Owner-draws each row like a menu item in the colours of the controller's current paint
        /// style: a 26-pixel left panel strip, a separator for group starts, a pressed-style
        /// highlight on the selected row, and the caption starting 34 pixels from the left.
        /// </summary>
        private void lstMenu_DrawItem(object aSender, ListBoxDrawItemEventArgs ea)
        {
            // Draw Left panel
            int paintStyleIndex = Controller.PaintStyles.IndexOf(Controller.PaintStyleName);
            BarColorConstants colorConstants = Controller.PaintStyles[paintStyleIndex].DrawParameters.Colors;
            Rectangle item = ea.Bounds;
            Brush brush = colorConstants.Brushes(BarColor.OfficeLeftPanelFace);
            if (brush != null)
                ea.Graphics.FillRectangle(brush, 0, item.Top, 26, item.Height);

            Embedding embedding = (Embedding)ea.Item;

            // Draw begin group
            if (embedding.BeginGroup && ea.Index != 0)
            {
                Pen pen = colorConstants.Pens(BarColor.OfficeMenuSplitLine);
                ea.Graphics.DrawLine(pen, 36, item.Top + 1, item.Right, item.Top + 1);
                // adjust drawable region
                item.Y += 3;
                item.Height -= 3;
            }

            // Border offset
            item.Height -= 1;
            item.Width -= 1;

            // Highlight selection
            if ((ea.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                Brush selectionBrush = colorConstants.Brushes(BarColor.OfficeMenuItemPressedFace);
                ea.Graphics.FillRectangle(selectionBrush, item);

                Pen selectionPen = colorConstants.Pens(BarColor.OfficeMenuItemPressedBorder);
                ea.Graphics.DrawRectangle(selectionPen, item);
            }

            // Adjust drawable region
            item.Offset(1, 1);
            item.Inflate(-1, -1);

            // Draw text region
            Brush drawBrush;
            // Items not visible on the menu are drawn in the lighter link colour.
            if (embedding.VisibleOnMenu)
                drawBrush = colorConstants.Brushes(BarColor.OfficeMenuItemContent);
            else
                drawBrush = colorConstants.Brushes(BarColor.OfficeLightLink);
            System.Drawing.RectangleF layout = new System.Drawing.RectangleF(0 + 34, item.Y, item.Width - 34, item.Height);
            System.Drawing.StringFormat s = (System.Drawing.StringFormat)(System.Drawing.StringFormat.GenericDefault.Clone());
            // The caption stays on one line, is centred vertically and ends in an ellipsis when it
            // is wider than the area.
            s.Alignment = System.Drawing.StringAlignment.Near;
            s.FormatFlags |= System.Drawing.StringFormatFlags.NoWrap;
            s.LineAlignment = System.Drawing.StringAlignment.Center;
            s.Trimming |= System.Drawing.StringTrimming.EllipsisCharacter;
            ea.Graphics.DrawString(embedding.Caption, Controller.AppearancesBar.ItemsFont, drawBrush, layout, s);

            // Marks the row as painted so the list box does not draw its default content over it.
            ea.Handled = true;
        }

        /// <summary>
        /// Adds the 3 pixels that DrawItem uses for the separator line to each group-start row
        /// except the first.
        /// </summary>
        private void lstMenu_MeasureItem(object aSender, MeasureItemEventArgs ea)
        {
            Embedding embedding = (Embedding)lstMenu.Items[ea.Index];
            if (embedding.BeginGroup && ea.Index != 0)
                ea.ItemHeight += 3;
        }

        /// <summary>
        /// While updating, the collection's SelectedIndex is not overwritten, e.g. while
        /// SetCollection copies that index into the list box. The old item is read from
        /// _SelectedItem before it is replaced.
        /// </summary>
        private void lstMenu_SelectedIndexChanged(object aSender, EventArgs ea)
        {
            if (!IsUpdating)
                _Collection.SelectedIndex = lstMenu.SelectedIndex;
            CheckButtonState();
            OnSelectedItemChanged(_SelectedItem, (Embedding)lstMenu.SelectedValue);
            _SelectedItem = (Embedding)lstMenu.SelectedValue;
        }

        /// <summary>
        /// Disables the list box whenever it becomes empty.
        /// </summary>
        private void ehItemsListChanged(object sender, ListChangedEventArgs e)
        {
            int count = lstMenu.ItemCount;
            lstMenu.Enabled = count > 0;
        }

        /// <summary>
        /// Runs inside BeginUpdate so that setting Down on the check buttons does not make their
        /// handlers write back. With 4 items, index 0 disables Move Up and index 3 disables Move
        /// Down.
        /// </summary>
        private void CheckButtonState()
        {
            BeginUpdate();
            try
            {

                Embedding item = (Embedding)lstMenu.SelectedValue;

                if (item == null)
                {
                    btnBeginGroup.Enabled = false;
                    btnDelete.Enabled = false;
                    btnMoveDown.Enabled = false;
                    btnMoveUp.Enabled = false;
                    btnVisibleOnMenu.Enabled = false;
                }
                else
                {
                    btnBeginGroup.Enabled = true;
                    btnBeginGroup.Down = item.BeginGroup;
                    btnDelete.Enabled = true;
                    btnMoveDown.Enabled = !(lstMenu.SelectedIndex == lstMenu.Items.Count - 1);
                    btnMoveUp.Enabled = !(lstMenu.SelectedIndex == 0);
                    btnVisibleOnMenu.Enabled = true;
                    btnVisibleOnMenu.Down = item.VisibleOnMenu;
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        private void RefreshItems()
        {
            lstMenu.Items.BeginUpdate();
            lstMenu.Items.EndUpdate();
        }

        protected override void Dispose(bool aDisposing)
        {
            if ((aDisposing) && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(aDisposing);
        }

        /// <summary>
        /// Unsubscribes from the previous collection before switching, so its changes no longer
        /// reach this control. A null collection only detaches, and the list box keeps its current
        /// items.
        /// </summary>
        public void SetCollection(EmbeddingCollection collection)
        {
            if (_Collection != null)
                _Collection.EmbeddingChanged -= new EmbeddingHandler(ehEmbedding_Changed);
            _Collection = collection;
            if (_Collection == null)
                return;
            _Collection.EmbeddingChanged += new EmbeddingHandler(ehEmbedding_Changed);
            // Updating mode stops lstMenu_SelectedIndexChanged from writing the index back into
            // the collection while the items are loaded.
            BeginUpdate();
            try
            {
                lstMenu.Items.Clear();
                for (int index = 0; index < _Collection.Count; index++)
                    lstMenu.Items.Add(_Collection[index]);
                lstMenu.SelectedIndex = _Collection.SelectedIndex;
            }
            finally
            {
                EndUpdate();
            }
        }

        public int SelectedIndex
        {
            get { return lstMenu.SelectedIndex; }
            set { lstMenu.SelectedIndex = value; }
        }

        /// <summary>
        /// Calls must be paired; they nest, so IsUpdating stays true until each BeginUpdate has had
        /// its EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            _UpdateCount++;
        }

        public void EndUpdate()
        {
            _UpdateCount--;
        }

        public bool IsUpdating
        {
            get { return _UpdateCount > 0; }
        }
        public bool BarVisible
        {
            get { return barStandard.Visible; }
        }

        #region OnEmbeddingChanged + Event
        /// <summary>
        /// Raises EmbeddingChanged with this control as the sender, if anything is subscribed.
        /// </summary>
        protected void OnEmbeddingChanged(Embedding embedding)
        {
            if (EmbeddingChanged != null)
                EmbeddingChanged(this, embedding);
        }

        public event EmbeddingHandler EmbeddingChanged;
        #endregion OnEmbeddingChanged + Event

        #region OnSelectedItemChanged + Event
        /// <summary>
        /// Passes both the previous and the current selection; either may be null when nothing was
        /// or is selected.
        /// </summary>
        protected void OnSelectedItemChanged(Embedding aOldEmbedding, Embedding aNewEmbedding)
        {
            if (SelectedItemChanged != null)
                SelectedItemChanged(this, aOldEmbedding, aNewEmbedding);
        }

        public event EmbeddingChangedHandler SelectedItemChanged;
        #endregion OnSelectedItemChanged + Event
    }
}
