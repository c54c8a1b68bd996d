/*
 * Keeps edit points (tracked positions in text documents) in step with text edits and hands out
 * new ones. Once initialized, it listens to the event nexus. Preliminary and final commit events
 * bracket a commit by setting and clearing _CommitFlags and _Range. Post-change events move, reset
 * or dispose the affected points and then refresh their coordinates. Buffer-changing and
 * buffer-changed events around a replacement store and then restore points that opted into
 * storing. Points are created through the EditPointManager held here, so New and CreateEditPoint
 * need the service to be between InitializeService and FinalizeService.
 */
using System;
using System.Collections;
using System.ComponentModel;

using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.TextBuffers;

using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.StructuralParser;

using SourceRange = DevExpress.SolriNex.StructuralParser.SourceRange;

namespace DevExpress.SolriNex.Core
{
  public class EditPointServices : Service
  {
    /// <summary>
    /// Creates every edit point handed out by New and CreateEditPoint; it is built in
    /// InitializeService and disposed and nulled in FinalizeService.
    /// </summary>
    private EditPointManager _Manager;
    /// <summary>
    /// Flags and range of the commit in progress, copied from the preliminary commit event and
    /// reset to None and Empty by the final one. ehPostTextChanged reads a non-empty _Range as
    /// being inside a commit.
    /// </summary>
    private TextCommitFlags _CommitFlags;
    private SourceRange _Range;

    protected internal override void InitializeService(InitializeCause cause)
    {
      _Manager = new EditPointManager();

      // Five handlers are attached here, and FinalizeService removes the same five. A freshly
      // built delegate removes the earlier one because delegates compare equal by target and
      // method.
      EventNexus.PreliminaryTextChangeCommit +=
        new TextChangeCommitEventHandler(ehPreliminaryTextChangeCommit);

      EventNexus.PostTextChanged +=
        new TextChangedEventHandler(ehPostTextChanged);

      EventNexus.FinalTextChangeCommit +=
        new TextChangeCommitEventHandler(ehFinalTextChangeCommit);

      EventNexus.TextBufferChanging +=
        new TextBufferChangingEventHandler(ehTextBufferChanging);

      EventNexus.TextBufferChanged +=
        new TextBufferChangedEventHandler(ehTextBufferChanged);
    }

    protected internal override void FinalizeService(FinalizeCause cause)
    {
      EventNexus.PreliminaryTextChangeCommit -=
        new TextChangeCommitEventHandler(ehPreliminaryTextChangeCommit);

      EventNexus.PostTextChanged -=
        new TextChangedEventHandler(ehPostTextChanged);

      EventNexus.FinalTextChangeCommit -=
        new TextChangeCommitEventHandler(ehFinalTextChangeCommit);

      EventNexus.TextBufferChanging -=
        new TextBufferChangingEventHandler(ehTextBufferChanging);

      EventNexus.TextBufferChanged -=
        new TextBufferChangedEventHandler(ehTextBufferChanged);

      // The field is nulled after disposal, so a New call after finalization throws instead of
      // reaching a disposed manager.
      _Manager.Dispose();
      _Manager = null;
    }

    protected internal override string Name
    {
      get { return "EditPoints"; }
    }

    /// <summary>
    /// Ends the commit window. After this, post-change handling uses the TextDeleted and
    /// TextInserted paths again, unless the documents are formatting.
    /// </summary>
    private void ehFinalTextChangeCommit(TextChangeCommitEventArgs e)
    {
      _CommitFlags = TextCommitFlags.None;
      _Range = SourceRange.Empty;
    }

    /// <summary>
    /// Opens the commit window. While _Range is non-empty, ehPostTextChanged moves points instead
    /// of disposing or resetting them.
    /// </summary>
    private void ehPreliminaryTextChangeCommit(TextChangeCommitEventArgs e)
    {
      _CommitFlags = e.Flags;
      _Range = e.Range;
    }

