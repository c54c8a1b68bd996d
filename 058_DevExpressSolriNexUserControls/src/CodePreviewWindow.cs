using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.UserControls
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	/// <summary>
	/// Shows code over a text view at an insertion point, in the editor's font: the code a provider
	/// would insert there, with the parts it highlights in CodeColor. moveByHalfLineUp puts the
	/// window between the point's line and the one above; drawBottom draws a line under the code.
	/// </summary>
	public class CodePreviewWindow : ICodePreviewWindow, IDisposable
	{
		const int Margin = 3;

		private TextView _TextView;
		private SourcePoint _InsertionPoint;
		private readonly bool _MoveByHalfLineUp;
		private readonly bool _DrawBottom;
		private readonly List<KeyValuePair<string, bool>> _Parts = new List<KeyValuePair<string, bool>>();
		private Color _CodeColor = Color.Blue;
		private PreviewHint _Hint;

		/// <summary>
		/// A window that its owner places itself (through Hint.Location).
		/// </summary>
		public CodePreviewWindow()
			: this(null, SourcePoint.Empty, false, false)
		{
		}

		public CodePreviewWindow(TextView textView, SourcePoint insertionPoint)
			: this(textView, insertionPoint, false, false)
		{
		}

		public CodePreviewWindow(TextView textView, SourcePoint insertionPoint, bool moveByHalfLineUp)
			: this(textView, insertionPoint, moveByHalfLineUp, false)
		{
		}

		public CodePreviewWindow(TextView textView, SourcePoint insertionPoint, bool moveByHalfLineUp, bool drawBottom)
		{
			_TextView = textView;
			_InsertionPoint = insertionPoint;
			_MoveByHalfLineUp = moveByHalfLineUp;
			_DrawBottom = drawBottom;
		}

		public void AddCode(string code)
		{
			_Parts.Add(new KeyValuePair<string, bool>(code != null ? code : string.Empty, false));
		}

		public void AddHighlightedCode(string code)
		{
			_Parts.Add(new KeyValuePair<string, bool>(code != null ? code : string.Empty, true));
		}

		/// <summary>
		/// Lays the window out over the view without showing it.
		/// </summary>
		public void PreparePreview()
		{
			if (_Hint == null)
				_Hint = new PreviewHint(this);
			Font font = SolriNex.VSSettings.Font;
			Size size;
			using (Graphics graphics = _Hint.CreateGraphics())
				size = MeasureCode(graphics, font);
			_Hint.Size = new Size(size.Width + 2 * Margin, size.Height + 2 * Margin + (_DrawBottom ? 1 : 0));
			if (_TextView == null)
				return;
			Point point;
			if (!_TextView.GetPoint(_InsertionPoint, out point))
				return;
			point.Offset(-Margin, -Margin);
			if (_MoveByHalfLineUp)
				point.Offset(0, -_TextView.LineHeight / 2);
			_Hint.Location = DevExpress.SolriNex.Win32.NativeMethods.ClientToScreen(_TextView.Handle, point);
		}

		public void ShowPreview()
		{
			PreparePreview();
			_Hint.Show();
			CodePreviewWindowManager.Add(_Hint);
		}

		public void HidePreview()
		{
			if (_Hint == null)
				return;
			CodePreviewWindowManager.Remove(_Hint);
			_Hint.Hide();
			_Hint.Dispose();
			_Hint = null;
		}

		public void Dispose()
		{
			HidePreview();
		}

		Size MeasureCode(Graphics graphics, Font font)
		{
			string[] lines = Code.Replace("\r\n", "\n").Split('\n');
			int width = 0;
			foreach (string line in lines)
				width = Math.Max(width, TextRenderer.MeasureText(graphics, line.Replace("\t", "    "), font, Size.Empty, TextFormatFlags.NoPadding).Width);
			return new Size(width, lines.Length * font.Height);
		}

		/// <summary>
		/// Draws the parts one after another, breaking lines where the code does.
		/// </summary>
		void PaintCode(Graphics graphics, Rectangle bounds)
		{
			Font font = SolriNex.VSSettings.Font;
			graphics.Clear(SolriNex.VSSettings.BackgroundColor);
			int x = Margin;
			int y = Margin;
			foreach (KeyValuePair<string, bool> part in _Parts)
			{
				Color color = part.Value ? _CodeColor : SystemColors.WindowText;
				string[] lines = part.Key.Replace("\r\n", "\n").Split('\n');
				for (int i = 0; i < lines.Length; i++)
				{
					if (i > 0)
					{
						x = Margin;
						y += font.Height;
					}
					string text = lines[i].Replace("\t", "    ");
					TextRenderer.DrawText(graphics, text, font, new Point(x, y), color, TextFormatFlags.NoPadding);
					x += TextRenderer.MeasureText(graphics, text, font, Size.Empty, TextFormatFlags.NoPadding).Width;
				}
			}
			using (Pen border = new Pen(SystemColors.ControlDark))
			{
				graphics.DrawRectangle(border, 0, 0, bounds.Width - 1, bounds.Height - 1);
				if (_DrawBottom)
					graphics.DrawLine(border, 0, bounds.Height - 2, bounds.Width, bounds.Height - 2);
			}
		}

		public string Code
		{
			get
			{
				System.Text.StringBuilder code = new System.Text.StringBuilder();
				foreach (KeyValuePair<string, bool> part in _Parts)
					code.Append(part.Key);
				return code.ToString();
			}
		}
		public TextView TextView
		{
			get { return _TextView; }
			set { _TextView = value; }
		}
		public SourcePoint InsertionPoint
		{
			get { return _InsertionPoint; }
			set { _InsertionPoint = value; }
		}
		public Color CodeColor
		{
			get { return _CodeColor; }
			set { _CodeColor = value; }
		}
		/// <summary>
		/// The window the code shows in, once PreparePreview or ShowPreview has made it.
		/// </summary>
		public MessageHintBase Hint
		{
			get { return _Hint; }
		}

		/// <summary>
		/// A borderless window that stays over the editor without taking the focus.
		/// </summary>
		class PreviewHint : MessageHintBase
		{
			private readonly CodePreviewWindow _Owner;

			public PreviewHint(CodePreviewWindow owner)
			{
				_Owner = owner;
				FormBorderStyle = FormBorderStyle.None;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.Manual;
				TopMost = true;
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
			}

			protected override bool ShowWithoutActivation
			{
				get { return true; }
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				_Owner.PaintCode(e.Graphics, ClientRectangle);
			}
		}
	}
}
