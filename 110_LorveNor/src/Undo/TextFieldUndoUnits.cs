using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace LorveNor.Undo
{
  /// <summary>
  /// The making of a text field as a step on the undo stack: undoing it takes the field out of its
  /// document, redoing it puts the field back. Each tells the text field engine which of the two
  /// runs, so its undo and redo handlers tidy the fields after it.
  /// </summary>
  public class TextFieldCreateUnit : UndoUnit
  {
    readonly TextDocument _Document;
    readonly TextField _Field;
    readonly bool _IsRedo;

    public TextFieldCreateUnit(TextDocument document, TextField field)
      : this(document, field, false)
    {
    }

    TextFieldCreateUnit(TextDocument document, TextField field, bool isRedo)
    {
      _Document = document;
      _Field = field;
      _IsRedo = isRedo;
    }

    protected override void Execute()
    {
      if (_IsRedo)
      {
        TextFieldEnginePlugIn.ChangeUndoState(UndoState.Redoing);
        _Document.TextFields.Add(_Field);
      }
      else
      {
        TextFieldEnginePlugIn.ChangeUndoState(UndoState.Undoing);
        _Document.TextFields.Remove(_Field);
      }
    }

    protected override UndoUnit ReverseUnit()
    {
      return new TextFieldCreateUnit(_Document, _Field, !_IsRedo);
    }

    protected override string Description
    {
      get { return "Text Field"; }
    }
  }

  /// <summary>
  /// The setting of a document's text field target as a step on the undo stack: undoing it clears
  /// the target (the one it set), redoing it sets the target again.
  /// </summary>
  public class TextFieldTargetCreateUnit : UndoUnit
  {
    readonly TextDocument _Document;
    readonly TextFieldTarget _Target;
    readonly bool _IsRedo;

    public TextFieldTargetCreateUnit(TextDocument document, TextFieldTarget target)
      : this(document, target, false)
    {
    }

    protected TextFieldTargetCreateUnit(TextDocument document, TextFieldTarget target, bool isRedo)
    {
      _Document = document;
      _Target = target;
      _IsRedo = isRedo;
    }

    protected virtual TextFieldTarget GetTarget(TextDocument document)
    {
      return document.TextFieldTarget;
    }

    protected virtual void SetTarget(TextDocument document, TextFieldTarget target)
    {
      document.TextFieldTarget = target;
    }

    protected virtual UndoUnit CreateReverse(TextDocument document, TextFieldTarget target, bool isRedo)
    {
      return new TextFieldTargetCreateUnit(document, target, isRedo);
    }

    protected override void Execute()
    {
      if (_IsRedo)
      {
        TextFieldEnginePlugIn.ChangeUndoState(UndoState.Redoing);
        SetTarget(_Document, _Target);
      }
      else
      {
        TextFieldEnginePlugIn.ChangeUndoState(UndoState.Undoing);
        if (GetTarget(_Document) == _Target)
          SetTarget(_Document, null);
      }
    }

    protected override UndoUnit ReverseUnit()
    {
      return CreateReverse(_Document, _Target, !_IsRedo);
    }

    protected override string Description
    {
      get { return "Text Field Target"; }
    }
  }

  /// <summary>
  /// The same step for the document's final text field target.
  /// </summary>
  public class FinalTextFieldTargetCreateUnit : TextFieldTargetCreateUnit
  {
    public FinalTextFieldTargetCreateUnit(TextDocument document, TextFieldTarget target)
      : base(document, target, false)
    {
    }

    FinalTextFieldTargetCreateUnit(TextDocument document, TextFieldTarget target, bool isRedo)
      : base(document, target, isRedo)
    {
    }

    protected override TextFieldTarget GetTarget(TextDocument document)
    {
      return document.FinalTextFieldTarget;
    }

    protected override void SetTarget(TextDocument document, TextFieldTarget target)
    {
      document.FinalTextFieldTarget = target;
    }

    protected override UndoUnit CreateReverse(TextDocument document, TextFieldTarget target, bool isRedo)
    {
      return new FinalTextFieldTargetCreateUnit(document, target, isRedo);
    }
  }
}
