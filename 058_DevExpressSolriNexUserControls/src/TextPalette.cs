using System;
using System.Drawing;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// A brush of one color that a CodeView draws with while its text fades in: GetBrush gives the
	/// color at the view's present opacity, GetOpaqueBrush the color itself. Both brushes are kept
	/// by the palette; callers don't dispose them.
	/// </summary>
	public class FadingBrush : IDisposable
	{
		private readonly Color _Color;
		private readonly SolidBrush _OpaqueBrush;
		private SolidBrush _Brush;
		private int _Alpha = 255;

		public FadingBrush(Color color)
		{
			_Color = color;
			_OpaqueBrush = new SolidBrush(Color.FromArgb(255, color));
		}

		public Brush GetOpaqueBrush()
		{
			return _OpaqueBrush;
		}

		public Brush GetBrush()
		{
			if (_Alpha >= 255)
				return _OpaqueBrush;
			if (_Brush == null || _Brush.Color.A != _Alpha)
			{
				if (_Brush != null)
					_Brush.Dispose();
				_Brush = new SolidBrush(Color.FromArgb(_Alpha, _Color));
			}
			return _Brush;
		}

		public void Dispose()
		{
			_OpaqueBrush.Dispose();
			if (_Brush != null)
				_Brush.Dispose();
		}

		public Color Color
		{
			get { return _Color; }
		}
		/// <summary>
		/// The opacity GetBrush draws at, 0 (not seen) to 255 (opaque).
		/// </summary>
		public int Alpha
		{
			get { return _Alpha; }
			set { _Alpha = Math.Max(0, Math.Min(255, value)); }
		}
	}

	/// <summary>
	/// The colors a CodeView paints with: the background, plain text, keywords and the emphasized
	/// range.
	/// </summary>
	public class TextPalette : IDisposable
	{
		private readonly FadingBrush _DefaultBackBrush;
		private readonly FadingBrush _DefaultForeBrush;
		private readonly FadingBrush _KeywordBrush;
		private readonly FadingBrush _EmphasisBackBrush;

		public TextPalette(Color backColor, Color foreColor, Color keywordColor, Color emphasisBackColor)
		{
			_DefaultBackBrush = new FadingBrush(backColor);
			_DefaultForeBrush = new FadingBrush(foreColor);
			_KeywordBrush = new FadingBrush(keywordColor);
			_EmphasisBackBrush = new FadingBrush(emphasisBackColor);
		}

		/// <summary>
		/// Sets the opacity the text brushes draw at; the background stays opaque.
		/// </summary>
		public void SetTextAlpha(int alpha)
		{
			_DefaultForeBrush.Alpha = alpha;
			_KeywordBrush.Alpha = alpha;
			_EmphasisBackBrush.Alpha = alpha;
		}

		public void Dispose()
		{
			_DefaultBackBrush.Dispose();
			_DefaultForeBrush.Dispose();
			_KeywordBrush.Dispose();
			_EmphasisBackBrush.Dispose();
		}

		public FadingBrush DefaultBackBrush
		{
			get { return _DefaultBackBrush; }
		}
		public FadingBrush DefaultForeBrush
		{
			get { return _DefaultForeBrush; }
		}
		public FadingBrush KeywordBrush
		{
			get { return _KeywordBrush; }
		}
		public FadingBrush EmphasisBackBrush
		{
			get { return _EmphasisBackBrush; }
		}
	}
}
