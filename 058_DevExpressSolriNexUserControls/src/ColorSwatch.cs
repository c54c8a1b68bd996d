using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// A color picker for options pages: the editor shows the color (and its name, if
	/// ShowColorName), its button or a hover opens the color choice, and ColorChange tells when the
	/// color changes. The color is kept apart from the editor's text.
	/// </summary>
	[ToolboxItem(true)]
	public class ColorSwatch : ColorEdit
	{
		private Color _Color = Color.Empty;
		private bool _ShowColorName = true;
		private bool _DropDownOnMouseHover;
		private bool _InternalCloseOnLostFocus = true;
		private string _ToolTip;

		[Category("SolriNex"), Description("Occurs when the color changes.")]
		public event EventHandler ColorChange;

		protected virtual void OnColorChange()
		{
			if (ColorChange != null)
				ColorChange(this, EventArgs.Empty);
		}

		/// <summary>
		/// Offers the color dialog, starting from the current color.
		/// </summary>
		public override void ShowPopup()
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				dialog.Color = _Color;
				if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
					Color = dialog.Color;
			}
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			if (_DropDownOnMouseHover && Enabled)
				ShowPopup();
		}

		void UpdateSwatch()
		{
			MaskBox.BackColor = _Color.IsEmpty ? SystemColors.Window : Color.FromArgb(255, _Color);
			MaskBox.ForeColor = _Color.GetBrightness() < 0.5f ? Color.White : Color.Black;
			EditValue = _ShowColorName && !_Color.IsEmpty ? (_Color.IsNamedColor ? _Color.Name : ColorTranslator.ToHtml(_Color)) : string.Empty;
		}

		[Category("SolriNex"), Description("The color shown and chosen.")]
		public new Color Color
		{
			get { return _Color; }
			set
			{
				if (_Color == value)
					return;
				_Color = value;
				UpdateSwatch();
				OnColorChange();
			}
		}

		[Category("SolriNex"), DefaultValue(true), Description("If true, the color's name is shown on the swatch.")]
		public bool ShowColorName
		{
			get { return _ShowColorName; }
			set
			{
				_ShowColorName = value;
				UpdateSwatch();
			}
		}

		[Category("SolriNex"), DefaultValue(false), Description("If true, the color choice opens when the mouse rests on the swatch.")]
		public bool DropDownOnMouseHover
		{
			get { return _DropDownOnMouseHover; }
			set { _DropDownOnMouseHover = value; }
		}

		[Browsable(false)]
		public bool InternalCloseOnLostFocus
		{
			get { return _InternalCloseOnLostFocus; }
			set { _InternalCloseOnLostFocus = value; }
		}

		[Browsable(false)]
		public bool InternalCloseOnOuterMouseClick
		{
			get { return Properties.CloseOnOuterMouseClick; }
			set { Properties.CloseOnOuterMouseClick = value; }
		}

		[Category("SolriNex"), Description("The tip shown for the swatch."), DefaultValue(null)]
		public string ToolTip
		{
			get { return _ToolTip; }
			set { _ToolTip = value; }
		}
	}
}
