using System;
using System.Collections;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams
{
	/// <summary>
	/// Shows in a text view which lines of a range differ from the text the range held at first:
	/// a light band behind each changed line, other than the lines it is told to pass over, on
	/// every paint of the view until Hide.
	/// </summary>
	public class CodeDiffVisualizer
	{
		static readonly Color ChangedLineColor = Color.FromArgb(48, Color.Gold);

		TextView _TextView;
		ArrayList _ChangedLines = new ArrayList();
		bool _Shown;

		public void Show(TextView view, SourceRange range, string oldText, int[] forbiddenLines)
		{
			Hide(true);
			if (view == null || range.IsEmpty)
				return;
			_TextView = view;
			string[] oldLines = SolriNex.StrUtil.SplitLines(oldText == null ? string.Empty : oldText);
			for (int line = range.Start.Line; line <= range.End.Line; line++)
			{
				if (forbiddenLines != null && Array.IndexOf(forbiddenLines, line) >= 0)
					continue;
				int index = line - range.Start.Line;
				string newLine = view.TextDocument.GetLine(line);
				if (index >= oldLines.Length || oldLines[index].Trim() != newLine.Trim())
					_ChangedLines.Add(line);
			}
			if (_ChangedLines.Count == 0)
				return;
			_Shown = true;
			EventNexus.EditorPaintBackground += new EditorPaintEventHandler(ehEditorPaintBackground);
			Invalidate();
		}

		/// <summary>
		/// Stops showing the changes, the lines repainted where asked.
		/// </summary>
		public void Hide(bool invalidate)
		{
			if (_Shown)
			{
				EventNexus.EditorPaintBackground -= new EditorPaintEventHandler(ehEditorPaintBackground);
				if (invalidate)
					Invalidate();
			}
			_Shown = false;
			_ChangedLines.Clear();
		}

		Rectangle GetLineBounds(int line)
		{
			Rectangle rect = _TextView.GetRectangleFromRange(new SourceRange(line, 1, line, _TextView.LengthOfLine(line) + 1));
			return new Rectangle(0, rect.Top, _TextView.Bounds.Width, rect.Height);
		}

		void Invalidate()
		{
			foreach (int line in _ChangedLines)
				_TextView.Invalidate(GetLineBounds(line));
		}

		void ehEditorPaintBackground(EditorPaintEventArgs ea)
		{
			if (ea.TextView != _TextView)
				return;
			using (Brush brush = new SolidBrush(ChangedLineColor))
				foreach (int line in _ChangedLines)
					ea.Graphics.FillRectangle(brush, GetLineBounds(line));
		}
	}
}