    /// <summary>
    /// Reacts to each text change in three steps: it picks the candidate points, applies a move,
    /// dispose or reset rule by change type, and then refreshes the coordinates of the points still
    /// alive.
    /// </summary>
    private void ehPostTextChanged(TextChangedEventArgs e)
    {
      if (e.TextDocument == null)
      {
        Log.SendStackTrace(ImageType.Error, "Edit Point Monitor: TextChangedEventArgs.TextDocumnet is null.");
        return;
      }

      EditPoint[] listeners;
      int line = -1;

      if ((e.ChangeType == TextChangeType.Insertion)
           && (e.Insertion.Height == 1))
        line = e.Insertion.Top.Line;
      else if ((e.ChangeType == TextChangeType.Deletion)
                && (e.Deletion.Height == 1))
        line = e.Deletion.Top.Line;
      else if ((e.ChangeType == TextChangeType.Replacement)
                && (e.Deletion.Height == 1)
                && (e.Insertion.Height == 1))
        line = e.Deletion.Top.Line;

      if (line >= 0)
        listeners = e.TextDocument.GetRecentEditPoints(line);
      else
        listeners = e.TextDocument.GetAllEditPoints();

      if (listeners.Length == 0)
        return;

      switch (e.ChangeType)
      {
        case TextChangeType.Deletion:
          // Inside a commit or while formatting, deletions never dispose points. A point sitting
          // exactly at the deletion end slides back to its start; for example, deleting
          // (4,2)-(4,8) moves a point at (4,8) to (4,2). Points strictly inside the range are left
          // alone.
          if ((_Range != SourceRange.Empty)
               || (SolriNex.Documents.Formatting))
            for (int i = 0; i < listeners.Length; i++)
            {
              EditPoint point = listeners[i];
              if (point == null)
                continue;
              if (point.ToRecentSourcePoint() != e.Deletion.End)
                continue;
              point.Move(e.Deletion.Start);
            }
          else
            TextDeleted(listeners, e);
          break;
        case TextChangeType.Replacement:
          // Replacements always go through TextDeleted, whatever the commit or formatting state,
          // and there a restored storing point is spared once.
          TextDeleted(listeners, e);
          break;
        case TextChangeType.Insertion:
          if ((_Range != SourceRange.Empty)
              || (SolriNex.Documents.Formatting))
          {
            // Only a point exactly at the insertion start is affected. It moves past the new text
            // when it is pushable or when the inserted text is whitespace only. So inserting a
            // line break plus spaces carries even a non-pushable point forward, while inserting
            // "x" leaves a non-pushable point where it was.
            string text = e.TextDocument.GetText(e.Insertion);
            bool blankLine = text.Trim().Length == 0;
            for (int i = 0; i < listeners.Length; i++)
            {
              EditPoint point = listeners[i];
              if (point == null)
                continue;
              if (point.ToRecentSourcePoint() != e.Insertion.Start)
                continue;
              if (blankLine || point.IsPushable)
                point.Move(e.Insertion.End);
            }
          }
          else
            TextInserted(listeners, e);
          break;
      }
      // This runs after every branch, including for points moved above. Points already disposed,
      // such as ones TextDeleted just disposed, are skipped.
      for (int i = 0; i < listeners.Length; i++)
      {
        EditPoint point = listeners[i];
        if (point == null || point.IsDisposed)
          continue;
        point.UpdateCoordinates();
      }
    }

    /// <summary>
    /// Before a replacement, stores the storing points that lie in the range about to be deleted,
    /// looked up by their current coordinates.
    /// </summary>
    private void ehTextBufferChanging(TextBufferChangingEventArgs ea)
    {
      if (ea.TextChangeType != TextChangeType.Replacement)
        return;

      SaveEditPoints(ea.TextBuffer, ea.DeletionRange);
    }

    /// <summary>
    /// After a replacement, restores the storing points found in the same deletion range, looked up
    /// by their recent coordinates.
    /// </summary>
    private void ehTextBufferChanged(TextBufferChangedEventArgs ea)
    {
      if (ea.TextChangeType != TextChangeType.Replacement)
        return;

      RestoreEditPoints(ea.TextBuffer, ea.DeletionRange);
    }

    private void FinalTextChange(TextChangedEventArgs e)
    {
    }

    private void PreliminaryTextChange(TextChangedEventArgs e)
    {
    }

    /// <summary>
    /// Used outside a commit and for replacements: deletable points inside the deleted range are
    /// disposed. A storing point already marked restored only has that mark cleared, so it survives
    /// this one deletion. A point that is neither storing-and-restored nor deletable is left
    /// untouched.
    /// </summary>
    private void TextDeleted(EditPoint[] points, TextChangedEventArgs e)
    {
      // One-character deletion ... have to account for backspace which doesn't need special treatment
      if ((e.Deletion.Start.Line == e.Deletion.End.Line) && (e.Deletion.End.Offset - e.Deletion.Start.Offset == 1))
        return;
      for (int i = 0; i < points.Length; i++)
      {
        EditPoint point = points[i];

        if (object.ReferenceEquals(point, null))
          continue;

        // The containment test uses the point's recent line and offset.
        if ((point.UseStoring) && (point.IsRestored))
          point.IsRestored = false;
        else if (point.IsDeletable)
          if (e.Deletion.Contains(point.RecentLine, point.RecentOffset))
            point.Dispose();
      }
    }

