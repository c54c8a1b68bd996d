/*
 * Gives typed access to the host's text-editor options through one TextEditorLanguageSettings
 * object per language page. Each property getter reads an option by name through the inherited
 * GetPropertyValue and converts it to the property's type. Each setter passes the value unchanged
 * to SetPropertyValue. The Category and Page overrides name the page that the options belong to.
 */
using EnvDTE;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The host's text editor option pages (SolriNex.VSSettings.TextEditor), one a language: the
	/// page of a language is named as the host names the language of a document.
	/// </summary>
	public class TextEditorSettings
	{
		/// <summary>
		/// Internal, so only code in this assembly can create the settings object.
		/// </summary>
		internal TextEditorSettings() { }

		/// <summary>
		/// Every access builds a new object and nothing is cached between accesses; the language
		/// name passed in becomes the page name.
		/// </summary>
		public TextEditorLanguageSettings CSharp { get { return new TextEditorLanguageSettings("CSharp"); } }
		public TextEditorLanguageSettings Basic { get { return new TextEditorLanguageSettings("Basic"); } }
		/// <summary>
		/// The page name has a slash, "C/C++", and is not the same as the property's name.
		/// </summary>
		public TextEditorLanguageSettings CPlusPlus { get { return new TextEditorLanguageSettings("C/C++"); } }
		public TextEditorLanguageSettings HTML { get { return new TextEditorLanguageSettings("HTML"); } }
		/// <summary>
		/// The page of the active document's language.
		/// </summary>
		public TextEditorLanguageSettings ActiveLanguage
		{
			// Reads the active document's language anew on each access, so the result follows
			// whichever document is active at that moment.
			get { return new TextEditorLanguageSettings(SolriNex.ApplicationObject.ActiveDocument.Language); }
		}
	}

	/// <summary>
	/// The text editor options of one language (Tools | Options, Text Editor, the language).
	/// </summary>
	public class TextEditorLanguageSettings : VSSettings
	{
		readonly string _Language;

		internal TextEditorLanguageSettings(string language)
		{
			_Language = language;
		}

		protected override string Category { get { return "TextEditor"; } }
		/// <summary>
		/// The page is the language given to the constructor; for example, the CSharp property
		/// makes Page "CSharp" under Category "TextEditor".
		/// </summary>
		protected override string Page { get { return _Language; } }

		/// <summary>
		/// Convert.ToBoolean turns null into false, and Convert.ToInt16 turns null into 0. ToInt16
		/// throws OverflowException for a number outside -32768 to 32767.
		/// </summary>
		bool GetBool(string name) { return System.Convert.ToBoolean(GetPropertyValue(name)); }
		short GetShort(string name) { return System.Convert.ToInt16(GetPropertyValue(name)); }

		public bool AutoListMembers { get { return GetBool("AutoListMembers"); } set { SetPropertyValue("AutoListMembers", value); } }
		public bool AutoListParams { get { return GetBool("AutoListParams"); } set { SetPropertyValue("AutoListParams", value); } }
		public bool EnableLeftClickForURLs { get { return GetBool("EnableLeftClickForURLs"); } set { SetPropertyValue("EnableLeftClickForURLs", value); } }
		public bool HideAdvancedMembers { get { return GetBool("HideAdvancedMembers"); } set { SetPropertyValue("HideAdvancedMembers", value); } }
		public short IndentSize { get { return GetShort("IndentSize"); } set { SetPropertyValue("IndentSize", value); } }
		/// <summary>
		/// Read as an Int32 and cast to vsIndentStyle; the setter hands over the enum value itself.
		/// </summary>
		public vsIndentStyle IndentStyle { get { return (vsIndentStyle)System.Convert.ToInt32(GetPropertyValue("IndentStyle")); } set { SetPropertyValue("IndentStyle", value); } }
		public bool InsertTabs { get { return GetBool("InsertTabs"); } set { SetPropertyValue("InsertTabs", value); } }
		public bool ShowLineNumbers { get { return GetBool("ShowLineNumbers"); } set { SetPropertyValue("ShowLineNumbers", value); } }
		public bool ShowNavigationBar { get { return GetBool("ShowNavigationBar"); } set { SetPropertyValue("ShowNavigationBar", value); } }
		public short TabSize { get { return GetShort("TabSize"); } set { SetPropertyValue("TabSize", value); } }
		public bool VirtualSpace { get { return GetBool("VirtualSpace"); } set { SetPropertyValue("VirtualSpace", value); } }
		public bool WordWrap { get { return GetBool("WordWrap"); } set { SetPropertyValue("WordWrap", value); } }
	}
}
