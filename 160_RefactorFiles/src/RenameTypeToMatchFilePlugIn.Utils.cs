/*
 * Static helpers decide whether a type declaration qualifies for the rename and derive the target
 * name from the type's file. The base file name is the file name without its extension. A
 * selection counts only when the caret sits on the type's name, its visibility keyword or its
 * starting word, or when the selection equals the name range exactly.
 */
using System;
using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Files {
  public sealed class TypeUtils {
    /// <summary>
    /// The private constructor keeps this sealed class from being instantiated, so all callers use
    /// its static members.
    /// </summary>
    private TypeUtils() {
    }

    #region Methods

    /// <summary>
    /// Compares each project file's name, without its extension, to fileName with ordinal ==, so
    /// Foo.cs matches "Foo" but not "foo". Null entries and entries with empty names are skipped.
    /// </summary>
    private static bool FileExistsInProject(ProjectElement project, string fileName) {
      if (project == null || SolriNex.StrUtil.IsNullOrEmpty(fileName)) {
        return false;
      }
      foreach (LanguageElement element in project.AllFiles) {
        if (element == null) {
          continue;
        }
        if (element.Name == null || element.Name.Length == 0) {
          continue;
        }
        string aFileName = Path.GetFileNameWithoutExtension(element.Name);
        if (aFileName == fileName) {
          return true;
        }
      }
      return false;
    }
    public static bool IsNestedType(LanguageElement typeDeclaration) {
      if (!(typeDeclaration is ITypeElement)) {
        return false;
      }
      return ((ITypeElement)typeDeclaration).IsNestedType;
    }
    /// <summary>
    /// With a point or empty selection, the caret position decides. Otherwise only a selection
    /// exactly equal to the name range qualifies, so selecting part of the name returns false.
    /// </summary>
    public static bool IsValidSelection(AccessSpecifiedElement typeDeclaration, SourceRange selectionRange, SourcePoint caretPos) {
      if (typeDeclaration == null || caretPos == SourcePoint.Empty) {
        return false;
      }
      SourceRange nameRange = typeDeclaration.NameRange;
      if (selectionRange.IsPoint || selectionRange.IsEmpty) {
        SourceRange visibilityRange = typeDeclaration.VisibilityRange;
        SourceRange startWordRange = SolriNex.Source.GetStartWordRange(typeDeclaration);
        if (nameRange.Contains(caretPos) || visibilityRange.Contains(caretPos) || startWordRange.Contains(caretPos)) {
          return true;
        }
        return false;
      }
      return selectionRange == nameRange;
    }
    /// <summary>
    /// Returns false for nested types, and also when the project already has a file whose base name
    /// equals the type name.
    /// </summary>
    public static bool FileCanBeRenamed(LanguageElement typeDeclaration) {
      if (typeDeclaration == null) {
        return false;
      }
      if (IsNestedType(typeDeclaration)) {
        return false;
      }
      if (FileExistsInProject(typeDeclaration.Project, typeDeclaration.Name)) {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Logs the problem and returns an empty string when the type, its file node or the file name
    /// is missing. For example, Widget.cs yields "Widget".
    /// </summary>
    public static string GetBaseFileNameOfType(LanguageElement type) {
      if (type == null) {
        Log.SendErrorWithStackTrace("Could not get base file name because \"type\" is null.");
        return string.Empty;
      }
      if (type.FileNode == null) {
        Log.SendErrorWithStackTrace("Could not get base file name because \"type.FileNode\" is null.");
        return string.Empty;
      }
      if (SolriNex.StrUtil.IsNullOrEmpty(type.FileNode.Name)) {
        Log.SendErrorWithStackTrace("Could not get base file name because \"type.FileNode.Name\" is null or empty.");
        return string.Empty;
      }
      return Path.GetFileNameWithoutExtension(type.FileNode.Name);
    }

    #endregion Methods
  }
}
