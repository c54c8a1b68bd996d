/*
 * Adds editor commands for building tables from templates and for moving between cells of an HTML
 * table. GetTableDimensions shows a dialog for a column and row count. It keeps the choice in
 * static fields and saves it to option storage, which seeds the next dialog. ForEachColumn and
 * ForEachRow then read those fields and expand a named template once per column or row, so they
 * depend on GetTableDimensions having run first. The cell-navigation actions and context providers
 * hand their work to CellNavigation, and TextDrawHelper measures how large a string will be drawn.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Text;
using System.Windows.Forms;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Extensions;

namespace CR_TableSizeUI
{
    /// <summary>
    /// Only the static dimension fields carry state between commands; the other fields are
    /// components built and wired to their handlers in InitializeComponent.
    /// </summary>
    public class TableSizeUIPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Both counts stay 0 until a dialog is confirmed, and go back to 0 on cancel, so the
        /// per-row and per-column loops expand nothing in those cases.
        /// </summary>
        static int _TableRows = 0;
        static int _TableColumns = 0;

        private DevExpress.SolriNex.Core.TextCommand txtGetTableDimensions;
        private DevExpress.SolriNex.Core.TextCommand txtForEachColumn;
        private DevExpress.SolriNex.Core.TextCommand txtForEachRow;
        private DevExpress.SolriNex.Core.ShortcutsHint shortcutsHint1;
        private DevExpress.SolriNex.Core.Action actTableCellNext;
        private DevExpress.SolriNex.Core.Action actTableCellPrevious;
        private ContextProvider ctxCellNavigationAvailable;
        private ContextProvider ctxCellNavToolTipIsUp;
        private DevExpress.SolriNex.Core.Action actCloseCellNavHint;

        public TableSizeUIPlugIn()
        {
            InitializeComponent();
        }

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
        /// Columns come first here, matching dlg.SetDimensions and the order in which the dialog's
        /// values are passed back.
        /// </summary>
        private static void SetTableDimensions(int numColumns, int numRows)
        {
            _TableColumns = numColumns;
            _TableRows = numRows;
        }

        /// <summary>
        /// Shows the shortcuts hint only while the modal dialog is open, and hides it again once
        /// the dialog is disposed.
        /// </summary>
        private void txtGetTableDimensions_Execute(ExecuteTextCommandEventArgs ea)
        {
            shortcutsHint1.Show();
            using (FrmGetTableDimensions dlg = new FrmGetTableDimensions())
            {
                dlg.Text = txtGetTableDimensions.Parameters.GetString("Title");
                dlg.MaxRecommendedCells = txtGetTableDimensions.Parameters.GetInt("MaxRecommendedCells");
                int numRows = 1, numColumns = 1;
                // Seeds the dialog with the last saved size, falling back to 1 by 1 when nothing
                // has been stored yet.
                using (var options = SolriNex.Options.GetStorage(@"Editor\TableSize"))
                {
                    numRows = options.ReadInt32("Dimensions", "NumRows", 1);
                    numColumns = options.ReadInt32("Dimensions", "NumColumns", 1);
                }
                dlg.SetDimensions(numColumns, numRows);
                
                if (ea.TextView != null)
                {
                    TextViewCaret caret = ea.TextView.Caret;
                    if (caret != null)
                    {
                        // Converts the caret's line and offset into a visible view point, then
                        // into screen coordinates, so the dialog opens at the caret; without a
                        // view or caret it keeps its default position.
                        Point ptCaretUB = ea.TextView.GetNearestVisiblePoint(caret.SourcePoint.Line, caret.SourcePoint.Offset);
                        Point ptCaret = ea.TextView.ToScreenPoint(ptCaretUB);
                        dlg.Left = ptCaret.X;
                        dlg.Top = ptCaret.Y;
                    }
                }
                
                dlg.ShowDialog(SolriNex.IDE);
                
                // Only an OK result updates and saves the dimensions; any other result resets both
                // counts to 0 and leaves the stored values unchanged.
                if (dlg.DialogResult == DialogResult.OK)
                {
                    SetTableDimensions(dlg.NumColumns, dlg.NumRows);
                    using (var options = SolriNex.Options.GetStorage(@"Editor\TableSize"))
                    {
                        options.WriteInt32("Dimensions", "NumColumns", dlg.NumColumns);
                        options.WriteInt32("Dimensions", "NumRows", dlg.NumRows);
                    }
                }
                else
                    SetTableDimensions(0, 0);
            }
            shortcutsHint1.Hide();
        }

        /// <summary>
        /// Returns the setting as it was before the call so the caller can restore it later.
        /// Nothing is written when the value already matches, or when the storage cannot be opened.
        /// After a write the options are reloaded so that later template expansions see the new
        /// value.
        /// </summary>
        private static bool SetTemplateFormatting(bool newValue)
        {
            bool oldValue = SolriNex.CodeStyle.FormatTemplate;
            if (oldValue == newValue)
                return oldValue;
            using (var options = SolriNex.Options.GetStorage(@"Editor\Code Style\Formatting"))
            {
                if (options == null)
                    return oldValue;
                options.WriteBoolean("Preferences", "FormatTemplate", newValue);
            }
            SolriNex.Options.Reload(@"Editor\Code Style\Formatting");
            return oldValue;
        }

        /// <summary>
        /// With 3 columns this expands the template three times, setting ColumnNum to 0, 1 and then
        /// 2 before each expansion. Formatting is switched off for the loop, and the finally block
        /// restores the old value even if an expansion throws.
        /// </summary>
        private void txtForEachColumn_Execute(ExecuteTextCommandEventArgs ea)
        {
            bool oldValue = TableSizeUIPlugIn.SetTemplateFormatting(false);
            try
            {
                string templateName = txtForEachColumn.Parameters.GetString("TemplateName");
                for (int i = 0; i < TableSizeUIPlugIn._TableColumns; i++)
                {
                    SolriNex.StrUtil.SetVariables(string.Format("ColumnNum={0}", i));
                    SolriNex.Templates.ExpandTemplate(templateName);
                }
            }
            finally
            {
                SetTemplateFormatting(oldValue);
            }
        }

        /// <summary>
        /// Works like the column loop, but sets RowNum from 0 up to one less than the stored row
        /// count.
        /// </summary>
        private void txtForEachRow_Execute(ExecuteTextCommandEventArgs ea)
        {
            bool oldValue = SolriNex.CodeStyle.FormatTemplate;
            TableSizeUIPlugIn.SetTemplateFormatting(false);
            try
            {
                for (int i = 0; i < TableSizeUIPlugIn._TableRows; i++)
                {
                    SolriNex.StrUtil.SetVariables(string.Format("RowNum={0}", i));
                    string templateName = txtForEachRow.Parameters.GetString("TemplateName");
                    SolriNex.Templates.ExpandTemplate(templateName);
                }
            }
            finally
            {
                SetTemplateFormatting(oldValue);
            }
        }

        private void actNextCell_Execute(ExecuteEventArgs ea)
        {
            CellNavigation.MoveToNextCell();
        }

        private void actPreviousCell_Execute(ExecuteEventArgs ea)
        {
            CellNavigation.MoveToPreviousCell();
        }

        /// <summary>
        /// Leaves ea.Satisfied unchanged unless the language is HTML and both an active cell and an
        /// active view exist. With no selection, the caret must lie past the cell's start offset.
        /// With a selection, it must equal the cell's inner range or the value range of its Text
        /// attribute.
        /// </summary>
        private void ctxCellNavigationAvailable_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            if (SolriNex.Language.Active != "HTML")
                return;
            DevExpress.SolriNex.StructuralParser.HtmlElement activeCell = CellNavigation.GetActiveCell();
            if (activeCell == null)
                return;
            TextView textView = SolriNex.TextViews.Active;
            if (textView == null)
                return;
            SourceRange selection = textView.Selection.LogicalRange;
            if (selection.IsPoint)
            {
                if (textView.Caret.Offset > activeCell.StartOffset)
                    ea.Satisfied = true;
            }
            else
            {
                if (selection == activeCell.InnerRange)
                    ea.Satisfied = true;
                else
                {
                    XmlAttribute text = activeCell.Attributes["Text"];
                    if (text != null && selection == text.ValueRange)
                        ea.Satisfied = true;
                }
            }
        }

        /// <summary>
        /// Reports whether CellNavigation's tooltip is showing; the action below closes it.
        /// </summary>
        private void ctxCellNavToolTipIsUp_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = CellNavigation.CellToolTipIsUp;
        }

        private void actCloseCellNavHint_Execute(ExecuteEventArgs ea)
        {
            CellNavigation.CloseCellToolTip();
        }

        #region ContainerDispose
        /// <summary>
        /// Disposes the container that owns the commands, actions, hint and context providers
        /// created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableSizeUIPlugIn));
			DevExpress.SolriNex.Core.Parameter parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter2 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.IntegerParameterType());
			DevExpress.SolriNex.Core.Parameter parameter3 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter4 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			this.txtGetTableDimensions = new DevExpress.SolriNex.Core.TextCommand(this.components);
			this.txtForEachColumn = new DevExpress.SolriNex.Core.TextCommand(this.components);
			this.txtForEachRow = new DevExpress.SolriNex.Core.TextCommand(this.components);
			this.shortcutsHint1 = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			this.actTableCellNext = new DevExpress.SolriNex.Core.Action(this.components);
			this.actTableCellPrevious = new DevExpress.SolriNex.Core.Action(this.components);
			this.ctxCellNavigationAvailable = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.ctxCellNavToolTipIsUp = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.actCloseCellNavHint = new DevExpress.SolriNex.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.txtGetTableDimensions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtForEachColumn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtForEachRow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actTableCellNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actTableCellPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCellNavigationAvailable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCellNavToolTipIsUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCloseCellNavHint)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// txtGetTableDimensions
			// 
			this.txtGetTableDimensions.CommandName = "GetTableDimensions";
			this.txtGetTableDimensions.Description = resources.GetString("txtGetTableDimensions.Description");
			parameter1.DefaultValue = "Table Size";
			parameter1.Description = "The title for the GetTableDimensions window. If omitted, the default \"Table Size" +
    "\" text will be displayed.";
			parameter1.Name = "Title";
			parameter1.Optional = true;
			parameter2.DefaultValue = 0;
			parameter2.Description = "The maximum number of cells that should be specified.";
			parameter2.Name = "MaxRecommendedCells";
			parameter2.Optional = true;
			this.txtGetTableDimensions.Parameters.Add(parameter1);
			this.txtGetTableDimensions.Parameters.Add(parameter2);
			this.txtGetTableDimensions.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtGetTableDimensions_Execute);
			// 
			// txtForEachColumn
			// 
			this.txtForEachColumn.CommandName = "ForEachColumn";
			this.txtForEachColumn.Description = resources.GetString("txtForEachColumn.Description");
			parameter3.DefaultValue = "";
			parameter3.Description = "The name of the template to expand.";
			parameter3.Name = "TemplateName";
			parameter3.Optional = false;
			this.txtForEachColumn.Parameters.Add(parameter3);
			this.txtForEachColumn.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtForEachColumn_Execute);
			// 
			// txtForEachRow
			// 
			this.txtForEachRow.CommandName = "ForEachRow";
			this.txtForEachRow.Description = resources.GetString("txtForEachRow.Description");
			parameter4.DefaultValue = "";
			parameter4.Description = "The name of the template to expand.";
			parameter4.Name = "TemplateName";
			parameter4.Optional = false;
			this.txtForEachRow.Parameters.Add(parameter4);
			this.txtForEachRow.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtForEachRow_Execute);
			// 
			// shortcutsHint1
			// 
			this.shortcutsHint1.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Medium;
			this.shortcutsHint1.Behavior = "Behavior";
			this.shortcutsHint1.FeatureDetail = null;
			this.shortcutsHint1.Key = "Key";
			shortcutsHintRow1.ActionName = "Target Picker Move Right";
			shortcutsHintRow1.Behavior = "<b>Add</b> a <b>Column</b>";
			shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Target Picker Move Left";
			shortcutsHintRow2.Behavior = "<b>Remove</b> a <b>Column</b>";
			shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternate;
			shortcutsHintRow3.ActionName = "Target Picker Move Down";
			shortcutsHintRow3.Behavior = "<b>Add</b> a <b>Row</b>";
			shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Target Picker Move Up";
			shortcutsHintRow4.Behavior = "<b>Remove</b> a <b>Row</b>";
			shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternate;
			shortcutsHintRow5.ActionName = "Target Picker Accept";
			shortcutsHintRow5.Behavior = "<b>Commit</b> Changes";
			shortcutsHintRow5.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Add;
			shortcutsHintRow5.RowName = "";
			shortcutsHintRow5.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow6.ActionName = "Target Picker Cancel";
			shortcutsHintRow6.Behavior = "<b>Cancel</b>";
			shortcutsHintRow6.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Close;
			shortcutsHintRow6.RowName = "";
			shortcutsHintRow6.RowStyle = DevExpress.SolriNex.Core.RowStyle.Shortcut;
			this.shortcutsHint1.Shortcuts.AddRange(new DevExpress.SolriNex.Core.ShortcutsHintRow[] {
            shortcutsHintRow1,
            shortcutsHintRow2,
            shortcutsHintRow3,
            shortcutsHintRow4,
            shortcutsHintRow5,
            shortcutsHintRow6});
			this.shortcutsHint1.Title = "Set Table Dimensions";
			this.shortcutsHint1.UserGuidePage = null;
			// 
			// actTableCellNext
			// 
			this.actTableCellNext.ActionName = "TableCellNext";
			this.actTableCellNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTableCellNext.Description = "Moves focus to the next cell in an HTML table.";
			this.actTableCellNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTableCellNext.Image")));
			this.actTableCellNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actTableCellNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNextCell_Execute);
			// 
			// actTableCellPrevious
			// 
			this.actTableCellPrevious.ActionName = "TableCellPrevious";
			this.actTableCellPrevious.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTableCellPrevious.Description = "Moves focus to the previous cell in an HTML table.";
			this.actTableCellPrevious.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTableCellPrevious.Image")));
			this.actTableCellPrevious.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actTableCellPrevious.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actPreviousCell_Execute);
            // 
			// ctxCellNavigationAvailable
			// 
			this.ctxCellNavigationAvailable.Description = resources.GetString("ctxCellNavigationAvailable.Description");
			this.ctxCellNavigationAvailable.ProviderName = "Editor\\Selection\\Cell Navigation Available";
			this.ctxCellNavigationAvailable.Register = true;
			this.ctxCellNavigationAvailable.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCellNavigationAvailable_ContextSatisfied);
			// 
			// ctxCellNavToolTipIsUp
			// 
			this.ctxCellNavToolTipIsUp.Description = "Satisfied if the Cell Nav tooltip is active.";
			this.ctxCellNavToolTipIsUp.ProviderName = "System\\CellNavTooltipIsActive";
			this.ctxCellNavToolTipIsUp.Register = true;
			this.ctxCellNavToolTipIsUp.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCellNavToolTipIsUp_ContextSatisfied);
			// 
			// actCloseCellNavHint
			// 
			this.actCloseCellNavHint.ActionName = "CloseCellNavHint";
			this.actCloseCellNavHint.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actCloseCellNavHint.Description = "Closes the Cell Nav hint that appears when cell navigation is active.";
			this.actCloseCellNavHint.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCloseCellNavHint.Image")));
			this.actCloseCellNavHint.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCloseCellNavHint.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCloseCellNavHint_Execute);
			((System.ComponentModel.ISupportInitialize)(this.txtGetTableDimensions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtForEachColumn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtForEachRow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actTableCellNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actTableCellPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCellNavigationAvailable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCellNavToolTipIsUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCloseCellNavHint)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }

    #region TextDrawHelper
    /// <summary>
    /// Creates a Graphics object for the given window handle and measures the text in the given
    /// font. It returns SizeF.Empty when no Graphics is obtained, and disposes the Graphics when it
    /// is done.
    /// </summary>
    public class TextDrawHelper
    {
        public static SizeF GetTextBox(String text, IntPtr handle, System.Drawing.Font font)
        {
            using(Graphics grfx = Graphics.FromHwnd(handle))
            {
                if(grfx == null)
                    return SizeF.Empty;

                return grfx.MeasureString(text, font);
            }
        }
    }
    #endregion

    // navigation can be 2-dimensional (using left, right, up, down) like in interior tables
    // or can be 1-dimensional (using left and right) in places like SolriNex.Docs
    public enum NavigationStyle { TwoDimensional, OneDimensional };
}
