// Stand-in for the control suite's tool tips (DevExpress.ZenmeRix.Controls.Utils): a controller that asks its
// owner what is under the mouse, lets it adjust the tip before it shows, and shows it in a Windows Forms tool tip.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public enum ToolTipType { Default, Standard, SuperTip }

	public class ToolTipItem {
		string text;
		public ToolTipItem(string text) { this.text = text ?? string.Empty; }
		public string Text { get { return text; } set { text = value ?? string.Empty; } }
	}
	public class ToolTipTitleItem : ToolTipItem {
		public ToolTipTitleItem(string text) : base(text) { }
		public ImageList Images { get; set; }
		public int ImageIndex { get; set; }
		public int ImageToTextDistance { get; set; }
	}
	public class ToolTipItemCollection : List<ToolTipItem> {
		public ToolTipTitleItem AddTitle(string text) {
			ToolTipTitleItem item = new ToolTipTitleItem(text);
			Add(item);
			return item;
		}
		public ToolTipItem Add(string text) {
			ToolTipItem item = new ToolTipItem(text);
			Add(item);
			return item;
		}
	}
	/// <summary>
	/// A tip of several items: a title and text lines.
	/// </summary>
	public class SuperToolTip {
		readonly ToolTipItemCollection items = new ToolTipItemCollection();
		public ToolTipItemCollection Items { get { return items; } }
		public override string ToString() {
			StringBuilder text = new StringBuilder();
			foreach(ToolTipItem item in items) {
				if(text.Length > 0) text.Append(Environment.NewLine);
				text.Append(item.Text);
			}
			return text.ToString();
		}
	}

	/// <summary>
	/// What a tip is shown for: the object under the mouse and its text. A new object hides the old tip.
	/// </summary>
	public class ToolTipControlInfo {
		public ToolTipControlInfo() { }
		public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
		public object Object { get; set; }
		public string Text { get; set; }
		public string Title { get; set; }
		public int Interval { get; set; }
		public SuperToolTip SuperTip { get; set; }
	}

	public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs {
		public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object selectedObject, ToolTipControlInfo info, Point controlMousePosition) {
			SelectedControl = control; SelectedObject = selectedObject; Info = info; ControlMousePosition = controlMousePosition;
		}
		public Control SelectedControl { get; private set; }
		public object SelectedObject { get; set; }
		public ToolTipControlInfo Info { get; set; }
		public Point ControlMousePosition { get; private set; }
	}
	public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

	public class ToolTipControllerShowEventArgs : EventArgs {
		public ToolTipControllerShowEventArgs(Control control, object selectedObject, string toolTip, string title) {
			SelectedControl = control; SelectedObject = selectedObject; ToolTip = toolTip; Title = title; Show = true; AutoHide = true; ImageIndex = -1;
		}
		public Control SelectedControl { get; private set; }
		public object SelectedObject { get; private set; }
		public string ToolTip { get; set; }
		public string Title { get; set; }
		public bool Show { get; set; }
		public bool AutoHide { get; set; }
		public ImageList ImageList { get; set; }
		public int ImageIndex { get; set; }
	}
	public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);

	/// <summary>
	/// Implemented by the suite's controls: the text of their own tip.
	/// </summary>
	public interface IToolTipControlClient {
		string ToolTipText { get; }
	}

	public class ToolTipController : Component {
		static ToolTipController defaultController;
		readonly ToolTip toolTip = new ToolTip();
		readonly List<Control> clients = new List<Control>();
		readonly Dictionary<Control, ToolTipControlInfo> tips = new Dictionary<Control, ToolTipControlInfo>();
		object shownObject;
		Control shownControl;

		public ToolTipController() { }
		public ToolTipController(IContainer container) : this() { if(container != null) container.Add(this); }
		public static ToolTipController DefaultController {
			get { return defaultController ?? (defaultController = new ToolTipController()); }
		}
		/// <summary>
		/// ToolTipType is only stored in this stub and never read. Every tip, a super tip included,
		/// is shown by the Windows Forms tool tip as plain text, with a super tip's items joined by
		/// line breaks. The suite's controller instead draws super tips in its own window.
		/// </summary>
		public ToolTipType ToolTipType { get; set; }
		public int InitialDelay { get { return toolTip.InitialDelay; } set { toolTip.InitialDelay = value; } }
		public int AutoPopDelay { get { return toolTip.AutoPopDelay; } set { toolTip.AutoPopDelay = value; } }
		public ImageList ImageList { get; set; }
		/// <summary>
		/// Gives the control a tip of its own; null or empty text takes it away.
		/// </summary>
		public void SetToolTip(Control control, string text) {
			if(string.IsNullOrEmpty(text)) { tips.Remove(control); return; }
			tips[control] = new ToolTipControlInfo(control, text);
			AddClientControl(control);
		}
		public void SetSuperTip(Control control, SuperToolTip superTip) {
			if(superTip == null) { tips.Remove(control); return; }
			tips[control] = new ToolTipControlInfo(control, superTip.ToString()) { SuperTip = superTip };
			AddClientControl(control);
		}

		public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
		public event ToolTipControllerBeforeShowEventHandler BeforeShow;

		/// <summary>
		/// Starts showing tips over the control as the mouse moves on it.
		/// </summary>
		public void AddClientControl(Control control) {
			if(control == null || clients.Contains(control)) return;
			clients.Add(control);
			control.MouseMove += OnClientMouseMove;
			control.MouseLeave += OnClientMouseLeave;
		}
		public void RemoveClientControl(Control control) {
			if(control == null || !clients.Remove(control)) return;
			control.MouseMove -= OnClientMouseMove;
			control.MouseLeave -= OnClientMouseLeave;
			if(control == shownControl) HideHint();
		}
		void OnClientMouseMove(object sender, MouseEventArgs e) {
			Control control = (Control)sender;
			ToolTipControlInfo info = GetInfo(control, e.Location);
			if(info == null) {
				HideHint();
				return;
			}
			if(shownControl == control && Equals(shownObject, info.Object)) return;
			HideHint();
			ToolTipControllerShowEventArgs args = new ToolTipControllerShowEventArgs(control, info.Object, GetText(info), info.Title);
			// This stub hands the image list, and the ImageIndex of the show arguments, to
			// BeforeShow but never draws the image. The suite's controller shows the chosen image
			// beside the tip text.
			args.ImageList = ImageList;
			if(BeforeShow != null) BeforeShow(this, args);
			if(!args.Show || string.IsNullOrEmpty(args.ToolTip)) return;
			shownControl = control;
			shownObject = info.Object;
			toolTip.ToolTipTitle = args.Title ?? string.Empty;
			if(info.Interval > 0) toolTip.InitialDelay = info.Interval;
			toolTip.Show(args.ToolTip, control, e.X, e.Y + SystemInformation.CursorSize.Height / 2);
		}
		void OnClientMouseLeave(object sender, EventArgs e) { HideHint(); }
		ToolTipControlInfo GetInfo(Control control, Point point) {
			ToolTipControlInfo info;
			IToolTipControlClient client = control as IToolTipControlClient;
			if(!tips.TryGetValue(control, out info) && client != null && !string.IsNullOrEmpty(client.ToolTipText)) info = new ToolTipControlInfo(control, client.ToolTipText);
			if(GetActiveObjectInfo != null) {
				ToolTipControllerGetActiveObjectInfoEventArgs args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, null, info, point);
				GetActiveObjectInfo(this, args);
				info = args.Info;
			}
			return info;
		}
		static string GetText(ToolTipControlInfo info) {
			if(info.SuperTip != null && info.SuperTip.Items.Count > 0) return info.SuperTip.ToString();
			return info.Text;
		}
		public void HideHint() {
			if(shownControl != null && !shownControl.IsDisposed) toolTip.Hide(shownControl);
			shownControl = null;
			shownObject = null;
		}
		protected override void Dispose(bool disposing) {
			if(disposing) {
				foreach(Control control in clients.ToArray()) RemoveClientControl(control);
				toolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Win {
	/// <summary>
	/// A small borderless window that shows a line of text near a point of the screen.
	/// </summary>
	public class ToolTipWindow : Form {
		string toolTip = string.Empty;
		public ToolTipWindow() {
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
		}
		protected override bool ShowWithoutActivation { get { return true; } }
		public string ToolTip { get { return toolTip; } set { toolTip = value ?? string.Empty; Invalidate(); } }
		/// <summary>
		/// Shows the tip at the location; if it would cover the point it is about, it moves below the point.
		/// </summary>
		public void ShowTip(Point location, Point point) {
			Size = TextRenderer.MeasureText(toolTip, Font) + new Size(8, 6);
			Rectangle bounds = new Rectangle(location, Size);
			if(bounds.Contains(point)) bounds.Y = point.Y + 1;
			Bounds = bounds;
			Show();
		}
		public void HideTip() { Hide(); }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			e.Graphics.DrawRectangle(SystemPens.InfoText, 0, 0, Width - 1, Height - 1);
			TextRenderer.DrawText(e.Graphics, toolTip, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}
}
