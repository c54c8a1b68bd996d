// Stand-in for the control suite's painting helpers (DevExpress.ZenmeRix.Controls.Utils.Drawing, .Paint, .WXPaint):
// a graphics cache of brushes and pens, object painters with their arguments, and the saved clip regions.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DevExpress.ZenmeRix.Controls.Utils.Drawing {
	public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

	/// <summary>
	/// Hands out brushes and pens for one Graphics and disposes them with itself.
	/// </summary>
	public class GraphicsCache : IDisposable {
		readonly Dictionary<Color, Brush> brushes = new Dictionary<Color, Brush>();
		readonly Dictionary<Color, Pen> pens = new Dictionary<Color, Pen>();
		Graphics graphics;
		readonly GraphicsPaint paint = new GraphicsPaint();
		public GraphicsCache(Graphics graphics) { this.graphics = graphics; }
		public GraphicsCache(PaintEventArgs e) : this(e.Graphics) { }
		public Graphics Graphics { get { return graphics; } set { graphics = value; } }
		public GraphicsPaint Paint { get { return paint; } }
		public Brush GetSolidBrush(Color color) {
			Brush brush;
			if(!brushes.TryGetValue(color, out brush)) brushes[color] = brush = new SolidBrush(color);
			return brush;
		}
		public Pen GetPen(Color color) {
			Pen pen;
			if(!pens.TryGetValue(color, out pen)) pens[color] = pen = new Pen(color);
			return pen;
		}
		public void FillRectangle(Color color, Rectangle bounds) { graphics.FillRectangle(GetSolidBrush(color), bounds); }
		public void Dispose() {
			foreach(Brush brush in brushes.Values) brush.Dispose();
			foreach(Pen pen in pens.Values) pen.Dispose();
			brushes.Clear();
			pens.Clear();
		}
	}

	public class GraphicsPaint {
		public void DrawRectangle(Graphics graphics, Pen pen, Rectangle bounds) {
			graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}
		public void FillRectangle(Graphics graphics, Brush brush, Rectangle bounds) { graphics.FillRectangle(brush, bounds); }
	}

	public class ObjectInfoArgs {
		GraphicsCache cache;
		Rectangle bounds;
		ObjectState state;
		public ObjectInfoArgs() { }
		public ObjectInfoArgs(GraphicsCache cache) { this.cache = cache; }
		public ObjectInfoArgs(GraphicsCache cache, Rectangle bounds, ObjectState state) { this.cache = cache; this.bounds = bounds; this.state = state; }
		public GraphicsCache Cache { get { return cache; } set { cache = value; } }
		public Graphics Graphics { get { return cache == null ? null : cache.Graphics; } }
		public virtual Rectangle Bounds { get { return bounds; } set { bounds = value; } }
		public virtual ObjectState State { get { return state; } set { state = value; } }
	}

	/// <summary>
	/// Draws one kind of element from its arguments.
	/// </summary>
	public abstract class ObjectPainter {
		public abstract void DrawObject(ObjectInfoArgs e);
	}

	public class HeaderObjectInfoArgs : ObjectInfoArgs {
		string caption = string.Empty;
		AppearanceObject appearance = new AppearanceObject();
		public string Caption { get { return caption; } set { caption = value ?? string.Empty; } }
		public AppearanceObject Appearance { get { return appearance; } }
	}

	/// <summary>
	/// Paints a column header: a raised button face with its caption.
	/// </summary>
	public class HeaderObjectPainter : ObjectPainter {
		public override void DrawObject(ObjectInfoArgs e) {
			HeaderObjectInfoArgs header = e as HeaderObjectInfoArgs;
			ButtonState buttonState = (e.State & ObjectState.Pressed) != 0 ? ButtonState.Pushed : ButtonState.Normal;
			ControlPaint.DrawButton(e.Graphics, e.Bounds, buttonState);
			if(header != null)
				header.Appearance.DrawString(e.Cache, header.Caption, Rectangle.Inflate(e.Bounds, -3, 0));
		}
	}

	public class CheckObjectInfoArgs : ObjectInfoArgs {
		CheckState checkState;
		AppearanceObject appearance;
		public CheckObjectInfoArgs(AppearanceObject appearance) { this.appearance = appearance ?? new AppearanceObject(); }
		public AppearanceObject Appearance { get { return appearance; } }
		public virtual CheckState CheckState { get { return checkState; } set { checkState = value; } }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Paint {
	/// <summary>
	/// Saves a Graphics' clip region under a handle and puts it back later.
	/// </summary>
	public class Clipping {
		readonly Dictionary<IntPtr, Region> saved = new Dictionary<IntPtr, Region>();
		int next;
		public IntPtr MySaveClip(Graphics graphics) {
			IntPtr handle = new IntPtr(++next);
			saved[handle] = graphics.Clip;
			return handle;
		}
		public void MyRestoreClip(Graphics graphics, IntPtr handle) {
			Region region;
			if(!saved.TryGetValue(handle, out region)) return;
			saved.Remove(handle);
			graphics.Clip = region;
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// The themed painting (a class: its callers reach it through the namespace that holds it).
	/// </summary>
	public static class WXPaint {
		/// <summary>
		/// Whether the system draws controls with visual styles.
		/// </summary>
		public class Painter {
			public static bool ThemesEnabled { get { return Application.RenderWithVisualStyles && VisualStyleInformation.IsEnabledByUser; } }
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Text {
	public static class TextUtils {
		public static Size GetStringSize(Graphics graphics, string text, Font font) {
			return Size.Ceiling(graphics.MeasureString(text ?? string.Empty, font));
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Frames {
	/// <summary>
	/// A property grid with the command-link colours and the flat look of the suite's frame.
	/// </summary>
	public class PropertyGridEx : PropertyGrid {
		bool drawFlat;
		public bool DrawFlat { get { return drawFlat; } set { drawFlat = value; ToolbarVisible = !value; } }
	}
}
