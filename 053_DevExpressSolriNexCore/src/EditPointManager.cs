/*
 * Creates EditPoint objects from a line and offset, a SourcePoint or a character position, every
 * overload ending in the four-argument RequestEditPoint, and tracks them through weak references
 * so that Dispose can dispose those still alive.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Makes the edit points that SolriNex.EditPoints hands out and disposes, on shutdown, those
	/// still alive.
	/// </summary>
	public class EditPointManager : IDisposable
	{
		private const string STR_Unnamed = "";
		/// <summary>
		/// Weak references: the manager never keeps a point alive; holding it is up to the caller.
		/// </summary>
		private List<WeakReference> _Points = new List<WeakReference>();

		private EditPoint Add(EditPoint point)
		{
			// Dead references are pruned on each add, so the list grows only with points still
			// reachable.
			_Points.RemoveAll(delegate(WeakReference reference) { return !reference.IsAlive; });
			_Points.Add(new WeakReference(point));
			return point;
		}
		public EditPoint RequestEditPoint(TextDocument document, int line, int offset, string name)
		{
			return Add(new EditPoint(document, line, offset, name));
		}
		public EditPoint RequestEditPoint(TextDocument document, int line, int offset)
		{
			return RequestEditPoint(document, line, offset, STR_Unnamed);
		}
		public EditPoint RequestEditPoint(TextDocument document, SourcePoint point, string name)
		{
			return RequestEditPoint(document, point.Line, point.Offset, name);
		}
		public EditPoint RequestEditPoint(TextDocument document, SourcePoint point)
		{
			return RequestEditPoint(document, point, STR_Unnamed);
		}
		/// <summary>
		/// position is a character position of the document, counting from 0.
		/// </summary>
		public EditPoint RequestEditPoint(TextDocument document, int position, string name)
		{
			// GetPoint turns the position into a line and offset first.
			return RequestEditPoint(document, document.GetPoint(position), name);
		}
		public EditPoint RequestEditPoint(TextDocument document, int position)
		{
			return RequestEditPoint(document, position, STR_Unnamed);
		}
		/// <summary>
		/// Points already collected are skipped; after Clear the manager can go on adding points.
		/// </summary>
		public void Dispose()
		{
			foreach (WeakReference reference in _Points)
			{
				EditPoint point = reference.Target as EditPoint;
				if (point != null)
					point.Dispose();
			}
			_Points.Clear();
		}
	}
}
