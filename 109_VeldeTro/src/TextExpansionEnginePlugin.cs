/*
 * Registers itself as the text expansion engine and inserts templates at one or more points.
 * Insert counts its nesting and shares a helper, a position table and before/after events with any
 * nested Insert. It then expands the templates from last to first in document order. While it
 * goes, it shifts the ranges already recorded and returns them in the caller's order. ExpandText
 * reads each template token by token and runs each token at once, so commands such as
 * AlignNewLines or SetLeadingWhiteSpace change how the text after them is read. The text commands
 * set up in InitializeComponent keep positions for the caret, selection, formatting and namespace
 * references, and their AfterExpand handlers apply them.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace VeldeTro {
  public class TextExpansionEnginePlugin : StandardPlugIn, ITextExpansionEngine {
    public TextExpansionEnginePlugin() {
      InitializeComponent();
    }

    #region RaiseAfter/Before events...
#pragma warning disable 169
    /// <summary>
    /// Both argument objects are created on first use and then reused; values are set before each
    /// raise and cleared right after.
    /// </summary>
    private BeforeTextExpansionEventArgs _BeforeExpansionArgs;

    private AfterTextExpansionEventArgs _AfterExpansionArgs;
#pragma warning restore 169

    /// <summary>
    /// Pairs with OnBeforeTextExpansion: each before call adds one to _ExpansionCount and each
    /// after call takes one off, so only the outermost Insert raises the after event. For example,
    /// two nested inserts count 1, 2, then 1 (no event), then 0 (event raised).
    /// </summary>
    private void OnAfterTextExpansion(SourcePoint[] locations, string[] expansions, SourceRange[] ranges, TextExpansionHelper helper) {
      if(_AfterExpansionArgs == null) {
        _AfterExpansionArgs = new AfterTextExpansionEventArgs();
      }

      _ExpansionCount--;

      if(_ExpansionCount == 0) {
        _AfterExpansionArgs.SetValues(locations, expansions, helper, ranges);
        EventNexus.OnAfterTextExpansion(_AfterExpansionArgs);
        _AfterExpansionArgs.ClearValues();
      }
    }

    /// <summary>
    /// Raises the before event for every Insert, nested or not, and returns the Cancel flag a
    /// handler set; the count rises even on cancel, because Insert always reaches
    /// OnAfterTextExpansion in a finally.
    /// </summary>
    private bool OnBeforeTextExpansion(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper) {
      if(_BeforeExpansionArgs == null) {
        _BeforeExpansionArgs = new BeforeTextExpansionEventArgs();
      }

      _BeforeExpansionArgs.SetValues(locations, expansions, helper);
      _ExpansionCount++;
      EventNexus.OnBeforeTextExpansion(_BeforeExpansionArgs);
      bool bResult = _BeforeExpansionArgs.Cancel;
      _BeforeExpansionArgs.ClearValues();
      return bResult;
    }
    #endregion

    private void OnExecuteTextCommand(TextCommand command, TextExpansionHelper helper, string[] parameters) {
      command.OnExecute(new ExecuteTextCommandEventArgs(helper, parameters));
    }

    private string ExpandStringProviders(string expansion) {
      return SolriNex.Strings.Expand(expansion);
    }

    /// <summary>
    /// Reads one token starting at index and moves index past it; it returns null once index is out
    /// of range, which ends the loop in ExpandText. A token is a command between the begin and end
    /// markers, plain text up to the next command, or, while alignment is on, text ending in a
    /// newline.
    /// </summary>
    private TextCommand GetNextTextCommand(string expansion, ref int index, out string[] parameters) {
      parameters = null;
      if((index >= expansion.Length) || (index < 0)) {
        return null;
      }

      int iLast;
      if(expansion[index] == SolriNex.Constants.TextCommandBegin) {
        iLast = expansion.IndexOf(SolriNex.Constants.TextCommandEnd, index);
        if(iLast < 0) {
          // A begin marker with no end marker after it aborts the whole expansion.
          throw(new System.Exception(string.Format("SolriNex.Templates.GetNext(): Unterminated command found in {0}.", expansion)));
        }

        // The name is the trimmed text strictly between the markers; with markers at 10 and 20 it
        // is characters 11 to 19, and index becomes 21.
        string command = expansion.Substring((index + 1), ((iLast - index) - 1)).Trim();
        index = (iLast + 1);

        int parenIndex = command.IndexOf('(');
        string parameterList;
        // Parameters are split off only when the name holds '(' and ends with ')': Foo(a,b) gives
        // the list a,b and the name Foo; otherwise parameters stays null.
        if((parenIndex > -1) && (command.EndsWith(")"))) {
          parameterList = command.Substring((parenIndex + 1));
          parameterList = parameterList.Substring(0, (parameterList.Length - 1));
          command = command.Substring(0, parenIndex);
          parameters = SolriNex.StrUtil.ParseCSV(parameterList, true);
        }

				// A registered command is reused as is; otherwise the factory builds one if it
				// knows the name, and an unknown name becomes plain text produced by Format.
				TextCommand commandInstance = SolriNex.TextCommands[command];
				if(commandInstance == null) {
					if(!TextCommandFactory.Contains(command)) {
						var newCommand = SolriNex.TextCommands.Format(command);
						return new TextExpansionCommand(newCommand);
					}
	        else {
	          commandInstance = TextCommandFactory.CreateInstance(command);
	        }
				}

        return commandInstance;
      }

      // For plain text, iLast is the next command start or the string end, and newlineIndex is the
      // next newline or the string end.
      iLast = expansion.IndexOf(SolriNex.Constants.TextCommandBegin, index);
      if(iLast < 0) {
        iLast = expansion.Length;
      }

      int newlineIndex = expansion.IndexOf("\n", index);
      if(newlineIndex < 0) {
        newlineIndex = expansion.Length;
      }

      // With alignment on and a newline before the next command, the token ends just after the
      // newline. For "ab\ncd" from index 0 the token is "ab\n" and index becomes 3, so the next
      // line can be indented.
      if(newlineIndex < iLast) {
        if(_AlignLines) {
          string text = expansion.Substring(index, ((newlineIndex - index) + 1));
          index = (newlineIndex + 1);

          // With no leading white space set, new lines line up under the column where this
          // insertion started; any string SetLeadingWhiteSpace gave is used instead.
          if(_LeadingWhiteSpace == null) {
            return new NewLineAlignCommand(text, _Helper.StartColumn);
          } else {
            return new NewLineAlignCommand(text, _LeadingWhiteSpace);
          }
        }
      }

      // Otherwise the token runs up to the next command start or the end, and any newlines in it
      // are kept as is.
      string t = expansion.Substring(index, (iLast - index));
      index = iLast;
      return new TextExpansionCommand(t);
    }

    /// <summary>
    /// Helper of the innermost running Insert; the helpers of outer calls wait on _HelperStack
    /// until DisposeHelper restores them.
    /// </summary>
    private TextExpansionHelper _Helper;
    private System.Collections.Stack _HelperStack;

    private void CreateHelper(TextView view, TextDocument document) {
      if(document == null) {
        throw(new ArgumentNullException("document"));
      }
      if(view == null) {
        throw(new ArgumentNullException("view"));
      }

      // The helper works on one document through one view, so both must match.
      if(view.TextDocument != document) {
        throw(new ArgumentException("view.TextDocument must be the same as document", "view"));
      }

      // A nested Insert saves the outer helper so that it comes back when the inner one is
      // disposed.
      if(_Helper != null) {
        if(_HelperStack == null) {
          _HelperStack = new System.Collections.Stack();
        }

        _HelperStack.Push(_Helper);
      }

      // All nested helpers share one position table, so positions that an outer expansion stored
      // stay visible to inner ones.
      if(_Positions == null) {
        _Positions = new System.Collections.Hashtable();
      }

      _Helper = new TextExpansionHelper(view, document, _Positions);
    }

    /// <summary>
    /// Undoes CreateHelper: disposes the current helper, pops the outer one, and drops the stack
    /// once it is empty.
    /// </summary>
    private void DisposeHelper() {
      if(_Helper == null) {
        throw(new InvalidOperationException("Cannot dispose TextExpansionHelper because there hasn't been one created."));
      }

      _Helper.Dispose();
      _Helper = null;

      if(_HelperStack != null) {
        _Helper = (TextExpansionHelper)_HelperStack.Pop();

        if(_HelperStack.Count == 0) {
          _HelperStack = null;
        }
      }

      // Only when the outermost helper is gone are the stored edit points disposed and the table
      // discarded, so the next outermost Insert starts with an empty table.
      if(_Helper == null) {
        System.Collections.IEnumerator e = _Positions.Values.GetEnumerator();
        while(e.MoveNext()) {
          EditPoint point = (EditPoint)e.Current;
          point.Dispose();
        }
        _Positions.Clear();
        _Positions = null;
      }
    }

    /// <summary>
    /// Resolves string providers first, then reads and runs tokens in turn until none is left.
    /// Commands write through the helper, so the returned string is the provider-expanded input,
    /// not the inserted text.
    /// </summary>
    private string ExpandText(string expansion, TextExpansionHelper helper) {
      expansion = ExpandStringProviders(expansion);
      TextCommand command;

      int index = 0;
      do {
        string[] args;
        command = GetNextTextCommand(expansion, ref index, out args);

        // With a null command the loop test fails, so this ends the loop.
        if(command == null)
          continue;

        OnExecuteTextCommand(command, helper, args);

      } while(command != null);

      return expansion;
    }

    private System.Collections.Hashtable _Positions;

    #region ITextExpansionEngine
    /// <summary>
    /// Wraps the arguments in one-element arrays; returns SourceRange.Empty when the call inserts
    /// nothing (no document, no active view, or a cancel).
    /// </summary>
    public SourceRange Insert(TextDocument textDoc, SourcePoint insertionPos, string expansion, bool allowCancel, bool format) {
      SourceRange[] ranges = Insert(textDoc, new SourcePoint[] { insertionPos }, new string[] { expansion }, allowCancel, format);
      if(ranges == null || ranges.Length == 0)
        return SourceRange.Empty;
      return ranges[0];
    }

    /// <summary>
    /// Returns, in the caller's order, the range each expansion occupies once all of them are in.
    /// </summary>
    public SourceRange[] Insert(TextDocument document, SourcePoint[] insertionPoints, string[] expansions, bool allowCancel, bool format) {
      if(insertionPoints == null) {
        throw new ArgumentNullException("insertionPoints");
      }
      if(insertionPoints.Length == 0) {
        throw new ArgumentException("insertionPoints cannot be empty.", "insertionPoints");
      }
      if(expansions == null) {
        throw new ArgumentNullException("expansions");
      }
      if(expansions.Length == 0) {
        throw new ArgumentException("expansions cannot be empty.", "expansions");
      }
      if(insertionPoints.Length != expansions.Length) {
        throw new InvalidOperationException("insertionPoints and expansions must have the same length.");
      }

      // BeginExpansion comes before any early return and EndExpansion sits in the outer finally,
      // so the nesting count stays balanced.
      BeginExpansion();
      try {
        SourceRange[] retVal = new SourceRange[] { };
        // Without a document or active view, the helper and both events are skipped and an empty
        // array is returned.
        if(document == null)
          return retVal;

        TextView currentView = document.ActiveView;
        if(currentView == null)
          return retVal;

        CreateHelper(currentView, document);
        try {
          bool canceled = false;
          try {
            // The before event is raised even when allowCancel is false; its Cancel flag is then
            // ignored.
            canceled = OnBeforeTextExpansion(insertionPoints, expansions, _Helper);
            if(allowCancel) {
              if(canceled) {
                return retVal;
              }
            }

            int expansionsLength = expansions.Length;
            // SortedList orders the points by position and throws on a duplicate key, so every
            // insertion point must be distinct; sortedArray maps each sorted slot back to the
            // caller's index.
            System.Collections.SortedList sortedIndices = new System.Collections.SortedList();
            for(int i = 0; i < insertionPoints.Length; ++i) {
              sortedIndices.Add(insertionPoints[i], i);
            }

            EditPoint[] points = new EditPoint[expansionsLength];
            int[] sortedArray = new int[expansionsLength];
            SourcePoint[] arrayKeys = new SourcePoint[expansionsLength];
            sortedIndices.Keys.CopyTo(arrayKeys, 0);
            for(int i = 0; i < arrayKeys.Length; ++i) {
              // Each non-empty point gets an edit point so its position can be read back after
              // other expansions have changed the document; empty points get none.
              if(!arrayKeys[i].IsEmpty) {
                points[i] = SolriNex.EditPoints.New(_Helper.TextDocument, arrayKeys[i]);
              }
              sortedArray[i] = (int)sortedIndices[arrayKeys[i]];
            }

            try {
              retVal = new SourceRange[expansionsLength];
              // Going from last to first means text added at a later point does not shift the
              // earlier points still waiting.
              for(int i = expansionsLength - 1; i >= 0; i--) {
                SourcePoint insertionPoint;
                if(points[i] != null) {
                  insertionPoint = points[i].ToSourcePoint();
                } else { 
                  insertionPoint = arrayKeys[i];
                }
                int originalIndex = sortedArray[i];

                // An empty point expands wherever the helper's insertion point currently stands.
                if(insertionPoint == SourcePoint.Empty) {
                  insertionPoint = _Helper.InsertionPoint.ToSourcePoint();
                } else {
                  _Helper.InsertionPoint.Move(insertionPoint);
                }
                // NewLineAlignCommand tokens read _Helper.StartColumn, so the column is recorded
                // after the move to this point.
                _Helper.SetStartColumn();
                ExpandText(expansions[originalIndex], _Helper);

                // The range ends wherever the helper's insertion point finished, which commands
                // such as GotoInsertionPoint or EndFormat may have moved.
                SourceRange range = new SourceRange(insertionPoint, _Helper.InsertionPoint.ToSourcePoint());
                // Shifts the ranges already stored for later points by what was just inserted:
                // lines move down by Height - 1, and a range starting on this range's end line
                // also moves right. For example, inserting "ab" at offsets 4 to 6 before a
                // one-line range at offsets 10 to 12 on that line moves it to 12 to 14.
                for(int j = i + 1; j < expansionsLength; j++) {
                  int jj = sortedArray[j];
                  SourceRange origbar = retVal[jj];
                  int deltaLine = range.Height - 1;
                  int deltaOffset = 0;
                  int endOffset = 0;
                  if(range.End.Line == origbar.Start.Line) {
                    if(range.Height == 1) {
                      deltaOffset = (range.End.Offset - range.Start.Offset);
                    } else {
                      deltaOffset = range.End.Offset;
                    }
                    if(origbar.Height == 1) {
                      endOffset = deltaOffset;
                    }
                  }
                  retVal[jj] = new SourceRange(
                    origbar.Start.Line + deltaLine, origbar.Start.Offset + deltaOffset,
                    origbar.End.Line + deltaLine, origbar.End.Offset + endOffset);
                }

                // Stored under the caller's index, not the sorted one.
                retVal[originalIndex] = range;
              }
              // Formatting also runs from last to first, and each range is replaced by the range
              // Format reports.
              if(format) {
                for(int i = expansionsLength - 1; i >= 0; i--) {
                  int originalIndex = sortedArray[i];

                  SourceRange newRange;
                  document.Format(retVal[originalIndex], true, out newRange);

                  retVal[originalIndex] = newRange;
                }
              }
            }
            finally {
              // release all insertion points
              for(int i = 0; i < points.Length; ++i) {
                // Edit points are released even if an expansion threw.
                if(points[i] != null) {
                  points[i].Dispose();
                }
              }
            }
          }
          finally {
            // Sits in a finally so that the count OnBeforeTextExpansion raised always drops again;
            // after a cancel, retVal is still the empty array.
            OnAfterTextExpansion(insertionPoints, expansions, retVal, _Helper);
          }
          return retVal;
        }
        finally {
          // Runs after the after event, whose handlers are given _Helper and read its stored
          // positions.
          DisposeHelper();
        }
      }
      finally {
        EndExpansion();
      }
    }

    /// <summary>
    /// Counted so that callers can wrap several Insert calls. Each call turns alignment on and
    /// clears leading white space; only the first call locks deletion of linked identifiers and
    /// raises the started event.
    /// </summary>
    public void BeginExpansion() {
      _AlignLines = true;
      _LeadingWhiteSpace = null;
      _InsertCount++;
      if(_InsertCount == 1) {
        SolriNex.LinkedIdentifiers.LockDelete();

        EventNexus.OnTextExpansionsStarted();
      }
    }

    /// <summary>
    /// The last call (count back to 0) resets _ExpansionCount, unlocks deletion, refreshes linked
    /// identifiers and clears the stored insertion points of the document active at that moment,
    /// then raises the finished event.
    /// </summary>
    private void CleanUpExpansion() {
      _AlignLines = true;
      _LeadingWhiteSpace = null;

      _InsertCount--;
      if(_InsertCount == 0) {
        _ExpansionCount = 0;

        SolriNex.LinkedIdentifiers.UnlockDelete();

        TextDocument document = SolriNex.Documents.ActiveTextDocument;
        if(document != null) {
          SolriNex.LinkedIdentifiers.Invalidate(document);
          document.ClearInsertionPoints();
        }

        // Send "after" events
        EventNexus.OnTextExpansionsFinished();
      }
    }

    /// <summary>
    /// Does the same cleanup as EndExpansion; it removes none of the inserted text.
    /// </summary>
    public void CancelExpansion() {
      CleanUpExpansion();
    }

    public void EndExpansion() {
      CleanUpExpansion();
    }

    /// <summary>
    /// True from the first BeginExpansion until the matching last End or Cancel.
    /// </summary>
    public bool IsExpanding {
      get {
        return _InsertCount > 0;
      }
    }

    /// <summary>
    /// Null outside Insert; while Inserts are nested, it is the innermost helper.
    /// </summary>
    public TextExpansionHelper CurrentHelper {
      get {
        return _Helper;
      }
    }
    #endregion

    #region TextCommands...
    TextCommand txtAlignNewLines;
    TextCommand txtSetLeadingWhiteSpace;
    TextCommand txtCaret;
    TextCommand txtCursor;
    TextCommand txtBlockAnchor;
    TextCommand txtMarker;
    TextCommand txtBeginFormat;
    TextCommand txtEndFormat;
    TextCommand txtStoreInsertionPoint;
    TextCommand txtGotoInsertionPoint;
    TextCommand txtGotoCutPoint;
    TextCommand txtAddNamespace;
    private IContainer components;
    #endregion

    #region Plug-in Initialization...
    /// <summary>
    /// Registering with the host makes this object the engine that expansion requests go to.
    /// </summary>
    public override void InitializePlugIn() {
      base.InitializePlugIn();
      SolriNex.Interfaces.RegisterExpansionEngine(this);
    }

    /// <summary>
    /// Unregistering comes before base cleanup.
    /// </summary>
    public override void FinalizePlugIn() {
      SolriNex.Interfaces.UnregisterExpansionEngine();
      base.FinalizePlugIn();
    }

    /// <summary>
    /// Builds every text command and wires it to its handlers; Cursor shares Caret's handlers but
    /// is hidden. The last six come from NewCommand, which needs components to exist first.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      Parameter parameter1 = new Parameter(new BooleanParameterType());
      Parameter parameter2 = new Parameter(new StringParameterType());
      this.txtAlignNewLines = new TextCommand(this.components);
      this.txtSetLeadingWhiteSpace = new TextCommand(this.components);
      this.txtCaret = new TextCommand(this.components);
      this.txtCursor = new TextCommand(this.components);
      this.txtBlockAnchor = new TextCommand(this.components);
      this.txtMarker = new TextCommand(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.txtAlignNewLines)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtSetLeadingWhiteSpace)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCaret)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCursor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtBlockAnchor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtMarker)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

      // 
      // txtAlignNewLines
      // 
      this.txtAlignNewLines.CommandName = "AlignNewLines";
      this.txtAlignNewLines.Description = "Enables or disables new line alignment. If line aligning is disabled, the templa" +
          "te expanding will be inserted as is without any additional characters.";
      parameter1.DefaultValue = (bool)true;
      parameter1.Description = "Set this to true to disable line alignments when expanding a template.";
      parameter1.Name = "flag";
      parameter1.Optional = false;
      this.txtAlignNewLines.Parameters.Add(parameter1);
      this.txtAlignNewLines.Execute += new ExecuteEventHandler(this.txtAlignNewLines_Execute);

      // 
      // txtSetLeadingWhiteSpace
      // 
      this.txtSetLeadingWhiteSpace.CommandName = "SetLeadingWhiteSpace";
      this.txtSetLeadingWhiteSpace.Description = "This text command sets leading white space for the rest of\r\nthe expansion.";
      parameter2.DefaultValue = "";
      parameter2.Description = "The string that will be added to each line of the expansion.";
      parameter2.Name = "space";
      parameter2.Optional = false;
      this.txtSetLeadingWhiteSpace.Parameters.Add(parameter2);
      this.txtSetLeadingWhiteSpace.Execute += new ExecuteEventHandler(this.txtSetLeadingWhiteSpace_Execute);

      // 
      // txtCaret, txtCursor (its older name)
      // 
      this.txtCaret.CommandName = "Caret";
      this.txtCaret.Description = "Places the caret here once the expansion is done (with a BlockAnchor, the text between them is selected).";
      this.txtCaret.Execute += new ExecuteEventHandler(this.txtCaret_Execute);
      this.txtCaret.AfterExpand += new AfterTextExpansionEventHandler(this.txtCaret_AfterExpand);
      this.txtCursor.CommandName = "Cursor";
      this.txtCursor.Visible = false;
      this.txtCursor.Execute += new ExecuteEventHandler(this.txtCaret_Execute);
      this.txtCursor.AfterExpand += new AfterTextExpansionEventHandler(this.txtCaret_AfterExpand);

      // 
      // txtBlockAnchor
      // 
      this.txtBlockAnchor.CommandName = "BlockAnchor";
      this.txtBlockAnchor.Description = "The other end of the selection that the Caret ends once the expansion is done.";
      this.txtBlockAnchor.Execute += new ExecuteEventHandler(this.txtBlockAnchor_Execute);

      // 
      // txtMarker
      // 
      this.txtMarker.CommandName = "Marker";
      this.txtMarker.Description = "Drops a marker here.";
      this.txtMarker.Execute += new ExecuteEventHandler(this.txtMarker_Execute);

      // 
      // Misc. initialization
      //
      ((System.ComponentModel.ISupportInitialize)(this.txtAlignNewLines)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtSetLeadingWhiteSpace)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCaret)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCursor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtBlockAnchor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtMarker)).EndInit();
      this.txtBeginFormat = NewCommand("BeginFormat", "Where the text that EndFormat formats starts.", this.txtBeginFormat_Execute);
      this.txtEndFormat = NewCommand("EndFormat", "Formats the text expanded since BeginFormat.", this.txtEndFormat_Execute);
      this.txtStoreInsertionPoint = NewCommand("StoreInsertionPoint", "Keeps the place here (under the name given) for GotoInsertionPoint.", this.txtStoreInsertionPoint_Execute);
      this.txtGotoInsertionPoint = NewCommand("GotoInsertionPoint", "Goes on expanding at the insertion point kept under the name given; without a name, at the one StoreInsertionPoint kept or else the one the target picker chose.", this.txtGotoInsertionPoint_Execute);
      this.txtGotoCutPoint = NewCommand("GotoCutPoint", "Goes on expanding where the text on the clipboard was cut from this document.", this.txtGotoCutPoint_Execute);
      this.txtAddNamespace = NewCommand("AddNamespace", "Declares a reference to the namespace in the file once the expansion is done.", this.txtAddNamespace_Execute);
      this.txtAddNamespace.AfterExpand += new AfterTextExpansionEventHandler(this.txtAddNamespace_AfterExpand);
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    #region txtAlignNewLines_Execute()...
    /// <summary>
    /// Only a case-insensitive "true" turns alignment on; any other value, such as "false" or "1",
    /// turns it off, and no parameter leaves it unchanged. It affects the tokens read after this
    /// command and is reset to on at the start and end of an expansion.
    /// </summary>
    private void txtAlignNewLines_Execute(ExecuteTextCommandEventArgs ea) {
      if(ea.Parameters.Length == 0)
        return;

      if(String.Compare(ea.Parameters[0], "true", true) == 0) {
        _AlignLines = true;
        return;
      }

      _AlignLines = false;
    }
    #endregion

    #region txtSetLeadingWhiteSpace_Execute()...
    /// <summary>
    /// Any string given, even an empty one, replaces column alignment for the lines read after this
    /// command, until the expansion is cleaned up.
    /// </summary>
    private void txtSetLeadingWhiteSpace_Execute(ExecuteTextCommandEventArgs ea) {
      if(ea.Parameters.Length == 0)
        return;
      _LeadingWhiteSpace = ea.Parameters[0];
    }
    #endregion

    #region txtCaret, txtBlockAnchor, txtMarker...
    /// <summary>
    /// Keys in the position table that nested helpers share, so Execute and AfterExpand handlers
    /// find the same entries.
    /// </summary>
    const string STR_Caret = "Caret";
    const string STR_BlockAnchor = "BlockAnchor";

    private void txtCaret_Execute(ExecuteTextCommandEventArgs ea) {
      ea.StorePosition(STR_Caret, true);
    }

    private void txtBlockAnchor_Execute(ExecuteTextCommandEventArgs ea) {
      ea.StorePosition(STR_BlockAnchor, true);
    }

    /// <summary>
    /// Runs after the expansion: with no Caret position nothing happens, with Caret alone the caret
    /// moves there, and with a BlockAnchor as well the text from anchor to caret is selected.
    /// </summary>
    private void txtCaret_AfterExpand(AfterTextExpansionEventArgs ea) {
      EditPoint caret = ea.GetPosition(STR_Caret);
      if(caret == null)
        return;
      EditPoint anchor = ea.GetPosition(STR_BlockAnchor);
      if(anchor == null)
        ea.TextView.Caret.MoveTo(caret.ToSourcePoint());
      else
        ea.TextView.Selection.Set(anchor.ToSourcePoint(), caret.ToSourcePoint());
    }

    /// <summary>
    /// The marker goes at the insertion point as it stands at this place in the template.
    /// </summary>
    private void txtMarker_Execute(ExecuteTextCommandEventArgs ea) {
      SolriNex.Markers.Drop(ea.TextDocument, ea.InsertionPoint.ToSourcePoint());
    }
    #endregion

    #region txtBeginFormat, txtEndFormat, txtStoreInsertionPoint, txtGotoInsertionPoint, txtGotoCutPoint, txtAddNamespace...
    const string STR_BeginFormat = "BeginFormat";

    /// <summary>
    /// Attached to components like the commands above, so it lives as long as the plug-in.
    /// </summary>
    private TextCommand NewCommand(string name, string description, ExecuteEventHandler execute) {
      TextCommand command = new TextCommand(this.components);
      command.CommandName = name;
      command.Description = description;
      command.Execute += execute;
      ((System.ComponentModel.ISupportInitialize)(command)).EndInit();
      return command;
    }

    private void txtBeginFormat_Execute(ExecuteTextCommandEventArgs ea) {
      ea.StorePosition(STR_BeginFormat);
    }

    /// <summary>
    /// Formats from the BeginFormat position to the current point and then forgets that position,
    /// so a later pair starts fresh; without a BeginFormat nothing happens. The insertion point
    /// moves to the formatted end, because formatting can change the length of the text.
    /// </summary>
    private void txtEndFormat_Execute(ExecuteTextCommandEventArgs ea) {
      EditPoint start = ea.GetPosition(STR_BeginFormat);
      if(start == null)
        return;
      SourceRange formatted;
      ea.TextDocument.Format(new SourceRange(start.ToSourcePoint(), ea.InsertionPoint.ToSourcePoint()), true, out formatted);
      ea.RemovePosition(STR_BeginFormat);
      if(!formatted.IsEmpty)
        ea.InsertionPoint.Move(formatted.End);
    }

    /// <summary>
    /// Unnamed calls store under String.Empty; stored points live on the document until the
    /// outermost expansion ends.
    /// </summary>
    private void txtStoreInsertionPoint_Execute(ExecuteTextCommandEventArgs ea) {
      string name = ea.Parameters.Length > 0 ? ea.Parameters[0] : String.Empty;
      ea.TextDocument.StoreInsertionPoint(name, ea.InsertionPoint.ToSourcePoint());
    }

    /// <summary>
    /// A stored point comes first; failing that, only an unnamed call falls back to the point the
    /// refactoring picker chose, and a named miss leaves the insertion point in place.
    /// </summary>
    private void txtGotoInsertionPoint_Execute(ExecuteTextCommandEventArgs ea) {
      string name = ea.Parameters.Length > 0 ? ea.Parameters[0] : String.Empty;
      EditPoint stored = ea.TextDocument.GetInsertionPoint(name);
      if(stored != null) {
        ea.InsertionPoint.Move(stored.ToSourcePoint());
        return;
      }
      EnvDTE.EditPoint picked = SolriNex.Refactoring.GetInsertionPoint();
      if(name.Length == 0 && picked != null)
        ea.InsertionPoint.Move(new SourcePoint((EnvDTE.TextPoint)picked));
    }

    /// <summary>
    /// Moves only when the last clipboard entry is a cut from this same document with an anchor;
    /// otherwise expansion goes on in place.
    /// </summary>
    private void txtGotoCutPoint_Execute(ExecuteTextCommandEventArgs ea) {
      ClipboardEntry entry = SolriNex.Clipboard.LastEntry;
      if(entry != null && entry.Operation == ClipboardOperation.Cut && entry.Document == ea.TextDocument && entry.HasAnchor)
        ea.InsertionPoint.Move(entry.Anchor);
    }

    /// <summary>
    /// Collects names while the expansion runs, skipping duplicates and empty names, until
    /// AfterExpand declares them.
    /// </summary>
    private System.Collections.Specialized.StringCollection _Namespaces = new System.Collections.Specialized.StringCollection();

    private void txtAddNamespace_Execute(ExecuteTextCommandEventArgs ea) {
      if(ea.Parameters.Length > 0 && ea.Parameters[0].Length > 0 && !_Namespaces.Contains(ea.Parameters[0]))
        _Namespaces.Add(ea.Parameters[0]);
    }

    // The references are declared once the text is in, as declaring one moves the lines below it.
    private void txtAddNamespace_AfterExpand(AfterTextExpansionEventArgs ea) {
      foreach(string name in _Namespaces)
        SolriNex.Source.DeclareNamespaceReference(name);
      // Cleared so that names do not carry into the next expansion.
      _Namespaces.Clear();
    }
    #endregion

    /// <summary>
    /// _InsertCount counts BeginExpansion nesting and _ExpansionCount counts before/after pairs;
    /// both return to zero when the last expansion ends, and a null _LeadingWhiteSpace means align
    /// to the start column.
    /// </summary>
    private bool _AlignLines;
    private int _InsertCount;
    private int _ExpansionCount;
    private string _LeadingWhiteSpace;
  }
}
