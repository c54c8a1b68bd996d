/*
 * Holds settings as a five-level tree of categories, pages, languages, sections and named
 * settings, each addressed by a path of five strings. Read and Write first normalize the path
 * through EnsureParameters, which maps an empty category to "*Root*" and an empty language to
 * "*Neutral*". They then walk the tree through the indexers, and typed reads go on through
 * ConvertType. A _Modified flag tracks unsaved changes: Write, RemoveLanguage, Sort and Clear
 * raise it, and Save lowers it before handing the object to SettingsManager. Enumeration flattens
 * the tree into SettingFullNode entries, which Clone replays into a fresh instance.
 */
namespace DevExpress.SolriNex.Core.Settings
{
	using System;
	using System.ComponentModel.Design;
	using System.Collections;

	using Microsoft.Win32;
	using DevExpress.SolriNex.Diagnostics.Core;

	public class Settings : ISettingNode, IEnumerable
	{
		#region Variables

		/// <summary>
		/// Created on first use by the Categories getter and reset to null by Clear, so IsEmpty
		/// checks this field rather than the property to avoid creating a list.
		/// </summary>
		ISettingNodeList<Category> _Categories;
		bool _Modified;

		#endregion

		// Read/Write interface routines

		#region public string Read

		public string Read(string category, string page, string language, string section, string settingName, string defaultValue)
		{
			// A stored value that is not a string comes back as null through the as cast.
			return ReadValue(category, page, language, section, settingName, defaultValue) as string;
		}
		#endregion

		#region public T Read<T>

		/// <typeparam name="T">a numeric primitive type </typeparam>
		public T Read<T>(string category, string page, string language, string section, string settingName, T defaultValue) where T : struct
		{
			object value;

			try
			{
				// The default is boxed and passed along, so a missing or empty setting converts
				// back to defaultValue itself.
				value = ReadValue(category, page, language, section, settingName, defaultValue);
				// For types outside ConvertType's switch the raw value comes back, and this
				// unboxing cast throws unless it already is a T. The catch below turns any such
				// failure into a logged exception and default(T).
				return (T) ConvertType<T>(value);
			}
			catch (Exception ex)
			{
				string infoMessage = string.Format("Couldn't read value of: {0}, {1}, {2}, {3}, {4}" , category, page, language, section, settingName );
				Log.SendException(infoMessage, ex);
			}

			// don't disrupt caller flow 
			return default(T);
		}
		#endregion

		#region ReadValue
		private object ReadValue(string category, string page, string language, string section, string settingName, object defaultValue)
		{
			EnsureParameters(ref category, ref language);

			// Using indexed properties, walk down the tree, allowing it to auto-create all the nodes we need
			object value = Categories[category].Pages[page].Languages[language].Sections[section].Settings[settingName].Value;

			// An empty string counts as absent. WriteValue stores null as "", so Write(..., null)
			// followed by Read(..., "x") returns "x".
			if (value == null || (value is string && value as string == ""))
			{
				return defaultValue;
			}

			return value;
		}
		#endregion

		#region public void Write

		public void Write(string category, string page, string language, string section, string settingName, string value)
		{
			_Modified = true;
			WriteValue(category, page, language, section, settingName, value);
		}
		#endregion

		#region WriteValue
		private void WriteValue(string category, string page, string language, string section, string settingName, string value)
		{
			if (value == null)
				value = string.Empty;
			
			EnsureParameters(ref category, ref language);
			
			// Using indexed properties, walk down the tree, allowing it to auto-create all the nodes we need

			Categories[category].Pages   [page].Languages[language].Sections[section].Settings[settingName].Value = value;
			
		}
		#endregion


		#region EnsureParameters

		/// <summary>
		/// Only empty values are replaced, so a non-empty language keeps its text and
		/// GetLanguageName here always yields "*Neutral*".
		/// </summary>
		static private void EnsureParameters(ref string category, ref string language)
		{
			if (string.IsNullOrEmpty(category))
				category = "*Root*";
			
			if (string.IsNullOrEmpty(language))
				language = GetLanguageName(language);
		}
		#endregion

		#region private object ConvertType

		private object ConvertType<T>(object value) where T : struct
		{
			string typeName = typeof(T).FullName;
						
