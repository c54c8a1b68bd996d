/*
 * Toolbar commands, helpers and properties for the log tree and its data panel. _Styles maps each
 * log category to an AppearanceObject; CreateStyles builds it and LogObjectManager's add and
 * remove events keep it current, and NodeCellStyle reads from it. SetDataSource binds the tree to
 * MasterLog.Items and hooks ListChanged to keep the status count up to date. UpdateData decides
 * what the data panel holds for a node: the log item's own viewer control, the shared memo filled
 * with the focused node's Data lines, or nothing, with the panel hidden.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Diagnostics;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;


namespace WeldaNor
{
  partial class MessageWindow
  {
    #region Methods

    private void cmdClearLog_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Clears the shared MasterLog list itself, not just this view.
      MasterLog.Items.Clear();
    }

    private void cmdCollapseAll_ItemClick(object sender, ItemClickEventArgs e)
    {
      tlLogItems.CollapseAll();
    }

    private void cmdExpandAll_ItemClick(object sender, ItemClickEventArgs e)
    {
      tlLogItems.ExpandAll();
    }

    private void cmdSaveToFile_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (dlgSaveFile.ShowDialog() != DialogResult.OK)
        return;

      // Writes the whole MasterLog item list to the chosen file, not only the visible nodes.
      MasterLog.Items.SaveToXmlFile(dlgSaveFile.FileName);
    }

    private void cmdWordWrap_DownChanged(object sender, ItemClickEventArgs e)
    {
      EnableWordWrap(cmdWordWrap.Down);
    }

    private void ehListChanged(object sender, ListChangedEventArgs e)
    {
      // Exactly one item gets the singular form: 0 → "0 Items", 1 → "1 Item", 5 → "5 Items".
      int count = MasterLog.Items.Count;
      if (count != 1)
        status.Text = String.Format("{0} Items", count);
      else
        status.Text = "1 Item";
    }

    private void ehLogObjectAdded(LogObject obj)
    {
      AppearanceObject style = new AppearanceObject(obj.Category);
      style.BackColor = obj.Color;
      style.ForeColor = SystemColors.WindowText;
      style.Font = new Font("Arial", 8.25f);
      style.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Top;
      style.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
      style.Options.UseBackColor = true;
      style.Options.UseForeColor = true;
      style.Options.UseFont = true;
      style.Options.UseTextOptions = true;

      // Hashtable.Add throws if this category already has a style, for example one made by
      // CreateStyles.
      _Styles.Add(obj.Category, style);
    }

    private void ehLogObjectRemoved(LogObject obj)
    {
      _Styles.Remove(obj.Category);
    }

    private int CharCount(string text, char character)
    {
      int result = 0;
      for (int i = 0; i < text.Length; i++)
        if (text[i] == character)
          ++result;
      return result;
    }

    /// <summary>
    /// Returns a new array holding the same string references, or null for null, so the memo gets
    /// its own array instead of the node's.
    /// </summary>
    private string[] CloneStringArray(string[] array)
    {
      if (array == null)
        return null;
      string[] copy = new string[array.Length];
      array.CopyTo(copy, 0);
      return copy;
    }

    private void CreateStyles()
    {
      // Rebuilding replaces the table, with a style for every category LogObjectManager holds now,
      // using the same settings as ehLogObjectAdded.
      _Styles = new Hashtable();
      for (int i = 0; i < LogObjectManager.Count; i++)
      {
        LogObject logObject = LogObjectManager.GetItem(i);
        AppearanceObject style = new AppearanceObject(logObject.Category);
        style.BackColor = logObject.Color;
        style.ForeColor = SystemColors.WindowText;
        style.Font = new System.Drawing.Font("Arial", 8.25f);
        style.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Top;
        style.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
        style.Options.UseBackColor = true;
        style.Options.UseForeColor = true;
        style.Options.UseFont = true;
        style.Options.UseTextOptions = true;

        _Styles.Add(logObject.Category, style);
      }

      // Track future changes.
      LogObjectManager.LogObjectAdded += new LogObjectHandler(ehLogObjectAdded);
      LogObjectManager.LogObjectRemoved += new LogObjectHandler(ehLogObjectRemoved);
    }

    private void EnableWordWrap()
    {
      EnableWordWrap(cmdWordWrap.Down);
    }

    private void EnableWordWrap(bool enable)
    {
      // Word wrap works by swapping the memo repository editor into the Message column, which also
      // makes CustomDrawNodeCell skip painting that column.
      TreeListColumn column = tlLogItems.Columns["Message"];
      if (column != null)
      {
        if (enable)
          column.ColumnEdit = memLogItem;
        else
          column.ColumnEdit = null;
      }

      foreach (AppearanceObject style in _Styles.Values)
        style.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
    }

    private bool HasData(TreeListNode node)
    {
      if (node == null)
        return false;

      // A missing value counts as no data; otherwise the boxed bool is unboxed.
      object data = node.GetValue("HasData");
      if (data == null)
        return false;
      return (bool)data;
    }

    private void HideDataView()
    {
      // Layout is suspended so that hiding both the panel and the splitter causes only one reflow.
      SuspendLayout();
      try
      {
        pnlDataView.Visible = false;
        split.Visible = false;
      }
      finally
      {
        ResumeLayout(true);
      }
    }

    private void SetDataSource()
    {
      // Binding happens between BeginUnboundLoad and EndUnboundLoad, and the finally block ends
      // the load even if binding throws.
      tlLogItems.BeginUnboundLoad();
      try
      {
        // EventLogWindow_WindowHide detaches this handler and clears DataSource; showing the
        // window again calls this method to reattach both.
        MasterLog.Items.ListChanged += new ListChangedEventHandler(ehListChanged);

        tlLogItems.DataSource = MasterLog.Items;
      }
      finally
      {
        tlLogItems.EndUnboundLoad();
      }

      int count = MasterLog.Items.Count;
      if (count != 1)
        status.Text = String.Format("{0} Items", count);
      else
        status.Text = "1 Item";
    }

    private void ShowDataView()
    {
      SuspendLayout();
      try
      {
        split.Visible = true;
        pnlDataView.Visible = true;
        split.Left = pnlDataView.Left;
      }
      finally
      {
        ResumeLayout(true);
      }
    }

    private void UpdateData(TreeListNode node)
    {
      if (HasData(node))
      {
        // colIndex holds the Index key field, which is used here as a position in MasterLog.Items.
        int index = (int)node.GetValue(colIndex);
        // See if the object has its own dedicated viewer.
        Control viewer = MasterLog.Items[index].GetViewer();
        // If it does, use it...
        if (viewer != null)
        {
          // Only one viewer is parented to pnlDataView at a time, so the previous one is detached
          // before the new one is added.
          if (_Viewer != null)
            _Viewer.Parent = null;
          _Viewer = viewer;
          _Viewer.Parent = pnlDataView;
          _Viewer.Dock = DockStyle.Fill;
        }
        else
        {
          // ...but if there isn't one, then use the default viewer.
          if (_Viewer != memDataView)
          {
            if (_Viewer != null)
              _Viewer.Parent = null;
            _Viewer = memDataView;
            _Viewer.Parent = pnlDataView;
            _Viewer.Dock = DockStyle.Fill;
          }
          // Data reads the tree's focused node rather than the node argument.
          memDataView.Lines = CloneStringArray(Data);
        }
        ShowDataView();
      }
      else
      {
        // With no data, the viewer is detached and cleared, so the next node with data parents a
        // viewer afresh.
        if (_Viewer != null)
          _Viewer.Parent = null;
        _Viewer = null;
        HideDataView();
      }
    }
    #endregion
    #region Properties

    /// <summary>
    /// The side last chosen. The dock handlers use it to carry the panel size across a side change,
    /// and SaveSettings stores it.
    /// </summary>
    private DockSide _LastDataViewDock;

    private bool CanShowData
    {
      // True when the user has chosen a side rather than Don't Display; the panel still appears
      // only for nodes that have data.
      get { return _DisplayDataView; }
    }

    private string[] Data
    {
      // Null when nothing is focused or when the Data value is not a string array.
      get
      {
        TreeListNode node = tlLogItems.FocusedNode;
        if (node == null)
          return null;
        return node.GetValue("Data") as String[];
      }
    }

    private bool WordWrap
    {
      get { return cmdWordWrap.Down; }
    }

    #endregion
  }
}
