/*
 * Keeps the state of a small progress bar and paints it on request. Value and MaxValue set both
 * the fill and the caption, and GetOptimalSize measures the caption at full value to size the
 * surface. The properties only store values, so nothing changes on screen until Draw runs again.
 */
using System;
using System.Drawing;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// A progress bar that a hint paints into its own surface: a bordered bar filled by Value of
	/// MaxValue, captioned with the rate ("3 of 10") and or the percents ("30%").
	/// </summary>
	public class HintProgressBar
	{
		const int INT_CaptionMargin = 6;

		private int _Width;
		private int _Height;
		private int _Value;
		private int _MaxValue = 100;
		private Color _BorderColor = Color.Blue;
		private Color _FillColor = Color.CornflowerBlue;
		private bool _DrawRateCaption = true;
		private bool _DrawPercents;
		private Font _Font = new Font("Tahoma", 8);

		public HintProgressBar(int width, int height)
		{
			_Width = width;
			_Height = height;
		}

		int GetPercents()
		{
			// A zero or negative MaxValue gives 0% instead of dividing by zero. Value is clamped
			// to 0..MaxValue, so 3 of 8 gives Math.Round(37.5) = 38 and 12 of 10 gives 100.
			if (_MaxValue <= 0)
				return 0;
			return (int)Math.Round(100.0 * Math.Min(Math.Max(_Value, 0), _MaxValue) / _MaxValue);
		}

		string GetCaption()
		{
			string caption = string.Empty;
			// The rate shows the raw Value, unclamped. With both captions on, the rate comes
			// first, as in "3 of 10 (30%)"; with both off the caption is empty.
			if (_DrawRateCaption)
				caption = String.Format("{0} of {1}", _Value, _MaxValue);
			if (_DrawPercents)
				caption = caption.Length > 0 ? String.Format("{0} ({1}%)", caption, GetPercents()) : String.Format("{0}%", GetPercents());
			return caption;
		}

		/// <summary>
		/// The size that holds the caption of the largest value, and not less than the size given.
		/// </summary>
		public Size GetOptimalSize(Graphics graphics)
		{
			int value = _Value;
			// Measures with Value set to MaxValue so the rate shows its largest count. The finally
			// block restores the real Value even if measuring throws.
			_Value = _MaxValue;
			try
			{
				Size captionSize = graphics.MeasureString(GetCaption(), _Font).ToSize();
				// Adds the margin on both sides of the width but only once to the height: text of
				// 50x13 gives at least 62x19.
				return new Size(Math.Max(_Width, captionSize.Width + 2 * INT_CaptionMargin), Math.Max(_Height, captionSize.Height + INT_CaptionMargin));
			}
			finally
			{
				_Value = value;
			}
		}

		public void Draw(Graphics graphics, Rectangle bounds)
		{
			// Insets 2 pixels at the left and top and 3 at the right and bottom, so bounds 100
			// wide give a 95-wide bar starting at x + 2.
			Rectangle barBounds = new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 5, bounds.Height - 5);
			// Integer math truncates, so 95 pixels at 38% fills 36. The fill is drawn before the
			// border so the border stays on top.
			int filled = barBounds.Width * GetPercents() / 100;
			using (Brush fill = new SolidBrush(_FillColor))
				graphics.FillRectangle(fill, barBounds.X, barBounds.Y, filled, barBounds.Height);
			using (Pen border = new Pen(_BorderColor))
				graphics.DrawRectangle(border, barBounds);
			string caption = GetCaption();
			if (caption.Length == 0)
				return;
			using (StringFormat format = new StringFormat())
			using (Brush text = new SolidBrush(_BorderColor))
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				graphics.DrawString(caption, _Font, text, barBounds, format);
			}
		}

		public int Value
		{
			get { return _Value; }
			set { _Value = value; }
		}

		public int MaxValue
		{
			get { return _MaxValue; }
			set { _MaxValue = value; }
		}

		public Color BorderColor
		{
			get { return _BorderColor; }
			set { _BorderColor = value; }
		}

		public Color FillColor
		{
			get { return _FillColor; }
			set { _FillColor = value; }
		}

		public bool DrawRateCaption
		{
			get { return _DrawRateCaption; }
			set { _DrawRateCaption = value; }
		}

		public bool DrawPercents
		{
			get { return _DrawPercents; }
			set { _DrawPercents = value; }
		}
	}
}
