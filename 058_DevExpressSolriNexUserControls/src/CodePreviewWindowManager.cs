using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// The code preview windows on screen. A menu shown over them makes them see-through
	/// (MakeTransparent) and solid again when it goes (MakeOpaque).
	/// </summary>
	public static class CodePreviewWindowManager
	{
		const double TransparentOpacity = 0.3;
		static readonly List<Form> _Windows = new List<Form>();

		internal static void Add(Form window)
		{
			if (!_Windows.Contains(window))
				_Windows.Add(window);
		}

		internal static void Remove(Form window)
		{
			_Windows.Remove(window);
		}

		/// <summary>
		/// True when a preview window on screen overlaps the bounds (screen coordinates).
		/// </summary>
		public static bool IntersectsWith(Rectangle bounds)
		{
			foreach (Form window in _Windows)
				if (window.Visible && window.Bounds.IntersectsWith(bounds))
					return true;
			return false;
		}

		public static void MakeTransparent()
		{
			foreach (Form window in _Windows)
				window.Opacity = TransparentOpacity;
		}

		public static void MakeOpaque()
		{
			foreach (Form window in _Windows)
				window.Opacity = 1.0;
		}
	}
}
