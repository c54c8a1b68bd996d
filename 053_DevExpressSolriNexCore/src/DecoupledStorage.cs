/*
 * Reads and writes one options page through a SettingsTree, addressing each value by the fixed
 * category and page, the current LanguageID, and a section and key. Typed reads go to the tree's
 * Read overloads, and typed writes turn the value into a string and pass it to WriteString. List
 * values are flattened into one comma-separated string, with backslash escaping, and can also use
 * the line-break encoding of Encode and Decode. Deletions and clears set the tree's Modified flag,
 * and UpdateStorage or Dispose stores the page only while that flag is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core.Settings;
using SettingsTree = DevExpress.SolriNex.Core.Settings.Settings;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The settings of one options page (a category and a page name), by section and key, for the
	/// language that LanguageID names (none for settings that hold for every language). The page's
	/// file is read when the storage is made; changes are written back by UpdateStorage, and when
	/// the storage is disposed.
	/// </summary>
	public class DecoupledStorage : IDecoupledStorage, IDisposable
	{
		private readonly string _Category;
		private readonly string _PageName;
		/// <summary>
		/// Holds every value this storage reads and writes; each read and write names the category,
		/// page and LanguageID along with the section and key.
		/// </summary>
		private readonly SettingsTree _Settings = new SettingsTree();
		/// <summary>
		/// Kept non-null by the LanguageID setter, so the Length checks below never meet null.
		/// </summary>
		private string _LanguageID = string.Empty;
		private bool _IsDisposed;

		public DecoupledStorage(string category, string pageName)
		{
			// Null names become empty; an empty category maps to the root category in
			// CurrentCategory.
			_Category = category != null ? category : string.Empty;
			_PageName = pageName != null ? pageName : string.Empty;
			// The page is added between BeginUpdate and EndUpdate, with the category's name set in
			// SettingsManager.LastNodeName first; the finally block ends the update even if adding
			// the page throws.
			SettingsManager.BeginUpdate();
			try
			{
				SettingsManager.LastNodeName = _Category;
				CurrentCategory.Pages.Add(new Page().Get(null, _PageName) as Page);
			}
			finally
			{
				SettingsManager.EndUpdate();
			}
			// Cleared after the page is added, so UpdateStorage writes only changes made after
			// construction.
			_Settings.Modified = false;
		}

		/// <summary>
		/// The storage of an options page class, from its static GetCategory and GetPageName.
		/// </summary>
		public DecoupledStorage(Type optionsPage)
			: this(CallStatic(optionsPage, "GetCategory"), CallStatic(optionsPage, "GetPageName"))
		{
		}

		static string CallStatic(Type type, string methodName)
		{
			// Accepts a public or non-public static method that takes no parameters.
			MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, Type.EmptyTypes, null);
			if (method == null)
				throw new ArgumentException(string.Format("{0} has no static {1} method.", type.FullName, methodName), "optionsPage");
			// The method's result is cast to string, so it must return a string or null.
			return (string)method.Invoke(null, null);
		}

		#region Strings
		public string ReadString(string section, string key)
		{
			return ReadString(section, key, string.Empty);
		}

		public string ReadString(string section, string key, string defaultValue)
		{
			return _Settings.Read(_Category, _PageName, _LanguageID, section, key, defaultValue);
		}

		/// <summary>
		/// With encoded, the value was written with WriteString(..., true), which keeps its line
		/// breaks and tabs.
		/// </summary>
		public string ReadString(string section, string key, bool encoded)
		{
			// Reads with an empty default, so Decode is always given a string.
			string value = ReadString(section, key, string.Empty);
			return encoded ? Decode(value) : value;
		}

		public string ReadString(string section, string key, string defaultValue, bool encoded)
		{
			// Checks for the value first, so a missing key returns defaultValue as it is, without
			// decoding.
			if (!ValueExists(section, key))
				return defaultValue;
			return ReadString(section, key, encoded);
		}

		public void WriteString(string section, string key, string value)
		{
			_Settings.Write(_Category, _PageName, _LanguageID, section, key, value);
		}

		public void WriteString(string section, string key, string value, bool encoded)
		{
			WriteString(section, key, encoded ? Encode(value) : value);
		}

		public string[] ReadStrings(string section, string key)
		{
			return ReadStrings(section, key, new string[0], false);
		}

		public string[] ReadStrings(string section, string key, bool encoded)
		{
			return ReadStrings(section, key, new string[0], encoded);
		}

		public string[] ReadStrings(string section, string key, string[] defaultValue)
		{
			return ReadStrings(section, key, defaultValue, false);
		}

		/// <summary>
		/// A list is kept in one value, its items separated by commas (a comma or backslash in an
		/// item is escaped with a backslash).
		/// </summary>
		public string[] ReadStrings(string section, string key, string[] defaultValue, bool encoded)
		{
			if (!ValueExists(section, key))
				return defaultValue;
			// Unescapes and splits in one pass. For example, the stored text a\,b,c gives the
			// items "a,b" and "c".
			List<string> result = new List<string>();
			StringBuilder item = new StringBuilder();
			string value = ReadString(section, key, string.Empty);
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				// A backslash makes the next character literal, whatever it is; a backslash at the
				// very end is kept as an ordinary character.
				if (c == '\\' && i + 1 < value.Length)
				{
					item.Append(value[++i]);
					continue;
				}
				// Decoding runs per item after unescaping, which reverses the order WriteStrings
				// uses.
				if (c == ',')
				{
					result.Add(encoded ? Decode(item.ToString()) : item.ToString());
					item.Length = 0;
					continue;
				}
				item.Append(c);
			}
			// The last item is always added, so a stored empty string reads as one empty item. A
			// missing key returns defaultValue, and WriteStrings deletes the key for an empty
			// list.
			result.Add(encoded ? Decode(item.ToString()) : item.ToString());
			return result.ToArray();
		}

		public void WriteStrings(string section, string key, string[] values)
		{
			WriteStrings(section, key, values, false);
		}

		public void WriteStrings(string section, string key, string[] values, bool encoded)
		{
			// A null or empty list removes the key instead of storing an empty string, which would
			// read back as one empty item.
			if (values == null || values.Length == 0)
			{
				DeleteKey(section, key);
				return;
			}
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
			{
				if (i > 0)
					result.Append(',');
				string item = values[i] != null ? values[i] : string.Empty;
				if (encoded)
					item = Encode(item);
				// Encoding comes before escaping. For example, an item holding a real line break
				// is first encoded as backslash-n and then stored with that backslash doubled;
				// reading reverses both steps.
				result.Append(item.Replace("\\", "\\\\").Replace(",", "\\,"));
			}
			WriteString(section, key, result.ToString());
		}

		static string Encode(string value)
		{
			if (value == null)
				return null;
			// Backslashes are doubled first, so the backslashes added for \r, \n and \t are not
			// doubled again.
			return value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
		}

		static string Decode(string value)
		{
			StringBuilder result = new StringBuilder(value.Length);
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				// A lone backslash at the end is copied through as it is.
				if (c != '\\' || i + 1 == value.Length)
				{
					result.Append(c);
					continue;
				}
				char next = value[++i];
				switch (next)
				{
					case 'r': result.Append('\r'); break;
					case 'n': result.Append('\n'); break;
					case 't': result.Append('\t'); break;
					// Any other escaped character stands for itself, so a doubled backslash
					// decodes to one backslash.
					default: result.Append(next); break;
				}
			}
			return result.ToString();
		}
		#endregion

		#region Values
		public bool ReadBoolean(string section, string key)
		{
			return ReadBoolean(section, key, false);
		}

		public bool ReadBoolean(string section, string key, bool defaultValue)
		{
			return _Settings.Read<bool>(_Category, _PageName, _LanguageID, section, key, defaultValue);
		}

		public void WriteBoolean(string section, string key, bool value)
		{
			// Stored as True or False through bool.ToString.
			WriteString(section, key, value.ToString());
		}

		public int ReadInt32(string section, string key)
		{
			return ReadInt32(section, key, 0);
		}

		public int ReadInt32(string section, string key, int defaultValue)
		{
			return _Settings.Read<int>(_Category, _PageName, _LanguageID, section, key, defaultValue);
		}

		public void WriteInt32(string section, string key, int value)
		{
			// Written in the invariant culture, so the digits do not depend on the user's locale.
			WriteString(section, key, value.ToString(CultureInfo.InvariantCulture));
		}

		public double ReadDouble(string section, string key, double defaultValue)
		{
			return _Settings.Read<double>(_Category, _PageName, _LanguageID, section, key, defaultValue);
		}

		public void WriteDouble(string section, string key, double value)
		{
			WriteString(section, key, Convert.ToString(value));
		}

		public DateTime ReadDateTime(string section, string key)
		{
			return ReadDateTime(section, key, DateTime.MinValue);
		}

		public DateTime ReadDateTime(string section, string key, DateTime defaultValue)
		{
			return _Settings.Read<DateTime>(_Category, _PageName, _LanguageID, section, key, defaultValue);
		}

		public void WriteDateTime(string section, string key, DateTime value)
		{
			WriteString(section, key, Convert.ToString(value));
		}

		public Color ReadColor(string section, string key, Color defaultValue)
		{
			return _Settings.Read<Color>(_Category, _PageName, _LanguageID, section, key, defaultValue);
		}

		public void WriteColor(string section, string key, Color value)
		{
			WriteString(section, key, DevExpress.SolriNex.Drawing.GraphicUtilities.ColorToString(value));
		}

		/// <summary>
		/// The stored name of a value of enumType, or defaultValue when none (or an unknown one) is
		/// stored.
		/// </summary>
		public object ReadEnum(string section, string key, Type enumType, object defaultValue)
		{
			string value = ReadString(section, key, string.Empty);
			if (value.Length == 0)
				return defaultValue;
			try
			{
				// The parse ignores case, so a stored name matches in any letter case.
				return Enum.Parse(enumType, value, true);
			}
			catch (ArgumentException)
			{
				// An unknown name makes Enum.Parse throw ArgumentException, and defaultValue is
				// returned instead.
				return defaultValue;
			}
		}

		public T ReadEnum<T>(string section, string key, T defaultValue)
		{
			return (T)ReadEnum(section, key, typeof(T), defaultValue);
		}

		public void WriteEnum(string section, string key, object value)
		{
			WriteString(section, key, value != null ? value.ToString() : null);
		}
		#endregion

		#region Sections and keys
		/// <summary>
		/// The node of the category, named as the tree names it on writing (no category is the root one).
		/// </summary>
		Category CurrentCategory
		{
			get { return _Settings.Categories[_Category.Length > 0 ? _Category : SettingsManager.STR_RootCategory]; }
		}

		/// <summary>
		/// The node of LanguageID, named as the tree names it on writing (no language is the neutral
		/// one).
		/// </summary>
		Language CurrentLanguage
		{
			get
			{
				// An empty LanguageID is mapped to the name returned by
				// SettingsTree.GetLanguageName for an empty string.
				string language = _LanguageID.Length > 0 ? _LanguageID : SettingsTree.GetLanguageName(_LanguageID);
				return CurrentCategory.Pages[_PageName].Languages[language];
			}
		}

		public bool ValueExists(string section, string key)
		{
			return _Settings.ValueExist(_Category, _PageName, _LanguageID, section, key);
		}

		public string[] Sections
		{
			get
			{
				List<string> result = new List<string>();
				foreach (Section section in CurrentLanguage.Sections)
					result.Add(section.Name);
				return result.ToArray();
			}
		}

		public string[] GetKeys(string section)
		{
			List<string> result = new List<string>();
			Section found = CurrentLanguage.Sections.Find(section);
			// Only settings with a non-null Value are listed as keys; a missing section gives an
			// empty array.
			if (found != null)
				foreach (Setting setting in found.Settings)
					if (setting.Value != null)
						result.Add(setting.Name);
			return result.ToArray();
		}

		public void DeleteKey(string section, string key)
		{
			Section found = CurrentLanguage.Sections.Find(section);
			if (found == null)
				return;
			Setting setting = found.Settings.Find(key);
			if (setting == null)
				return;
			found.Settings.Remove(setting);
			// Modified is set only when a setting was actually removed, so deleting a missing key
			// leaves nothing for UpdateStorage to write.
			_Settings.Modified = true;
		}

		public void EraseSection(string section)
		{
			Section found = CurrentLanguage.Sections.Find(section);
			if (found == null)
				return;
			CurrentLanguage.Sections.Remove(found);
			_Settings.Modified = true;
		}

		/// <summary>
		/// Removes the settings of the current language.
		/// </summary>
		public void Clear()
		{
			CurrentLanguage.Sections.Clear();
			_Settings.Modified = true;
		}

		/// <summary>
		/// Removes the settings of every language.
		/// </summary>
		public void ClearAll()
		{
			// Clears the languages under the page, unlike Clear, which clears only the current
			// language's sections.
			CurrentCategory.Pages[_PageName].Languages.Clear();
			_Settings.Modified = true;
		}
		#endregion

		/// <summary>
		/// Writes the page's file if anything changed since it was read or last written.
		/// </summary>
		public void UpdateStorage()
		{
			if (!_Settings.Modified)
				return;
			// Stores the whole page, not just the changed values, then clears Modified so a second
			// call writes nothing.
			CurrentCategory.Pages[_PageName].Store(null);
			_Settings.Modified = false;
		}

		public void Dispose()
		{
			// Only the first Dispose calls UpdateStorage. Changes made after disposing are stored
			// only by an explicit UpdateStorage.
			if (_IsDisposed)
				return;
			UpdateStorage();
			_IsDisposed = true;
		}

		public override string ToString()
		{
			return DisplayName;
		}

		public string LanguageID
		{
			get { return _LanguageID; }
			// A null LanguageID becomes empty, which selects the language name mapped in
			// CurrentLanguage.
			set { _LanguageID = value != null ? value : string.Empty; }
		}
		public string Category
		{
			get { return _Category; }
		}
		public string PageName
		{
			get { return _PageName; }
		}
		public string DisplayName
		{
			// For example, category Editor and page Colors give Editor\Colors; with no category,
			// only the page name is shown.
			get { return _Category.Length > 0 ? _Category + "\\" + _PageName : _PageName; }
		}
		/// <summary>
		/// The file the page is written to.
		/// </summary>
		public string FileName
		{
			get { return SettingsManager.GetSettingsTargetFileWritePath(_Category, _PageName); }
		}
		public bool IsDisposed
		{
			get { return _IsDisposed; }
		}
	}
}
