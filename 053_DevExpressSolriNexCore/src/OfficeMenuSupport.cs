/*
 * Wraps menu-layer bars and controls in Office-style classes. OfficeBar holds one MenuBar and
 * returns new wrappers for what its add, find and index calls produce, mostly through
 * OfficeControl.GetControl, which picks the button, combobox or popup subclass from the control's
 * type. OfficePopup forwards each container call to an OfficeBar built around the popup's own bar.
 * OfficeButton relays the menu button's Click to its own event and copies an assigned face and
 * mask onto the button. Wrappers are made on each request, so repeated calls for one control give
 * separate objects.
 */
using System;
using System.ComponentModel;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Represents a menu bar
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("Use DevExpress.SolriNex.Menus.OfficeBar")]
	public class OfficeBar : IOfficeContainer
	{
		MenuBar _Bar;
		internal OfficeBar(MenuBar aBar)
		{
			if (aBar == null)
				throw new ArgumentNullException("aBar");
			_Bar = aBar;
		}

		public OfficeBar(string aBarName)
		{
			if (aBarName == null)
				throw new ArgumentNullException("aBarName");
			if (aBarName == string.Empty)
				throw new ArgumentException("aBarName cannot be an empty string.");
			_Bar = DevExpress.SolriNex.VSCore.Manager.Menus.Bars[aBarName];
		}
		/// <summary>
		/// aPosition is one-based: it is lowered by one before insertion, so a position of 1
		/// inserts at index 0.
		/// </summary>
		public OfficeControl Add(OfficeControlType aType, int aPosition)
		{
			return OfficeControl.GetControl(_Bar.Insert(aPosition - 1, (ControlType)aType));
		}

		public OfficeControl Add(OfficeControlType aType)
		{
			return OfficeControl.GetControl(_Bar.Add((ControlType)aType));
		}

		public OfficeButton AddButton()
		{
			return new OfficeButton(_Bar.AddButton());
		}

		public OfficeComboBox AddComboBox()
		{
			return new OfficeComboBox(_Bar.AddComboBox());
		}

		public OfficeControl AddDropDown()
		{
			return new OfficeControl(_Bar.AddDropdown());
		}

		public OfficeControl AddEdit()
		{
			return new OfficeControl(_Bar.AddEdit());
		}

		public OfficePopup AddPopup()
		{
			return new OfficePopup(_Bar.AddPopup());
		}

		public OfficeControl Find(string caption, OfficeControlType type)
		{
			return OfficeControl.GetControl(_Bar.FindByCaption(caption));
		}

		public OfficeControl Find(string caption)
		{
			return OfficeControl.GetControl(_Bar.FindByCaption(caption));
		}

		public MenuBar Bar
		{
			get { return _Bar; }
		}
		public int Count
		{
			get { return _Bar.Count; }
		}
		public bool IsEmpty
		{
			get { return _Bar.IsEmpty; }
		}

		public OfficeControl this[int index]
		{
			get { return OfficeControl.GetControl(_Bar[index]); }
		}
	}

	/// <summary>
	/// Represents a menu control
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("Use DevExpress.SolriNex.Menus.MenuControl")]
	public class OfficeControl : DisposableObject
	{
		IMenuControl _Control;
		internal OfficeControl(IMenuControl aControl)
		{
			if (aControl == null)
				throw new ArgumentNullException("aControl");
			_Control = aControl;
		}
		/// <summary>
		/// Nothing to release here; OfficeButton overrides this to detach its Click handler from
		/// the menu button.
		/// </summary>
		protected override void Dispose(bool aDisposing)
		{
		}

		public void MoveTo(OfficeBar aBar, int index)
		{
			_Control.MoveTo(aBar.Bar, index);
		}

		public void MoveTo(int index)
		{
			_Control.MoveTo(index);
		}

		public void MoveTo(OfficeBar bar)
		{
			_Control.MoveToEnd(bar.Bar);
		}

		public void MoveTo(OfficeBar bar, OfficeControl control)
		{
			_Control.MoveTo(bar.Bar, control.Control.Index);
		}

		/// <summary>
		/// Keeps the current parent bar and moves to the position the given control currently
		/// holds.
		/// </summary>
		public void MoveTo(OfficeControl control)
		{
			_Control.MoveTo(_Control.Parent, control.Control.Index);
		}

		public void MoveToEnd()
		{
			_Control.MoveToEnd();
		}

		public void MoveToEnd(OfficeBar bar)
		{
			_Control.MoveToEnd(bar.Bar);
		}

		/// <summary>
		/// Position 0 is the first slot of the parent.
		/// </summary>
		public void MoveToStart()
		{
			_Control.MoveTo(0);
		}
		public bool BeginGroup
		{
			get { return Control.BeginGroup; }
			set { Control.BeginGroup = value; }
		}
		public string Caption
		{
			get { return Control.Caption; }
			set { Control.Caption = value; }
		}
		public IMenuControl Control
		{
			get { return _Control; }
		}
		public bool Visible
		{
			get { return Control.Visible; }
			set { Control.Visible = value; }
		}
		public OfficeControlType Type
		{
			get
			{
				return (OfficeControlType)Control.Type;
			}
		}
		/// <summary>
		/// Chooses the wrapper subclass from the control's Type and casts to the matching
		/// interface; other types get a plain OfficeControl. A null control throws when Type is
		/// read.
		/// </summary>
		public static OfficeControl GetControl(IMenuControl aControl)
		{
			switch (aControl.Type)
			{
				case ControlType.Button:
					return new OfficeButton((IMenuButton)aControl);
				case ControlType.ComboBox:
					return new OfficeComboBox((IMenuComboBox)aControl);
				case ControlType.Popup:
					return new OfficePopup((IMenuPopup)aControl);
				default:
					return new OfficeControl(aControl);
			}
		}
	}

	/// <summary>
	/// Represents a button in a menu
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("Use DevExpress.SolriNex.Menus.MenuButton")]
	public class OfficeButton : OfficeControl
	{
		/// <summary>
		/// Starts as an empty TransparentBitmap; assigning Face updates the menu button only when
		/// the new value has a bitmap.
		/// </summary>
		TransparentBitmap _Face;
		internal OfficeButton(IMenuButton aButton) :
			base(aButton)
		{
			_Face = new TransparentBitmap();
			// Each wrapper subscribes its own handler, so several OfficeButton objects for one
			// menu button each raise Click.
			aButton.Click += new MenuButtonClickEventHandler(ehClick);
		}

		private void ehClick(object sender, MenuButtonClickEventArgs e)
		{
			OnClick();
		}

		protected override void Dispose(bool aDisposing)
		{
			// Removing a new delegate for the same instance method detaches the one added in the
			// constructor, since delegates compare by target and method.
			if (Button != null)
				Button.Click -= new MenuButtonClickEventHandler(ehClick);
		}

		protected void OnClick()
		{
			// Click is raised with event args holding this wrapper, and only when a subscriber
			// exists.
			if (Click != null)
				Click(new OfficeButtonEventArgs(this));
		}

		public TransparentBitmap Face
		{
			get { return _Face; }
			set
			{
				_Face = value;
				// A null Face, or one with no bitmap, is stored but leaves the button's current
				// face and mask unchanged.
				if ((_Face != null) && (_Face.Bitmap != null))
				{
					Button.Face = _Face.Bitmap;
					Button.Mask = _Face.MaskBitmap;
				}
			}
		}

		public IMenuButton Button
		{
			get
			{
				try
				{
					return Control as IMenuButton;
				}
				catch
				{
					return null;
				}
			}
		}


		public event OfficeButtonClickHandler Click;
	}

	/// <summary>
	/// Represents a combobox in a menu
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("Use DevExpress.SolriNex.Menus.MenuComboBox")]
	public class OfficeComboBox : OfficeControl
	{
		internal OfficeComboBox(IMenuComboBox aComboBox) : base(aComboBox)
		{
		}

		public IMenuComboBox ComboBox
		{
			// Direct cast; the constructor already requires an IMenuComboBox, so this cannot fail.
			get { return (IMenuComboBox)Control; }
		}
	}

	/// <summary>
	/// Represents a popup in a menu
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("Use types in DevExpress.SolriNex.Menus")]
	public class OfficePopup : OfficeControl, IOfficeContainer
	{
		internal OfficePopup(IMenuPopup aPopup)
			: base(aPopup)
		{
		}
		public OfficeControl Add(OfficeControlType aType, int aPosition)
		{
			return Bar.Add(aType, aPosition);
		}

		public OfficeControl Add(OfficeControlType aType)
		{
			return Bar.Add(aType);
		}

		public OfficeButton AddButton()
		{
			return Bar.AddButton();
		}

		public OfficeComboBox AddComboBox()
		{
			return Bar.AddComboBox();
		}

		public OfficeControl AddDropDown()
		{
			return Bar.AddDropDown();
		}

		public OfficeControl AddEdit()
		{
			return Bar.AddEdit();
		}

		public OfficePopup AddPopup()
		{
			return Bar.AddPopup();
		}

		public OfficeControl Find(string caption, OfficeControlType type)
		{
			return Bar.Find(caption, type);
		}

		public OfficeControl Find(string caption)
		{
			return Bar.Find(caption);
		}

		public OfficeBar Bar
		{
			get
			{
				// Builds a new OfficeBar over the popup's MenuBar on each access; that constructor
				// throws ArgumentNullException if the popup's bar is null.
				return new OfficeBar(Popup.Bar);
			}
		}
		public int Count
		{
			get { return Bar.Count; }
		}
		public bool IsEmpty
		{
			// Counts the popup's bar rather than asking MenuBar.IsEmpty as OfficeBar does.
			get { return (Count == 0); }
		}

		public IMenuPopup Popup
		{
			get { return (IMenuPopup)Control; }
		}

		public OfficeControl this[int index]
		{
			get { return Bar[index]; }
		}
	}
}