    /// <summary>
    /// Outside a commit, pushable points exactly at the insertion start have their coordinates
    /// reset to the insertion end. Non-pushable points keep their coordinates.
    /// </summary>
    private void TextInserted(EditPoint[] points, TextChangedEventArgs e)
    {
      for (int i = 0; i < points.Length; i++)
      {
        EditPoint point = points[i];
        if (point == null)
          continue;
        if (!point.IsPushable)
          continue;
        if (point.ToRecentSourcePoint() != e.Insertion.Start)
          continue;
        point.ResetCoordinates(e.Insertion.End);
      }
    }

    /// <summary>
    /// Returns the points in range that have UseStoring set. It returns null when the document is
    /// null, the range is empty or no point is found. An empty array can still come back when none
    /// of the found points stores. useCurrentPoints selects current coordinates (used by save) or
    /// recent ones (used by restore).
    /// </summary>
    private EditPoint[] GetStoringEditPoints(TextDocument document, SourceRange range, bool useCurrentPoints)
    {
      if ((document == null) || (range.IsEmpty))
        return null;

      EditPoint[] points = null;

      if (useCurrentPoints)
        points = document.GetCurrentEditPoints(range);
      else
        points = document.GetRecentEditPoints(range);

      if ((points == null) || (points.Length == 0))
        return null;

      ArrayList al = new ArrayList();

      for (int i = 0; i < points.Length; i++)
        if (points[i].UseStoring)
          al.Add(points[i]);

      return (EditPoint[])al.ToArray(typeof(EditPoint));
    }

    /// <summary>
    /// Marks the document's source model as text-changed and its parse state as out of sync, then
    /// asks for a parse through ParseIfTextChanged.
    /// </summary>
    private void ParseDocument(TextDocument document)
    {
      document.SourceModelCache.TextChanged = true;
      document.ParseState = DocumentParseState.OutOfSyncDueToUncommittedTextChanges;
      SolriNex.Source.ParseIfTextChanged(document);
    }

    /// <summary>
    /// Save and restore both stop early for documents whose CanRestoreEditPoints is false. They
    /// reparse only when at least one storing point was found.
    /// </summary>
    private void SaveEditPoints(ITextBuffer buffer, SourceRange range)
    {
      if ((buffer == null) || (range.IsEmpty))
        return;
      TextDocument document = SolriNex.Documents.Get(buffer.FullName) as TextDocument;
      if ((document == null) || !document.CanRestoreEditPoints)
        return;

      EditPoint[] points = GetStoringEditPoints(document, range, true);
      if ((points == null) || (points.Length == 0))
        return;

      ParseDocument(document);

      int number = points.Length;

      for (int i = 0; i < number; i++)
        points[i].Store();
    }

    private void RestoreEditPoints(ITextBuffer buffer, SourceRange range)
    {
      if ((buffer == null) || (range.IsEmpty))
        return;
      TextDocument document = SolriNex.Documents.Get(buffer.FullName) as TextDocument;
      if ((document == null) || !document.CanRestoreEditPoints)
        return;

      EditPoint[] points = GetStoringEditPoints(document, range, false);
      if ((points == null) || (points.Length == 0))
        return;

      ParseDocument(document);

      int number = points.Length;

      for (int i = 0; i < number; i++)
      {
        EditPoint point = points[i];
        // A point that fails to restore stops storing, so later replacements no longer save or
        // restore it.
        if (!point.Restore())
          point.UseStoring = false;
      }
    }

    /// <summary>
    /// Moves every point whose current position equals from. Neither the document nor the returned
    /// array is checked for null.
    /// </summary>
    internal void MoveAllEditPoints(TextDocument document, SourcePoint from, SourcePoint to)
    {
      EditPoint[] all = document.GetCurrentEditPoints(from);
      if (all.Length == 0)
        return;

      foreach (EditPoint point in all)
        point.Move(to);
    }

    /// <summary>
    /// A null array is ignored, but the elements are not checked.
    /// </summary>
    internal void MoveEditPoints(EditPoint[] points, SourcePoint to)
    {
      if (points == null)
        return;

      foreach (EditPoint point in points)
        point.Move(to);
    }
    /// <summary>
    /// The New overloads address the point by line and offset, by absolute position or by
    /// SourcePoint, each with an optional name. pushable defaults to false; only pushable points
    /// are carried forward by plain inserts at their position.
    /// </summary>
    public EditPoint New(TextDocument document, int line, int offset, bool pushable, string name)
    {
      EditPoint ep = _Manager.RequestEditPoint(document, line, offset, name);
      ep.IsPushable = pushable;
      return ep;
    }

