// Stand-in for the syntax box editor that the control suite carries (DevExpress.ZenmeRix.Controls.Compona): a
// multi-line code editor on a Windows Forms text box, its document, caret and selection.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Compona.SourceCode;

namespace DevExpress.ZenmeRix.Controls.Compona.SourceCode {
	/// <summary>
	/// A place in a document: a column of a line, both counted from zero.
	/// </summary>
	public struct TextPoint {
		public TextPoint(int column, int line) : this() { Column = column; Line = line; }
		public int Column { get; set; }
		public int Line { get; set; }
	}

	/// <summary>
	/// The text a syntax box edits, as a whole and as lines.
	/// </summary>
	public class SyntaxDocument : Component {
		string text = string.Empty;
		public event EventHandler Change;
		public SyntaxDocument() { }
		public SyntaxDocument(IContainer container) : this() { if(container != null) container.Add(this); }
		public bool Folding { get; set; }
		public int MaxUndoBufferSize { get; set; }
		public bool Modified { get; set; }
		public int UndoStep { get; set; }
		public string Text {
			get { return text; }
			set {
				value = value ?? string.Empty;
				if(value == text) return;
				text = value;
				Modified = true;
				if(Change != null) Change(this, EventArgs.Empty);
			}
		}
		public string[] Lines {
			get { return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None); }
			set { Text = string.Join(Environment.NewLine, value ?? new string[0]); }
		}
		/// <summary>
		/// The offset in Text of a place; a column past the end of its line is the line's end.
		/// </summary>
		public int PointToIndex(TextPoint point) {
			string[] lines = Lines;
			int index = 0, line = Math.Max(0, Math.Min(point.Line, lines.Length - 1));
			for(int i = 0; i < line; i++) index += lines[i].Length + LineBreakLength(index + lines[i].Length);
			return index + Math.Max(0, Math.Min(point.Column, lines[line].Length));
		}
		public TextPoint IndexToPoint(int index) {
			index = Math.Max(0, Math.Min(index, text.Length));
			int line = 0, start = 0;
			for(int i = 0; i < index; i++)
				if(text[i] == '\n') { line++; start = i + 1; }
			return new TextPoint(index - start, line);
		}
		int LineBreakLength(int at) { return at < text.Length && text[at] == '\r' ? 2 : 1; }
		/// <summary>
		/// Inserts the text at the place and returns the place after it.
		/// </summary>
		public TextPoint InsertText(string insert, int column, int line) {
			int index = PointToIndex(new TextPoint(column, line));
			Text = text.Insert(index, insert ?? string.Empty);
			return IndexToPoint(index + (insert ?? string.Empty).Length);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Compona.Windows.Forms.SyntaxBox {
	public enum ActiveView { TopLeft, TopRight, BottomLeft, BottomRight }
}

namespace DevExpress.ZenmeRix.Controls.Compona.Windows.Forms {
	public enum BorderStyle { None, FixedSingle, Fixed3D }

	public class Caret {
		readonly SyntaxBoxControl owner;
		internal Caret(SyntaxBoxControl owner) { this.owner = owner; }
		public TextPoint Position { get { return owner.Document.IndexToPoint(owner.TextBox.SelectionStart + owner.TextBox.SelectionLength); } }
		public void SetPos(TextPoint position) { owner.TextBox.Select(owner.Document.PointToIndex(position), 0); }
		public void MoveHome(bool select) { Move(owner.Document.PointToIndex(new TextPoint(0, Position.Line)), select); }
		public void MoveLeft(bool select) { Move(owner.TextBox.SelectionStart - 1, select); }
		public void MoveRight(bool select) { Move(owner.TextBox.SelectionStart + owner.TextBox.SelectionLength + 1, select); }
		void Move(int index, bool select) {
			TextBox box = owner.TextBox;
			index = Math.Max(0, Math.Min(index, box.TextLength));
			if(!select) { box.Select(index, 0); return; }
			int anchor = box.SelectionStart;
			box.Select(Math.Min(anchor, index), Math.Abs(index - anchor));
		}
	}

	public class Selection {
		readonly SyntaxBoxControl owner;
		internal Selection(SyntaxBoxControl owner) { this.owner = owner; }
		public bool IsValid { get { return owner.TextBox.SelectionLength > 0; } }
		public int SelStart { get { return owner.TextBox.SelectionStart; } set { owner.TextBox.SelectionStart = value; } }
		public int SelLength { get { return owner.TextBox.SelectionLength; } set { owner.TextBox.SelectionLength = value; } }
		public void Delete() { owner.TextBox.SelectedText = string.Empty; }
	}

	/// <summary>
	/// Edits its document's text; what is typed goes to the document, and a change of the document shows.
	/// </summary>
	public class SyntaxBoxControl : Control {
		readonly TextBox textBox = new TextBox();
		readonly Caret caret;
		readonly Selection selection;
		SyntaxDocument document;
		bool updating;
		public SyntaxBoxControl() {
			caret = new Caret(this);
			selection = new Selection(this);
			textBox.Multiline = true;
			textBox.AcceptsReturn = true;
			textBox.AcceptsTab = true;
			textBox.WordWrap = false;
			textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			textBox.Dock = DockStyle.Fill;
			textBox.TextChanged += OnTextBoxChanged;
			textBox.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
			Controls.Add(textBox);
			Document = new SyntaxDocument();
		}
		internal TextBox TextBox { get { return textBox; } }
		public Caret Caret { get { return caret; } }
		public Selection Selection { get { return selection; } }
		public SyntaxDocument Document {
			get { return document; }
			set {
				if(document != null) document.Change -= OnDocumentChange;
				document = value ?? new SyntaxDocument();
				document.Change += OnDocumentChange;
				OnDocumentChange(document, EventArgs.Empty);
			}
		}
		void OnDocumentChange(object sender, EventArgs e) {
			if(updating) return;
			updating = true;
			try { textBox.Text = document.Text; } finally { updating = false; }
		}
		void OnTextBoxChanged(object sender, EventArgs e) {
			if(!updating) {
				updating = true;
				try { document.Text = textBox.Text; } finally { updating = false; }
			}
			OnTextChanged(EventArgs.Empty);
		}
		public override string Text { get { return textBox.Text; } set { textBox.Text = value; } }
		public string FontName { get { return textBox.Font.Name; } set { textBox.Font = new Font(value, textBox.Font.Size); } }
		public ScrollBars ScrollBars { get { return textBox.ScrollBars; } set { textBox.ScrollBars = value; } }
		public int TabSize { get; set; }
		/// <summary>The language the box shows, and the words it marks beside the language's (held; the stand-in paints plain text).</summary>
		public string Language { get; set; }
		public string[] Keywords { get; set; }
		public bool CanUndo { get { return textBox.CanUndo; } }
		public SyntaxBox.ActiveView ActiveView { get; set; }
		public object AutoListPosition { get; set; }
		public string AutoListSelectedText { get; set; }
		public bool AutoListVisible { get; set; }
		public Color BorderColor { get; set; }
		public bool BracketMatching { get; set; }
		public BorderStyle ChildBorderStyle { get; set; }
		public bool CopyAsRTF { get; set; }
		public int InfoTipCount { get; set; }
		public object InfoTipPosition { get; set; }
		public int InfoTipSelectedIndex { get; set; }
		public bool InfoTipVisible { get; set; }
		public bool LockCursorUpdate { get; set; }
		/// <summary>
		/// ShowGutterMargin, ShowLineNumbers and BracketMatching are only stored in this stub, and
		/// nothing is drawn from them. The real editor draws a gutter, line numbers and matched
		/// brackets.
		/// </summary>
		public bool ShowGutterMargin { get; set; }
		public bool ShowLineNumbers { get; set; }
		public bool SmoothScroll { get; set; }
		/// <summary>
		/// SplitviewH, SplitviewV and ActiveView are only stored, since this stub has a single text
		/// box that never splits. The real editor can split into up to four panes.
		/// </summary>
		public int SplitviewH { get; set; }
		public int SplitviewV { get; set; }
		public Color TabGuideColor { get; set; }
		public Color WhitespaceColor { get; set; }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); textBox.Focus(); }
		protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); textBox.BackColor = BackColor; }
		public void Copy() { textBox.Copy(); }
		public void Cut() { textBox.Cut(); }
		public void Paste() { textBox.Paste(); }
		/// <summary>
		/// Undo goes to the inner Windows Forms TextBox, which undoes only its last edit, and the
		/// document's MaxUndoBufferSize and UndoStep are only stored. The real editor keeps a
		/// multi-step undo buffer in its document.
		/// </summary>
		public void Undo() { textBox.Undo(); }
		public void SelectAll() { textBox.SelectAll(); }
		public void ClearSelection() { textBox.Select(textBox.SelectionStart + textBox.SelectionLength, 0); }
	}
}