			try
			{			
				// Matches on the full type name. For example, T = int with a stored "42" returns a
				// boxed 42.
				switch (typeName)
				{
					case "System.Int32": 
						return System.Convert.ToInt32(value);
					// Color is parsed only from text, and a non-string value, such as the boxed
					// default, is returned as is.
					case "System.Drawing.Color":
						{
							string colorText = (value as string);
							if (colorText != null)
								return DevExpress.SolriNex.Drawing.GraphicUtilities.StringToColor(colorText);
							else 
								return value;
						};  
					case "System.Char":		return System.Convert.ToChar(value);
					case "System.Boolean":	return System.Convert.ToBoolean(value);
					case "System.DateTime":	return System.Convert.ToDateTime(value);
					case "System.Single":	return System.Convert.ToSingle(value);
					case "System.Double":	return System.Convert.ToDouble(value);
					default: break;
				}
			}
			catch(Exception ex)
			{
				// value cannot be null here, because ReadValue substitutes the default for null.
				string infoMessage = string.Format("ConvertType failed for: {0} to {1}." , value.ToString() , typeName );
				Log.SendException(infoMessage, ex);
			}

			// don't disrupt caller flow 
			return value;
		}
		#endregion

		#region public bool ValueExists

		public bool ValueExist(string category, string page, string language, string section, string key)
		{
			// Read maps "" to the given default "", so a setting written as empty reports false,
			// the same as one never written.
			string result = Read(category, page, language, section, key, "");
			return (! string.IsNullOrEmpty(result));
		}
		#endregion

		#region public bool HasSingleLanguage

		/// <summary>
		/// Intended for determining if we should hide the language node in a user interface
		/// </summary>
		public bool HasSingleLanguage(string category, string page)
		{
			// Zero languages also counts as single. The category is used as given, without the
			// "*Root*" substitution that Read and Write apply.
			return Categories[category].Pages[page].Languages.Count <= 1;
		}

		#endregion

		#region public bool HasLanguage

		/// <summary>
		/// Indicates whether a setting exists for a language
		/// </summary>
		public bool HasLanguage(string languageID)
		{
			string languageName = string.IsNullOrEmpty(languageID) ? GetLanguageName(languageID) : languageID;
			
			// Scans every category and page and returns at the first match.
			foreach (Category category in Categories)
				foreach (Page page in category.Pages)
					foreach (Language language in page.Languages)
						if (language.Name == languageName)
							return true;

			return false;
		}
		#endregion

		#region public bool HasLanguage

		/// <summary>
		/// Indicates whether a setting exists for a language
		/// </summary>
		public bool HasLanguage(string category, string pageName, string languageID)
		{
			ISettingNodeList<Language> languages = Categories[category].Pages[pageName].Languages;

			string languageName = string.IsNullOrEmpty(languageID) ? GetLanguageName(languageID) : languageID;
			foreach (Language language in languages)
				if (language.Name == languageName)
					return true;
			
			return false;
		}
		#endregion

		#region public bool RemoveLanguage

		/// <summary>
		/// Removes the specified language from a given category and page.
		/// </summary>
		public bool RemoveLanguage(string category, string page, string language)
		{
			ISettingNodeList<Language> languages = Categories[category].Pages[page].Languages;

			// Language nodes are keyed by the language ID as written, an empty one by "*Neutral*".
			string languageName = string.IsNullOrEmpty(language) ? GetLanguageName(language) : language;
			foreach (Language eachLanguage in languages)
				if (eachLanguage.Name == languageName)
				{
					// Returning right after Remove keeps the foreach from continuing over the
					// changed list.
					languages.Remove(eachLanguage);
					_Modified = true;
					return true;
				}

			return false;
		}
		#endregion
		
		// Serialization routines

		#region public void Save

		public void Save()
		{		
			Save(false);
		}
		#endregion

		#region public void Save

		public void Save(bool clear)
		{
			Exception error;
			// The error is discarded, so callers of this overload and of Save() cannot see a
			// serialization failure.
			Save(clear, out error);
		}
		#endregion

		#region public void Save

		public void Save(bool clear, out Exception error)
		{
			// The flag is cleared before Serialize, so it stays false even when error is set. With
			// clear true, Clear raises it again, so Save(true) leaves Modified true.
			_Modified = false;
			SettingsManager.Serialize(this, out error);
			if (clear)
				Clear();
		}
		#endregion

		#region public Settings Clone

