using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
  public delegate void CheckAvailabilityEventHandler(object sender, CheckContentAvailabilityEventArgs ea);
  public delegate void ApplyRefactoringEventHandler(object sender, ApplyContentEventArgs ea);
  public delegate void PrepareRefactoringPreviewEventHandler(object sender, PrepareContentPreviewEventArgs ea);
  public delegate void HideRefactoringPreviewEventHandler(object sender, HideContentPreviewEventArgs ea);
  public delegate void SetUpRefactoringEventHandler(object sender, SetUpContentEventArgs ea);
  public delegate void TearDownRefactoringEventHandler(object sender, TearDownContentEventArgs ea);
  public delegate void RefactoringCancelledEventHandler(object sender, ContentCancelledEventArgs ea);
  public delegate void GetAvailabilityContextStringEventHandler(object sender, GetContentAvailabilityContextStringEventArgs ea);

  /// <summary>
  /// The state of the editor that a provider's event works on: view, document, caret, selection and
  /// the elements around the caret. It reads them from the smart tag context it is given, or from
  /// the global one when none is given.
  /// </summary>
  public class RefactoringEventArgs : EventArgs
  {
    private readonly SmartTagContext _Context;

    public RefactoringEventArgs(SmartTagContext context)
    {
      _Context = context != null ? context : DevExpress.SolriNex.Core.SolriNex.SmartTags.Context;
    }

    /// <summary>
    /// A new builder for the language of the active document.
    /// </summary>
    public ElementBuilder NewElementBuilder()
    {
      return DevExpress.SolriNex.Core.SolriNex.Language.GetElementBuilder(ActiveLanguage);
    }

    public ExpansionBuilder NewExpansionBuilder()
    {
      return new ExpansionBuilder();
    }

    public SmartTagContext Context
    {
      get { return _Context; }
    }
    public string ActiveLanguage
    {
      get { return _Context.ActiveLanguage; }
    }
    public TextView TextView
    {
      get { return _Context.TextView; }
    }
    public TextDocument TextDocument
    {
      get { return _Context.TextDocument; }
    }
    public LanguageElement Element
    {
      get { return _Context.Element; }
    }
    public LanguageElement CodeActive
    {
      get { return _Context.CodeActive; }
    }
    public LanguageElement MethodOrPropertyAccessor
    {
      get { return _Context.MethodOrPropertyAccessor; }
    }
    public LanguageElement[] SelectedNodes
    {
      // None when nothing is selected (the context holds null then): the providers tell a selection by its length.
      get { return _Context.SelectedNodes ?? new LanguageElement[0]; }
    }
    public Expression SelectedExpression
    {
      get { return _Context.SelectedExpression; }
    }
    public TextViewSelection Selection
    {
      get { return _Context.Selection; }
    }
    public SourceRange SelectionRange
    {
      get { return _Context.SelectionRange; }
    }
    public bool SelectionExists
    {
      get { return _Context.SelectionExists; }
    }
    public SourceRange TextViewRange
    {
      get { return _Context.TextViewRange; }
    }
    public bool InSingleFile
    {
      get { return _Context.InSingleFile; }
    }
    public TextViewCaret TextViewCaret
    {
      get { return _Context.Caret; }
    }
    /// <summary>
    /// The caret position, or the point the context was built for.
    /// </summary>
    public SourcePoint Caret
    {
      get { return _Context.CaretPoint; }
    }
  }

  /// <summary>
  /// Raised to find out whether a provider is available here; the handler sets Availability (or
  /// Available), and may change the captions and add sub menu items.
  /// </summary>
  public class CheckAvailabilityEventArgs : RefactoringEventArgs
  {
    private RefactoringAvailability _Availability = RefactoringAvailability.NotAvailable;
    private string _MenuCaption;
    private string _HintCaption;
    private string _HintText;
    private readonly List<SubMenuItem> _SubMenuItems = new List<SubMenuItem>();

    public CheckAvailabilityEventArgs(string menuCaption, string hintCaption, string hintText, SmartTagContext context)
      : base(context)
    {
      _MenuCaption = menuCaption;
      _HintCaption = hintCaption;
      _HintText = hintText;
    }

    public SubMenuItem AddSubMenuItem(string name)
    {
      return AddSubMenuItem(name, name, string.Empty);
    }
    public SubMenuItem AddSubMenuItem(string name, string caption)
    {
      return AddSubMenuItem(name, caption, string.Empty);
    }
    public SubMenuItem AddSubMenuItem(string name, string caption, string hintText)
    {
      SubMenuItem item = new SubMenuItem(name, caption, hintText);
      _SubMenuItems.Add(item);
      return item;
    }

    public SubMenuItem[] GetSubMenuItems()
    {
      return _SubMenuItems.ToArray();
    }

    public RefactoringAvailability Availability
    {
      get { return _Availability; }
      set { _Availability = value; }
    }
    public bool Available
    {
      get { return _Availability != RefactoringAvailability.NotAvailable; }
      set { _Availability = value ? RefactoringAvailability.Available : RefactoringAvailability.NotAvailable; }
    }
    public string MenuCaption
    {
      get { return _MenuCaption; }
      set { _MenuCaption = value; }
    }
    public string HintCaption
    {
      get { return _HintCaption; }
      set { _HintCaption = value; }
    }
    public string HintText
    {
      get { return _HintText; }
      set { _HintText = value; }
    }
  }

  /// <summary>
  /// Raised when a provider is applied, with the sub menu item the user picked (or null).
  /// </summary>
  public class ApplyRefactoringEventArgs : RefactoringEventArgs
  {
    private readonly SubMenuItem _SelectedSubMenuItem;

    public ApplyRefactoringEventArgs(SubMenuItem selectedSubMenuItem, SmartTagContext context)
      : base(context)
    {
      _SelectedSubMenuItem = selectedSubMenuItem;
    }

    public SubMenuItem SelectedSubMenuItem
    {
      get { return _SelectedSubMenuItem; }
    }
  }

  /// <summary>
  /// Base of the preview events: the bounds of the menu the provider is highlighted in.
  /// </summary>
  public class RefactoringPreviewEventArgs : RefactoringEventArgs
  {
    private readonly Rectangle _MenuRect;

    public RefactoringPreviewEventArgs(Rectangle menuRect, SmartTagContext context)
      : base(context)
    {
      _MenuRect = menuRect;
    }

    public Rectangle MenuRect
    {
      get { return _MenuRect; }
    }
  }

  /// <summary>
  /// Raised when a provider is highlighted in the menu; the handler adds the rectangles it paints
  /// and may set a legend and the hint's caption and text.
  /// </summary>
  public class PrepareRefactoringPreviewEventArgs : RefactoringPreviewEventArgs
  {
    private readonly SubMenuItem _SelectedSubMenuItem;
    private readonly List<Rectangle> _PreviewRectangles = new List<Rectangle>();
    private HintSurface _HintLegend;
    private string _HintCaption;
    private string _HintText;

    public PrepareRefactoringPreviewEventArgs(Rectangle menuRect, SubMenuItem selectedSubMenuItem, SmartTagContext context)
      : base(menuRect, context)
    {
      _SelectedSubMenuItem = selectedSubMenuItem;
    }

    public void AddPreviewRectangle(Rectangle rectangle)
    {
      _PreviewRectangles.Add(rectangle);
    }

    public SubMenuItem SelectedSubMenuItem
    {
      get { return _SelectedSubMenuItem; }
    }
    public Rectangle[] PreviewRectangles
    {
      get { return _PreviewRectangles.ToArray(); }
    }
    public HintSurface HintLegend
    {
      get { return _HintLegend; }
      set { _HintLegend = value; }
    }
    public string HintCaption
    {
      get { return _HintCaption; }
      set { _HintCaption = value; }
    }
    public string HintText
    {
      get { return _HintText; }
      set { _HintText = value; }
    }
  }

  /// <summary>
  /// Raised when a provider is no longer highlighted, so that its preview is cleaned up.
  /// </summary>
  public class HideRefactoringPreviewEventArgs : RefactoringPreviewEventArgs
  {
    public HideRefactoringPreviewEventArgs(Rectangle menuRect, SmartTagContext context)
      : base(menuRect, context)
    {
    }
  }

  /// <summary>
  /// Raised just before a provider's Apply.
  /// </summary>
  public class SetUpRefactoringEventArgs : EventArgs
  {
  }

  /// <summary>
  /// Raised just after a provider's Apply.
  /// </summary>
  public class TearDownRefactoringEventArgs : EventArgs
  {
  }

  /// <summary>
  /// Raised when a provider waiting on a picker is cancelled.
  /// </summary>
  public class RefactoringCancelledEventArgs : EventArgs
  {
  }

  /// <summary>
  /// Asks a provider for a string that names its state here, so that its usage history is kept
  /// apart for each state.
  /// </summary>
  public class GetAvailabilityContextStringEventArgs : EventArgs
  {
    private string _Context = string.Empty;

    public string Context
    {
      get { return _Context; }
      set { _Context = value; }
    }
  }
}
