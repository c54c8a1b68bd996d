/*
 * Backs up, restores and removes the per-language templates file and its XML companion. It also
 * drives the templates tree list (folder images, hover highlight, description hints), inserts text
 * commands and string providers into the expansion editor, and exports or imports template
 * categories as XML files. Export runs through miExport_Click, GetCategoryToSave,
 * GetSaveDialogResult and SaveCategoryToFile. Import is split into public steps that load, check
 * and then add or merge a category. State is shared through fields: _TemplatesBackupExists for
 * backups, lastHighlightedCategoryNode, _LastCategoryHinted and _HintIsShown/_CursorPos for the
 * tree, and _CorrectedCategory, which AddCategoryToCategory writes and GetCategoryToSave reads.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.SyntaxProviders;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_Templates {

  public partial class optTemplateEditor : DevExpress.SolriNex.Core.OptionsPage {
    /// <summary>
    /// Builds both paths from the same relative name, the storage's display name joined with the
    /// language-specific templates file name. The write path is under the user settings location
    /// and the other is the installed copy.
    /// </summary>
    private void GetTemplatesPaths(out string restoreToPath, out string restoreFromPath, string languageID) {
      restoreToPath = String.Empty;
      restoreFromPath = String.Empty;
      ZenmeRixPaths aPaths = new ZenmeRixPaths();
      string strFilename = GetFileNameWithLanguageID(TemplateLanguages.TemplatesFile, languageID);
      // The storage taken from the Storage property is disposed when the block ends; only its
      // display name is used.
      using(DecoupledStorage aStorage = Storage) {
        string strStorageName = aStorage.DisplayName;
        restoreToPath = aPaths.GetSettingsWritePath(Path.Combine(strStorageName, strFilename));
        restoreFromPath = aPaths.GetInstalledFilePath(Path.Combine(strStorageName, strFilename));
      }
    }
    private void CreateTemplatesBackUp(string backUpPath) {
      if(backUpPath == null || backUpPath.Length < 1)
        return;
      // Once the flag is set, later calls copy nothing, so the first backup taken stays in place
      // until it is removed or restored.
      if(_TemplatesBackupExists) return;
      try {
        string source = backUpPath;
        // The backup sits beside the source, named as the full source path plus the backup
        // extension.
        string target = backUpPath + STR_BakExtension;
        // As RestoreTemplatesBackUp restores them, each file that exists is backed up (a user who has never
        // saved templates has none).
        if(File.Exists(source))
          File.Copy(source, target, true);
        // The companion XML file shares the base name and gets its own .bak copy.
        string source2 = Path.ChangeExtension(backUpPath, STR_XmlExtension);
        string target2 = source2 + STR_BakExtension;
        if(File.Exists(source2))
          File.Copy(source2, target2, true);
      } finally {
        // The flag is set even if a copy throws, so RemoveTemplatesBackUp will still try to delete
        // whatever backup files exist.
        _TemplatesBackupExists = true;
      }
    }
    private void RemoveTemplatesBackUp() {
      RemoveTemplatesBackUp(LanguageID);
    }
    /// <summary>
    /// Does nothing unless a backup was recorded. It deletes both backup files under the settings
    /// write path for the given language, and clears the flag in finally, even if a delete fails.
    /// </summary>
    private void RemoveTemplatesBackUp(string languageID) {
      if(!_TemplatesBackupExists) return;
      string backUpTo, backUpFrom;
      GetTemplatesPaths(out backUpTo, out backUpFrom, languageID);
      try {
        string target = backUpTo + STR_BakExtension;
        string source2 = Path.ChangeExtension(backUpTo, STR_XmlExtension);
        string backUpFile2 = source2 + STR_BakExtension;
        if(File.Exists(target)) File.Delete(target);
        if(File.Exists(backUpFile2)) File.Delete(backUpFile2);
      } finally {
        _TemplatesBackupExists = false;
      }
    }
    /// <summary>
    /// Copies each existing backup over its live file, then always removes the backups in finally,
    /// so a restore uses up the backup and resets the flag.
    /// </summary>
    private void RestoreTemplatesBackUp() {
      string backUpTo, restoreFrom;
      GetTemplatesPaths(out backUpTo, out restoreFrom);
      try {
        string source = backUpTo + STR_BakExtension;
        string source2 = Path.ChangeExtension(backUpTo, STR_XmlExtension);
        string restoreFile2 = source2 + STR_BakExtension;
        if(File.Exists(source))
          File.Copy(source, backUpTo, true);
        if(File.Exists(restoreFile2))
          File.Copy(restoreFile2, Path.ChangeExtension(backUpTo, STR_XmlExtension), true);
      } finally {
        RemoveTemplatesBackUp();
      }
    }
    /// <summary>
    /// The separator and the collapse item are always shown or hidden together.
    /// </summary>
    private void SetCollapseNodesItemVisibility() {
      if(CanCollapseNodes()) {
        miCNSeparator.Visible = true;
        miCollapseNodes.Visible = true;
      } else {
        miCNSeparator.Visible = false;
        miCollapseNodes.Visible = false;
      }
    }
    /// <summary>
    /// Cuts the text at the first "(" when a ")" follows it. "Foo(a, b)" gives "Foo". "(x)" is left
    /// whole because the paren is at index 0, and "Foo(" is left whole because IndexOf returns -1.
    /// </summary>
    private string StripParameters(string text) {
      if(text == null) return String.Empty;
      int parPos = text.IndexOf("(");
      if(parPos > 0) {
        int lastParPos = text.IndexOf(")", parPos);
        if(parPos > 0 && parPos < lastParPos) {
          return text.Substring(0, parPos);
        }
      }
      return text;
    }
    /// <summary>
    /// The field is cleared before the old node is redrawn. Images 1 and 0 are the same open and
    /// closed category images that tlTemplates_GetSelectImage uses for nodes that are not
    /// highlighted.
    /// </summary>
    private void HideLastHighlightedCategory() {
      if(lastHighlightedCategoryNode == null)
        return;
      TreeListNode temp = lastHighlightedCategoryNode;
      lastHighlightedCategoryNode = null;
      // Restore non-highlighted state
      if(temp.Expanded)
        temp.ImageIndex = 1;
      else
        temp.ImageIndex = 0;
      tlTemplates.InvalidateNode(temp);
    }
    private bool HitInFolder(DevExpress.ZenmeRix.Controls.XtraTreeList.TreeListHitInfo aHitInfo) {
      return aHitInfo.HitInfoType == DevExpress.ZenmeRix.Controls.XtraTreeList.HitInfoType.FolderObject;
    }
    /// <summary>
    /// Picks the image per node. Categories use 0/1 (closed/open), or 4/5 when the node is the
    /// highlighted one. Templates use 2/6 when focused and 3/7 otherwise, and the choice depends on
    /// whether the node has child nodes. Nodes without a wrapper keep their default image.
    /// </summary>
    private void tlTemplates_GetSelectImage(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.GetSelectImageEventArgs e) {
      TemplateWrapper wrapper = TemplateWrapper.FromNode(e.Node);
      if (wrapper != null)
      {
          if (wrapper.IsCategory)
          {
              if (e.Node == lastHighlightedCategoryNode)
              {
                  if (e.Node.Expanded)
                      e.NodeImageIndex = 5;
                  else
                      e.NodeImageIndex = 4;
              }
              else
              {
                  if (e.Node.Expanded)
                      e.NodeImageIndex = 1; // CatOpen
                  else
                      e.NodeImageIndex = 0; // CatClosed
              }
          }
          else
          {
              if (e.FocusedNode)
              {
                  if (e.Node.Nodes.Count == 0)
                      e.NodeImageIndex = 2; // selected TemplateClosed
                  else
                      e.NodeImageIndex = 6; // selected TemplateOpen
              }
              else
              {
                  if (e.Node.Nodes.Count == 0)
                      e.NodeImageIndex = 3; // TemplateClosed
                  else
                      e.NodeImageIndex = 7; // TemplateOpen
              }
          }
      }
    }
    private void tlTemplates_MouseLeave(object sender, System.EventArgs e) {
      HideLastHighlightedCategory();
      if(_DescriptionHint.Visible) _DescriptionHint.Hide();
    }

    /// <summary>
    /// Highlights a category only while the pointer is over its folder image. It also records the
    /// category row under the pointer as _LastCategoryHinted, which export uses, and dismisses the
    /// hint once the pointer has moved far enough.
    /// </summary>
    private void tlTemplates_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
      TreeList treeList = sender as TreeList;
      DevExpress.ZenmeRix.Controls.XtraTreeList.TreeListHitInfo hitInfo = treeList.CalcHitInfo(new Point(e.X, e.Y));
      DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode foundNode = null;

      bool redraw = false;
      // doClear starts true whenever a highlight exists and becomes false only on a folder hit. A
      // pointer over a category's text, over a template or over empty space therefore removes the
      // highlight.
      bool doClear = lastHighlightedCategoryNode != null;
      if(hitInfo.Node != null && hitInfo.Node.Tag != null) {
        TemplateWrapper catWrapper = TemplateWrapper.FromNode(hitInfo.Node);
        if(catWrapper.IsCategory) {
          foundNode = hitInfo.Node;
          if(HitInFolder(hitInfo)) {
            if(foundNode != lastHighlightedCategoryNode) {
               HideLastHighlightedCategory();
               lastHighlightedCategoryNode = foundNode;
               redraw = true;
            }
            
            // if not expanded - folder Closed, otherwise - Opened
            doClear = false;
            // 5 and 4 are the highlighted open and closed images, matching
            // tlTemplates_GetSelectImage.
            int newIndex = hitInfo.Node.Expanded?5:4;
            if(newIndex != foundNode.ImageIndex) {
              foundNode.ImageIndex = newIndex;
              redraw = true;
            }
          }
          // Any part of a category row counts here, not only the folder. Over a template row the
          // field is cleared, and over empty space or an untagged node it is left as it was.
          if(_LastCategoryHinted != hitInfo.Node) {
            _LastCategoryHinted = hitInfo.Node;
          }
        } else {
          _LastCategoryHinted = null;
        }
      }
      // Registers the tree list's window handle for mouse tracking again on every move, using the
      // request arguments kept in a field.
      _TrackMouseEventRequestArgs.Window = (HWND)treeList.Handle;
      NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
      // With no hint shown, or with the position unset (-1, -1), this only records the pointer.
      // With a hint shown, moving more than 5 pixels on either axis hides it and resets the
      // anchor. For example, from (100,100) to (104,106) dy is 6, so the hint hides.
      if(!_HintIsShown || (_CursorPos.X == -1 && _CursorPos.Y == -1)) {
        _CursorPos = new Point(e.X, e.Y);
      } else if(Math.Abs(e.X - _CursorPos.X) > 5 || Math.Abs(e.Y - _CursorPos.Y) > 5) {
        if (_DescriptionHint != null)
          _DescriptionHint.Hide();
        _HintIsShown = false;
        _CursorPos = new Point(e.X, e.Y);
      }
      if(doClear) HideLastHighlightedCategory();
      if(redraw || doClear) {
        treeList.Refresh();
      }
    }
    /// <summary>
    /// Shows at most one hint until MouseMove clears _HintIsShown. Categories supply their Comments
    /// and templates their Comment, and an empty value shows nothing.
    /// </summary>
    private void tlTemplates_MouseHover(object sender, System.EventArgs e) {
      TreeList list = (TreeList)sender;
      if(list == null || list.Nodes.Count < 1) return;

      if(_HintIsShown) return;
      Point pt = list.PointToClient(Cursor.Position);
      DevExpress.ZenmeRix.Controls.XtraTreeList.TreeListHitInfo hitInfo = list.CalcHitInfo(pt);

      TemplateWrapper wrapper = TemplateWrapper.FromNode(hitInfo.Node);
      if(hitInfo.Node == null || hitInfo.Node.Tag == null) return;

      string comments = String.Empty;
      if(wrapper.IsCategory && wrapper.Category != null) comments = wrapper.Category.Comments;
      else if(!wrapper.IsCategory && wrapper.Template != null) comments = wrapper.Template.Comment;
      if(SolriNex.StrUtil.IsNullOrEmpty(comments)) return;

      _HintIsShown = true;
      if (_DescriptionHint != null)
        _DescriptionHint.Hide();
      // The hint is placed 10 pixels right of and below the screen cursor, with a width cap of 300
      // and a trailing space added to the text.
      _DescriptionHint.Location = new Point(Cursor.Position.X + 10, Cursor.Position.Y + 10);
      _DescriptionHint.MaxWidth = 300;
      _DescriptionHint.Hint = comments + " ";
      _DescriptionHint.DisplayTime = 10000;
      _DescriptionHint.Show();
    }
    /// <summary>
    /// The four buttons each insert one fixed command name through InsertCommand, which formats it
    /// before insertion.
    /// </summary>
    private void btnCmdCursor_Click(object sender, System.EventArgs e) {
      InsertCommand("Caret");
    }

    private void btnCmdMarker_Click(object sender, System.EventArgs e) {
      InsertCommand("Marker");
    }

    private void btnCmdPaste_Click(object sender, System.EventArgs e) {
      InsertCommand("?Paste");
    }

    private void btnBlockAnchor_Click(object sender, System.EventArgs e) {
      InsertCommand("BlockAnchor");
    }

    /// <summary>
    /// Index 0 is the "(Select to insert)" placeholder. Resetting to it after inserting lets the
    /// combo be used again, and the change event that reset raises stops at the first check.
    /// </summary>
    private void cmbCommand_SelectedIndexChanged(object aSender, System.EventArgs ea) {
      if(cmbCommand.SelectedIndex == 0) return;
      TextCommand cmd = cmbCommand.SelectedItem as TextCommand;
      InsertEditorText(SolriNex.TextCommands.Format(cmd));
      cmbCommand.SelectedIndex = 0;
    }
    private void FillCommandCombo() {
      TextCommand[] names = SolriNex.Templates.GetTextCommands();
      DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ComboBoxItemCollection list = cmbCommand.Properties.Items;
      list.Clear();
      list.AddRange(names);
      // The placeholder is inserted last at index 0, so every command sits one index higher than
      // in the array.
      list.Insert(0, "(Select to insert)");
    }
    /// <summary>
    /// Deletes any selection first, then inserts through the document at the caret's column and
    /// line and moves the caret to the point the insert returns.
    /// </summary>
    private void InsertEditorText(string text) {
      edExpansion.Selection.Delete();
      DevExpress.ZenmeRix.Controls.Compona.SourceCode.TextPoint position = edExpansion.Caret.Position;
      DevExpress.ZenmeRix.Controls.Compona.SourceCode.TextPoint newPosition = edExpansion.Document.InsertText(text, position.Column, position.Line);
      edExpansion.Caret.SetPos(newPosition);
      edExpansion.Focus();
      edExpansion.Caret.MoveLeft(false);
      edExpansion.Caret.MoveRight(false);
    }

    private void miExpansionCopy_Click(object sender, System.EventArgs e) {
      edExpansion.Copy();
    }

    private void miExpansionCut_Click(object sender, System.EventArgs e) {
      edExpansion.Cut();
    }

    private void miExpansionDelete_Click(object sender, System.EventArgs e) {
      edExpansion.ClearSelection();
    }

    private void miExpansionPaste_Click(object sender, System.EventArgs e) {
      edExpansion.Paste();
    }

    private void miExpansionSelectAll_Click(object sender, System.EventArgs e) {
      edExpansion.SelectAll();
    }

    private void miExpansionUndo_Click(object sender, System.EventArgs e) {
      edExpansion.Undo();
    }

    /// <summary>
    /// Builds a new command menu with history and select handlers. The field is passed by ref so
    /// the helper can replace the stored item inside cmEditor's menu items.
    /// </summary>
    private void FillCommandMenu() {
      SolriNex.Templates.ExchangeMenus(cmEditor.MenuItems, ref miInsertCommand, SolriNex.Templates.CommandMenu(new EventHandler(CommandHistoryClick), new EventHandler(CommandSelectClick)));
    }
    private void CommandSelectClick(object sender, System.EventArgs e) {
      TextCommand txtCmd = SolriNex.Templates.SelectTextCommand();
      if(txtCmd != null) {
        InsertText(SolriNex.TextCommands.Format(txtCmd));
        // The command is recorded under its CommandName, and CommandHistoryClick later looks
        // entries up by the clicked menu item's text.
        SolriNex.History.TextCommands.Add(txtCmd.CommandName, txtCmd);
      }
    }
    private void CommandHistoryClick(object sender, System.EventArgs e) {
      // Entries that are not TextCommand give null and insert nothing.
      TextCommand txtCmd = SolriNex.History.TextCommands[((MenuItem)sender).Text].Value as TextCommand;
      if(txtCmd != null)
        InsertText(SolriNex.TextCommands.Format(txtCmd));
    }
    private void FillStringProviderMenu() {
      SolriNex.Templates.ExchangeMenus(cmEditor.MenuItems, ref miInsertStringProvider, SolriNex.Templates.StringProviderMenu(new EventHandler(StringProviderHistoryClick), new EventHandler(StringProviderSelectClick)));
    }
    private void StringProviderSelectClick(object sender, System.EventArgs e) {
      DevExpress.SolriNex.Core.StringProviderBase stringProvider = SolriNex.Templates.SelectStringProvider("");
      if(stringProvider != null) {
        InsertText(SolriNex.Strings.Format(stringProvider));
        // As with commands, history is keyed by ProviderName, and the history click looks it up by
        // the menu item text.
        SolriNex.History.StringProviders.Add(stringProvider.ProviderName, stringProvider);
      }
    }
    private void StringProviderHistoryClick(object sender, System.EventArgs e) {
      DevExpress.SolriNex.Core.StringProviderBase stringProvider = SolriNex.History.StringProviders[((MenuItem)sender).Text].Value as DevExpress.SolriNex.Core.StringProviderBase;
      if(stringProvider != null)
        InsertText(SolriNex.Strings.Format(stringProvider));
    }

    protected void InsertCommand(string aText) {
      string expanded = SolriNex.TextCommands.Format(aText);
      InsertText(expanded);
    }
    /// <summary>
    /// Unlike InsertEditorText, the selection is not deleted here. The caret column is moved
    /// forward by the text's character count from where the caret was before the insert.
    /// </summary>
    protected void InsertText(string text) {
      DevExpress.ZenmeRix.Controls.Compona.SourceCode.TextPoint position = edExpansion.Caret.Position;
      SolriNex.Templates.InsertSyntaxBoxText(edExpansion, text);
      edExpansion.Focus();
      position.Column += text.Length;
      edExpansion.Caret.SetPos(position);
      edExpansion.Caret.MoveLeft(false);
      edExpansion.Caret.MoveRight(false);
    }
    /// <summary>
    /// Marks an Enter key-down as handled when the search box or the tree has focus, so the base
    /// class never processes it. Every other key goes to the base.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message aMsg, System.Windows.Forms.Keys aKeyData) {
      if(aMsg.Msg == WM_KEYDOWN && aKeyData == Keys.Return) {
        if(edSearch.ContainsFocus || tlTemplates.ContainsFocus) {
          aMsg.Result = IntPtr.Zero;
          return true;
        }
      }
      return base.ProcessCmdKey(ref aMsg, aKeyData);
    }
    /// <summary>
    /// The extension is built for the current LanguageID and gains the command syntax before it is
    /// applied, so the editor picks up both.
    /// </summary>
    public void InitExpansionDocument() {
      LanguageSyntaxExtension syntaxExtension = new LanguageSyntaxExtension(LanguageID);
      SolriNex.Templates.AddSyntaxExtensionsForCommands(syntaxExtension);
      syntaxExtension.ApplyTo(edExpansion);
    }
    public void JumpToAlias(string aAlias) {
      DoSearch(aAlias, true, SearchType.Name);
    }
    /// <summary>
    /// Returns an empty collection, not null, when no category has been hinted. Otherwise it wraps
    /// the hinted category in new parent categories named after the focused node's category path,
    /// without the last name. For path [Root, Sub, Leaf] the result is Root→Sub→category. The path
    /// comes from _FocusedNode and the category from _LastCategoryHinted.
    /// </summary>
    public TemplateCategoryCollection GetCategoryToSave() {
      TemplateCategoryCollection collection = new TemplateCategoryCollection();
      if(_LastCategoryHinted == null) return collection;
      TemplateCategory cat = new TemplateCategory();
      TemplateWrapper wrapper = TreeListUtils.GetTemplateWrapper(_LastCategoryHinted);
      if(wrapper.IsCategory)
        cat = wrapper.Category;
      ArrayList names = GetCategoriesPath();
      if(names.Count > 0)
        names.RemoveAt(names.Count - 1);
      // AddCategoryToCategory leaves _CorrectedCategory untouched when names is empty, so it has
      // to be set here for that case.
      if(names.Count == 0)
        _CorrectedCategory = cat;
      AddCategoryToCategory(cat, names, 0);
      collection.Add(_CorrectedCategory);
      return collection;
    }
    public void ShowExportErrorMsg() {
      MessageBox.Show("Error has occured while exporting templates.", "Export folder...", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    /// <summary>
    /// Walks up from the node through ParentNode, adding each category name, so the list is
    /// innermost first. It stops at a node whose Tag is not a TemplateWrapper.
    /// </summary>
    private void AddCategoriesToList(ArrayList list, TreeListNode node) {
      if(list == null || node == null) return;
      if(!(node.Tag is TemplateWrapper)) return;
      TemplateWrapper wrapper = (TemplateWrapper)node.Tag;
      if(wrapper.IsCategory) {
        list.Add(wrapper.Category.Name);
      }
      AddCategoriesToList(list, node.ParentNode);
    }
    private ArrayList GetCategoriesPath() {
      ArrayList pathes = new ArrayList();
      if(_FocusedNode == null) return pathes;
      AddCategoriesToList(pathes, _FocusedNode);
      // Reversed so the path runs from the root category down.
      pathes.Reverse();
      return pathes;
    }
    /// <summary>
    /// With no category path, returns the hinted category's bare name, with no language prefix and
    /// no validation. Otherwise it joins LanguageID and each validated name with '_'. Language "L"
    /// and path [Loops, For/Each] give "L_Loops_For Each".
    /// </summary>
    public string GetExportFileName() {
      string fileName = String.Empty;
      if(_LastCategoryHinted == null) return fileName;
      ArrayList names = GetCategoriesPath();
      if(names == null || names.Count == 0) {
        TemplateWrapper wrapper = TreeListUtils.GetTemplateWrapper(_LastCategoryHinted);
        if(wrapper.IsCategory) return wrapper.Category.Name;
        else return fileName;
      }
      fileName = LanguageID;
      for(int i = 0; i < names.Count; i++) {
        string name = (string)names[i];
        fileName += '_' + ValidateFileName(name);
      }
      return fileName;
    }
    /// <summary>
    /// Replaces only '/' with a space; every other character is kept as is.
    /// </summary>
    private string ValidateFileName(string fileName) {
      string validStr = String.Empty;
      if(fileName == null) return validStr;
      for(int i = 0; i < fileName.Length; i++) {
        char ch = fileName[i];
        if(ch == '/') validStr += ' ';
        else validStr += ch;
      }
      return validStr;
    }
    public DialogResult GetSaveDialogResult() {
      if(_LastCategoryHinted == null) return System.Windows.Forms.DialogResult.Cancel;
      // Validation runs again on the full name, which changes only a bare category name returned
      // unvalidated.
      string fileName = ValidateFileName(GetExportFileName() + STR_XmlExtension);
      dlgSave.FileName = fileName;
      return dlgSave.ShowDialog();
    }
    /// <summary>
    /// Appends the XML extension when the name lacks it; the check is case-sensitive, so ".XML"
    /// gets a second extension. It creates an empty file if none exists and returns the final path.
    /// </summary>
    public string CheckFileToSave(string fileName) {
      if(fileName == String.Empty) return String.Empty;
      string errFile = fileName;
      if(!errFile.EndsWith(STR_XmlExtension))
        errFile += STR_XmlExtension;
      if(!System.IO.File.Exists(errFile)) {
        System.IO.FileStream stream = System.IO.File.Create(errFile);
        stream.Close();
      }
      return errFile;
    }
    public void SaveCategoryToFile(TemplateCategoryCollection collection, string fileName) {
      if(collection == null || fileName == String.Empty) return;
      string file = CheckFileToSave(fileName);
      SolriNex.Serialization.SmartSave(collection, file);
    }
    private void miExport_Click(object sender, System.EventArgs e) {
      TemplateCategoryCollection collection = GetCategoryToSave();
      if(collection == null) {
        ShowExportErrorMsg();
        return;
      }
      DialogResult result = GetSaveDialogResult();
      if(result != DialogResult.OK) return;
      // The cursor is restored in finally, and any exception while saving is reported with the
      // export error message rather than passed on.
      Cursor oldCursor = Cursor.Current;
      try {
        Cursor.Current = Cursors.WaitCursor;
        string fileName = dlgSave.FileName;
        SaveCategoryToFile(collection, fileName);
      } catch(Exception) {
        ShowExportErrorMsg();
      } finally {
        Cursor.Current = oldCursor;
      }
    }
    private void ShowImportErrorMsg() {
      MessageBox.Show("Error has occured while importing templates.", "Import Templates...", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    /// <summary>
    /// Shows the import error and returns false for an empty name or a file that does not exist.
    /// </summary>
    public bool CheckFileName(string fileName) {
      if(fileName == String.Empty || !File.Exists(fileName)) {
        ShowImportErrorMsg();
        return false;
      }
      return true;
    }
    /// <summary>
    /// The loaded object is cast to a category collection, which throws if it is another type. Only
    /// the first category is returned, and an empty collection gives null.
    /// </summary>
    public TemplateCategory LoadCategory(string fileName) {
      if(fileName == String.Empty) return null;
      object obj = SolriNex.Serialization.SmartLoad(fileName);
      TemplateCategoryCollection collection = (TemplateCategoryCollection)obj;
      if(collection.Count > 0)
        return collection[0];
      return null;
    }
    public bool CheckCategory(TemplateCategory category) {
      if(category == null) {
        ShowImportErrorMsg();
        return false;
      }
      return true;
    }
    public void SaveTemplatesChanges() {
      _AllTemplates.Store();
    }
    public void UpdateTemplatesList() {
      TransferCollectionToTreeList(LanguageID);
      FillCommandCombo();
    }
    /// <summary>
    /// Appends to the current language's collection without checking whether the name already
    /// exists.
    /// </summary>
    public void AddCategoryToCollection(TemplateCategory category) {
      if(category == null) return;
      TemplateCategoryCollection collection = _AllTemplates[LanguageID];
      collection.Add(category);
    }
    /// <summary>
    /// The array is sized to the root node count. Nodes without a wrapper are skipped and entries
    /// are packed from the front, so any unfilled slots at the end stay null.
    /// </summary>
    public string[] GetCategoryNames() {
      string[] names = new string[tlTemplates.Nodes.Count];
      int index = 0;
      for(int i = 0; i < tlTemplates.Nodes.Count; i++) {
        TreeListNode child = tlTemplates.Nodes[i];
        if(child != null) {
          TemplateWrapper wrapper = TreeListUtils.GetTemplateWrapper(child);
          if(wrapper != null) {
            names[index++] = wrapper.Category.Name;
          }
        }
      }
      return names;
    }
    /// <summary>
    /// Uses String.Compare, so a match must be exact and is case-sensitive; an empty array or name
    /// gives false.
    /// </summary>
    private bool CheckForExistence(string[] categoryNames, string categoryName) {
      if(categoryNames.Length == 0 || categoryName == String.Empty) return false;
      for(int i = 0; i < categoryNames.Length; i++) {
        string name = categoryNames[i];
        if(String.Compare(categoryName, name) == 0) return true;
      }
      return false;
    }
    /// <summary>
    /// Returns the first top-level category with the same name, or null.
    /// </summary>
    public TemplateCategory GetOldCategoryFromCollection(TemplateCategoryCollection collection, TemplateCategory category) {
      if(collection == null || category == null) return null;
      for(int i = 0; i < collection.Count; i++) {
        TemplateCategory cat = collection[i];
        if(cat != null && cat.Name == category.Name) return cat;
      }
      return null;
    }
    public Template FindTemplate(TemplateCategory category, Template template) {
      if(category == null || template == null) return null;
      for(int i = 0; i < category.Templates.Count; i++) {
        Template temp = category.Templates[i];
        if(temp != null && temp.Name == template.Name)
          return temp;
      }
      return null;
    }
    /// <summary>
    /// Searches only the direct child categories of cat, by name, and returns the first match.
    /// </summary>
    public TemplateCategory FindCategory(TemplateCategory cat, TemplateCategory findCat) {
      if(cat == null || findCat == null) return null;
      for(int i = 0; i < cat.Categories.Count; i++) {
        TemplateCategory temp = cat.Categories[i];
        if(temp.Name == findCat.Name)
          return temp;
      }
      return null;
    }
    /// <summary>
    /// Adds every imported template first, then each old template whose name has no match among the
    /// imported ones, so on a name clash the imported template wins. Each template needs at least
    /// one item, since Items[0] is read.
    /// </summary>
    private void AddTemplatesToCategory(ref TemplateCategory result, TemplateCategory oldCat, TemplateCategory catToImport) {
      if(oldCat == null || catToImport == null) return;
      //Add templates from import categories
      for(int i = 0; i < catToImport.Templates.Count; i++) {
        Template templ = catToImport.Templates[i];
        TemplateWrapper wrapper = new TemplateWrapper(templ);
        wrapper.Data = wrapper.Template.Items[0];
        wrapper.ParentCategory = result;
        wrapper.DataIndex = 0;
        result.Templates.Add(wrapper.Template);
      }
      //add current Category
      for(int i = 0; i < oldCat.Templates.Count; i++) {
        Template templ = oldCat.Templates[i];
        TemplateWrapper wrapper = new TemplateWrapper(templ);
        wrapper.Data = wrapper.Template.Items[0];
        wrapper.ParentCategory = result;
        wrapper.DataIndex = 0;
        Template findTemplate = FindTemplate(catToImport, templ);
        if(findTemplate == null)
          result.Templates.Add(wrapper.Template);
      }
    }
    /// <summary>
    /// Merges two categories by name. For old {A, B; t1, t2} and import {B, C; t2', t3} the result
    /// is {B merged, C, A; t2', t3, t1}, named after the import. In the first loop oldCat holds the
    /// imported child. A child found only in the import is merged with itself, which rebuilds a
    /// copy of it. Returns null if either argument is null.
    /// </summary>
    public TemplateCategory GetNewCategoryRecursive(TemplateCategory catOld, TemplateCategory catToImport) {
      TemplateCategory cat = new TemplateCategory();
      if(catOld == null || catToImport == null) return null;

      //Add Categories From import category
      for(int i = 0; i < catToImport.Categories.Count; i++) {
        TemplateCategory oldCat = catToImport.Categories[i];
        TemplateCategory findCat = FindCategory(catOld, oldCat);
        if(findCat == null)
          findCat = oldCat;
        TemplateCategory newCat = GetNewCategoryRecursive(findCat, oldCat);
        cat.Categories.Add(newCat);
      }

      for(int i = 0; i < catOld.Categories.Count; i++) {
        TemplateCategory oldCat = catOld.Categories[i];
        TemplateCategory findCat = FindCategory(catToImport, oldCat);
        if(findCat == null)
          cat.Categories.Add(oldCat);
      }

      AddTemplatesToCategory(ref cat, catOld, catToImport);

      cat.Name = catToImport.Name;
      return cat;
    }
    public void DoTemplateOverwrite(TemplateCategory category) {
      if(category == null) return;
      // Current templates are stored before the collection is read and changed.
      SaveTemplatesChanges();
      TemplateCategoryCollection collection = _AllTemplates[LanguageID];
      TemplateCategory oldCategory = GetOldCategoryFromCollection(collection, category);
      // merge Old and Import Category
      TemplateCategory newCategory = GetNewCategoryRecursive(oldCategory, category);
      // remove current old category
      collection.Remove(oldCategory);
      // add new category replace templates in child categories
      collection.Add(newCategory);
    }
    public bool DoImportTemplates(TemplateCategory category, string[] categoryNames, string categoryName) {
      if(category == null) return false;
      // The dialog may change categoryName through ref. Responses other than Cancel, rename and
      // replace change nothing but still return true.
      CategoryOverwriteResponse result = FrmTemplateOverwrite.GetCategoryOverwriteResponse(categoryNames, ref categoryName);
      if(result == CategoryOverwriteResponse.Cancel) return false;
      if(result == CategoryOverwriteResponse.RenameRootImportCategory) {
        category.Name = categoryName;
        AddCategoryToCollection(category);
      } else if(result == CategoryOverwriteResponse.ReplaceTemplates) {
        DoTemplateOverwrite(category);
      }
      return true;
    }
    /// <summary>
    /// Each call creates a category named names[Count - 1 - index] that holds the category passed
    /// in, then recurses outward. With [Root, Sub] the calls build Sub, then Root, and
    /// _CorrectedCategory ends as the outermost one. An empty list or an index past the end returns
    /// without setting the field.
    /// </summary>
    private void AddCategoryToCategory(TemplateCategory categoryToAdd, ArrayList names, int index) {
      if(categoryToAdd == null || names == null || names.Count == 0) return;
      if(index > names.Count - 1) return;
      int nameIndex = names.Count - index - 1;
      TemplateCategory category = new TemplateCategory();
      category.Name = (string)names[nameIndex];
      category.Categories.Add(categoryToAdd);
      _CorrectedCategory = category;
      AddCategoryToCategory(category, names, index + 1);
    }
    /// <summary>
    /// Returns the category it was given. The wrapped chain built around it is left in
    /// _CorrectedCategory, and with an empty path the field is not touched at all.
    /// </summary>
    private TemplateCategory CorrectCategoryPath(TemplateCategory category) {
      if(category == null) return null;
      ArrayList names = GetCategoriesPath();
      if(names == null || names.Count == 0) return category;
      _CorrectedCategory = category;
      TemplateCategory newCat = category;
      AddCategoryToCategory(newCat, names, 0);
      return newCat;
    }
  }
}
