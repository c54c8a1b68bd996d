/*
 * Mirrors the host's command-bar enums from Microsoft.VisualStudio.CommandBars with the add-in's
 * own enums, each member set to the host member's number, so EnumConverter can cross between them
 * with plain casts. Alongside them come the event arguments for button clicks and combo box
 * changes, and the interfaces through which the add-in reads and changes menu controls, buttons,
 * combo boxes and popups. Those interfaces are typed with these enums instead of the Mso ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.SolriNex.Menus
{
	/// <summary>
	/// The kinds of menu control, numbered as the host's command bars number them. All stands for
	/// any kind in a search; the other names are the ones the add-in's code knows them by.
	/// </summary>
	public enum ControlType
	{
		/// <summary>
		/// -1 matches no host member; All cast to MsoControlType stays the bare number -1.
		/// </summary>
		All = -1,
		Custom = MsoControlType.msoControlCustom,
		Button = MsoControlType.msoControlButton,
		Edit = MsoControlType.msoControlEdit,
		DropDown = MsoControlType.msoControlDropdown,
		ComboBox = MsoControlType.msoControlComboBox,
		ButtonDropDown = MsoControlType.msoControlButtonDropdown,
		SplitDropDown = MsoControlType.msoControlSplitDropdown,
		OCXDropDown = MsoControlType.msoControlOCXDropdown,
		GenericDropDown = MsoControlType.msoControlGenericDropdown,
		GraphicDropDown = MsoControlType.msoControlGraphicDropdown,
		Popup = MsoControlType.msoControlPopup,
		GraphicPopup = MsoControlType.msoControlGraphicPopup,
		ButtonPopup = MsoControlType.msoControlButtonPopup,
		SplitButtonPopup = MsoControlType.msoControlSplitButtonPopup,
		SplitButtonMRUPopup = MsoControlType.msoControlSplitButtonMRUPopup,
		Label = MsoControlType.msoControlLabel,
		ExpandingGrid = MsoControlType.msoControlExpandingGrid,
		SplitExpandingGrid = MsoControlType.msoControlSplitExpandingGrid,
		Grid = MsoControlType.msoControlGrid,
		Gauge = MsoControlType.msoControlGauge,
		GraphicCombo = MsoControlType.msoControlGraphicCombo,
		Pane = MsoControlType.msoControlPane,
		ActiveX = MsoControlType.msoControlActiveX,
		Spinner = MsoControlType.msoControlSpinner,
		LabelEx = MsoControlType.msoControlLabelEx,
		WorkPane = MsoControlType.msoControlWorkPane,
		AutoCompleteCombo = MsoControlType.msoControlAutoCompleteCombo,
		/// <summary>
		/// The aliases below share numbers with earlier members, so they compare equal to them. A
		/// switch cannot list both as cases, and ToString on such a value may return either name.
		/// </summary>
		popup = Popup,
		MenuPopup = Popup,
		MenuContainer = Popup,
		MenuHeading = Button,
		Combo = ComboBox,
		Temporary = DropDown
	}

	public enum BarPosition
	{
		Left = MsoBarPosition.msoBarLeft,
		Top = MsoBarPosition.msoBarTop,
		Right = MsoBarPosition.msoBarRight,
		Bottom = MsoBarPosition.msoBarBottom,
		Floating = MsoBarPosition.msoBarFloating,
		Popup = MsoBarPosition.msoBarPopup,
		MenuBar = MsoBarPosition.msoBarMenuBar
	}

	/// <summary>
	/// Members combine with |, and the converter casts a combined value across as one number.
	/// </summary>
	[Flags]
	public enum BarProtection
	{
		NoProtection = MsoBarProtection.msoBarNoProtection,
		NoCustomize = MsoBarProtection.msoBarNoCustomize,
		NoResize = MsoBarProtection.msoBarNoResize,
		NoMove = MsoBarProtection.msoBarNoMove,
		NoChangeVisible = MsoBarProtection.msoBarNoChangeVisible,
		NoChangeDock = MsoBarProtection.msoBarNoChangeDock,
		NoVerticalDock = MsoBarProtection.msoBarNoVerticalDock,
		NoHorizontalDock = MsoBarProtection.msoBarNoHorizontalDock
	}

	/// <summary>
	/// BarType names the kind of bar, apart from where BarPosition places it.
	/// </summary>
	public enum BarType
	{
		Normal = MsoBarType.msoBarTypeNormal,
		MenuBar = MsoBarType.msoBarTypeMenuBar,
		Popup = MsoBarType.msoBarTypePopup
	}

	public enum ControlOLEUsage
	{
		Neither = MsoControlOLEUsage.msoControlOLEUsageNeither,
		Server = MsoControlOLEUsage.msoControlOLEUsageServer,
		Client = MsoControlOLEUsage.msoControlOLEUsageClient,
		Both = MsoControlOLEUsage.msoControlOLEUsageBoth
	}

	public enum ButtonHyperlinkType
	{
		None = MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone,
		Open = MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen,
		InsertPicture = MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture
	}

	/// <summary>
	/// Mixed is a third state beside Up and Down, so State cannot be read as a plain on/off value.
	/// </summary>
	public enum ButtonState
	{
		Up = MsoButtonState.msoButtonUp,
		Down = MsoButtonState.msoButtonDown,
		Mixed = MsoButtonState.msoButtonMixed
	}

	public enum ButtonStyle
	{
		Automatic = MsoButtonStyle.msoButtonAutomatic,
		Icon = MsoButtonStyle.msoButtonIcon,
		Caption = MsoButtonStyle.msoButtonCaption,
		IconAndCaption = MsoButtonStyle.msoButtonIconAndCaption,
		IconAndWrapCaption = MsoButtonStyle.msoButtonIconAndWrapCaption,
		IconAndCaptionBelow = MsoButtonStyle.msoButtonIconAndCaptionBelow,
		WrapCaption = MsoButtonStyle.msoButtonWrapCaption,
		IconAndWrapCaptionBelow = MsoButtonStyle.msoButtonIconAndWrapCaptionBelow
	}

	public enum ComboStyle
	{
		Normal = MsoComboStyle.msoComboNormal,
		Label = MsoComboStyle.msoComboLabel
	}

	public enum OLEMenuGroup
	{
		None = MsoOLEMenuGroup.msoOLEMenuGroupNone,
		File = MsoOLEMenuGroup.msoOLEMenuGroupFile,
		Edit = MsoOLEMenuGroup.msoOLEMenuGroupEdit,
		Container = MsoOLEMenuGroup.msoOLEMenuGroupContainer,
		Object = MsoOLEMenuGroup.msoOLEMenuGroupObject,
		Window = MsoOLEMenuGroup.msoOLEMenuGroupWindow,
		Help = MsoOLEMenuGroup.msoOLEMenuGroupHelp
	}

	/// <summary>
	/// Turns the menu enums into the host's and back; they share their numbers.
	/// </summary>
	internal static class EnumConverter
	{
		/// <summary>
		/// Each cast keeps the number as it is and checks nothing, so a value with no member on the
		/// other side, such as ControlType.All, passes through as a bare number instead of failing.
		/// </summary>
		public static MsoControlType ToMsoControlType(ControlType value) { return (MsoControlType)value; }
		public static ControlType ToControlType(MsoControlType value) { return (ControlType)value; }
		public static MsoBarPosition ToMsoBarPosition(BarPosition value) { return (MsoBarPosition)value; }
		public static BarPosition ToBarPosition(MsoBarPosition value) { return (BarPosition)value; }
		public static MsoBarProtection ToMsoBarProtection(BarProtection value) { return (MsoBarProtection)value; }
		public static BarProtection ToBarProtection(MsoBarProtection value) { return (BarProtection)value; }
		public static MsoBarType ToMsoBarType(BarType value) { return (MsoBarType)value; }
		public static BarType ToBarType(MsoBarType value) { return (BarType)value; }
		public static MsoControlOLEUsage ToMsoControlOLEUsage(ControlOLEUsage value) { return (MsoControlOLEUsage)value; }
		public static ControlOLEUsage ToControlOLEUsage(MsoControlOLEUsage value) { return (ControlOLEUsage)value; }
		public static MsoCommandBarButtonHyperlinkType ToMsoCommandBarButtonHyperlinkType(ButtonHyperlinkType value) { return (MsoCommandBarButtonHyperlinkType)value; }
		public static ButtonHyperlinkType ToButtonHyperlinkType(MsoCommandBarButtonHyperlinkType value) { return (ButtonHyperlinkType)value; }
		public static MsoButtonState ToMsoButtonState(ButtonState value) { return (MsoButtonState)value; }
		public static ButtonState ToButtonState(MsoButtonState value) { return (ButtonState)value; }
		public static MsoButtonStyle ToMsoButtonStyle(ButtonStyle value) { return (MsoButtonStyle)value; }
		public static ButtonStyle ToButtonStyle(MsoButtonStyle value) { return (ButtonStyle)value; }
		public static MsoComboStyle ToMsoComboStyle(ComboStyle value) { return (MsoComboStyle)value; }
		public static ComboStyle ToComboStyle(MsoComboStyle value) { return (ComboStyle)value; }
		public static MsoOLEMenuGroup ToMsoOLEMenuGroup(OLEMenuGroup value) { return (MsoOLEMenuGroup)value; }
		public static OLEMenuGroup ToOLEMenuGroup(MsoOLEMenuGroup value) { return (OLEMenuGroup)value; }
	}

	/// <summary>
	/// Handler types for IMenuButton.Click and IMenuComboBox.Change.
	/// </summary>
	public delegate void MenuButtonClickEventHandler(object sender, MenuButtonClickEventArgs ea);
	public delegate void MenuComboBoxEventHandler(object sender, MenuComboBoxEventArgs ea);

	/// <summary>
	/// Raised when a menu button is clicked; a handler sets CancelDefault to keep the host from
	/// running the button's own command.
	/// </summary>
	public class MenuButtonClickEventArgs : EventArgs
	{
		private IMenuButton _Button;
		private bool _CancelDefault;

		/// <summary>
		/// Resetting CancelDefault here means a cancel left from an earlier use of the same object
		/// does not carry into the next click.
		/// </summary>
		public void SetValues(IMenuButton button)
		{
			_Button = button;
			_CancelDefault = false;
		}

		/// <summary>
		/// Dropping the reference leaves Button null for any code that keeps the object after the
		/// event.
		/// </summary>
		public void ClearValues()
		{
			_Button = null;
			_CancelDefault = false;
		}

		public IMenuButton Button
		{
			get { return _Button; }
		}
		/// <summary>
		/// Every handler of the event gets this same object, so when several handlers set the flag,
		/// the last one to write it decides.
		/// </summary>
		public bool CancelDefault
		{
			get { return _CancelDefault; }
			set { _CancelDefault = value; }
		}
	}

	/// <summary>
	/// Raised when the text of a menu combo box changes.
	/// </summary>
	public class MenuComboBoxEventArgs : EventArgs
	{
		private IMenuComboBox _ComboBox;

		/// <summary>
		/// There is no flag to reset here, so SetValues only swaps the combo box.
		/// </summary>
		public void SetValues(IMenuComboBox comboBox)
		{
			_ComboBox = comboBox;
		}

		public void ClearValues()
		{
			_ComboBox = null;
		}

		public IMenuComboBox ComboBox
		{
			get { return _ComboBox; }
		}
	}

	/// <summary>
	/// A control on a menu or tool bar of the host.
	/// </summary>
	public interface IMenuControl
	{
		/// <summary>
		/// Members use the add-in's enums and MenuBar instead of the host's types, except Command,
		/// which is the EnvDTE command behind the control.
		/// </summary>
		void CopyTo(MenuBar bar, int index);
		void Delete();
		void Execute();
		void MoveTo(int index);
		void MoveTo(MenuBar bar, int index);
		void MoveToEnd();
		void MoveToEnd(MenuBar bar);
		void Reset();
		void SetFocus();

		bool BeginGroup { get; set; }
		bool BuiltIn { get; }
		string Caption { get; set; }
		EnvDTE.Command Command { get; }
		string DescriptionText { get; set; }
		bool Enabled { get; set; }
		int Height { get; set; }
		/// <summary>
		/// ID and Index are read-only here; position changes go through MoveTo, MoveToEnd and
		/// CopyTo.
		/// </summary>
		int ID { get; }
		int Index { get; }
		string OnAction { get; set; }
		string Parameter { get; set; }
		MenuBar Parent { get; }
		string Tag { get; set; }
		string TooltipText { get; set; }
		/// <summary>
		/// Because aliases share values, a Popup control's Type also equals MenuPopup and
		/// MenuContainer.
		/// </summary>
		ControlType Type { get; }
		bool Visible { get; set; }
		int Width { get; set; }
	}

	public interface IMenuButton : IMenuControl
	{
		void SetFace(Bitmap bmp);
		void SetFace(Bitmap bmp, Bitmap mask);

		Bitmap Face { get; set; }
		Bitmap Mask { get; set; }
		bool IsDown { get; set; }
		string ShortcutText { get; set; }
		ButtonState State { get; set; }
		ButtonStyle Style { get; set; }

		event MenuButtonClickEventHandler Click;
	}

	public interface IMenuComboBox : IMenuControl
	{
		void AddItem(string text);
		void AddItem(string text, int index);
		void Clear();
		void RemoveItem(int index);

		int Count { get; }
		int SelectedIndex { get; set; }
		ComboStyle Style { get; set; }
		string Text { get; set; }
		string this[int index] { get; set; }

		event MenuComboBoxEventHandler Change;
	}

	/// <summary>
	/// A control that opens a menu of its own (Bar); the menu's controls are reached through it.
	/// </summary>
	public interface IMenuPopup : IMenuControl, IMenuContainer
	{
		/// <summary>
		/// Add takes any ControlType, while the typed AddButton, AddComboBox and AddPopup return
		/// the matching interface, so callers need no cast.
		/// </summary>
		IMenuControl Add(ControlType type);
		IMenuButton AddButton();
		IMenuComboBox AddComboBox();
		IMenuControl AddDropdown();
		IMenuControl AddEdit();
		IMenuPopup AddPopup();
		/// <summary>
		/// The overloads of Find and FindByCaption differ in which of type, tag or caption and the
		/// recursive flag they take. The result is typed IMenuControl, so callers test or cast it
		/// for IMenuButton and the like.
		/// </summary>
		IMenuControl Find(ControlType type, string tag, bool recursive);
		IMenuControl Find(ControlType type, string tag);
		IMenuControl Find(ControlType type, bool recursive);
		IMenuControl Find(ControlType type);
		IMenuControl Find(string tag, bool recursive);
		IMenuControl Find(string tag);
		IMenuControl FindByCaption(ControlType type, string caption, bool recursive);
		IMenuControl FindByCaption(ControlType type, string caption);
		IMenuControl FindByCaption(string caption, bool recursive);
		IMenuControl FindByCaption(string caption);
		IMenuControl Insert(int index, ControlType type);
		/// <summary>
		/// Remove takes the control itself, RemoveAt its position as counted by the indexer.
		/// </summary>
		void Remove(IMenuControl control);
		void RemoveAt(int index);

		MenuBar Bar { get; }
		int Count { get; }
		bool IsEmpty { get; }
		IMenuControl this[int index] { get; }
	}
}
