using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_Embedding
{
	/// <summary>
	/// The Embeddings options page's editor of one embedding: the text it puts above and below
	/// the selection (or at its start and end) and to the left and right of each selected line,
	/// around a sample of the selection in the page's language. The boxes the style uses show;
	/// what is typed goes straight into the embedding.
	/// </summary>
	public class CtlEmbeddingEditor : UserControl, ISupportInitialize
	{
		readonly TextBox txtTop = NewBox(true);
		readonly TextBox txtBottom = NewBox(true);
		readonly TextBox txtLeft = NewBox(false);
		readonly TextBox txtRight = NewBox(false);
		readonly Label lblSelection = new Label();
		Embedding _Embedding;
		EmbeddingStyle _Style;
		bool _Loading;

		public CtlEmbeddingEditor()
		{
			lblSelection.TextAlign = ContentAlignment.MiddleCenter;
			lblSelection.BorderStyle = BorderStyle.FixedSingle;
			Controls.AddRange(new Control[] { txtTop, txtLeft, lblSelection, txtRight, txtBottom });
			txtTop.TextChanged += ehTextChanged;
			txtBottom.TextChanged += ehTextChanged;
			txtLeft.TextChanged += ehTextChanged;
			txtRight.TextChanged += ehTextChanged;
			LanguageChanged(null);
			LayoutBoxes();
		}

		static TextBox NewBox(bool multiline)
		{
			TextBox box = new TextBox();
			box.Multiline = multiline;
			box.AcceptsReturn = multiline;
			box.ScrollBars = multiline ? ScrollBars.Vertical : ScrollBars.None;
			return box;
		}

		void ISupportInitialize.BeginInit()
		{
			SuspendLayout();
		}

		void ISupportInitialize.EndInit()
		{
			ResumeLayout();
			LayoutBoxes();
		}

		static bool HasTopBottom(EmbeddingStyle style)
		{
			return style != EmbeddingStyle.LeftRight;
		}

		static bool HasLeftRight(EmbeddingStyle style)
		{
			return style == EmbeddingStyle.LeftRight || style == EmbeddingStyle.LeftRightWithStartEnd || style == EmbeddingStyle.Surround;
		}

		/// <summary>
		/// The style the boxes are laid out for.
		/// </summary>
		public EmbeddingStyle Style
		{
			get { return _Style; }
			set
			{
				_Style = value;
				LayoutBoxes();
			}
		}

		/// <summary>
		/// Shows the embedding's text and style; edits go into it. An embedding of no name (the
		/// page's empty one) shows empty boxes.
		/// </summary>
		public void SetEmbedding(Embedding embedding)
		{
			_Embedding = embedding;
			_Loading = true;
			try
			{
				txtTop.Text = JoinLines(embedding == null ? null : embedding.Top);
				txtBottom.Text = JoinLines(embedding == null ? null : embedding.Bottom);
				txtLeft.Text = embedding == null ? String.Empty : embedding.Left;
				txtRight.Text = embedding == null ? String.Empty : embedding.Right;
			}
			finally
			{
				_Loading = false;
			}
			if (embedding != null)
				Style = embedding.Style;
		}

		/// <summary>
		/// The sample of the selection between the boxes is a comment of the language.
		/// </summary>
		public void LanguageChanged(string languageID)
		{
			string sample = "Selected code";
			string comment = String.IsNullOrEmpty(languageID) ? null : DevExpress.SolriNex.Core.SolriNex.Language.GetComment(sample, languageID);
			lblSelection.Text = String.IsNullOrEmpty(comment) ? sample : comment;
		}

		/// <summary>
		/// The boxes take the editor's font.
		/// </summary>
		public void SetFonts()
		{
			Font font = DevExpress.SolriNex.Core.SolriNex.VSSettings.Font;
			if (font == null)
				return;
			foreach (Control control in Controls)
				control.Font = font;
		}

		static string JoinLines(string[] lines)
		{
			return lines == null ? String.Empty : String.Join(Environment.NewLine, lines);
		}

		static string[] SplitLines(string text)
		{
			return text.Length == 0 ? new string[0] : text.Replace("\r\n", "\n").Split('\n');
		}

		void ehTextChanged(object sender, EventArgs e)
		{
			if (_Loading || _Embedding == null)
				return;
			if (sender == txtTop)
				_Embedding.Top = SplitLines(txtTop.Text);
			else if (sender == txtBottom)
				_Embedding.Bottom = SplitLines(txtBottom.Text);
			else if (sender == txtLeft)
				_Embedding.Left = txtLeft.Text;
			else
				_Embedding.Right = txtRight.Text;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutBoxes();
		}

		/// <summary>
		/// Top and bottom take a quarter of the height each, left and right a quarter of the width
		/// each, the sample of the selection the rest.
		/// </summary>
		void LayoutBoxes()
		{
			bool topBottom = HasTopBottom(_Style);
			bool leftRight = HasLeftRight(_Style);
			txtTop.Visible = txtBottom.Visible = topBottom;
			txtLeft.Visible = txtRight.Visible = leftRight;
			int rowHeight = topBottom ? Height / 4 : 0;
			int sideWidth = leftRight ? Width / 4 : 0;
			int middleHeight = Height - 2 * rowHeight;
			txtTop.Bounds = new Rectangle(0, 0, Width, rowHeight);
			txtBottom.Bounds = new Rectangle(0, Height - rowHeight, Width, rowHeight);
			txtLeft.Bounds = new Rectangle(0, rowHeight, sideWidth, txtLeft.PreferredHeight);
			txtRight.Bounds = new Rectangle(Width - sideWidth, rowHeight, sideWidth, txtRight.PreferredHeight);
			lblSelection.Bounds = new Rectangle(sideWidth, rowHeight, Width - 2 * sideWidth, middleHeight);
		}
	}
}
