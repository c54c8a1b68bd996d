using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The legend that a preview hands to its hint: a surface of hint objects that the hint lays out
	/// and draws below its text. Subclasses place the objects after base.Layout has measured them.
	/// </summary>
	public class HintSurface : HintObject
	{
		private List<HintObject> _Objects = new List<HintObject>();

		public void Add(HintObject hintObject)
		{
			_Objects.Add(hintObject);
		}

		/// <summary>
		/// The smallest rectangle from the surface's origin that holds every object.
		/// </summary>
		public Rectangle GetMaxBounds()
		{
			Rectangle result = Rectangle.Empty;
			foreach (HintObject hintObject in _Objects)
				result = Rectangle.Union(result, hintObject.Bounds);
			return result;
		}

		/// <summary>
		/// Measures every object, then takes the size that holds them all.
		/// </summary>
		public override void Layout(Graphics g)
		{
			foreach (HintObject hintObject in _Objects)
				hintObject.Layout(g);
			Rectangle bounds = GetMaxBounds();
			Width = bounds.Right;
			Height = bounds.Bottom;
		}

		public override void Render(Graphics g)
		{
			RenderBackground(g);
			foreach (HintObject hintObject in _Objects)
				hintObject.Render(g);
		}

		protected virtual void RenderBackground(Graphics g)
		{
		}

		public List<HintObject> Objects
		{
			get { return _Objects; }
		}

		public int ObjectCount
		{
			get { return _Objects.Count; }
		}
	}
}
