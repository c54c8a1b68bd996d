using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The hint that tells about a feature: a bold title over the text and, when a preview hands
	/// one in, its legend below them.
	/// </summary>
	public class MessageHint : MessageHintBase
	{
		private HintSurface _HintSurface;
		private Size _TitleSize;
		private Size _TextSize;

		public MessageHint()
		{
			HasBorder = true;
			HasShadow = true;
		}

		public static MessageHint Create(Point location, string title, string text)
		{
			return Create(location, title, text, string.Empty);
		}

		public static MessageHint Create(Point location, string title, string text, string userGuidePage)
		{
			MessageHint result = new MessageHint();
			result.Location = location;
			result.Title = title;
			result.Text = text;
			result.UserGuidePage = userGuidePage;
			return result;
		}

		private Font CreateTitleFont()
		{
			return new Font(Font, FontStyle.Bold);
		}

		/// <summary>
		/// Stacks title, text and legend with a margin around and between them; the window is as
		/// wide as the widest of them.
		/// </summary>
		public override void BestLayout()
		{
			using (Graphics g = CreateGraphics())
			using (Font titleFont = CreateTitleFont())
			{
				_TitleSize = string.IsNullOrEmpty(Title) ? Size.Empty : g.MeasureString(Title, titleFont).ToSize();
				_TextSize = string.IsNullOrEmpty(Text) ? Size.Empty : g.MeasureString(Text, Font).ToSize();
				int width = Math.Max(_TitleSize.Width, _TextSize.Width);
				int height = _TitleSize.Height + _TextSize.Height;
				if (_HintSurface != null)
				{
					_HintSurface.Layout(g);
					_HintSurface.Location = new Point(INT_TextMargin, INT_TextMargin + height + INT_TextMargin);
					width = Math.Max(width, _HintSurface.Width);
					height += INT_TextMargin + _HintSurface.Height;
				}
				ClientSize = new Size(width + 2 * INT_TextMargin, height + 2 * INT_TextMargin);
			}
		}

		protected override void PaintText(Graphics g)
		{
			int y = INT_TextMargin;
			if (!string.IsNullOrEmpty(Title))
			{
				using (Font titleFont = CreateTitleFont())
				using (Brush brush = new SolidBrush(ForeColor))
					g.DrawString(Title, titleFont, brush, INT_TextMargin, y);
				y += _TitleSize.Height;
			}
			DrawText(g, y);
			if (_HintSurface == null)
				return;
			GraphicsState state = g.Save();
			try
			{
				g.TranslateTransform(_HintSurface.Location.X, _HintSurface.Location.Y);
				_HintSurface.Render(g);
			}
			finally
			{
				g.Restore(state);
			}
		}

		public HintSurface HintSurface
		{
			get { return _HintSurface; }
			set
			{
				_HintSurface = value;
				Invalidate();
			}
		}
	}
}
