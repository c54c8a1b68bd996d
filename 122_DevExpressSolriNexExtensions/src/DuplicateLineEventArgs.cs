/*
 * Carries one line of source text to GetDuplicateLine handlers, which read Statement and write
 * back Result, Found, ActionHintText and Description. Statement is set only at construction, from
 * a selection, a line number or a given string.
 */
using DevExpress.SolriNex.Core;
using EnvDTE;

namespace DevExpress.SolriNex.Extensions {
  public class DuplicateLineEventArgs {
    public DuplicateLineEventArgs(DevExpress.SolriNex.Core.TextSelection textSelection) 
        : base() {
      // Both edit points start at the selection's top. One moves to the line start and the other
      // to the line end, so Statement is the whole line at the selection's top, however far the
      // selection spans.
      EnvDTE.EditPoint TopPoint = textSelection.TopPoint.CreateEditPoint();
      EnvDTE.EditPoint BottomPoint = textSelection.TopPoint.CreateEditPoint();
      TopPoint.StartOfLine();
      BottomPoint.EndOfLine();
      _Statement = TopPoint.GetText(BottomPoint);		
    }

    public DuplicateLineEventArgs(int line) : base() {
      DevExpress.SolriNex.Core.TextDocument textDocument = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
      // With no active text document, Statement stays null.
      if(textDocument != null)
        _Statement = textDocument.GetLine(line);
    }
    
    public DuplicateLineEventArgs(string statement)
      : base() {
      _Statement = statement;
    }

    #region Statement, readonly, string

    private string _Statement;

    public string Statement {
      get { return _Statement; }
    }
    #endregion
    #region Result, string
    private string _Result;

    public string Result {
      get { return _Result; }
      set { _Result = value; }
    }

    #endregion
    #region Found, bool
    private bool _Found;

    public bool Found {
      get { return _Found; }
      set { _Found = value; }
    }

    #endregion
    #region ActionHintText, string
    private string _ActionHintText;

    public string ActionHintText {
      get { return _ActionHintText; }
      set { _ActionHintText = value; }
    }

    #endregion
    #region Description, string
    private string _Description;

    public string Description {
      get { return _Description; }
      set { _Description = value; }
    }

    #endregion
  }
}
