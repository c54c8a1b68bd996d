/*
 * A small hand-cursor window that paints a smart-tag button and drops a popup menu of refactoring
 * providers beneath itself. A left mouse-up replaces any open menu with a new one built from the
 * providers given to SetProviders. Hovering opens a menu only after the cursor has moved more than
 * two pixels from where it was at load or at the last non-left click. Picking an item raises
 * MenuAccepted, runs the item and closes the window. Leaving the window raises TagDeactivated
 * unless the menu is active. Colors come from options that are loaded on first use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
namespace JalmeVo
{
	public class SmartTagWindow : MessageHintBase
	{
		private const int INT_MenuSpace = 1;
		private IContainer components;
		private SmartTagOptions _Options;
		private bool _MouseInForm;
		private bool _HasRecommendedRefactorings;
		private SmartTagPopupMenu _Menu;
		private SmartTagProviderBase[] _Providers;
		/// <summary>
		/// The same request struct is reused; its Window is set to the current handle each time
		/// tracking is renewed.
		/// </summary>
		private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
		/// <summary>
		/// Starts true so hovering cannot open a menu until the cursor has been moved.
		/// </summary>
		private bool _ForbidMenu;
		private Point _InitialCaretPos;
		public event EventHandler MenuAccepted;
		public event EventHandler MenuClosed;
		public event EventHandler TagDeactivated;
		public SmartTagWindow() { InitializeComponent(); InitializeVariables(); }
		private void InitializeVariables()
		{
			_TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
			_TrackMouseEventRequestArgs.Initialize();
			_ForbidMenu = true;
			_InitialCaretPos = Point.Empty;
		}
		private void InitializeComponent() {
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.BorderColor = System.Drawing.Color.Transparent;
			this.ClientSize = new System.Drawing.Size(24, 10);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.DockPadding.All = 2;
			this.IsDragableByMouse = false;
			this.Name = "SmartTagWindow";
			this.Click += new System.EventHandler(this.AvailabilitySmartTag_Click);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SmartTagWindow_MouseUp);
			this.Load += new System.EventHandler(this.SmartTagWindow_Load);
			this.MouseHover += new System.EventHandler(this.AvailabilitySmartTag_MouseHover);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.AvailabilitySmartTag_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SmartTagWindow_MouseMove);
			this.MouseEnter += new System.EventHandler(this.AvailabilitySmartTag_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.AvailabilitySmartTag_MouseLeave);
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void Menu_Accepted(object sender, ISmartTagItem item)
		{
			if (MenuAccepted != null)
				MenuAccepted(this, EventArgs.Empty);
			ISmartTagItem provider = item;
			if (provider != null)
				ExecuteRefactoring(provider);
		}
		private void Menu_MenuClosed(object sender, EventArgs e)
		{
			if (_Menu != null)
				_Menu.BeginInvoke(new EventHandler(HideClosedMenu), new object[] { _Menu, EventArgs.Empty });
			if (MenuClosed != null)
				MenuClosed(this, EventArgs.Empty);
		}
		private void HideClosedMenu(object sender, EventArgs e)
		{
			SmartTagPopupMenu menu = sender as SmartTagPopupMenu;
			if (menu == null)
				return;
			menu.Hide();
			// Only clears the field if no newer menu has replaced this one in the meantime.
			if (_Menu == menu)
				_Menu = null;
		}
		private void HideMenuWindow()
		{
			if (_Menu == null) 
				return;
			_Menu.Hide();
			_Menu = null;
		}
		private void InitializeMenu()
		{
			// With no providers no menu is created, and _Menu keeps its previous value.
			if (_Providers == null || _Providers.Length == 0)
				return;
			// The menu sits at the window's left edge, one pixel below its bottom; for example,
			// Left 100 and Bottom 50 give (100, 51).
			Point p = new Point(Left, Bottom + INT_MenuSpace);
			_Menu = SmartTagPopupMenu.Create(p, _Providers);
			_Menu.MenuClosed += new EventHandler(Menu_MenuClosed);
			_Menu.Accepted += new MenuItemAcceptedEventHandler(Menu_Accepted);
			_Menu.ShowPopup(p);
		}
		private void ExecuteRefactoring(ISmartTagItem provider)
		{
			try
			{
				SmartTagUtils.Execute(provider);
			}
			catch(Exception ex)
			{
				DevExpress.SolriNex.Diagnostics.General.Log.SendException(ex);
			}
			finally
			{
				// The window closes whether the item ran or threw; the exception is logged and not
				// rethrown.
				Close();
			}
		}
		private SmartTagOptions Options
		{
			get
			{
				// Options are created and loaded once, then cached for every later color lookup.
				if(_Options == null)
				{
					_Options = new SmartTagOptions();
					_Options.Load();
				}
				return _Options;
			}
		}
		public void CloseMenu()
		{
			// A null or disposed menu is ignored, and an inactive one is left as is.
			if ((_Menu == null) || (_Menu.IsDisposed == true))
				return;
			if (_Menu.IsActive == true) 
			{
				_Menu.HidePopup();
			}
		}
		public bool MenuActive
		{
			get 
			{
				if ( _Menu == null ) 
					return false;
				return _Menu.IsActive;
			}
		}
		public override void BestLayout()
		{
			SizeF bestSize = SmartTagPainting.GetBestSize();
			// Sizes are truncated; a best width of 23.7 becomes 23.
			Width = (int)bestSize.Width;
			Height = (int)bestSize.Height;
		}
		public bool MouseInForm 
		{
			get { return _MouseInForm; }
			set { _MouseInForm = value; }
		}
		public static int DefaultWidth 
		{
			get { return 24; }
		}
		public void SetProviders( SmartTagProviderBase[] providers )
		{
			_Providers = providers;
		}
		private Color GetBorderColor()
		{
			if ( _HasRecommendedRefactorings )
				return Options.RecommendedBorderColor;
			return Options.BorderColor;
		}
		private Color GetCircleColor()
		{
			if ( _HasRecommendedRefactorings )
				return Options.RecommendedCircleColor;
			return Options.CircleColor;
		}
		private int GetCircleOpacity()
		{
			if ( _HasRecommendedRefactorings )
				return Options.RecommendedCircleOpacity;
			return Options.CircleOpacity;
		}
		public void DrawIcon( Graphics gr, RectangleF rect )
		{
			SmartTagPainting.DrawButton(gr, rect, false, false, GetBorderColor(), GetCircleColor(), GetCircleOpacity());
		}
		public void DrawIconInSelection( Graphics gr, RectangleF rect )
		{
			SmartTagPainting.DrawButton(gr, rect, true, true, GetBorderColor(), GetCircleColor(), GetCircleOpacity());
		}
		public void DrawInsertIcon( Graphics gr, RectangleF rect )
		{
			SmartTagPainting.DrawButton(gr, rect, true, true, GetBorderColor(), GetCircleColor(), GetCircleOpacity());
		}
		private void AvailabilitySmartTag_Paint(object sender, PaintEventArgs e)
		{
			DrawInsertIcon(e.Graphics, ClientRectangle);
		}
		private void AvailabilitySmartTag_Click(object sender, EventArgs e)
		{
		}
		private bool CursorWasShifted(Point cursor)
		{
			// The tolerance is two pixels on either axis: from (100,100), a cursor at (103,100)
			// counts as shifted, but one at (102,102) does not.
			return Math.Abs(cursor.X-_InitialCaretPos.X) > 2 || Math.Abs(cursor.Y-_InitialCaretPos.Y) > 2;
		}
		private void SmartTagWindow_MouseUp(object sender, MouseEventArgs e)
		{
			// A non-left button locks the menu again, records a new baseline position and renews
			// mouse tracking.
			if ( e.Button != MouseButtons.Left ) 
			{
				_ForbidMenu = true;
				_InitialCaretPos = Cursor.Position;
				_TrackMouseEventRequestArgs.Window = (HWND)Handle;
				NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
			}
			else 
			{
				// A left button always replaces any open menu with a fresh one.
				CloseMenu();
				InitializeMenu();
			}
		}
		private void AvailabilitySmartTag_MouseEnter(object sender, EventArgs e)
		{
			_MouseInForm = true;
		}
		private void AvailabilitySmartTag_MouseHover(object sender, EventArgs e)
		{
			// Hover opens a menu only if none exists and movement has unlocked it.
			if (_Menu == null && _ForbidMenu == false)
				InitializeMenu();
		}
		private void AvailabilitySmartTag_MouseLeave(object sender, EventArgs e)
		{
			_MouseInForm = false;
			// While the menu is active, leaving the tag does not deactivate it.
			if ( !MenuActive && TagDeactivated != null )
				TagDeactivated(this, EventArgs.Empty);
		}
		private void SmartTagWindow_MouseMove(object sender, MouseEventArgs e)
		{
			// Once movement has unlocked the menu, no more checks are made until a non-left click
			// locks it again.
			if ( !_ForbidMenu )
				return;
			if ( CursorWasShifted(Cursor.Position) ) 
			{
				_InitialCaretPos = Cursor.Position;
				_ForbidMenu = false;
				_TrackMouseEventRequestArgs.Window = (HWND)Handle;
				NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
			}
		}
		private void SmartTagWindow_Load(object sender, System.EventArgs e)
		{
			// The cursor position at load is the first baseline for CursorWasShifted.
			_InitialCaretPos = Cursor.Position;
		}

	}
}