    public EditPoint New(TextDocument document, int line, int offset, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(document, line, offset);
      ep.IsPushable = pushable;
      return ep;
    }

    public EditPoint New(TextDocument document, int line, int offset, string name)
    {
      return New(document, line, offset, false, name);
    }

    public EditPoint New(TextDocument document, int line, int offset)
    {
      return New(document, line, offset, false);
    }

    public EditPoint New(TextDocument document, int position, bool pushable, string name)
    {
      EditPoint ep = _Manager.RequestEditPoint(document, position, name);
      ep.IsPushable = pushable;
      return ep;
    }

    public EditPoint New(TextDocument document, int position, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(document, position);
      ep.IsPushable = pushable;
      return ep;
    }

    public EditPoint New(TextDocument document, int position, string name)
    {
      return New(document, position, false, name);
    }

    public EditPoint New(TextDocument document, int position)
    {
      return New(document, position, false);
    }

    public EditPoint New(TextDocument document, SourcePoint point, bool pushable, string name)
    {
      EditPoint ep = _Manager.RequestEditPoint(document, point, name);
      ep.IsPushable = pushable;
      return ep;
    }

    public EditPoint New(TextDocument document, SourcePoint point, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(document, point);
      ep.IsPushable = pushable;
      return ep;
    }

    public EditPoint New(TextDocument document, SourcePoint point, string name)
    {
      return New(document, point, false, name);
    }

    public EditPoint New(TextDocument document, SourcePoint point)
    {
      return New(document, point, false);
    }

    /// <summary>
    /// The CreateEditPoint overloads mirror New with name placed before pushable and are hidden
    /// from editors. Each one calls the manager or another CreateEditPoint overload, not New.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.EditPoints.New")]
    public EditPoint CreateEditPoint(TextDocument textDoc, int line, int offset, string name, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(textDoc, line, offset, name);
      ep.IsPushable = pushable;
      return ep;
    }

    [Obsolete("Use SolriNex.EditPoints.New"), EditorBrowsable(EditorBrowsableState.Never)]
    public EditPoint CreateEditPoint(TextDocument textDoc, int line, int offset, string name)
    {
      return CreateEditPoint(textDoc, line, offset, name, false);
    }

    [Obsolete("Use SolriNex.EditPoints.New"), EditorBrowsable(EditorBrowsableState.Never)]
    public EditPoint CreateEditPoint(TextDocument textDoc, int line, int offset, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(textDoc, line, offset);
      ep.IsPushable = pushable;
      return ep;
    }

    [Obsolete("Use SolriNex.EditPoints.New"), EditorBrowsable(EditorBrowsableState.Never)]
    public EditPoint CreateEditPoint(TextDocument textDoc, int line, int offset)
    {
      return CreateEditPoint(textDoc, line, offset, false);
    }

    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.EditPoints.New")]
    public EditPoint CreateEditPoint(TextDocument textDoc, int position, string name, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(textDoc, position, name);
      ep.IsPushable = pushable;
      return ep;
    }

    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.EditPoints.New")]
    public EditPoint CreateEditPoint(TextDocument textDoc, int position, string name)
    {
      return CreateEditPoint(textDoc, position, name, false);
    }

    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.EditPoints.New")]
    public EditPoint CreateEditPoint(TextDocument textDoc, int position, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(textDoc, position);
      ep.IsPushable = pushable;
      return ep;
    }

    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.EditPoints.New")]
    public EditPoint CreateEditPoint(TextDocument textDoc, int position)
    {
      return CreateEditPoint(textDoc, position, false);
    }

    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.EditPoints.New")]
    public EditPoint CreateEditPoint(TextDocument textDoc, SourcePoint point, string name, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(textDoc, point, name);
      ep.IsPushable = pushable;
      return ep;
    }

    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.EditPoints.New")]
    public EditPoint CreateEditPoint(TextDocument textDoc, SourcePoint point, string name)
    {
      return CreateEditPoint(textDoc, point, name, false);
    }

    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.EditPoints.New")]
    public EditPoint CreateEditPoint(TextDocument textDoc, SourcePoint point, bool pushable)
    {
      EditPoint ep = _Manager.RequestEditPoint(textDoc, point);
      ep.IsPushable = pushable;
      return ep;
    }

    [Obsolete("Use SolriNex.EditPoints.New"), EditorBrowsable(EditorBrowsableState.Never)]
    public EditPoint CreateEditPoint(TextDocument textDoc, SourcePoint point)
    {
      return CreateEditPoint(textDoc, point, false);
    }

    /// <summary>
    /// Exposes the manager as is. It is null before InitializeService and after FinalizeService.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public EditPointManager Manager
    {
      get { return _Manager; }
    }
  }
}