		public Settings Clone()
		{
			Settings destination = new Settings();
			try
			{
				// The finally block pairs EndUpdate with BeginUpdate even if a copy throws.
				SettingsManager.BeginUpdate();
				foreach (SettingFullNode node in this) 
				{
					// Names come from the enumerator as stored, so "*Root*" and "*Neutral*" keys
					// are copied verbatim rather than normalized again. The clone's Modified flag
					// stays false.
					destination.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
				}
			}
			finally
			{
				SettingsManager.EndUpdate();
			}
			return destination;
		}
		#endregion

		#region public static Settings Load

		public static Settings Load()
		{
			string path = SettingsManager.SettingsPath; 
			return SettingsManager.Deserialize(path);
		}
		#endregion

		// Utility routines

		#region public void Clear

		public void Clear()
		{
			// Going through the property creates an empty list if none existed, and the field is
			// then dropped, so IsEmpty reads true afterward.
			Categories.Clear();
			_Categories = null;
			_Modified = true;
		}
		#endregion

		#region public ISettingNodeList<Category> Categories

		public ISettingNodeList<Category> Categories
		{
			get
			{
				if (_Categories == null)
					_Categories = new ISettingNodeList<Category>();
				return _Categories;
			}
		}
		#endregion

		#region public void Sort

		public void Sort()
		{
			// Raised even when nothing changes order.
			_Modified = true;
			// Each level is sorted before its children are visited, with a fresh comparer per
			// level.
			Categories.Sort(new ISettingNodeComparer<Category>());
			foreach (Category category in Categories)
			{
				category.Pages.Sort(new ISettingNodeComparer<Page>());
				foreach (Page page in category.Pages)
				{
					page.Languages.Sort(new ISettingNodeComparer<Language>());
					foreach (Language language in page.Languages)
					{
						language.Sections.Sort(new ISettingNodeComparer<Section>());
						foreach (Section section in language.Sections)
						{
							section.Settings.Sort(new ISettingNodeComparer<Setting>());
						}
					}
				}
			}
		}
		#endregion

		#region public bool IsEmpty

		public bool IsEmpty
		{
			get { return _Categories == null || _Categories.Count == 0; }
		}
		#endregion

		#region public bool Modified

		public bool Modified
		{
			get { return _Modified; }
			set { _Modified = value; }
		}
		#endregion

		#region Static utility functions

		#region internal static string GetCategoryName

		/// <summary>
		/// Reverses the category substitution in EnsureParameters: "*Root*" and null both come back
		/// as "".
		/// </summary>
		internal static string GetCategoryName(string name)
		{
			if (name == null)
				return String.Empty;
			if (name == "*Root*")
				return String.Empty;
			return name;
		}
		#endregion

		#region internal static string GetLanguageID

		/// <summary>
		/// Reverses the "*Neutral*" substitution, so the neutral language and null both come back
		/// as "".
		/// </summary>
		internal static string GetLanguageID(string name)
		{
			if (name == null)
				return String.Empty;
			if (name == "*Neutral*")
				return String.Empty;
			return name;
		}
		#endregion

		#region internal static string GetLanguageName

		internal static string GetLanguageName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return "*Neutral*";

			// Without a SolriNex.Language the name passes through unchanged. With one, a converted
			// ".xyz" becomes "xyz".
			if ( SolriNex.Language != null)
			{
				name = SolriNex.Language.ToFileExt(name);
				
				// Remove leading dot
				if ( name.StartsWith(".") )
					name = name.Substring(1);
			}

			return name;
		}

		#endregion
		#endregion

		#region ISettingNode Members

		public ISettingNode Get(System.Xml.XmlTextReader reader, string name)
		{
			// Both reader and name are unused, and an empty instance is returned.
			return new Settings();
		}

		public void Store(System.Xml.XmlTextWriter writer)
		{
			// Writes only the category nodes, in current list order. No enclosing element is
			// written here.
			foreach (Category category in Categories)
			{
				category.Store(writer);
			}
		}

		public string Name
		{
			get { return "Settings"; }
			// The setter ignores its value, so Name is always "Settings".
			set {}
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			// A lazy depth-first walk that yields one entry per leaf setting. Levels with no
			// settings below them produce nothing.
			foreach (Category category in Categories)
				foreach (Page page in category.Pages)
					foreach (Language language in page.Languages)
						foreach (Section section in language.Sections)
							foreach (Setting setting in section.Settings)
								yield return new SettingFullNode(category.Name, page.Name, language.Name, section.Name, setting);
		}

		#endregion
	}
}
