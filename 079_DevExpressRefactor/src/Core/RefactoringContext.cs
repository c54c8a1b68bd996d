using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
  /// <summary>
  /// Contains information about text view, document, caret and selection position, 
  /// detected element and selection.
  /// </summary>
  public class RefactoringContext
  {
    /// <summary>
    /// View in which refactoring is being executed.
    /// </summary>
    public readonly TextView View;

    /// <summary>
    /// Document in which refactoring is being executed.
    /// </summary>
    public readonly TextDocument Document;

    /// <summary>
    /// View caret.
    /// </summary>
    public readonly TextViewCaret Caret;

    /// <summary>
    /// View selection.
    /// </summary>
    public readonly TextViewSelection Selection;

    /// <summary>
    /// Element which relates to the current selection position.
    /// </summary>
    public readonly LanguageElement Element;

    /// <summary>
    /// Code element.
    /// </summary>
    public readonly LanguageElement CodeActive;

    /// <summary>
    /// Source point of the caret.
    /// </summary>
    public readonly SourcePoint CaretPoint;

    /// <summary>
    /// Source range of the selection.
    /// </summary>
    public readonly SourceRange SelectionRange;

    /// <summary>
    /// Returns true if selection exists, false otherwise.
    /// </summary>
    public readonly bool SelectionExists;

    /// <summary>
    /// Active language.
    /// </summary>
    public readonly string ActiveLanguage;

    /// <summary>
    /// Initializes a new instance of <see cref="RefactoringContext"/> class.
    /// </summary>
    public RefactoringContext(string language, TextView view, TextDocument document, LanguageElement element, LanguageElement codeElement)
    {
      // View, document and element are required. The code element may be null.
      if (view == null)
        throw new ArgumentNullException("view");
      if (document == null)
        throw new ArgumentNullException("document");
      if (element == null)
        throw new ArgumentNullException("element");

      View = view;
      Document = document;
      Element = element;
      CodeActive = codeElement;
      // Selection and caret values are read from the view once, here.
      Selection = view.Selection;
      SelectionRange = view.Selection.Range;
      SelectionExists = view.Selection.Exists;
      Caret = view.Caret;
      CaretPoint = view.Caret.SourcePoint;
      ActiveLanguage = language;
    }

    /// <summary>
    /// Initializes a new instance of <see cref="RefactoringContext"/> class.
    /// </summary>
    public RefactoringContext(RefactoringEventArgs ea)
    {
      // Only the event itself is checked. Its view, document and elements are taken as given, so
      // callers must guard those first.
      if (ea == null)
        throw new ArgumentNullException("ea");

      ActiveLanguage = ea.ActiveLanguage;
      View = ea.TextView;
      Document = ea.TextDocument;
      Element = ea.Element;
      CodeActive = ea.CodeActive;
      Selection = ea.Selection;
      SelectionRange = ea.SelectionRange;
      SelectionExists = ea.SelectionExists;
      Caret = ea.TextViewCaret;
      CaretPoint = ea.Caret;
    }

    /// <summary>
    /// A null element gives false. With no selection, the caret point must lie in the name range.
    /// With a selection, the whole selection must lie inside it.
    /// </summary>
    public bool ElementNameRangeContainsSelection(LanguageElement element)
    {
      if (element == null)
        return false;

      SourceRange range = element.NameRange;

      if (!SelectionExists)
        return range.Contains(CaretPoint);

      return range.Contains(SelectionRange);
    }

    /// <summary>
    /// Returns true if <see cref="CodeActive"/> element was specified and its name range contains the 
    /// selection, false otherwise.
    /// </summary>
    public bool CodeElementNameContainsSelection
    {
      get { return ElementNameRangeContainsSelection(CodeActive); }
    }

    /// <summary>
    ///  Returns true if <see cref="Element"/> element was specified and its name range contains the 
    /// selection, false otherwise.
    /// </summary>
    public bool ElementNameContainsSelection
    {
      get { return ElementNameRangeContainsSelection(Element); }
    }
  }
}
