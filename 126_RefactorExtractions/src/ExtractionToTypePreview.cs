/*
 * Groups source ranges under the new name each field will take, and uses those groups to drive
 * editor visuals. Ranges are added per name through AddFieldRange. InvalidateRanges and
 * PaintStrikeThrough then redraw every stored range. GetPreviewWindows opens one preview per named
 * group, placed at the group's topmost range and showing the new name in blue. ClosePreviewWindows
 * hides those windows and clears the caller's array.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace Refactor_Extractions {

  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ExtractionToTypePreview {
	/// <summary>
	/// Ranges that share one new name. Empty and duplicate ranges are ignored when added.
	/// </summary>
	private class FieldRanges {
	  public SourceRangeCollection Ranges;
	  public string NewName;
	  public FieldRanges(string newName) {
		this.NewName = newName;
		Ranges = new SourceRangeCollection();
	  }
	  public void Add(SourceRange range) {
		if(range.IsEmpty)
		  return;
		foreach(SourceRange item in Ranges) {
		  if(item == range)
			return;
		}
		Ranges.Add(range);
	  }
	  /// <summary>
	  /// Returns the earliest start among the ranges, or SourcePoint.Empty when there are none.
	  /// </summary>
	  public SourcePoint GetUpperPoint() {
		if(Ranges.Count == 0)
		  return SourcePoint.Empty;
		SourcePoint point = Ranges[0].Start;
		foreach(SourceRange range in Ranges) {
		  if(range.StartsBefore(point.Line, point.Offset))
			point = range.Start;
		}
		return point;
	  }
	}
	private class FieldRangesCollection : System.Collections.Generic.List<FieldRanges> {
	  public FieldRanges FindByNewName(string newName) {
		foreach(FieldRanges item in this) {
		  if(item.NewName == newName)
			return item;
		}
		return null;
	  }
	}
	FieldRangesCollection _FieldsRanges;
	public ExtractionToTypePreview() {
	  _FieldsRanges = new FieldRangesCollection();
	}
	void InvalidateRange(TextView textView, SourceRange range) {
	  // Empty or zero-length ranges are not invalidated.
	  if(textView == null || range.IsEmpty || range.IsPoint)
		return;
	  Rectangle rect = textView.GetRectangleFromRange(range);
	  textView.Invalidate(rect);
	}
	void PaintStrikeThrough(TextView textView, Graphics graphics, Color fillColor, StrikeThrough strike, SourceRange range) {
	  if(textView == null || graphics == null || strike == null)
		return;
	  strike.TextView = textView;
	  strike.FillColor = fillColor;
	  strike.Range = range;
	  strike.Paint(graphics);
	}
	/// <summary>
	/// Creates the group for newName the first time that name is seen, then adds the range to it.
	/// </summary>
	public void AddFieldRange(string newName, SourceRange range) {
	  FieldRanges fieldRanges = _FieldsRanges.FindByNewName(newName);
	  if(fieldRanges == null) {
		_FieldsRanges.Add(new FieldRanges(newName));
		fieldRanges = _FieldsRanges.FindByNewName(newName);
	  }
	  fieldRanges.Add(range);
	}
	public void InvalidateRanges(TextView textView) {
	  if(textView == null)
		return;
	  foreach(FieldRanges items in _FieldsRanges) {
		foreach(SourceRange item in items.Ranges) {
		  InvalidateRange(textView, item);
		}
	  }
	}
	public void PaintStrikeThrough(TextView textView, Graphics graphics, Color fillColor) {
	  if(textView == null || graphics == null)
		return;
	  // A single StrikeThrough is reused for every range and is disposed after the loop.
	  using(StrikeThrough strike = new StrikeThrough()) {
		foreach(FieldRanges items in _FieldsRanges) {
		  foreach(SourceRange item in items.Ranges) {
			PaintStrikeThrough(textView, graphics, fillColor, strike, item);
		  }
		}
	  }
	}
	public CodePreviewWindow[] GetPreviewWindows(TextView textView) {
	  if(textView == null)
		return null;
	  ArrayList list = new ArrayList();
	  int selectionStartLine;
	  foreach(FieldRanges item in _FieldsRanges) {
		// Skips groups with no ranges or no name.
		if(item.Ranges.Count == 0 || string.IsNullOrEmpty(item.NewName))
		  continue;
		selectionStartLine = 0;
		if(textView.Selection != null && textView.Selection.Exists) {
		  SourcePoint selectionStart = textView.Selection.LogicalRange.Start;
		  selectionStartLine = selectionStart.Line;
		}
		SourcePoint upPoint = item.GetUpperPoint();
		// The last argument is true when the topmost range lies on the selection's start line.
		// Without a selection, that line is taken as 0.
		CodePreviewWindow w = new CodePreviewWindow(textView, upPoint, false, upPoint.Line == selectionStartLine);
		w.AddHighlightedCode(item.NewName);
		w.CodeColor = Color.Blue;
		w.ShowPreview();
		list.Add(w);
	  }
	  return (CodePreviewWindow[])list.ToArray(typeof(CodePreviewWindow));
	}
	/// <summary>
	/// Hides each window, then sets the caller's variable to null through ref.
	/// </summary>
	public void ClosePreviewWindows(ref CodePreviewWindow[] windows) {
	  if(windows == null)
		return;
	  foreach(CodePreviewWindow w in windows) {
		w.HidePreview();
	  }
	  windows = null;
	}
  }
}
