/*
 * Draws a vertical line in editor views at a configured column, and lets a toolbar button or an
 * options page switch it on and off. Settings load lazily from the options storage on first use.
 * The painter is built lazily from those settings and is disposed whenever settings reload, so the
 * next paint rebuilds it. Option changes and button clicks both sync the button state and refresh
 * the views.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;

namespace CR_RightMarginLine
{
	public partial class RightMarginLinePlugIn : StandardPlugIn
	{
		private MarginLineSettings _Settings = null;
		private MarginLinePainter _LinePainter = null;
		private IMenuButton _VisualizeButton = null;

		#region Constructors

		public RightMarginLinePlugIn()
		{
			InitializeComponent();
		}

		#endregion

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			CreateVisualizeButton();
		}

		public override void FinalizePlugIn()
		{
			// Releases the painter's resources on shutdown.
			InvalidateLinePainter();
			base.FinalizePlugIn();
		}

		#region Private methods

		private MarginLineSettings LoadSettings()
		{
			using (DecoupledStorage Storage = OptRightMarginLine.Storage)
			{
				// Drops the painter built from the old settings; the next LinePainter access
				// rebuilds it from the freshly loaded ones.
				InvalidateLinePainter();
				return MarginLineSettings.LoadFrom(Storage);
			}
		}

		public void SaveSettings()
		{
			using (DecoupledStorage Storage = OptRightMarginLine.Storage)
			{
				if (_Settings != null)
					_Settings.Save(Storage);
			}
		}

		private void InvalidateLinePainter()
		{
			if (_LinePainter != null)
			{
				_LinePainter.Dispose();
				_LinePainter = null;
			}
		}

		private int GetMarginColumnX(TextView View)
		{
			if (View == null)
				return 0;

			// With ColumnWidth 8, MarginColumn 80, DisplayLeftColumn 10 and GutterWidth 20, this
			// gives 648 - 80 + 20 = 588 pixels, so the line follows horizontal scrolling.
			int RightShift = View.ColumnWidth * (Settings.MarginColumn + 1);
			int LeftShift = View.ColumnWidth * View.DisplayLeftColumn;
			return RightShift - LeftShift + View.GutterWidth;
		}

		private void GetStartAndEndPoints(TextView View, out Point Start, out Point End)
		{
			Start = Point.Empty;
			End = Point.Empty;
			if (View == null)
				return;

			int x = GetMarginColumnX(View);
			Start = new Point(x, 0);
			End = new Point(x, View.Height);
		}

		private void UpdateVisualizeButtonState()
		{
			if (_VisualizeButton == null)
				return;

			_VisualizeButton.IsDown = Settings.Enabled;
		}

		private void CreateVisualizeButton()
		{
			if (SolriNex.Menus == null || SolriNex.Menus.VisualizeToolBar == null)
				return;

			// The button starts pressed or raised to match the stored Enabled flag.
			_VisualizeButton = SolriNex.Menus.VisualizeToolBar.AddButton(VisualizeButtons.RightMarginLine, Settings.Enabled);
			if (_VisualizeButton == null)
				return;

			_VisualizeButton.Click += new MenuButtonClickEventHandler(VisualizeButton_Click);
		}

		#endregion

		#region Event handlers

		private void RightMarginLinePlugIn_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (!Settings.Enabled)
				return;

			if (ea == null)
				return;

			Point Start;
			Point End;
			GetStartAndEndPoints(ea.TextView, out Start, out End);

			// Turns smoothing off so the line is drawn without antialiasing.
			ea.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

			LinePainter.Paint(ea.Graphics, Start, End);
		}

		#endregion

		private MarginLineSettings Settings
		{
			get
			{
				if (_Settings == null)
					_Settings = LoadSettings();

				return _Settings;
			}
		}

		private MarginLinePainter LinePainter
		{
			get
			{
				if (_LinePainter == null)
					_LinePainter = new MarginLinePainter(Settings);

				return _LinePainter;
			}
		}

		private void RightMarginLinePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Ignores changes made on other options pages.
			if (!ea.OptionsPages.Contains(typeof(OptRightMarginLine)))
				return;

			_Settings = LoadSettings();
			UpdateVisualizeButtonState();
			SolriNex.TextViews.Refresh();
		}

		private void VisualizeButton_Click(object sender, MenuButtonClickEventArgs e)
		{
			if (_VisualizeButton == null)
				return;

			// _Settings is already loaded here, because CreateVisualizeButton read Settings before
			// the button existed.
			_Settings.Enabled = !_Settings.Enabled;
			SaveSettings();
			UpdateVisualizeButtonState();
			SolriNex.TextViews.Refresh();
		}
	}
}
