/*
 * Keeps a named menu bar's controls and visibility in per-bar DecoupledStorage, with button faces
 * saved as bitmap files. It rebuilds the bar when created or enabled, and saves it when ZenmeRix
 * unloads. Button enabling follows a tooltip-keyed state table and, in text-only mode, whether a
 * text document window is active. VisualizeBar supplies eight predefined, hidden visualization
 * buttons that features reveal by tooltip. ToolWindow registers a tool window under the host's
 * registry root and adds a menu button. On first Show it creates the Visual Studio tool window and
 * hosts the plug-in control inside it.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell.Interop;
using stdole;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.Interop;
using Log = DevExpress.SolriNex.Diagnostics.ToolWindows.Log;
using ImageType = DevExpress.SolriNex.Diagnostics.ToolWindows.ImageType;

namespace DevExpress.SolriNex.Core {
	/// <summary>
	/// Base for a persisted toolbar; subclasses supply Name and may override the FirstInitBar,
	/// BeforeSave and AfterLoad hooks.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ToolbarBase {
		#region Consts
		/// <summary>
		/// Storage category, plus the section and key that hold the bar-wide settings.
		/// </summary>
		const string STR_Category = "Core";
		const string STR_General = "General";
		const string STR_Visible = "Visible";
		#endregion
		#region Fields
		/// <summary>
		/// Null before creation and while disabled; the Enabled setter deletes the bar and clears
		/// this, so most members return early on null.
		/// </summary>
		MenuBar _Bar;
		/// <summary>
		/// Maps a control's tooltip text to the enabled state that EnableButtons applies.
		/// </summary>
		Hashtable _ButtonsState;
		bool _OnlyInTextDocuments;
		/// <summary>
		/// Bar visibility read from storage (default true) or captured at save time.
		/// </summary>
		bool _Visible;
		/// <summary>
		/// Set only when UpdateVisibility actually changes Bar.Visible; SavePosition writes the
		/// Visible key only then.
		/// </summary>
		bool _VisibilityUpdated;
		#endregion

		#region Abstracts
		/// <summary>
		/// Keys the bar in Menus.Bars, the storage name "{Name}_Toolbar" and the face image file
		/// names.
		/// </summary>
		protected abstract string Name { get; }
		#endregion
		#region .ctors

		public ToolbarBase()
			: this(false) {
		}
		public ToolbarBase(bool onlyInTextDocuments)
			: this(true, onlyInTextDocuments) {
		}
		bool _Enabled = true;
		/// <summary>
		/// The bar is looked up by name before Enabled is set, because the setter runs InitBar only
		/// when no bar exists yet.
		/// </summary>
		public ToolbarBase(bool enabled, bool onlyInTextDocuments) {
			this._OnlyInTextDocuments = onlyInTextDocuments;
			if (onlyInTextDocuments)
				EventNexus.WindowActivated += new WindowActivatedHandler(EventNexus_WindowActivated);
			_Bar = SolriNex.Menus.Bars[Name];
			Enabled = enabled;
			// For a bar found by name the setter skips InitBar, so this call is what loads its
			// saved controls and visibility.
			if (Enabled)
				InitBar();
			EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(EventNexus_ZenmeRixUnloading);
		}
		
		#endregion
		/// <summary>
		/// A freshly created bar starts with wiped storage and the subclass's default controls,
		/// then goes through the normal load.
		/// </summary>
		private void InitBar() {
			if (_Bar == null) {
				CreateBar();
				FirstInitBar();
			}
			LoadPosition();
		}
		/// <summary>
		/// Created hidden and floating; clearing storage keeps settings from an earlier bar of this
		/// name from being restored onto the new one.
		/// </summary>
		void CreateBar() {
			_Bar = SolriNex.Menus.Bars.Add(Name, false);
			Bar.Visible = false;
			Bar.Position = BarPosition.Floating;
			using (DecoupledStorage storage = GetStorage()) {
				storage.ClearAll();
			}
		}
		/// <summary>
		/// Saved controls are restored only into an empty bar. If storage also held none and the
		/// bar should be visible, the default controls are added. For a new VisualizeBar,
		/// FirstInitBar has already added 8 buttons, so LoadControls is skipped.
		/// </summary>
		void LoadPosition() {
			using (DecoupledStorage storage = GetStorage()) {
				if (Bar.Count == 0)
					LoadControls(storage);
				this._Visible = storage.ReadBoolean(STR_General, STR_Visible, true);
				if (Bar.Count == 0 && this._Visible)
					FirstInitBar();
			}
			AfterLoad();
		}
		/// <summary>
		/// Each control's settings sit in a section named by its index ("0", "1", ...), in the
		/// order SaveControlsPositions wrote them.
		/// </summary>
		void LoadControls(DecoupledStorage storage) {
			int controlsCount = storage.ReadInt32(STR_General, "Count", 0);
			for (int i = 0; i < controlsCount; i++) {
				string section = i.ToString();
  				ControlType type = storage.ReadEnum<ControlType>(section, "Type", ControlType.Button);
				IMenuControl control = CreateControl(type, section);
  				control.TooltipText = storage.ReadString(section, "Tooltip", "");
				control.Caption = storage.ReadString(section, "Caption", "");
				control.DescriptionText = storage.ReadString(section, "Description", "");
  				control.BeginGroup = storage.ReadBoolean(section, "BeginGroup", false);
				control.Visible = storage.ReadBoolean(section, STR_Visible, false);
				// Restored controls start disabled; EnableButtons later enables those with a true
				// entry in ButtonsState.
				control.Enabled = false;
			}
		}
		/// <summary>
		/// Adds a button and applies the saved face for this section if the file exists; any
		/// failure while loading the image leaves the button without that face.
		/// </summary>
		IMenuControl CreateControl(ControlType type, string section) {
			if (Bar == null) return null;
			IMenuButton result = Bar.AddButton();
			// Faces are keyed by bar name and section index, e.g. "ZenmeRix Visualize_3.bmp" for the
			// fourth control, matching what SaveControlPositions writes.
			string imgPath = Path.Combine(ImagesPath, String.Format("{0}_{1}.bmp", Name, section));
			if (File.Exists(imgPath))
				try {
					TransparentBitmap face = new TransparentBitmap(new Bitmap(Image.FromFile(imgPath)));
					result.SetFace(face.Bitmap, face.MaskBitmap);
				}
				catch { }
			return result;
		}

		/// <summary>
		/// Storage is wiped and rewritten so controls removed since the last save leave no stale
		/// sections. When visibility never changed this session, the Visible key is absent and
		/// reads back as true.
		/// </summary>
		void SavePosition() {
			if (!_Enabled || Bar == null) return;
			BeforeSave();
			using (DecoupledStorage storage = GetStorage()) {
				storage.ClearAll();
				this._Visible = Bar.Visible;
				if(this._VisibilityUpdated)
					storage.WriteBoolean(STR_General, STR_Visible, this._Visible);
				storage.WriteInt32(STR_General, "Count", Bar.Count);
				SaveControlsPositions(storage);
			}
		}
		/// <summary>
		/// Walks by index so section numbers match what LoadControls reads back.
		/// </summary>
		void SaveControlsPositions(DecoupledStorage storage) {
			if (Bar == null) return; 
			for (int i = 0; i < Bar.Count; i++) {
				IMenuControl control = Bar[i];
				SaveControlPositions(control, i, storage);
			}
		}
		/// <summary>
		/// Writes the keys LoadControls reads; only buttons get a face file.
		/// </summary>
		void SaveControlPositions(IMenuControl control, int index, DecoupledStorage storage) {
			string section = index.ToString();
			storage.WriteString(section, "Tooltip", control.TooltipText);
			storage.WriteString(section, "Caption", control.Caption);
			storage.WriteString(section, "Description", control.DescriptionText);
			storage.WriteBoolean(section, "BeginGroup", control.BeginGroup);
			storage.WriteEnum(section, "Type", control.Type);
			storage.WriteBoolean(section, STR_Visible, control.Visible);
			IMenuButton button = control as IMenuButton;
			if (button != null)
				button.Face.Save(Path.Combine(ImagesPath, String.Format("{0}_{1}.bmp", Name, section)), System.Drawing.Imaging.ImageFormat.Bmp);
		}
		bool ContainsVisibleControls() {
			if (Bar == null) return false;
			foreach (IMenuControl control in Bar)
				if (control.Visible) return true;
			return false;
		}
		/// <summary>
		/// Refuses to show a bar without visible controls and does nothing when the state already
		/// matches. Example: _Visible is true but every control is hidden, so the bar stays hidden
		/// and _VisibilityUpdated is unchanged.
		/// </summary>
		void UpdateVisibility(bool visible) {
			if (Bar == null)
				return;
			if (visible && !ContainsVisibleControls())
				return;
			if (Bar.Visible == visible)
				return;
			this._VisibilityUpdated = true;
			Bar.Visible = visible;
		}
		/// <summary>
		/// Returns a new storage object on each call; callers dispose it with using.
		/// </summary>
		DecoupledStorage GetStorage() {
			return new DecoupledStorage(STR_Category, String.Format("{0}_Toolbar", this.Name));
		}
		string FilesPath  {
			get{ return Path.Combine(Common.ZenmeRixPaths.GetInstance().SettingsPreferredPath, STR_Category);}}
		/// <summary>
		/// Creates the folder on first access so callers can write images without checking.
		/// </summary>
		string ImagesPath{
			get {
				string result = Path.Combine(FilesPath, "Images");
				if (!Directory.Exists(result))
					Directory.CreateDirectory(result);
				return result;
			}
		}
		/// <summary>
		/// Called for a newly created bar, and on load when no controls were saved and the bar
		/// should be visible.
		/// </summary>
		protected virtual void FirstInitBar() { }
		/// <summary>
		/// Runs before storage is cleared and rewritten.
		/// </summary>
		protected virtual void BeforeSave() { }
		/// <summary>
		/// By default, disables buttons when text-only mode is on and no text document is active.
		/// </summary>
		protected virtual void AfterLoad() {
			DisableButtons();
		}
		/// <summary>
		/// Applies ButtonsState by tooltip; controls without an entry keep their state. In
		/// text-only mode nothing changes unless a text document is active.
		/// </summary>
		protected void EnableButtons() {
			if (Bar == null) return;
			if (_OnlyInTextDocuments && !IsTextDocumentActive)
				return;
			foreach (IMenuControl menuControl in Bar)
				if (ButtonsState.Contains(menuControl.TooltipText))
					menuControl.Enabled = (bool)ButtonsState[menuControl.TooltipText];
		}

		/// <summary>
		/// Acts only in text-only mode with no active text document; otherwise buttons are left as
		/// they are.
		/// </summary>
		protected void DisableButtons() {
			if (!_OnlyInTextDocuments || IsTextDocumentActive || Bar == null) return;
			foreach (IMenuControl menuControl in Bar)
				menuControl.Enabled = false;
		}
		/// <summary>
		/// A window counts as a text document when it has an object and a document and its object
		/// is not a designer host.
		/// </summary>
		protected bool IsTextDocument(EnvDTE.Window window) {
			if (window == null || window.Object == null ||
				window.Object.ToString().EndsWith("Design.DesignerHost") ||
				window.Document == null)
				return false;
			return true;
		}
		/// <summary>
		/// Reapplies the stored visibility, but only while the toolbar is enabled.
		/// </summary>
		protected void UpdateVisibility() {
			if (!_Enabled) return;
			UpdateVisibility(_Visible);
		}
		
		protected MenuBar Bar { get { return _Bar; } }
		/// <summary>
		/// Number of built-in controls; Add starts a new group when the bar holds exactly this
		/// many.
		/// </summary>
		protected virtual int StandardCount { get { return 0; } }
		protected Hashtable ButtonsState {
			get {
				if (_ButtonsState == null)
					_ButtonsState = new Hashtable();
				return _ButtonsState;
			}
		}
		/// <summary>
		/// A failure reading ActiveWindow is logged and treated as no text document.
		/// </summary>
		protected bool IsTextDocumentActive {
			get {
				EnvDTE.Window window = null;
				try { window = ((EnvDTE._DTE)SolriNex.ApplicationObject).ActiveWindow; } catch(Exception e) { window = null; Diagnostics.Core.Log.SendException(e); } 
				return IsTextDocument(window);
			}
		}
		/// <summary>
		/// Reuses a control that has the same tooltip instead of adding a duplicate. Example: a
		/// VisualizeBar holding 8 standard buttons gives the first added control BeginGroup true;
		/// the next one sees Count 9 and gets false.
		/// </summary>
		public IMenuControl Add(ControlType type, string tooltip) {
			if (Bar == null) return null;
			bool beginGroup;
			try {
				beginGroup = Bar.Count == StandardCount;
				foreach (IMenuControl menuControl in Bar)
					if (menuControl.TooltipText == tooltip) {
						menuControl.Visible = true;
						ButtonsState[tooltip] = true;
						return menuControl;
					}
				IMenuControl result = Bar.Add(type);
				result.BeginGroup = beginGroup;
				result.Visible = true;
				ButtonsState[tooltip] = true;
				// Created disabled; EnableButtons in the finally block turns it on through the
				// true ButtonsState entry, unless text-only mode finds no text document.
				result.Enabled = false;
				result.TooltipText = tooltip;
				return result;
			}
			finally {
				// Runs on every path, including reuse, so a newly visible control can show the bar
				// and pick up its enabled state.
				UpdateVisibility();
				EnableButtons();
			}
		}
		/// <summary>
		/// Returns null when there is no bar or the control found or added is not a button.
		/// </summary>
		public IMenuButton AddButton(string tooltip, Image face) {
			IMenuButton button = Add(ControlType.Button, tooltip) as IMenuButton;
			if (button == null) return null;
			TransparentBitmap face_ = new TransparentBitmap(new Bitmap(face));
			button.SetFace(face_.Bitmap, face_.MaskBitmap);
			return button;
		}

		/// <summary>
		/// Enabling creates or loads a missing bar and applies stored visibility. Disabling hides
		/// and deletes the bar, so later calls do nothing until it is re-enabled.
		/// </summary>
		public bool Enabled {
			get { return _Enabled; }
			set {
				_Enabled = value;
				if (_Enabled) {
					if (Bar == null) {
						InitBar();
					}
					UpdateVisibility(_Visible);
				} else {
					UpdateVisibility(false);
					if (Bar != null) {
						Bar.Delete();
						_Bar = null;
					}
				}
			}
		}
		/// <summary>
		/// Saves before forcing the bar hidden, so the stored visibility reflects the user's state,
		/// not the unload.
		/// </summary>
		void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) { 
			SavePosition();
			if(Bar != null)
				Bar.Visible = false;
		}
		/// <summary>
		/// Only registered in text-only mode; focus on a text document enables buttons, focus
		/// anywhere else disables them.
		/// </summary>
		void EventNexus_WindowActivated(EnvDTE.Window gotFocusWindow, EnvDTE.Window lostFocusWindow) {
			if (!_OnlyInTextDocuments) return;
			if (!IsTextDocument(gotFocusWindow)) {
				this.DisableButtons();
				return;
			}
			this.EnableButtons();
		}
	}
	/// <summary>
	/// Text-document-only toolbar with eight predefined buttons that start hidden and disabled;
	/// features reveal their button through AddButton.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class VisualizeBar : ToolbarBase {
		#region .ctors
		public VisualizeBar() : base(true) { }
		public VisualizeBar(bool enabled) : base(enabled, true) { }
		#endregion

		/// <summary>
		/// The tooltip doubles as the ButtonsState key and as the match key in AddButton and
		/// StandardCount; an unlisted value yields an empty string.
		/// </summary>
		string GetTooltipText(VisualizeButtons button) {
			switch (button) {
				case VisualizeButtons.CodeIssues: return "Code Issues";
				case VisualizeButtons.SpellChecker: return "Spell Checker";
				case VisualizeButtons.MemberIcons: return "Member Icons";
				case VisualizeButtons.FlowBreaks: return "Flow break indicators";
				case VisualizeButtons.Metrics: return "Code Metrics";
				case VisualizeButtons.StructuralHighlighting: return "Structural Highlighting";
				case VisualizeButtons.RegionsHighlighting: return "Region Painting";
				case VisualizeButtons.RightMarginLine: return "Right Margin Line";
			}
			return string.Empty;
		}
		void AddInitButton(VisualizeButtons type) { AddInitButton(type, false); }
		void AddInitButton(VisualizeButtons type, bool beginGroup) {
			if (Bar == null) return;
			IMenuButton result = Bar.AddButton();
			SetupInitButton(result, type);
			result.BeginGroup = beginGroup;
		}
		/// <summary>
		/// Loads the embedded bitmap named after the enum value, e.g.
		/// "...Toolbars.Images.CodeIssues.bmp"; a missing resource yields a blank 16x16 bitmap.
		/// </summary>
		TransparentBitmap GetImage(VisualizeButtons type) {
			string resourcePath = "DevExpress.SolriNex.Core.Toolbars.Images.{0}.bmp";
			string resource = string.Format(resourcePath, type);
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
			if (stream == null) return new TransparentBitmap(new Bitmap(16, 16));
			return new TransparentBitmap(new Bitmap(Image.FromStream(stream)));
		}
		/// <summary>
		/// Caption holds the enum name, which AddButton also accepts as a match.
		/// </summary>
		void SetupInitButton(IMenuButton button, VisualizeButtons type) {
			if (button == null) return;
			button.Visible = false;
			button.Enabled = false;
			button.TooltipText = GetTooltipText(type);
			button.Caption = type.ToString();
			TransparentBitmap image = GetImage(type);
			button.SetFace(image.Bitmap, image.MaskBitmap);
		}
		/// <summary>
		/// Group breaks before MemberIcons and StructuralHighlighting give groups of 2, 3 and 3
		/// buttons.
		/// </summary>
		protected override void FirstInitBar() {
			AddInitButton(VisualizeButtons.CodeIssues);
			AddInitButton(VisualizeButtons.SpellChecker);
			AddInitButton(VisualizeButtons.MemberIcons, true);
			AddInitButton(VisualizeButtons.FlowBreaks);
			AddInitButton(VisualizeButtons.Metrics);
			AddInitButton(VisualizeButtons.StructuralHighlighting, true);
			AddInitButton(VisualizeButtons.RegionsHighlighting);
			AddInitButton(VisualizeButtons.RightMarginLine); 
		}
		/// <summary>
		/// A button matches when either its tooltip or its caption fits. It is shown, set pressed
		/// or not, and given a fresh face. Any exception while scanning, including a control that
		/// fails the cast to IMenuButton, is swallowed, and null is returned.
		/// </summary>
		public IMenuButton AddButton(VisualizeButtons buttonType, bool pressed) {
			if (Bar == null) return null;
			string tooltip = GetTooltipText(buttonType);
			try {
				try {
					foreach (IMenuButton button in Bar) {
						if (button.TooltipText != tooltip && button.Caption != buttonType.ToString())
							continue;
						button.Visible = true;
						// Called after the button becomes visible, so ContainsVisibleControls now
						// allows the bar to show.
						UpdateVisibility();
						ButtonsState[tooltip] = true;
						button.IsDown = pressed;
						TransparentBitmap face = GetImage(buttonType);
						if (face != null)
							button.SetFace(face.Bitmap, face.MaskBitmap);
						return button;
					}
				}
				catch { }
			}
			finally {
				EnableButtons();
			}
			return null;
		}
		protected override string Name { get { return "ZenmeRix Visualize"; } }

		/// <summary>
		/// Counts the enum values whose tooltip appears on the bar, each once because of the break;
		/// with all predefined buttons present the result is 8.
		/// </summary>
		protected override int StandardCount {
			get {
				int result = 0;
				if (Bar == null) return result;
				string tooltip;
				foreach (VisualizeButtons buttonType in Enum.GetValues(typeof(VisualizeButtons))) {
					tooltip = GetTooltipText(buttonType);
					foreach (IMenuControl menuControl in Bar) {
						if (menuControl.TooltipText == tooltip) {
							result++;
							break;
						}
					}
				}
				return result;
			}
		}
	}
	/// <summary>
	/// Registers a tool window and its menu button, creates the hosted plug-in window on demand,
	/// and can act as a proxy whose Type is demand-loaded.
	/// </summary>
	public class ToolWindow : DisposableObject {
		const int DEFAULT_VS_WINDOW_WIDTH = 200;
		const int DEFAULT_VS_WINDOW_HEIGHT = 100;
		Guid _Guid;
		TransparentBitmap _Image;
		Color _ImageBackColor;
		IMenuButton _MenuButton;
		string _SubMenu;
		string _Title;
		Type _Type;
		EnvDTE.Window _VsWindow;
		IToolWindowPlugIn _PlugIn;
		IVsWindowFrame _Frame;
		/// <summary>
		/// ShouldSetSize treats a frame still at 200x100 as never sized by the user.
		/// </summary>
		static readonly System.Drawing.Size DefaultSize = new System.Drawing.Size(DEFAULT_VS_WINDOW_WIDTH, DEFAULT_VS_WINDOW_HEIGHT);
		// This constructor is used when the plug-in is embedded in the ZenmeRix assemblies.
		internal ToolWindow(Type type) {
			if (type == null)
				throw new ArgumentNullException("type");
			try {
				// Guid and Title attributes are required and SubMenu is optional; any failure is
				// logged, and construction continues with the fields set so far.
				_Guid = new Guid(((GuidAttribute)RetrieveAttribute(type, typeof(GuidAttribute), false)).Value);
				_Title = ((TitleAttribute)RetrieveAttribute(type, typeof(TitleAttribute), false)).Title;
				SubMenuAttribute attribute = (SubMenuAttribute)RetrieveAttribute(type, typeof(SubMenuAttribute), true);
				if (attribute != null)
					_SubMenu = attribute.Name;
				else
					_SubMenu = String.Empty;
				_Image = RetrieveImageFromType(type);
				CreateRegistryKey(_Guid.ToString("B"), _Title);
			}
			catch (Exception e) {
				Diagnostics.ToolWindows.Log.SendException("Cannot create ToolWindow from System.Type.", e);
			}
			// Assigned outside the try, so the instance is not a proxy even when attribute reading
			// failed.
			_Type = type;
		}

		// This constructor is used when the plug-in is located outside the
		// ZenmeRix assemblies (as a demand assembly).
		internal ToolWindow(Guid guid, TransparentBitmap image, string subMenu, string title) {
			// Leaves _Type null, making this a proxy until SetType is called.
			if (subMenu == null)
				throw new ArgumentNullException("subMenu");
			if (title == null)
				throw new ArgumentNullException("title");

			_Guid = guid;
			_Image = image;
			_SubMenu = subMenu;
			_Title = title;
			CreateRegistryKey(_Guid.ToString("B"), _Title);
		}
		void ehMenuButton_Click(object sender, MenuButtonClickEventArgs e) {
			Show();
		}
		/// <summary>
		/// Looks for HKLM\{RegistryRoot}\ToolWindows\{guid} and returns if it exists. Otherwise it
		/// creates the key with the guid as default value and DontForceCreate = 1. A read failure
		/// logs a warning; a write failure logs which keys need access.
		/// </summary>
		void CreateRegistryKey(string guid, string title) {
			if (string.IsNullOrEmpty(guid))
				return;
			if (string.IsNullOrEmpty(guid))
				return;
			string toolWindowRoot = Path.Combine(SolriNex.ApplicationObject.RegistryRoot, "ToolWindows");
			string registryRoot = Path.Combine(toolWindowRoot, guid);
			string hkeyRoot = Path.Combine("HKEY_LOCAL_MACHINE", toolWindowRoot);
			string hkeyHive = Path.Combine("HKEY_LOCAL_MACHINE", registryRoot);
			try {
				using(RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(registryRoot)) {
					if (registryKey != null)
						return;
				}
			}
			catch {
				Log.SendWarningWithStackTrace("Could not read from registry key at \"{0}\"", hkeyHive);
				return;
			}
			try {
				using(RegistryKey root = Registry.LocalMachine.OpenSubKey(toolWindowRoot, true)) {
					// The subkey is disposed whether it already existed or was just created.
					RegistryKey registryKey = null;
					try {
						registryKey = root.OpenSubKey(guid, true);
						if (registryKey != null)
							return;
						registryKey = root.CreateSubKey(guid);
						registryKey.SetValue(string.Empty, guid);
						registryKey.SetValue("DontForceCreate", 1);
					}
					finally {
						if (registryKey != null)
							registryKey.Dispose();
					}
				}
			} catch {
				Log.SendStrings(ImageType.Error, "Could not write to system registry.", "The ZenmeRix requires full registry access for the following keys:", hkeyRoot, hkeyHive, string.Empty, "Please check with your administrator to increase your permissions for these registry keys.", string.Empty, "Consequence: The position of ZenmeRix tool window, \"" + title + "\" may not be restored properly.");
			}
		}

		/// <summary>
		/// Replaces the image back color with (0,254,0), writes a temporary BMP, loads it through
		/// OLE and sets it as the tab picture. A failure to set the picture is only logged; a null
		/// picture throws.
		/// </summary>
		void AssignBitmap(EnvDTE.Window window, TransparentBitmap bmp) {
			string tempFileName = Path.GetTempFileName();
			using (Bitmap backgroundBitmap = bmp.ReplaceColor(_ImageBackColor, Color.FromArgb(0, 254, 0))) {
				using (FileStream tempStream = new FileStream(tempFileName, FileMode.Create)) {
					backgroundBitmap.Save(tempStream, ImageFormat.Bmp);
				}
			}
			IPictureDisp picture;
			picture = NativeMethods.OleLoadPictureFile(tempFileName);
			if (picture != null) {
				try {
					window.SetTabPicture(picture);
				} catch { Log.SendWarning("Could not set tab picture for tool window, \"{0}\"", _Title); }
			} else
				throw new InvalidComObjectException("IPictureDisp could not be created.");
			File.Delete(tempFileName);
		}

		/// <summary>
		/// Skips sizing for hidden or non-activating frames and for frames whose size differs from
		/// the default.
		/// </summary>
		static bool ShouldSetSize(IVsWindowFrame frame) {
			FrameMode mode = WindowFrameUtils.GetFrameMode(frame);
			if (mode == FrameMode.Hide || mode == FrameMode.ShowWithoutActivation)
				return false;
			return WindowFrameUtils.GetSize(frame) == DefaultSize;
		}
		/// <summary>
		/// The type needs a parameterless constructor and must be a UserControl; constructor
		/// failures are logged, then rethrown.
		/// </summary>
		UserControl CreatePlugInControl(Type type) {
			try {
				return (UserControl)Activator.CreateInstance(type);
			}
			catch (TargetInvocationException) {
				Log.SendError("There was a problem invoking the constructor for \"{0}\", the exception follows.", type.FullName);
				throw;
			}
		}
		/// <summary>
		/// Creates the tool window hosting the shim class from the Shell assembly, which comes back
		/// through windowObject, and docks the plug-in control inside it. The plug-in's setup
		/// interface gets the first chance to set the tab picture; otherwise the stored image is
		/// used.
		/// </summary>
		void CreateToolWindow(Type type, string title, Guid guid, TransparentBitmap image, out IToolWindowPlugIn plugIn, out EnvDTE.Window window, out IVsWindowFrame frame) {
			UserControl hostedPlugIn = CreatePlugInControl(type);
			string assemblyFileName = Common.AssemblyManager.GetAssembly("Shell").Assembly.Location;
			string className = "DevExpress.SolriNex.Shell.ToolWindowShim";
			object windowObject = null;
			EnvDTE80.Windows2 dteWindows = (EnvDTE80.Windows2)SolriNex.ApplicationObject.Windows;
			window = dteWindows.CreateToolWindow2(SolriNex.AddInInstance, assemblyFileName, className, title, guid.ToString("B"), ref windowObject);

			// Must get width and height before plugin is added to the VS tool window.
			int pluginWidth = hostedPlugIn.Width;
			int pluginHeight = hostedPlugIn.Height;

			UserControl userControl = windowObject as UserControl;
			userControl.Controls.Add(hostedPlugIn);
			hostedPlugIn.Dock = DockStyle.Fill;
			// Null when the control does not implement IToolWindowPlugIn.
			plugIn = hostedPlugIn as IToolWindowPlugIn;
			frame = SolriNex.Windows.GetWindowFrameFromGuid(guid);
			if (frame == null)
				Log.SendWarning("Could not get IVsWindowFrame for this tool window.");

			IToolWindowPlugInSetUp toolWindowPlugInSetUp = hostedPlugIn as IToolWindowPlugInSetUp;
			// Set it up before it gets displayed and make sure that it works.
			bool tabPictureWasSet = false;
			if (toolWindowPlugInSetUp != null) {
				toolWindowPlugInSetUp.Initialize(window, frame);
				tabPictureWasSet = toolWindowPlugInSetUp.SetTabPicture(window);
			} else
				Log.SendWarning("ToolWindow does not implement IToolWindowPlugInSetUp.");

			if (!tabPictureWasSet) {
				if (image != null)
					AssignBitmap(window, image);
			}

			// Shown before sizing, because ShouldSetSize checks the frame mode.
			window.Visible = true;

			// This is here to protect a known bug that prevents the size of the frame from being set, even if requested.
			if (ShouldSetSize(frame)) {
				window.Width = pluginWidth;
				window.Height = pluginHeight;
			}
		}
		/// <summary>
		/// Requires exactly one non-inherited attribute of the type; zero or several throw when
		/// required and return null when optional.
		/// </summary>
		object RetrieveAttribute(Type type, Type attributeType, bool optional) {
			object[] customAttributes = type.GetCustomAttributes(attributeType, false);
			if (customAttributes == null || customAttributes.Length != 1) {
				if (!optional)
					throw new InvalidOperationException(string.Format("{0} does not have a {1}.", type.FullName, attributeType.FullName));
				else
					return null;
			}
			return customAttributes[0];
		}
		/// <summary>
		/// Reads "$this.ImageBackColor" and "$this.Image" from the type's resources, defaulting the
		/// back color to (0,254,0); a missing image becomes a 16x16 bitmap filled with that color.
		/// </summary>
		TransparentBitmap RetrieveImageFromType(Type type) {
			ResourceManager manager = new ResourceManager(type);
			object backColor = manager.GetObject("$this.ImageBackColor");
			if (backColor != null)
				_ImageBackColor = (Color)backColor;
			else
				_ImageBackColor = Color.FromArgb(0, 254, 0);
			Bitmap imageData = manager.GetObject("$this.Image") as Bitmap;
			// If we cannot retrieve the image from the type, initialize an empty one.
			if (imageData == null) {
				imageData = new Bitmap(16, 16);
				_ImageBackColor = Color.FromArgb(0, 254, 0);
				using (Graphics graphics = Graphics.FromImage(imageData)) {
					Brush fillBrush = new SolidBrush(_ImageBackColor);
					graphics.FillRectangle(fillBrush, 0, 0, 16, 16);
					fillBrush.Dispose();
				}
			}
			return new TransparentBitmap(imageData, _ImageBackColor);
		}
		/// <summary>
		/// Disposes the plug-in if it is disposable, then calls FinalizePlugIn, then removes the
		/// menu button.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (_PlugIn != null) {
					if (_PlugIn is IDisposable) {
						// Dispose of the object as required.
						(_PlugIn as IDisposable).Dispose();
					}
					_PlugIn.FinalizePlugIn();
				}
				if (_MenuButton != null) {
					_MenuButton.Delete();
					_MenuButton = null;
				}
			}
		}
		/// <summary>
		/// Places the button in a popup named after SubMenu, reusing a popup found by that name or
		/// adding one; with no submenu it goes straight into the container.
		/// </summary>
		internal void CreateMenuButton(IMenuContainer container) {
			if (container == null)
				throw new ArgumentNullException("container");
			if (_SubMenu != null && _SubMenu != string.Empty) {
				IMenuPopup popup = container.Find(ControlType.MenuPopup, _SubMenu) as IMenuPopup;
				if (popup == null) {
					popup = container.AddPopup();
					popup.Caption = _SubMenu;
					popup.Tag = _SubMenu;
				}
				container = popup;
			}
			_MenuButton = container.AddButton();
			_MenuButton.Caption = _Title;
			if (_Image != null)
				_MenuButton.SetFace(_Image.Bitmap, _Image.MaskBitmap);
			_MenuButton.Click += new MenuButtonClickEventHandler(ehMenuButton_Click);
		}
		internal bool IsProxy() {
			return _Type == null;
		}
		/// <summary>
		/// Gives a proxy its real type once its assembly has been loaded.
		/// </summary>
		internal void SetType(Type type) { _Type = type; }
		internal IVsWindowFrame Frame
		{
			get { return _Frame; }
		}
		public void Hide() {
			if (_VsWindow != null)
				_VsWindow.Visible = false;
		}
		/// <summary>
		/// The first call creates the window, which is already visible, and returns; later calls
		/// show a hidden window or activate a visible one. The idle timer stays disabled for the
		/// whole call, and exceptions are logged, not rethrown.
		/// </summary>
		public void Show() {
			SolriNex.DisableIdleTimer();
			Log.BeginUpdate();
			Log.Enter(Diagnostics.ToolWindows.ImageType.ToolWindow, "Show: \"{0}\"", _Title);
			try {
				if (_VsWindow == null) {
					CreateToolWindow(Type, _Title, _Guid, _Image, out _PlugIn, out _VsWindow, out _Frame);
					return;
				}

                if (!_VsWindow.Visible)
                    _VsWindow.Visible = true;
                else
                    _VsWindow.Activate();
			}
			catch (Exception e) {
				Log.SendException(e);
			}
			finally {
				Log.Exit();
				Log.EndUpdate();
				SolriNex.ResumeIdleTimer();
			}
		}
		public Guid Guid { get { return _Guid; } }
		public TransparentBitmap Image { get { return _Image; } }
		public IMenuButton MenuButton { get { return _MenuButton; } }
		public IToolWindowPlugIn PlugIn { get { return _PlugIn; } }
		public UserControl PlugInControl {
			get {
				if (_PlugIn == null)
					return null;
				return _PlugIn.PlugInControl;
			}
		}
		public string SubMenu { get { return _SubMenu; } }
		public string Title { get { return _Title; } }
		/// <summary>
		/// For a proxy, demand-loads by the guid in "B" format and expects that load to call
		/// SetType; otherwise it throws DemandLoadException.
		/// </summary>
		public Type Type {
			get {
				if (IsProxy()) {
					SolriNex.LoaderEngine.Demand(DemandType.ToolWindow, _Guid.ToString("B"));
					if (_Type == null)
						throw new DemandLoadException(string.Format("Demand-loaded ToolWindow '{0}' not set on package load.", _Guid));
				}
				return _Type;
			}
		}
		/// <summary>
		/// Reads false before the window exists; setting true creates or shows it through Show.
		/// </summary>
		public bool Visible {
			get {
				if (_VsWindow == null)
					return false;
				return _VsWindow.Visible;
			}
			set {
				if (value)
					Show();
				else
					Hide();
			}
		}
		public EnvDTE.Window Window {
			get { return _VsWindow; }
		}
	}
}

#pragma warning restore 1591
