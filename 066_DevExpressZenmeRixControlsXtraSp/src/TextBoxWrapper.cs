/*
 * Adapts a WinForms TextBoxBase to IEditControlWrapper. It maps character positions to pixel
 * points and lines, reports which text is visible, and exposes text, selection and appearance.
 * Some queries may come from a background checker thread. Those are marshalled to the control's
 * thread with BeginInvoke, and the wait ends when either the call completes or the checker's
 * ExitEvent is signalled, so shutting down does not block. Underline offsets are measured once per
 * font and cached.
 */
namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native {
    using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Threading;
	using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.Utils.Text;

	public class TextBoxWrapper : IEditControlWrapper {
		[DllImport("USER32.dll", EntryPoint = "SendMessage")]
		static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		static extern int SendMessage(IntPtr hWnd, int Msg, uint wParam, uint lParam);


		const int EM_GETFIRSTVISIBLELINE = 0x00ce;

		TextBoxBase textBox;
		AsyncChecker checker;
		/// <summary>
		/// Maps each Font to its measured underline offset, filled on demand by GetIndent.
		/// </summary>
		Hashtable indents = new Hashtable();
		public TextBoxWrapper(TextBoxBase textBox, AsyncChecker checker) {
			this.textBox = textBox;
			this.checker = checker;
		}

		public TextBoxBase TextBox { get { return textBox; } }
		public bool Enabled { get { return TextBox.Enabled; } }
		public bool ReadOnly { get { return TextBox.ReadOnly; } }

		/// <summary>
		/// Returns a new Graphics for the control; the caller disposes it, as
		/// GetPointByPositionCore does with using.
		/// </summary>
		public Graphics GetGraphics() {
			return Graphics.FromHwnd(textBox.Handle);
		}

		/// <summary>
		/// A null position becomes IntPosition.Null. Any Position that is not an IntPosition comes
		/// back as null from the as cast.
		/// </summary>
		protected IntPosition GetIntPositionInstance(DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position pos) {
			if(pos == null) return IntPosition.Null;
			return pos as IntPosition;
		}
		public Point GetPointByLine(int lineNumber) {
			int index = textBox.GetFirstCharIndexFromLine(lineNumber);
			return GetPointByPosition(new IntPosition(index));
		}
		public int GetLineByPosition(DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position pos) {
			return textBox.GetLineFromCharIndex(GetIntPositionInstance(pos).ActualIntPosition);
		}
		public DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position CurrentPosition {
			get { return new IntPosition(TextBox.SelectionStart); }
		}

		/// <summary>
		/// On a cache miss it stores the measurement and calls itself again, and that second call
		/// returns the stored value.
		/// </summary>
		protected virtual int GetIndent(Font font) {
			if(indents[font] != null) return Convert.ToInt32(indents[font]);
			indents[font] = GetIndentCore(font);
			return GetIndent(font);
		}
		/// <summary>
		/// Measures on a screen Graphics, created from a zero handle, in Document units. The result
		/// is the vertical offset added to a character's point to reach the underline.
		/// </summary>
		protected virtual int GetIndentCore(Font font) {
			Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
			graphics.PageUnit = GraphicsUnit.Document;
			try {
				return UnderlineTextPositionCalculator.CalculateUnderlinePosition(graphics, font);
			}
			finally {
				graphics.Dispose();
				graphics = null;
			}
		}

		protected virtual bool NeedUpdatePointByLastLetter(int pos) {
			return pos == TextBox.Text.Length;
		}
		/// <summary>
		/// GetPositionFromCharIndex is given the last character instead of the end-of-text index,
		/// and that character's width is added. For "abc" and position 3, index 2 is used and the
		/// width of "c" is added to X. Empty text yields Point.Empty.
		/// </summary>
		protected virtual Point GetPointByPositionCore(DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position pos) {
			int startPos = GetIntPositionInstance(pos).ActualIntPosition;
			int indentX = 0;
			if(NeedUpdatePointByLastLetter(startPos)) {
				startPos--;
				if(Text.Length > 0) {
					using(Graphics graphics = GetGraphics())
						indentX = DevExpress.ZenmeRix.Controls.Utils.Text.TextUtils.GetStringSize(graphics, Text[Text.Length - 1].ToString(), TextBox.Font).Width;
				}
				else return Point.Empty;
			}
			Point pt = textBox.GetPositionFromCharIndex(startPos);
			pt.Y += GetIndent(textBox.Font);
			pt.X += indentX;
			return pt;
		}
		delegate bool IsLineVisibleInvoker(int i);
		/// <summary>
		/// If the ExitEvent wins the wait, the line counts as not visible, which also ends the scan
		/// in GetVisibleText.
		/// </summary>
		protected bool ThreadSafeIsLineVisible(int i) {
			if(textBox.InvokeRequired) {
				IsLineVisibleInvoker invoker = new IsLineVisibleInvoker(IsLineVisible);
				IAsyncResult result = textBox.BeginInvoke(invoker, new object[] { i });
				if(WaitHandle.WaitAny(new WaitHandle[] { result.AsyncWaitHandle, checker.ExitEvent }) == 0) {
					return Convert.ToBoolean(textBox.EndInvoke(result));
				}
				else return false;
			}
			return IsLineVisible(i);
		}

		protected bool IsLineVisible(int i) {
			int position = GetFirstCharIndexFromLine(i);
			// EM_LINEINDEX returns -1 for a line past the end of the text, so lines that do not
			// exist count as invisible.
			if(position == -1) return false;
			// A line is visible when its first character starts above the control's bottom edge.
			return textBox.GetPositionFromCharIndex(position).Y < GetHeight();
		}
		protected virtual int GetFirstCharIndexFromLine(int i) {
			return SendMessage(textBox.Handle, /*EM_LINEINDEX*/ 0x00BB, new IntPtr(i), new IntPtr(0));
		}
		delegate int GetFirstCharIndexFromLineInvoker(int i);
		protected int ThreadSafeGetFirstCharIndexFromLine(int i) {
			if(textBox.InvokeRequired) {
				GetFirstCharIndexFromLineInvoker invoker = new GetFirstCharIndexFromLineInvoker(GetFirstCharIndexFromLine);
				IAsyncResult result = textBox.BeginInvoke(invoker, new object[] { i });
				if(WaitHandle.WaitAny(new WaitHandle[] { result.AsyncWaitHandle, checker.ExitEvent }) == 0) {
					return Convert.ToInt32(textBox.EndInvoke(result));
				}
				return 0;
			}
			return GetFirstCharIndexFromLine(i);
		}
		public virtual string GetVisibleText() {
			if(IsSingleLine) return Text;
			int firstLine = FirstVisibleLine;
			int lastLine = firstLine;
			for(int i = lastLine; i < Int32.MaxValue; i++) {
				if(!ThreadSafeIsLineVisible(i)) {
					lastLine = i;
					break;
				}
			}
			int firstPos = ThreadSafeGetFirstCharIndexFromLine(firstLine);
			int lastPos = ThreadSafeGetFirstCharIndexFromLine(lastLine);
			if(lastPos == -1) lastPos = Text.Length;
			return Text.Substring(firstPos, lastPos - firstPos);

		}
		public Point GetPointByPosition(DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position pos) {
			return GetPointByPositionCore(pos);
		}
		public void InvalidateRect(Rectangle rect) {
			TextBox.Invalidate(rect);
		}
		public DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position GetPositionByPoint(Point p) {
			return new IntPosition(textBox.GetCharIndexFromPosition(p));
		}

		protected virtual int GetFirstVisibleLine() {
			return SendMessage(textBox.Handle, EM_GETFIRSTVISIBLELINE, 0u, 0u);
		}
		delegate int GetFirstVisibleLineInvoker();
		/// <summary>
		/// Uses the same marshalling and ExitEvent wait as the other thread-safe helpers, returning
		/// 0 if the wait is cut short.
		/// </summary>
		public int FirstVisibleLine {
			get {
				if(textBox.InvokeRequired) {
					GetFirstVisibleLineInvoker invoker = new GetFirstVisibleLineInvoker(GetFirstVisibleLine);
					IAsyncResult result = textBox.BeginInvoke(invoker, null);
					if(WaitHandle.WaitAny(new WaitHandle[] { result.AsyncWaitHandle, checker.ExitEvent }) == 0) {
						return Convert.ToInt32(textBox.EndInvoke(result));
					}
					return 0;
				}
				return SendMessage(textBox.Handle, EM_GETFIRSTVISIBLELINE, 0u, 0u);
			}
		}
		/// <summary>
		/// The character nearest the top-left corner of the client area.
		/// </summary>
		public DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position FirstVisibleIndex {
			get {
				return GetPositionByPoint(new Point(0, 0));
			}
		}
		public int GetWidth() {
			return TextBox.Width;
		}
		public int GetHeight() {
			return TextBox.Height;
		}
		public DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position SelectionLength {
			get { return new IntPosition(TextBox.SelectionLength); }
		}
		public string Text {
			get { return TextBox.Text; }
			set { TextBox.Text = value; }
		}
		public Color GetBackColor() {
			return TextBox.BackColor;
		}
		/// <summary>
		/// Text can scroll sideways unless the box is multiline with word wrap on.
		/// </summary>
		public bool CanScrollTextHorisontally {
			get {
				return !TextBox.Multiline || (TextBox.Multiline && !TextBox.WordWrap);
			}
		}
		public bool IsSingleLine { get { return !TextBox.Multiline; } }
		public DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser.Position GetFirstPositionOfLine(int line) {
			int index = textBox.GetFirstCharIndexFromLine(line);
			return new IntPosition(index);
		}
	}
}
