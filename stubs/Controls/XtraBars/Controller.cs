// Stand-in for the control suite's bar paint styles (DevExpress.ZenmeRix.Controls.XtraBars): the named styles a
// controller offers, the colours and fonts each draws bars and menus with, and the application's default.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public enum BarColor {
		OfficeLeftPanelFace, OfficeMenuFace, OfficeMenuSplitLine, OfficeMenuItemPressedFace, OfficeMenuItemPressedBorder, OfficeMenuItemContent,
		OfficeLightLink, OfficeDisabledLink, OfficeBarFace
	}

	/// <summary>
	/// The colours of one paint style, as brushes and pens made once.
	/// </summary>
	public class BarColorConstants {
		readonly Dictionary<BarColor, Color> colors;
		readonly Dictionary<BarColor, Brush> brushes = new Dictionary<BarColor, Brush>();
		readonly Dictionary<BarColor, Pen> pens = new Dictionary<BarColor, Pen>();
		public BarColorConstants(Dictionary<BarColor, Color> colors) { this.colors = colors; }
		public Color this[BarColor color] { get { return colors[color]; } }
		public Brush Brushes(BarColor color) {
			Brush brush;
			if(!brushes.TryGetValue(color, out brush)) brushes[color] = brush = new SolidBrush(colors[color]);
			return brush;
		}
		public Pen Pens(BarColor color) {
			Pen pen;
			if(!pens.TryGetValue(color, out pen)) pens[color] = pen = new Pen(colors[color]);
			return pen;
		}
	}

	public class BarManagerPaintStyle {
		public BarManagerPaintStyle(string name, BarDrawParameters drawParameters) { Name = name; DrawParameters = drawParameters; }
		public string Name { get; private set; }
		public BarDrawParameters DrawParameters { get; private set; }
	}

	public class BarManagerPaintStyleCollection : List<BarManagerPaintStyle> {
		public int IndexOf(string name) { return FindIndex(style => string.Equals(style.Name, name, StringComparison.OrdinalIgnoreCase)); }
	}

	public class BarAppearances {
		public Font ItemsFont { get; set; } = new Font(SystemFonts.MenuFont ?? Control.DefaultFont, FontStyle.Regular);
	}

	/// <summary>
	/// The paint style and fonts that the bars and menus of the managers using it are drawn with.
	/// </summary>
	public class BarAndDockingController : Component, ISupportInitialize {
		readonly BarManagerPaintStyleCollection paintStyles = new BarManagerPaintStyleCollection();
		readonly BarAppearances appearancesBar = new BarAppearances();
		readonly UserLookAndFeel lookAndFeel = UserLookAndFeel.CreateForControl();
		string paintStyleName = "Default";
		public BarAndDockingController() {
			paintStyles.Add(new BarManagerPaintStyle("Default", new BarDrawParameters(CreateColors(SystemColors.Control, SystemColors.MenuHighlight))));
			paintStyles.Add(new BarManagerPaintStyle("OfficeXP", new BarDrawParameters(CreateColors(SystemColors.ControlLight, SystemColors.Highlight))));
			paintStyles.Add(new BarManagerPaintStyle("Office2003", new BarDrawParameters(CreateColors(SystemColors.GradientInactiveCaption, SystemColors.Highlight))));
		}
		public BarAndDockingController(IContainer container) : this() { if(container != null) container.Add(this); }
		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
		static BarColorConstants CreateColors(Color panel, Color highlight) {
			Dictionary<BarColor, Color> colors = new Dictionary<BarColor, Color>();
			colors[BarColor.OfficeLeftPanelFace] = panel;
			colors[BarColor.OfficeMenuFace] = SystemColors.Menu;
			colors[BarColor.OfficeBarFace] = SystemColors.Control;
			colors[BarColor.OfficeMenuSplitLine] = SystemColors.ControlDark;
			colors[BarColor.OfficeMenuItemPressedFace] = ControlPaint.LightLight(highlight);
			colors[BarColor.OfficeMenuItemPressedBorder] = highlight;
			colors[BarColor.OfficeMenuItemContent] = SystemColors.MenuText;
			colors[BarColor.OfficeLightLink] = SystemColors.GrayText;
			colors[BarColor.OfficeDisabledLink] = SystemColors.GrayText;
			return new BarColorConstants(colors);
		}
		public BarManagerPaintStyleCollection PaintStyles { get { return paintStyles; } }
		public BarAppearances AppearancesBar { get { return appearancesBar; } }
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
		/// <summary>
		/// The name of the paint style in use; a name the controller does not know leaves the default style.
		/// </summary>
		public string PaintStyleName {
			get { return paintStyleName; }
			set { paintStyleName = paintStyles.IndexOf(value) >= 0 ? value : "Default"; }
		}
		public BarManagerPaintStyle PaintStyle { get { return paintStyles[Math.Max(0, paintStyles.IndexOf(paintStyleName))]; } }
	}

	/// <summary>
	/// The application's default controller, used by managers that have none of their own.
	/// </summary>
	public class DefaultBarAndDockingController : Component {
		static BarAndDockingController defaultController;
		public DefaultBarAndDockingController() { }
		public DefaultBarAndDockingController(IContainer container) : this() { if(container != null) container.Add(this); }
		internal static BarAndDockingController Default { get { return defaultController ?? (defaultController = new BarAndDockingController()); } }
		public BarAndDockingController Controller { get { return Default; } }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	public class BarDrawParameters {
		public BarDrawParameters(BarColorConstants colors) { Colors = colors; }
		public BarColorConstants Colors { get; private set; }
	}

	public enum BarIndent { Left, Top, Right, Bottom }
	public enum LinkViewInfoRange { AllLinks, VisibleLinks }

	public class BarLinkViewInfo {
		public BarLinkViewInfo(BarItemLink link, Rectangle bounds) { Link = link; Bounds = bounds; }
		public BarItemLink Link { get; private set; }
		public Rectangle Bounds { get; private set; }
	}

	/// <summary>
	/// The frame of a menu's form: its border, and how far in from it the links begin.
	/// </summary>
	public class ControlFormViewInfo {
		readonly BarManager manager;
		readonly BarDrawParameters drawParameters;
		readonly Form form;
		public ControlFormViewInfo(BarManager manager, BarDrawParameters drawParameters, Form form) {
			this.manager = manager;
			this.drawParameters = drawParameters;
			this.form = form;
		}
		public BarManager Manager { get { return manager; } }
		public BarDrawParameters DrawParameters { get { return drawParameters; } }
		public Form Form { get { return form; } }
		public Size BorderSize { get { return CalcBorderSize(); } }
		public int ContentIndent { get { return CalcContentIndent(BarIndent.Left); } }
		protected virtual Size CalcBorderSize() { return new Size(1, 1); }
		protected virtual int CalcContentIndent(BarIndent indent) { return indent == BarIndent.Left ? 2 : 1; }
	}
}
