/*
 * Offers a refactoring that renames a type declaration to the base name of its source file. On
 * apply, edits for references, constructors, destructors and other partial declarations are
 * gathered and applied across files, then the declaration's own name is replaced, all inside one
 * compound action. During a preview, a foreground-paint handler strikes through the old name and
 * highlights same-file references. PreparePreview attaches that handler and HidePreview detaches
 * it. The _PreviewRange and _PreviewReferenceRanges fields carry state between these handlers.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;

using DevExpress.Refactor.Diagnostics;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_Files {
  public class RenameTypeToMatchFilePlugIn : StandardPlugIn {
    public RenameTypeToMatchFilePlugIn() {
      InitializeComponent();
      LoadUserInterfaceText();
    }
    /// <summary>
    /// Overwrites the design-time texts set in InitializeComponent with the shared UI strings, so
    /// it must run after InitializeComponent, as the constructor does.
    /// </summary>
    public void LoadUserInterfaceText() {
      rpRenameType.Description = DevExpress.Refactor.Core.UI.RenameTypeToMatchFile.Description;
      rpRenameType.DisplayName = DevExpress.Refactor.Core.UI.RenameTypeToMatchFile.Name;
      rpRenameType.ActionHintText = DevExpress.Refactor.Core.UI.RenameTypeToMatchFile.ActionHintText;
      rpRenameType.CodeIssueMessage = "Type name does not correspond to file name";
    }
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.rpRenameType = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpRenameType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpRenameType
      // 
      this.rpRenameType.ActionHintText = "$Rename Type";
      this.rpRenameType.AutoActivate = true;
      this.rpRenameType.AutoUndo = true;
      this.rpRenameType.Description = "$Renames the type according to a source file name.";
      this.rpRenameType.ProviderName = "Rename Type to Match File";
      this.rpRenameType.Register = true;
      this.rpRenameType.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRenameType_CheckAvailability);
      this.rpRenameType.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRenameType_PreparePreview);
      this.rpRenameType.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRenameType_HidePreview);
      this.rpRenameType.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRenameType_Apply);
      ((System.ComponentModel.ISupportInitialize)(this.rpRenameType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    #region Data Members

    private DevExpress.Refactor.Core.RefactoringProvider rpRenameType;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Rebuilt on each apply. It holds edits for every location except the declaration's own name,
    /// which RenameType changes.
    /// </summary>
    private FileChangeCollection _ChangeCollection;

    /// <summary>
    /// Tracks whether the paint handler is attached, so each preview adds and removes it only once.
    /// </summary>
    private bool _HandlingEditorForegroundPaint = false;
    private CodePreviewWindow _PreviewWindow;
    /// <summary>
    /// When empty, no preview is active, and both painting and invalidation return at once.
    /// </summary>
    private SourceRange _PreviewRange;
    private SourceRangeCollection _PreviewReferenceRanges;

    #endregion Data Members
    #region Methods

    /// <summary>
    /// Returns None unless all of these hold: the element is a type, the caret or selection targets
    /// its declaration, the provider is available for it, and no type with the file's base name is
    /// found.
    /// </summary>
    private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
      ITypeElement activeType = ea.Element as ITypeElement;
      if (activeType == null) {
        return RefactoringAvailability.None;
      }

      AccessSpecifiedElement typeDeclaration = activeType.ToLanguageElement() as AccessSpecifiedElement;
      if (typeDeclaration == null) {
        return RefactoringAvailability.None;
      }

      if (!TypeUtils.IsValidSelection(typeDeclaration, ea.SelectionRange, ea.Caret)) {
        return RefactoringAvailability.None;
      }

      if (!SolriNex.Content.IsAvailable(rpRenameType.ProviderName, activeType, false)) {
        return RefactoringAvailability.None;
      }

      // This also withholds the refactoring when the type already matches its file. For example, a
      // type Widget in Widget.cs is found by FindType("Widget").
      string fileName = TypeUtils.GetBaseFileNameOfType(typeDeclaration);
      if (SolriNex.Source.FindType(fileName) != null) {
        return RefactoringAvailability.None;
      }

      return RefactoringAvailability.Available;
    }
    /// <summary>
    /// Each element adds one change that replaces its first name range in its first file. Elements
    /// without a file are skipped.
    /// </summary>
    private void AddCollectionChanges(System.Collections.IEnumerable collection, string fileName) {
      if (collection == null || SolriNex.StrUtil.IsNullOrEmpty(fileName)) {
        return;
      }

      foreach (IElement element in collection) {
        ISourceFile file = element.FirstFile;
        if (file != null) {
          FileChange fileChange = new FileChange(file.Name, (SourceRange)element.FirstNameRange, fileName);
          _ChangeCollection.Add(fileChange);
        }
      }
    }
    /// <summary>
    /// Constructors share the type's name and get fileName. Destructors are looked up as "~" plus
    /// the type name and get "~" + fileName, so ~Foo becomes ~Widget.
    /// </summary>
    private void AddTypeConstuctorsChanges(AccessSpecifiedElement type, string fileName) {
      if (type == null || SolriNex.StrUtil.IsNullOrEmpty(fileName)) {
        return;
      }

      ITypeElement typeElement = (ITypeElement)type;
      IMemberElementCollection constructors = typeElement.FindMembers(type.Name, ElementFilters.Constructor, false);
      if (constructors != null) {
        AddCollectionChanges(constructors, fileName);
      }

      IMemberElementCollection destructors = typeElement.FindMembers("~" + type.Name, ElementFilters.Destructor, false);
      if (destructors != null) {
        AddCollectionChanges(destructors, "~" + fileName);
      }
    }
    /// <summary>
    /// Acts only when the lite model reports more than one name range and at least one declaration
    /// is marked partial. Every such range becomes a change except the range of the declaration
    /// being renamed.
    /// </summary>
    private void AddTypePartialElements(AccessSpecifiedElement type, string fileName) {
      if (type == null || type.FileNode == null || SolriNex.StrUtil.IsNullOrEmpty(fileName)) {
        return;
      }

      ITypeElement fromLiteTypeDeclaration = type.GetFromLiteModel() as ITypeElement;
      if (fromLiteTypeDeclaration == null || fromLiteTypeDeclaration.NameRanges.Count <= 1) {
        return;
      }

      if (!IsRealPartialType(fromLiteTypeDeclaration)) {
        return;
      }

      SourceRange nameRange = type.NameRange;
      SourceFile codeFile = type.FileNode;

      for (int i = 0; i < fromLiteTypeDeclaration.NameRanges.Count; i++) {
        SourceRange nameRangeForThisFile = fromLiteTypeDeclaration.NameRanges[i].ToSourceRange();
        ISourceFile sourceFile = fromLiteTypeDeclaration.Files[i];

        if (sourceFile == null) {
          continue;
        }

        // Skips an entry only when both the file and the range match the declaration, so a second
        // partial part in the same file is still changed.
        if (sourceFile.Name == codeFile.Name) {
          if (nameRangeForThisFile == nameRange) {
            continue;
          }
        }

        FileChange fileChange = new FileChange(sourceFile.Name, nameRangeForThisFile, fileName);
        _ChangeCollection.Add(fileChange);
      }
    }
    private void AddTypeReferencesChanges(AccessSpecifiedElement type, string fileName) {
      if (type == null || SolriNex.StrUtil.IsNullOrEmpty(fileName)) {
        return;
      }

      IElementCollection references = type.FindAllReferences();
      if (references == null) {
        return;
      }

      AddCollectionChanges(references, fileName);
    }
    private FileSourceRangeCollection ApplyChangeCollection() {
      if (_ChangeCollection == null) {
        return null;
      }

      return SolriNex.File.ApplyChanges(_ChangeCollection, true);
    }
    /// <summary>
    /// True when any declaration restored from the type element is a TypeDeclaration with IsPartial
    /// set.
    /// </summary>
    private bool IsRealPartialType(ITypeElement typeElement) {
      if (typeElement == null) {
        return false;
      }

      LanguageElementCollection languageTypes = LanguageElementRestorer.ConvertToLanguageElements(typeElement);
      if (languageTypes == null) {
        return false;
      }

      for (int i = 0; i < languageTypes.Count; i++) {
        TypeDeclaration declaration = languageTypes[i] as TypeDeclaration;
        if (declaration != null && declaration.IsPartial) {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Starts a fresh collection each time, so changes gathered for an earlier apply are not
    /// applied again.
    /// </summary>
    private void SetupChangeCollection(AccessSpecifiedElement type, string fileName) {
      if (type == null || fileName == null) {
        return;
      }

      _ChangeCollection = new FileChangeCollection();
      AddTypeReferencesChanges(type, fileName);
      AddTypeConstuctorsChanges(type, fileName);
      AddTypePartialElements(type, fileName);
    }
    /// <summary>
    /// Removes the old identifier and inserts fileName at the range's start.
    /// </summary>
    private void RenameType(TextDocument document, SourceRange nameRange, string fileName) {
      if (document == null || fileName == null) {
        return;
      }
      document.DeleteText(nameRange);
      document.InsertText(nameRange.Start, fileName);
    }
    private void ApplyRefactoring(TextDocument document, AccessSpecifiedElement type, string fileName) {
      if (document == null) {
        Log.SendErrorWithStackTrace("Active TextDocument is null.");
        return;
      }
      if (type == null) {
        Log.SendErrorWithStackTrace("Active TypeDeclaration is null.");
        return;
      }
      if (SolriNex.StrUtil.IsNullOrEmpty(fileName)) {
        Log.SendErrorWithStackTrace("FileName is null or empty.");
        return;
      }

      // The cloned range is bound to the document before the other changes are applied and unbound
      // after the rename.
      SourceRange nameRange = type.NameRange.Clone();
      // Every edit, in any file, goes into one compound action named after the refactoring. It is
      // closed in finally even if a step throws.
      DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpRenameType.DisplayName, true);
      try {
        nameRange.BindToCode(document);
        // The collection excludes the declaration's own name, so that name is edited only once, by
        // RenameType, after the collection has been applied.
        SetupChangeCollection(type, fileName);
        ApplyChangeCollection();
        RenameType(document, nameRange, fileName);
        nameRange.RemoveAllBindings();
      } finally {
        compoundAction.Close();
      }
    }
    private void rpRenameType_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
      ea.Availability = GetAvailability(ea);
    }
    /// <summary>
    /// If ea.Element is not an AccessSpecifiedElement, the resulting null is logged by
    /// GetBaseFileNameOfType and again by ApplyRefactoring, and nothing is changed.
    /// </summary>
    private void rpRenameType_Apply(object sender, ApplyRefactoringEventArgs ea) {
      AccessSpecifiedElement typeDeclaration = ea.Element as AccessSpecifiedElement;
      string fileName = TypeUtils.GetBaseFileNameOfType(typeDeclaration);
      ApplyRefactoring(ea.TextDocument, typeDeclaration, fileName);
    }
    private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string fileName) {
      if (ea == null || fileName == null) {
        return;
      }
      // The window is placed at the top of the old name's range and shows the new name.
      _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
      _PreviewWindow.AddCode(fileName);
      _PreviewWindow.ShowPreview();
    }
    /// <summary>
    /// Only ranges in the active source file are collected for highlighting.
    /// </summary>
    private void AddPreviewReferences(System.Collections.IEnumerable collection) {
      if (collection == null) {
        return;
      }

      SourceFile activeFile = SolriNex.Source.ActiveSourceFile;
      if (activeFile == null) {
        return;
      }

      foreach (IElement element in collection) {
        if (element.FirstFile == null) {
          continue;
        }
        if (element.FirstFile.Name != activeFile.Name) {
          continue;
        }
        _PreviewReferenceRanges.Add((SourceRange)element.FirstNameRange);
      }
    }
    /// <summary>
    /// Collects the type's references, constructors and destructors. For partial types it also
    /// collects the other name ranges, but only those in the declaration's own file.
    /// </summary>
    private void SetupPreviewReferences(TypeDeclaration type) {
      if (type == null) {
        return;
      }

      _PreviewReferenceRanges = new SourceRangeCollection();
      ITypeElement typeElement = type;
      AddPreviewReferences(type.FindAllReferences());
      AddPreviewReferences(typeElement.FindMembers(type.Name, ElementFilters.Constructor, false));
      AddPreviewReferences(typeElement.FindMembers("~" + type.Name, ElementFilters.Destructor, false));

      if (typeElement.NameRanges.Count <= 1) {
        return;
      }
      if (type.FileNode == null) {
        return;
      }

      SourceRange nameRange = type.NameRange;
      SourceFile codeFile = type.FileNode;

      for (int i = 0; i < typeElement.NameRanges.Count; i++) {
        SourceRange nameRangeForThisFile = typeElement.NameRanges[i].ToSourceRange();
        ISourceFile sourceFile = typeElement.Files[i];
        if (sourceFile == null) {
          continue;
        }
        if (sourceFile.Name != codeFile.Name) {
          continue;
        }
        if (nameRangeForThisFile == nameRange) {
          continue;
        }
        _PreviewReferenceRanges.Add(nameRangeForThisFile);
      }
    }

    private void rpRenameType_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
      TypeDeclaration activeType = ea.Element as TypeDeclaration;
      if (activeType == null) {
        return;
      }

      SetupPreviewReferences(activeType);

      _PreviewRange = activeType.NameRange.Clone();
      string fileName = TypeUtils.GetBaseFileNameOfType(activeType);

      // The flag prevents attaching the paint handler twice when PreparePreview runs again before
      // HidePreview.
      if (!_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = true;
        EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }

      // Invalidates the affected areas, so the paint handler redraws them with the preview.
      InvalidatePreviews(ea);
      CreatePreviewWindow(ea, fileName);
    }
    private void rpRenameType_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
      if (_PreviewWindow != null) {
        _PreviewWindow.HidePreview();
        _PreviewWindow = null;
      }
      if (_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = false;
        EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }

      // Runs before _PreviewRange is cleared, because InvalidatePreviews does nothing once the
      // range is empty.
      InvalidatePreviews(ea);
      _PreviewRange = SourceRange.Empty;
      _PreviewReferenceRanges = null;
    }
    private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
      if (_PreviewRange.IsEmpty) {
        return;
      }

      // Each rectangle grows by two space widths on each side and by one line height above and
      // below. With a 7-pixel space and 16-pixel lines, a 70x16 rectangle becomes 98x48.
      int horizontalPadding = ea.TextView.SpaceWidth * 2;
      int verticalPadding = ea.TextView.LineHeight;
      Rectangle rect = ea.TextView.GetRectangleFromRange(_PreviewRange);
      rect.Inflate(horizontalPadding, verticalPadding);
      ea.TextView.Invalidate(rect);

      if (_PreviewReferenceRanges != null) {
        foreach (SourceRange referenceRange in _PreviewReferenceRanges) {
          rect = ea.TextView.GetRectangleFromRange(referenceRange);
          rect.Inflate(horizontalPadding, verticalPadding);
          ea.TextView.Invalidate(rect);
        }
      }
    }
    /// <summary>
    /// Strikes through the old name, then paints a brush-stroke highlight in the change color over
    /// each collected reference range.
    /// </summary>
    private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
      if (_PreviewRange.IsEmpty) {
        return;
      }

      using (StrikeThrough strikeThrough = new StrikeThrough()) {
        strikeThrough.TextView = ea.TextView;
        strikeThrough.FillColor = RefactorColors.StrikeThrough;
        strikeThrough.Range = _PreviewRange;
        strikeThrough.Paint(ea.Graphics);
      }

      if (_PreviewReferenceRanges != null) {
        using (BrushStrokeHighlighter highlighter = new BrushStrokeHighlighter()) {
          using (Brush brush = new SolidBrush(RefactorColors.ChangeCode)) {
            foreach (SourceRange referenceRange in _PreviewReferenceRanges) {
              highlighter.Paint(ea.Graphics, ea.TextView, referenceRange, brush);
            }
          }
        }
      }
    }

    #endregion Methods
  }
}
