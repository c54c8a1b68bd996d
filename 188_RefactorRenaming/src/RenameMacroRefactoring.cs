/*
 * Renames a C/C++ preprocessor macro: its #define name and every usage the parser has linked to
 * that definition. GetMacroDefinition finds the DefineDirective in one of two ways. From a usage
 * under the caret, it follows the usage's MacroInfo, which records the definition's file path and
 * name range. Otherwise it looks for a #define name under the caret in the current file.
 * GetRangesToRename adds the definition name, then scans the MacroRanges of every project file, or
 * only the active file in preview, for usages whose MacroInfo points at the same path and name
 * range.
 */
using System;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DocumentElement = DevExpress.SolriNex.StructuralParser.LanguageElement;
using DevExpress.Refactor.Core;

namespace Refactor_Renaming {
	public class RenameMacroRefactoring : BaseRenameRefactoring {
    /// <summary>
    /// Returns node's containing file; a node with no FileNode is tried as a SourceFile itself,
    /// which covers a file's root node.
    /// </summary>
    private SourceFile GetFileNode(LanguageElement node) {
      if (node == null)
        return null;
      SourceFile result = node.FileNode;
      if (result == null)
        result = node as SourceFile;
      return result;
    }
    /// <summary>
    /// Resolves a file by path, preferring node's own file when the names match case-insensitively
    /// and otherwise asking the project for the disk file; null for an empty path or no project.
    /// </summary>
    private SourceFile GetFileNode(LanguageElement node, string filePath) {
      if (node == null || filePath == null || filePath.Length == 0)
        return null;
      SourceFile current = GetFileNode(node);
      if (current != null && String.Compare(current.Name, filePath, true) == 0)
        return current;
      ProjectElement proj = node.Project;
      if (proj == null)
        return null;
      return proj.FindDiskFile(filePath);
    }
    private MacroInfo GetActiveMacro(LanguageElement element, SourcePoint point) {
      return GetMacroInfo(GetFileNode(element), point);
    }
    /// <summary>
    /// With no macro usage under point, point is taken as lying on a #define in the element's own
    /// file; otherwise the usage's recorded definition location is followed, possibly into another
    /// file.
    /// </summary>
    private DefineDirective GetMacroDefinition(LanguageElement element, SourcePoint point) {
      MacroInfo activeMacro = GetActiveMacro(element, point);
      if (activeMacro == null) {
        SourceFile sourceFile = GetFileNode(element);
        return GetDefineDirective(sourceFile, point);
      } else
        return GetMacroDefinition(element, activeMacro);
    }
    private DefineDirective GetMacroDefinition(LanguageElement element, MacroInfo macroInfo) {
      if (element == null || macroInfo == null || element.Project == null)
        return null;
      string absFilePath = macroInfo.MacroDefinitionFilePath;
      SourceRange nameRange = macroInfo.MacroDefinitionNameRange;
      SourceFile fileNode = GetFileNode(element, absFilePath);
      if (fileNode == null)
        return null;
      return GetDefineDirective(fileNode, nameRange.Start);
    }
    /// <summary>
    /// Walks the file's compiler-directive tree and returns the first #define whose name range
    /// contains point; null when none does or point is empty.
    /// </summary>
    private DefineDirective GetDefineDirective(SourceFile fileNode, SourcePoint point) {
      if (fileNode == null || point.IsEmpty)
        return null;
      SourceTreeEnumerator enumerator = new SourceTreeEnumerator(fileNode.CompilerDirectiveRootNode);
      while(enumerator.MoveNext()) {
        LanguageElement element = enumerator.Current as LanguageElement;
        if (element is DefineDirective) {
          if (element.NameRange.Contains(point))
            return element as DefineDirective;
        }
      }
      return null;
    }
    /// <summary>
    /// Selects the usage name under the caret, else the definition name, else nothing.
    /// </summary>
    protected override SourceRange GetRangeToSelect(RefactoringContext context) {
      LanguageElement element = context.CodeActive;
      SourcePoint point = context.Caret.SourcePoint;
      MacroInfo macroInfo = GetActiveMacro(element, point);
      if (macroInfo != null)
        return macroInfo.MacroNameRange;
      LanguageElement documentDirective = GetMacroDefinition(element, point);
      if (documentDirective != null)
        return documentDirective.NameRange;
      return SourceRange.Empty;
    }
    protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview) {
      return GetMacroDefinition(context.CodeActive, context.Caret.SourcePoint);
    }
    /// <summary>
    /// Adds no ranges; GetRangesToRename collects all of them itself.
    /// </summary>
    protected override void AddActiveFileReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
      if (coll == null || declaration == null)
        return;
    }
    /// <summary>
    /// A usage belongs to the macro when its recorded definition path matches case-insensitively
    /// and its definition name range is equal.
    /// </summary>
    private bool IsSameMacroInfo(string path, SourceRange nameRange, MacroInfo dst) {
      return String.Compare(dst.MacroDefinitionFilePath, path, true) == 0 && dst.MacroDefinitionNameRange == nameRange;
    }
    private void GetMacroRanges(FileSourceRangeCollection coll, string path, SourceRange nameRange, SourceFile fileNode) {
      if (coll == null || path == null || fileNode == null)
        return;
      MacroInfoCollection macroRanges = fileNode.MacroRanges;
      foreach (MacroInfo info in macroRanges.Values) {
        if (IsSameMacroInfo(path, nameRange, info)) {
          FileSourceRange psr = new FileSourceRange(fileNode, info.MacroNameRange);
          coll.Add(psr);
        }
      }
    }
    /// <summary>
    /// With the caret on the definition there is no MacroInfo, so the definition's own file name
    /// and name range serve as the key.
    /// </summary>
    private void GetMacroRanges(FileSourceRangeCollection coll, DefineDirective macro, MacroInfo active, SourceFile fileNode) {
      if (active == null)
        GetMacroRanges(coll, macro.FileNode.Name, macro.NameRange, fileNode);
      else
        GetMacroRanges(coll, active.MacroDefinitionFilePath, active.MacroDefinitionNameRange, fileNode);
    }
    protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview) {
      LanguageElement activeElement = context.CodeActive;
      FileSourceRangeCollection result = new FileSourceRangeCollection();
      MacroInfo macroInfo = GetActiveMacro(activeElement, context.Caret.SourcePoint);
      DefineDirective macroDefinition = GetMacroDefinition(activeElement, context.Caret.SourcePoint);
      FileSourceRange range = new FileSourceRange(macroDefinition.FileNode, macroDefinition.NameRange);
      result.Add(range);
      ProjectElement project = activeElement.Project;
      NodeList files = project.AllFiles;
      // Preview searches only the active file; a null element or file returns just the definition
      // range.
      if (isPreview) {
        files = new NodeList();
        LanguageElement active = context.CodeActive;
        if (active == null)
          return result;
        SourceFile file = active.FileNode;
        if (file == null)
          return result;
        files.Add(file);
      }
      // An empty file list falls back to the active element's own file.
      if(files == null || files.Count == 0) {
        GetMacroRanges(result, macroDefinition, macroInfo, GetFileNode(activeElement));
      } else {
        foreach(SourceFile fileNode in files) {
          GetMacroRanges(result, macroDefinition, macroInfo, fileNode);
        }
      }
      return result;
    }
    /// <summary>
    /// Offered only when a macro definition resolves at the caret.
    /// </summary>
    protected override bool IsAvailable(RefactoringContext context) {
      DefineDirective definition = GetMacroDefinition(context.CodeActive, SolriNex.Caret.SourcePoint);
      return definition != null;
    }
    public override bool LanguageSupported(string languageID) {
      return languageID == "C/C++";
    }
    public override string Caption {
      get { 
        return DevExpress.Refactor.Core.UI.Rename.Name;
      }
    }
    public override string Description {
      get { 
        return DevExpress.Refactor.Core.UI.Rename.Description;
      }
    }
    public override string Name {
      get { return "Rename Macro"; }
    }
  }
}
