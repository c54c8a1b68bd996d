using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A hint that shows the progress of a process over the solution in the corner of a text view.
	/// Its owner sets the size of the content and paints it in PaintContent; the hinting service
	/// holds the window.
	/// </summary>
	public class SolutionProcessHint
	{
		private Size _ContentSize;

		public event EventHandler<SolutionHintPaintArgs> PaintContent;

		public void Show(TextView view)
		{
			SolriNex.Hints.ShowSolutionProcessHint(this, view);
		}

		public void Hide()
		{
			SolriNex.Hints.HideSolutionProcessHint(this);
		}

		/// <summary>
		/// Paints the content again, as the process goes on.
		/// </summary>
		public void RefreshForm()
		{
			if (IsVisible)
				SolriNex.Hints.RefreshSolutionForm();
		}

		internal void Paint(SolutionHintPaintArgs args)
		{
			EventHandler<SolutionHintPaintArgs> handler = PaintContent;
			if (handler != null)
				handler(this, args);
		}

		internal bool HasPaintContentHandler
		{
			get { return PaintContent != null; }
		}

		public bool IsVisible
		{
			get { return SolriNex.Hints.IsSolutionProcessHintVisible(this); }
		}

		public Size ContentSize
		{
			get { return _ContentSize; }
			set { _ContentSize = value; }
		}
	}
}
