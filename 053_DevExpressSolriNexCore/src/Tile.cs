/*
 * Marks a rectangle in a text view that carries an arbitrary object and forwards cursor and mouse
 * events to its owning CoreEventHub, but only the kinds the hub reports it handles. The TextView
 * is attached through SetTextView, and Invalidate repaints the bounds only after that. Equality is
 * based on Bounds.
 */
using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	public class Tile
	{
		private Rectangle _Bounds;
		private object _Object;
		private CoreEventHub _Owner;
		/// <summary>
		/// Null until SetTextView is called, so Invalidate does nothing before that.
		/// </summary>
		private TextView _TextView;

		public Tile(CoreEventHub owner, Rectangle bounds, object obj)
		{
			_Bounds = bounds;
			_Object = obj;
			_Owner = owner;
		}

		public void Invalidate()
		{
			if (_TextView != null)
				_TextView.Invalidate(_Bounds);
		}

		internal void OnSetCursor(EditorSetCursorEventArgs ea)
		{
			// A null owner and a false Handles flag both drop the event silently; the other On
			// methods follow the same rule.
			if (_Owner != null && _Owner.HandlesTileSetCursor)
				_Owner.OnTileSetCursor(this, ea);
		}

		internal void OnMouseDown(EditorMouseEventArgs ea)
		{
			if (_Owner != null && _Owner.HandlesTileMouseDown)
				_Owner.OnTileMouseDown(this, ea);
		}

		internal void OnDoubleClick(EditorMouseEventArgs ea)
		{
			if (_Owner != null && _Owner.HandlesTileDoubleClick)
				_Owner.OnTileDoubleClick(this, ea);
		}

		internal void OnMouseEnter()
		{
			if (_Owner != null && _Owner.HandlesTileMouseEnter)
				_Owner.OnTileMouseEnter(this);
		}

		internal void OnMouseLeave()
		{
			if (_Owner != null && _Owner.HandlesTileMouseLeave)
				_Owner.OnTileMouseLeave(this);
		}
		
		internal void SetTextView(TextView textView)
		{
			_TextView = textView;
		}

		public Rectangle Bounds
		{
			get {return _Bounds;}
			set {_Bounds = value;}
		}

		public object Object
		{
			get {return _Object;}
			set {_Object = value;}
		}

		public CoreEventHub Owner
		{
			get {return _Owner;}
			set {_Owner = value;}
		}

		public TextView TextView
		{
			get { return _TextView; }
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Converts a Tile to its bounds; a null tile throws NullReferenceException.
		/// </summary>
		public static implicit operator Rectangle(Tile tile) { return tile._Bounds; }

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (obj is Tile)
				return Equals((Tile)obj);
			return false;
		}

		/// <summary>
		/// Two different tiles with the same Bounds count as equal, whatever their Object or Owner.
		/// </summary>
		public bool Equals(Tile tile)
		{
			if (ReferenceEquals(tile, null))
				return false;
			if (tile.Bounds == this.Bounds)
				return true;
			if (ReferenceEquals(tile, this))
				return true;

			return false;
		}

		/// <summary>
		/// Two nulls are equal; a null and a non-null tile are not.
		/// </summary>
		public static bool operator ==(Tile tile1, Tile tile2)
		{
			if (ReferenceEquals(tile1, null))
				return ReferenceEquals(tile2, null);
			return tile1.Equals(tile2);
		}

		public static bool operator !=(Tile tile1, Tile tile2)
		{
			return !(tile1 == tile2);
		}
	}
}
