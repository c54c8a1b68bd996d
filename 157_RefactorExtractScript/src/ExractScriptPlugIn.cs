/*
 * Offers a refactoring that moves the code of an inline JavaScript script block in an HTML page
 * into a separate .js file. The availability check decides whether the block qualifies and builds
 * a submenu with "Create new file..." followed by the project's existing .js files. The preview
 * handlers hook and unhook a paint handler that strikes through the block. Apply stores the
 * script, its range and the document in fields, then writes or appends the code and either
 * rewrites the block as a src-linked tag or deletes it. All of this runs inside one multi-file
 * compound action.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.TextBuffers;



namespace Refactor_ExtractScript {
  public class ExractScriptPlugIn : StandardPlugIn {
    /// <summary>
    /// First submenu caption; ApplyRefactoring compares the selected caption with this constant to
    /// choose the new-file path, so the two must stay identical.
    /// </summary>
    const string STR_CreateNewFile = "Create new file...";
    
    /// <summary>
    /// Document being edited; set only in ApplyRefactoring and read by LinkScriptFile and
    /// RemoveScript.
    /// </summary>
    TextDocument _Document = null;
    /// <summary>
    /// Script block being extracted; set by PreparePreview and ApplyRefactoring, and cleared at the
    /// start of each availability check.
    /// </summary>
    HtmlScriptDefinition _Script = null;
    /// <summary>
    /// True while the paint handler is subscribed, so HidePreview unsubscribes only once.
    /// </summary>
    bool _ShowPreview = false;
    /// <summary>
    /// Range of the original block, used for the strike-through, for invalidation and as the text
    /// replaced or deleted.
    /// </summary>
    SourceRange _ScriptRange;

    #region Initalization/Finalization
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion//Initalization/Finalization

    #region Check and Parse methods
    /// <summary>
    /// Recursive; true when the list is null or empty, or when every element and every nested child
    /// is a Comment. Any non-comment at any depth gives false.
    /// </summary>
    bool IsNodesOnlyComents(NodeList node) {
      if (node == null)
        return true;

      foreach (LanguageElement element in node) {
        if (!(element is Comment))
          return false;

        if (element.NodeCount != 0 && !IsNodesOnlyComents(element.Nodes))
          return false;
      }

      return true;
    }
    /// <summary>
    /// A script qualifies only if it has no runat or src attribute, is JavaScript, has non-empty
    /// text and child nodes, and holds something besides comments. Server scripts and
    /// already-linked scripts are never offered.
    /// </summary>
    bool ShouldExtractScript(HtmlScriptDefinition script) {
      if (script == null)
        return false;
      if (script.Attributes["runat"] != null || script.Attributes["src"] != null)
        return false;

      if (script.Language != DotNetLanguageType.JavaScript)
        return false;
      if (string.IsNullOrEmpty(script.ScriptText) || script.NodeCount == 0)
        return false;

      if (IsNodesOnlyComents(script.Nodes))
        return false;
      return true;
    }
    /// <summary>
    /// Accepts the script element itself or one of its attributes, so the refactoring is found with
    /// the caret on an attribute; anything else yields null.
    /// </summary>
    HtmlScriptDefinition GetScript(LanguageElement element) {
      if (element == null)
        return null;
      
      if (element is HtmlScriptDefinition)
        return element as HtmlScriptDefinition;

      if (element is HtmlAttribute && element.Parent is HtmlScriptDefinition)
        return element.Parent as HtmlScriptDefinition;

      return null;
    }
    bool IsAvailable(LanguageElement element) {
      if (element == null)
        return false;

      HtmlScriptDefinition script = GetScript(element);

      return ShouldExtractScript(script);
    }
    #endregion
    #region Refactoring preview
    /// <summary>
    /// The paint handler is subscribed before the script is resolved, and HidePreview unsubscribes
    /// it based on _ShowPreview alone.
    /// </summary>
    void PreparePreview(LanguageElement activeElement, TextView textView) {
      if (activeElement == null || textView == null)
        return;

      _ShowPreview = true;

      EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);

      _Script = GetScript(activeElement);
      if (_Script == null)
        return;

      _ScriptRange = _Script.Range;
      // Forces a repaint of the block so the strike-through appears.
      textView.Invalidate(_ScriptRange);
    }
    void HidePreview(TextView textView) {
      if (!_ShowPreview)
        return;

      _ShowPreview = false;
      // Removing with a fresh delegate works because delegate equality compares target and method.
      EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      textView.Invalidate(_ScriptRange);

    }
    #endregion
    #region Files operations
    /// <summary>
    /// Case-insensitive suffix test, so "Main.JS" matches and "data.json" does not.
    /// </summary>
    bool IsJavaScriptFile(LanguageElement currentItem) {
      if (currentItem == null || string.IsNullOrEmpty(currentItem.Name))
        return false;

      // Matches ".js" only as the extension.
      return currentItem.Name.EndsWith(".js", StringComparison.InvariantCultureIgnoreCase);
    }
    /// <summary>
    /// Removes the project directory plus one separator from the front. Example: name
    /// "C:\Proj\scripts\a.js" and projectName "C:\Proj\Web.csproj" give root "C:\Proj" (7 chars),
    /// so 8 chars go and "scripts\a.js" remains. Empty input returns name unchanged.
    /// </summary>
    string GetRelativeName(string name, string projectName) {

      if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(projectName))
        return name;

      string projectRoot = Path.GetDirectoryName(projectName);
      return name.Remove(0, projectRoot.Length + 1);

    }
    /// <summary>
    /// Returns null for a null project and an empty collection when AllFiles is null; otherwise
    /// returns relative paths in AllFiles order.
    /// </summary>
    StringCollection GetProjectScriptFiles(ProjectElement project) {
      if (project == null)
        return null;

      ProjectElement activeProject = project;
      StringCollection collection = new StringCollection();
     
      NodeList list = activeProject.AllFiles;
      if (list == null)
        return collection;

      int count = list.Count;
      for (int i = 0; i < count; i++) {
        LanguageElement element = list[i] as LanguageElement;
        if (element == null)
          continue;
        if (!IsJavaScriptFile(element))
          continue;

        // Entries not present on disk are skipped, so every listed file can be opened.
        if (!File.Exists(element.Name))
          continue;
        string relativeName = GetRelativeName(element.Name, activeProject.FilePath);
        collection.Add(relativeName);
      }
      return collection;
    }
    #endregion
    #region Painting
    /// <summary>
    /// The new-file item always comes first; each later caption is a relative path that
    /// ApplyRefactoring passes to MoveCodeToExistingFile.
    /// </summary>
    void FillSubMenu(CheckContentAvailabilityEventArgs ea, LanguageElement activeElement) {

      ea.AddSubMenuItem(STR_CreateNewFile);
      StringCollection files = GetProjectScriptFiles(activeElement.Project);
      if (files == null || files.Count == 0)
        return;

      for (int i = 0; i < files.Count; i++) {
        ea.AddSubMenuItem(files[i]);
      }

    }
    /// <summary>
    /// Paints only while the preview is active, marking the text that will be replaced.
    /// </summary>
    void PaintForegroundExtracted(EditorPaintEventArgs ea) {
      if (!_ShowPreview)
        return;

      using (StrikeThrough st = new StrikeThrough()) {
        st.TextView = ea.TextView;
        st.FillColor = RefactorColors.StrikeThrough;
        st.Range = _ScriptRange;
        st.Paint(ea.Graphics);
      }
    }
    #endregion
    #region Refactorings
    /// <summary>
    /// Tries JavaScriptFile.js, then JavaScriptFile1.js, JavaScriptFile2.js and so on. Once count
    /// reaches 1001 the loop breaks and returns JavaScriptFile1001.js without checking it.
    /// </summary>
    string GenerateFileName(string projectPath) {
      string ext = ".js";
      string prefix = "JavaScriptFile";
      string fullName = Path.Combine(projectPath, prefix + ext);
      int count = 0;
      while (File.Exists(fullName)) {
        count++;
        fullName = Path.Combine(projectPath, prefix + count.ToString() + ext);
        if (count > 1000)
          break;
      }
      return fullName;
    }
    /// <summary>
    /// Any existing file at the path is deleted first, so the code replaces its contents.
    /// </summary>
    void CreateFile(string name, string code) {
      if (File.Exists(name))
        File.Delete(name);

      using (StreamWriter writer = new StreamWriter(name)) {
        writer.Write(code);
      }
    }
    void AddFileToProject(string name, string projectName) {
      SolriNex.Solution.AddFileToProject(projectName, name);
    }

    /// <summary>
    /// Appends a CRLF and then the code at the end of the file's text buffer; does nothing if the
    /// buffer cannot be opened.
    /// </summary>
    void MoveCodeToFile(string name, string code) {
      ITextBuffer buffer = SolriNex.TextBuffers.Open(name);
      if (buffer == null)
        return;

      SourcePoint end = buffer.Range.End;

      buffer.SetText(end, end, "\r\n"+ code);

    }
    /// <summary>
    /// Example: fileName "C:\Proj\JavaScriptFile.js" and projectPath "C:\Proj" give src
    /// "JavaScriptFile.js". The clone keeps the tag's other attributes but loses its text and
    /// children, and the generated HTML replaces the original range before formatting.
    /// </summary>
    void LinkScriptFile(string fileName, string projectPath) {
      string shortName = fileName.Remove(0, projectPath.Length+1);

      HtmlScriptDefinition newScript = _Script.Clone() as HtmlScriptDefinition;

      newScript.AddAttribute("src", shortName);
      newScript.ScriptText = string.Empty;
      newScript.Nodes.Clear();
      
      string newCode = SolriNex.Language.GenerateElement(newScript, "HTML");
      SourceRange fixedRange = _Document.SetText(_ScriptRange, newCode);
      _Document.Format(fixedRange);
      // Leaves a bookmark at the start of the replaced block.
      SolriNex.Markers.Drop(_Document, _ScriptRange.Start, MarkerStyle.Bookmark, 0, false, true);  
    }
    /// <summary>
    /// Returns an empty string when the script has no project.
    /// </summary>
    string GetProjectName() {
      ProjectElement project = _Script.Project;
      if (project == null)
        return string.Empty;

      return project.Name;
    }
    /// <summary>
    /// Returns the directory of the project file, or an empty string when there is no project.
    /// </summary>
    string GetProjectPath() {
      ProjectElement project = _Script.Project;
      if (project == null)
        return string.Empty;

      return Path.GetDirectoryName(project.FilePath);
    }
    /// <summary>
    /// The file is written, then its undo unit is pushed, then it is added to the project with a
    /// second undo unit, then the tag is rewritten. The provider has AutoUndo off, so these units
    /// are pushed explicitly. The compound action is closed in finally even if a step throws.
    /// </summary>
    void MoveCodeToNewFile(string projectPath) {
      ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpExtractScript.DisplayName, true);
      try {
        string projectName = GetProjectName();
        string fullName = GenerateFileName(projectPath);
        string code = GenerateScriptCode();

        CreateFile(fullName, code);
        CreatedFileUndoUnit unit = null;
        unit = new CreatedFileUndoUnit(fullName, code);
        SolriNex.UndoStack.Add(unit);

        AddFileToProject(fullName, projectName);

        SolriNex.UndoStack.Add(new AddedProjectFileUndoUnit(projectName, fullName));

        LinkScriptFile(fullName, projectPath);
        
      }
      finally {
        if (compoundAction != null)
          compoundAction.Close();
      }
    }
    /// <summary>
    /// Exact, case-sensitive comparison of full paths; a null collection or an empty name gives
    /// false.
    /// </summary>
    bool ScriptFileAlreadyUsed(StringCollection includedScriptFiles, string fullName) {
      if (includedScriptFiles == null || string.IsNullOrEmpty(fullName))
        return false;
      int count = includedScriptFiles.Count;
      for (int i = 0; i < count; i++) {
        if (string.Equals(includedScriptFiles[i], fullName))
          return true;
      }
      return false;
    }
    /// <summary>
    /// Used when the page already includes the target file, so the block is deleted instead of
    /// being linked a second time.
    /// </summary>
    void RemoveScript() {
      _Document.DeleteText(_ScriptRange);
    }
    /// <summary>
    /// Concatenates the generated JavaScript of each child node in order, adding no separators;
    /// empty when there is no script or it has no children.
    /// </summary>
    string GenerateScriptCode() {
      if (_Script == null || _Script.NodeCount == 0)
        return string.Empty;

      string result = string.Empty;
      for (int i = 0; i < _Script.NodeCount; i++) {
        LanguageElement element = _Script.Nodes[i] as LanguageElement;
        if (element == null)
          continue;

        string code = SolriNex.Language.GenerateElement(element, "JavaScript");
        result +=  code;
      }

      return result;
    }
    /// <summary>
    /// shortName is a submenu caption relative to the project. After the code is appended and the
    /// block is linked or removed, the target file is activated in the editor.
    /// </summary>
    void MoveCodeToExistingFile(string projectPath, string shortName) {
      ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpExtractScript.DisplayName, true);
      try {
        string fullName = Path.Combine(projectPath, shortName);
        string code = GenerateScriptCode();
        MoveCodeToFile(fullName, code);

        SourceFile file = _Script.FileNode;
        if (ScriptFileAlreadyUsed(file.IncludedScriptFiles, fullName)) {
          RemoveScript();
        }
        else {
          LinkScriptFile(fullName, projectPath);
        }

        SolriNex.File.Activate(fullName);
      }
      finally { compoundAction.Close(); }
    }
    #endregion
    #region Main
    /// <summary>
    /// A missing or empty selection falls back to creating a new file.
    /// </summary>
    void ApplyRefactoring(ApplyContentEventArgs ea) {
      _Script = GetScript(ea.Element);
      // The range is read right away, so ea.Element must be a script or one of its attributes, as
      // the availability check required.
      _ScriptRange = _Script.Range;
      _Document = ea.TextDocument;

      string fileToStick = string.Empty;

      if (ea.SelectedSubMenuItem != null)
        fileToStick = ea.SelectedSubMenuItem.Caption;

      string projectPath = GetProjectPath();
      
      if (string.IsNullOrEmpty(fileToStick) || fileToStick == STR_CreateNewFile) {
        MoveCodeToNewFile(projectPath);
      }
      else {
        MoveCodeToExistingFile(projectPath, fileToStick);
      }
    }
    #endregion

    #region Refactoring provider events
    /// <summary>
    /// _Script is reset first; the submenu is filled only when the refactoring is available.
    /// </summary>
    private void rpExtractScript_CheckAvailability(object sender, DevExpress.SolriNex.Core.CheckContentAvailabilityEventArgs ea) {
      _Script = null;

      LanguageElement activeElement = ea.Element;

      ea.Available = IsAvailable(activeElement);
      if (!ea.Available)
        return;

      FillSubMenu(ea, activeElement);
    }
    private void rpExtractScript_PreparePreview(object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea) {
      PreparePreview(ea.Element, ea.TextView);
    }
    private void rpExtractScript_HidePreview(object sender, DevExpress.SolriNex.Core.HideContentPreviewEventArgs ea) {
      HidePreview(ea.TextView);
    }
    private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
      PaintForegroundExtracted(ea);
    }
    /// <summary>
    /// Marks every language query as handled; filtering to JavaScript blocks happens in
    /// CheckAvailability.
    /// </summary>
    private void rpExtractScript_LanguageSupported(LanguageSupportedEventArgs ea) {
      ea.Handled = true;
    }
    private void rpExtractScript_Apply(object sender, DevExpress.SolriNex.Core.ApplyContentEventArgs ea) {
      ApplyRefactoring(ea);
    }
    #endregion

    #region Designer
    /// <summary>
    /// Components are created first so that rpExtractScript exists before its texts are assigned.
    /// </summary>
    public ExractScriptPlugIn() {
      InitializeComponent();
      LoadUserInterfaceText();
    }

    /// <summary>
    /// Define all user-visible strings in this function. 
    /// This function can be modified by the SolriNex Developer eXpress
    /// Localization Assistant when it generates localization tables.
    /// </summary>
    public void LoadUserInterfaceText() {
      // Replaces the designer-set strings, such as the empty ActionHintText, with the localized
      // texts.
      rpExtractScript.DisplayName = DevExpress.Refactor.Core.UI.ExtractScript.Name;
      rpExtractScript.Description = DevExpress.Refactor.Core.UI.ExtractScript.Description;
      rpExtractScript.ActionHintText = DevExpress.Refactor.Core.UI.ExtractScript.Name;

    }
    protected override void Dispose(bool disposing) {
      // Disposing the container also disposes rpExtractScript, which was created with it.
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Creates the provider inside the container and wires its five events to the handlers above;
    /// AutoUndo is false because the handlers manage undo.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.rpExtractScript = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpExtractScript)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpExtractScript
      // 
      this.rpExtractScript.ActionHintText = "";
      this.rpExtractScript.AutoActivate = true;
      this.rpExtractScript.AutoUndo = false;
      this.rpExtractScript.Description = "$Extracts Java script code to external file.";
      this.rpExtractScript.ProviderName = "Extract Script";
      this.rpExtractScript.Register = true;
      this.rpExtractScript.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractScript_LanguageSupported);
      this.rpExtractScript.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractScript_Apply);
      this.rpExtractScript.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractScript_HidePreview);
      this.rpExtractScript.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractScript_CheckAvailability);
      this.rpExtractScript.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractScript_PreparePreview);
      ((System.ComponentModel.ISupportInitialize)(this.rpExtractScript)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    System.ComponentModel.IContainer components;
    private RefactoringProvider rpExtractScript;
  }
}
