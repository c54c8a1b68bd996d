/*
 * Serves as the central point through which tile mouse and cursor notifications reach plug-ins.
 * Each of its five events is stored in a private delegate field whose add and remove accessors are
 * synchronized. A matching On method raises each event with this hub as sender, wrapping the tile,
 * and for the set-cursor and mouse events also the editor arguments, into tile event args. The
 * Handles properties report whether any handler is attached, so callers can skip work when no one
 * listens. Tiles made through NewTile record this hub as owner, and TileIsOurs checks that link.
 */
namespace DevExpress.SolriNex.Core
{
	using System.Drawing;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

	#region CoreEventHub	
	[ToolboxItem(false)]
	public class CoreEventHub : Component
	{
        #region Event management
        #region TileSetCursor
		/// <summary>
		/// Backing delegate for TileSetCursor. It is null while no handler is attached, and both
		/// HandlesTileSetCursor and OnTileSetCursor test for that.
		/// </summary>
		private TileSetCursorEventHandler TileSetCursorDelegate;
        [Category("Tiles"), Description("Occurs when the mouse is over a Tile located inside a TextView. Provides an opportunity for plug-ins to change the cursor.")]
        public event TileSetCursorEventHandler TileSetCursor
		{
			// Synchronized makes the accessor run under a lock on this instance. Concurrent
			// subscribe and unsubscribe calls therefore can't lose a handler while the delegate is
			// being recombined.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{
				TileSetCursorDelegate += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove 
			{
				TileSetCursorDelegate -= value;
			}
		}
        #endregion

        #region TileDoubleClick
        private TileMouseEventHandler TileDoubleClickDelegate;
        [Category("Tiles"), Description("Occurs when the mouse double-clicks on a Tile located inside a TextView. Provides an opportunity for plug-ins to respond to double-clicks in their Tiles.")]
        public event TileMouseEventHandler TileDoubleClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{
				TileDoubleClickDelegate += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove 
			{
				TileDoubleClickDelegate -= value;
			}
		}
		#endregion

        #region TileMouseDown
        private TileMouseEventHandler TileMouseDownDelegate;
        [Category("Tiles"), Description("Occurs when the mouse clicked on a Tile located inside a TextView. Provides an opportunity for plug-ins to respond to clicks in their Tiles.")]
        public event TileMouseEventHandler TileMouseDown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{
				TileMouseDownDelegate += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove 
			{
				TileMouseDownDelegate -= value;
			}
		}
		#endregion

        #region TileMouseEnter
        private TileEventHandler TileMouseEnterDelegate;
        [Category("Tiles"), Description("Occurs when the mouse enters a Tile. Provides an opportunity for plug-ins to invalidate (and later repaint) their Tiles.")]
		public event TileEventHandler TileMouseEnter
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{
				TileMouseEnterDelegate += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove 
			{
				TileMouseEnterDelegate -= value;
			}
		}
		#endregion

        #region TileMouseLeave
        private TileEventHandler TileMouseLeaveDelegate;
        [Category("Tiles"), Description("Occurs when the mouse leaves a Tile. Provides an opportunity for plug-ins to invalidate (and later repaint) their Tiles.")]
		public event TileEventHandler TileMouseLeave
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{
				TileMouseLeaveDelegate += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove 
			{
				TileMouseLeaveDelegate -= value;
			}
		}
		#endregion
        #endregion

        #region FireEvents
        /// <summary>
        /// Raises TileSetCursor only when a handler exists. The tile and the editor's set-cursor
        /// args are joined into one TileSetCursorEventArgs, so a handler sees both.
        /// </summary>
        internal virtual void OnTileSetCursor(Tile tile, EditorSetCursorEventArgs ea)
		{
			if (TileSetCursorDelegate != null)
                TileSetCursorDelegate(this, new TileSetCursorEventArgs(tile, ea));
		}

		public virtual void OnTileDoubleClick(Tile tile, EditorMouseEventArgs ea)
		{
			if (TileDoubleClickDelegate != null)
				TileDoubleClickDelegate(this, new TileMouseEventArgs(tile, ea));
		}

		public virtual void OnTileMouseDown(Tile tile, EditorMouseEventArgs ea)
		{
			if (TileMouseDownDelegate != null)
				TileMouseDownDelegate(this, new TileMouseEventArgs(tile, ea));
		}

		/// <summary>
		/// Enter and leave pass only the tile; unlike the mouse and cursor events, there are no
		/// editor arguments to forward.
		/// </summary>
		internal void OnTileMouseEnter(Tile tile)
		{
			if (TileMouseEnterDelegate != null)
				TileMouseEnterDelegate(this, new TileEventArgs(tile));
        }

		internal void OnTileMouseLeave(Tile tile)
		{
			if (TileMouseLeaveDelegate != null)
				TileMouseLeaveDelegate(this, new TileEventArgs(tile));
		}
		#endregion

		#region Properties

        #region HandlesTileMouseDown
        /// <summary>
        /// True once any handler is attached to TileMouseDown. It turns false again after the last
        /// handler is removed and the delegate returns to null.
        /// </summary>
        internal bool HandlesTileMouseDown
		{
			get { return !(TileMouseDownDelegate == null); }
        }
		#endregion

        #region HandlesTileDoubleClick
        internal bool HandlesTileDoubleClick
		{
            get { return !(TileDoubleClickDelegate == null); }
        }
		#endregion

        #region HandlesTileSetCursor
        internal bool HandlesTileSetCursor
		{
            get { return !(TileSetCursorDelegate == null); }
        }
		#endregion

        #region HandlesTileMouseEnter
        internal bool HandlesTileMouseEnter
		{
            get { return !(TileMouseEnterDelegate == null); }
        }
		#endregion

        #region HandlesTileMouseLeave
        internal bool HandlesTileMouseLeave
		{
            get { return !(TileMouseLeaveDelegate == null); }
		}
		#endregion
		#endregion

		#region Methods

        #region NewTile
		/// <summary>
		/// Creates a tile whose owner is this hub, with the given bounds and attached object.
		/// TileIsOurs relies on that owner link.
		/// </summary>
		public virtual Tile NewTile(System.Drawing.Rectangle bounds, object obj)
		{
			return new Tile(this, bounds, obj);
		}
		#endregion
		#region TileIsOurs
		/// <summary>
		/// Returns false for null and for tiles owned by another hub. For example, a tile made by
		/// NewTile on hub A gives true on A and false on hub B.
		/// </summary>
		public virtual bool TileIsOurs(Tile tile)
		{
			return tile != null && tile.Owner == this;
		}
		#endregion

        #endregion
    }
	#endregion	
}
