using System;
using System.Drawing;
using Property = EnvDTE.Property;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's settings (SolriNex.VSSettings): which version of the IDE
	/// hosts the add-in, and the Basic editor's properties (its pretty listing, which the core turns
	/// off while it changes Basic code and back on after).
	/// </summary>
	public sealed class VSSettingsServices : Service, IVSSettingsService
	{
		const string STR_TextEditor = "Text Editor";
		const string STR_EnvironmentFont = "Environment Font";
		int _PrettyListingSuppressions;
		bool _SavedPrettyListing;
		FontAndColorCategories _FontsAndColors;
		IVsFontAndColorStorage _OpenStorage;
		Font _Font;
		IntPtr _RegularFontHandle;
		IntPtr _BoldFontHandle;

		internal VSSettingsServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "VSSettings"; }
		}

		protected internal override void InitializeService(InitializeCause cause)
		{
			ParserServices.RegisterVSSettingsService(this);
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			ParserServices.UnregisterVSSettingsService();
		}

		/// <summary>
		/// The host's version number, as "9.0"; empty before the core starts.
		/// </summary>
		public string Version
		{
			get { return SolriNex.ApplicationObject == null ? String.Empty : SolriNex.ApplicationObject.Version; }
		}

		public VisualStudioVersion VisualStudioVersion
		{
			get
			{
				switch (Version)
				{
					case "7.0":
						return VisualStudioVersion.VS2002;
					case "7.1":
						return VisualStudioVersion.VS2003;
					case "8.0":
						return VisualStudioVersion.VS2005;
					case "9.0":
						return VisualStudioVersion.VS2008;
					case "10.0":
						return VisualStudioVersion.VS2010;
					default:
						return VisualStudioVersion.Unknown;
				}
			}
		}

		public VisualStudioVersion GetVersion()
		{
			return VisualStudioVersion;
		}

		public bool VersionAtLeast(VisualStudioVersion version)
		{
			return VisualStudioVersion >= version;
		}

		public bool VersionAtMost(VisualStudioVersion version)
		{
			return VisualStudioVersion <= version;
		}

		public bool VersionLessThan(VisualStudioVersion version)
		{
			return VisualStudioVersion < version;
		}

		public bool VersionGreaterThan(VisualStudioVersion version)
		{
			return VisualStudioVersion > version;
		}

		FontAndColorCategories FontsAndColors
		{
			get
			{
				if (_FontsAndColors == null)
					_FontsAndColors = new FontAndColorCategories();
				return _FontsAndColors;
			}
		}

		/// <summary>
		/// The text editor's item of that name; the host's default when the host has no text
		/// editor category.
		/// </summary>
		FontAndColorSetting GetTextEditorSetting(string name)
		{
			if (!FontsAndColors.Contains(STR_TextEditor))
				return DefaultFontAndColorSettings.ByName(name);
			return FontsAndColors.TextEditor[name];
		}

		/// <summary>
		/// The host's environment font category (the font of its menus and windows); null when the
		/// host has none.
		/// </summary>
		public FontAndColorCategory EnvironmentFontCategory
		{
			get { return FontsAndColors.Contains(STR_EnvironmentFont) ? FontsAndColors[STR_EnvironmentFont] : null; }
		}

		public FontAndColorSetting PlainText
		{
			get { return GetTextEditorSetting("Plain Text"); }
		}
		public FontAndColorSetting Keyword
		{
			get { return GetTextEditorSetting("Keyword"); }
		}
		/// <summary>
		/// The editor font's name and its size in points.
		/// </summary>
		public string FontName
		{
			get { return Font.Name; }
		}
		public float FontSize
		{
			get { return Font.SizeInPoints; }
		}

		public FontAndColorSetting SelectedText
		{
			get { return GetTextEditorSetting("Selected Text"); }
		}

		public FontAndColorSetting InactiveSelectedText
		{
			get { return GetTextEditorSetting("Inactive Selected Text"); }
		}

		/// <summary>
		/// The editor's indicator margin (the strip left of the text).
		/// </summary>
		public FontAndColorSetting IndicatorMargin
		{
			get { return GetTextEditorSetting("Indicator Margin"); }
		}

		public Color BackgroundColor
		{
			get { return PlainText.BackgroundColor; }
		}

		public Color SelectedTextBackgroundColor
		{
			get { return GetTextEditorSetting("Selected Text").BackgroundColor; }
		}

		public Color SelectedTextForegroundColor
		{
			get { return GetTextEditorSetting("Selected Text").ForegroundColor; }
		}

		/// <summary>
		/// The editor's font (the text editor category's face and size); made again when the host's
		/// font changes.
		/// </summary>
		public Font Font
		{
			get
			{
				FontAndColorCategory editor = FontsAndColors.Contains(STR_TextEditor) ? FontsAndColors.TextEditor : null;
				if (editor == null || String.IsNullOrEmpty(editor.FontName))
				{
					if (_Font == null)
						SetFont(new Font(FontFamily.GenericMonospace, 10f));
				}
				else if (_Font == null || _Font.Name != editor.FontName || _Font.SizeInPoints != editor.FontSize)
					SetFont(new Font(editor.FontName, editor.FontSize));
				return _Font;
			}
		}

		/// <summary>
		/// True when the editor types over the text after the caret (the Insert key toggled on).
		/// </summary>
		public bool OverType
		{
			get { return System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.Insert); }
		}

		/// <summary>
		/// Reads the host's fonts and colors again (the editor's font made anew from them).
		/// </summary>
		public void ReloadEditorFont()
		{
			_FontsAndColors = null;
			SetFont(null);
		}

		void SetFont(Font font)
		{
			if (_RegularFontHandle != IntPtr.Zero)
				Win32.NativeMethods.DeleteObject(_RegularFontHandle);
			if (_BoldFontHandle != IntPtr.Zero)
				Win32.NativeMethods.DeleteObject(_BoldFontHandle);
			_RegularFontHandle = IntPtr.Zero;
			_BoldFontHandle = IntPtr.Zero;
			_Font = font;
		}

		/// <summary>
		/// The GDI handle of the editor's font, for drawing into the editor's DC.
		/// </summary>
		public IntPtr RegularFontHandle
		{
			get
			{
				Font font = Font;
				if (_RegularFontHandle == IntPtr.Zero)
					_RegularFontHandle = font.ToHfont();
				return _RegularFontHandle;
			}
		}

		public IntPtr BoldFontHandle
		{
			get
			{
				Font font = Font;
				if (_BoldFontHandle == IntPtr.Zero)
					using (Font bold = new Font(font, FontStyle.Bold))
						_BoldFontHandle = bold.ToHfont();
				return _BoldFontHandle;
			}
		}

		/// <summary>
		/// True from a change of the editor's font until the views have taken the new font.
		/// </summary>
		public bool FontsPropogating
		{
			get { return SolriNex.TextViews != null && SolriNex.TextViews.EditorFontChanging; }
		}

		/// <summary>
		/// The host's fonts and colors of the category, open for reading until CloseStorage; null
		/// when the host has no such storage.
		/// </summary>
		public IVsFontAndColorStorage OpenStorage(Guid category)
		{
			CloseStorage();
			IVsFontAndColorStorage storage = VisualStudioServices.Query<SVsFontAndColorStorage, IVsFontAndColorStorage>();
			if (storage == null)
				return null;
			if (storage.OpenCategory(ref category, (uint)(__FCSTORAGEFLAGS.FCSF_READONLY | __FCSTORAGEFLAGS.FCSF_LOADDEFAULTS | __FCSTORAGEFLAGS.FCSF_NOAUTOCOLORS)) < 0)
				return null;
			_OpenStorage = storage;
			return storage;
		}

		public void CloseStorage()
		{
			if (_OpenStorage == null)
				return;
			_OpenStorage.CloseCategory();
			_OpenStorage = null;
		}

		/// <summary>
		/// The tab size the user set for the language; -1 when the host does not tell.
		/// </summary>
		public int GetTabSize(Guid languageServiceID)
		{
			IVsTextManager textManager = VisualStudioServices.VsTextManager;
			if (textManager == null)
				return -1;
			LANGPREFERENCES[] preferences = new LANGPREFERENCES[1];
			preferences[0].guidLang = languageServiceID;
			if (textManager.GetUserPreferences(null, null, preferences, null) < 0)
				return -1;
			return (int)preferences[0].uTabSize;
		}

		/// <summary>
		/// What the host shows when it starts; Unknown when its options do not tell.
		/// </summary>
		public AtStartUpValue GetAtStartUpValue()
		{
			try
			{
				return (AtStartUpValue)Convert.ToInt32(SolriNex.ApplicationObject.get_Properties("Environment", "Startup").Item("OnStartUp").Value);
			}
			catch (ArgumentException)
			{
				return AtStartUpValue.Unknown;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return AtStartUpValue.Unknown;
			}
		}

		/// <summary>
		/// True when the user's text editor settings make each caret move a step of the host's
		/// undo.
		/// </summary>
		public bool UndoCaretMovements
		{
			get
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(System.IO.Path.Combine(ShellUtils.GetRegistryRoot(), "Text Editor")))
					return key != null && Convert.ToInt32(key.GetValue("UndoCaretMovements", 0)) != 0;
			}
		}

		/// <summary>
		/// The text editor's option pages, one a language.
		/// </summary>
		public TextEditorSettings TextEditor
		{
			get { return new TextEditorSettings(); }
		}

		/// <summary>
		/// The text editor options of the language (as the host names it, "CSharp"); null when the
		/// host has no such page.
		/// </summary>
		public TextEditorLanguageSettings GetLanguageSettings(string language)
		{
			try
			{
				SolriNex.ApplicationObject.get_Properties("TextEditor", language);
			}
			catch (Exception)
			{
				return null;
			}
			return new TextEditorLanguageSettings(language);
		}

		/// <summary>
		/// A property of the Basic text editor's options (as "PrettyListing"), null when the host
		/// has none of that name.
		/// </summary>
		public Property GetVBProperty(string name)
		{
			try
			{
				return SolriNex.ApplicationObject.get_Properties("TextEditor", "Basic").Item(name);
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return null;
			}
		}

		/// <summary>
		/// Turns the Basic editor's pretty listing off until the matching RestoreVBPrettyListing.
		/// </summary>
		public void SuppressVBPrettyListing()
		{
			_PrettyListingSuppressions++;
			if (_PrettyListingSuppressions > 1)
				return;
			Property prettyListing = GetVBProperty("PrettyListing");
			if (prettyListing == null)
				return;
			_SavedPrettyListing = (bool)prettyListing.Value;
			prettyListing.Value = false;
		}

		public void RestoreVBPrettyListing()
		{
			if (_PrettyListingSuppressions == 0)
				return;
			_PrettyListingSuppressions--;
			if (_PrettyListingSuppressions > 0)
				return;
			Property prettyListing = GetVBProperty("PrettyListing");
			if (prettyListing != null)
				prettyListing.Value = _SavedPrettyListing;
		}
	}
}
