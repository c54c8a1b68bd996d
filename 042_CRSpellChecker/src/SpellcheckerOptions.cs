/*
 * Holds the spell checker settings and moves them to and from a storage in two sections: "General"
 * for the on/off flag, visible-text mode, contexts, wait time, culture and dictionaries, and
 * "Spelling" for the six ignore flags of OptionsSpelling. The constructor calls ResetToDefaults.
 * Load passes each current value as its fallback, so it lays stored values over whatever the
 * object already holds. The culture is stored by its name, and the dictionary collection is
 * binary-serialized and kept as one Base64 string. GetRelativePath and GetRealPath convert
 * dictionary paths to and from SettingsFolder and undo each other for a file inside that folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Settings;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;

namespace CR_SpellChecker
{
	/// <summary>
	/// The spell checker settings that the options page shows and the plug-in reads. The
	/// dictionaries are kept as one binary-serialized collection (read back through
	/// SpellDictionarySerializationBinder), their file paths relative to the settings folder.
	/// </summary>
	public class SpellcheckerOptions
	{
		/// <summary>
		/// Shared by Load and Save; STR_Spelling is the second section, holding the ignore flags.
		/// </summary>
		const string STR_Section = "General";
		const string STR_Enabled = "Enabled";
		const string STR_CheckOnlyVisibleText = "CheckOnlyVisibleText";
		const string STR_SpellcheckContext = "SpellcheckContext";
		const string STR_WaitTime = "WaitTime";
		const string STR_Culture = "Culture";
		const string STR_Dictionaries = "Dictionaries";
		const string STR_Spelling = "Spelling";
		const string STR_IgnoreEmails = "IgnoreEmails";
		const string STR_IgnoreMixedCaseWords = "IgnoreMixedCaseWords";
		const string STR_IgnoreRepeatedWords = "IgnoreRepeatedWords";
		const string STR_IgnoreUpperCaseWords = "IgnoreUpperCaseWords";
		const string STR_IgnoreUrls = "IgnoreUrls";
		const string STR_IgnoreWordsWithNumbers = "IgnoreWordsWithNumbers";

		bool _Enabled;
		bool _CheckOnlyVisibleText;
		SpellcheckContexts _SpellcheckContext;
		int _WaitTime;
		CultureInfo _Culture;
		SpellDictionaryCollection _Dictionaries;
		OptionsSpelling _SpellingOptions;

		public SpellcheckerOptions()
		{
			ResetToDefaults();
		}

		/// <summary>
		/// Off (with no dictionary every word would be marked; the visualize button turns it on),
		/// in comments, strings and XML doc comments, checking the visible text 500 ms after the
		/// last change, in the current culture.
		/// </summary>
		public void ResetToDefaults()
		{
			_Enabled = false;
			_CheckOnlyVisibleText = true;
			_SpellcheckContext = SpellcheckContexts.Comments | SpellcheckContexts.Strings | SpellcheckContexts.XMLDocComments;
			_WaitTime = 500;
			_Culture = CultureInfo.CurrentCulture;
			_Dictionaries = new SpellDictionaryCollection();
			_SpellingOptions = new OptionsSpelling();
		}

		/// <summary>
		/// A null storage leaves the current values; dictionaries that can't be read leave the
		/// current ones.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			Enabled = storage.ReadBoolean(STR_Section, STR_Enabled, Enabled);
			CheckOnlyVisibleText = storage.ReadBoolean(STR_Section, STR_CheckOnlyVisibleText, CheckOnlyVisibleText);
			// The flags enum is stored as its int value, so a combination such as Comments |
			// Strings round-trips as one number.
			SpellcheckContext = (SpellcheckContexts)storage.ReadInt32(STR_Section, STR_SpellcheckContext, (int)SpellcheckContext);
			WaitTime = storage.ReadInt32(STR_Section, STR_WaitTime, WaitTime);
			// Empty is the fallback, meaning no culture was stored, and the current culture is
			// then kept.
			string culture = storage.ReadString(STR_Section, STR_Culture, string.Empty);
			if (culture.Length > 0)
			{
				try
				{
					// An unknown culture name makes GetCultureInfo throw an ArgumentException (or
					// a type derived from it), which is caught so the current culture stays.
					Culture = CultureInfo.GetCultureInfo(culture);
				}
				catch (ArgumentException)
				{
				}
			}
			// Decoded from Base64, then deserialized with the binder; any failure, such as bad
			// Base64 or an unreadable stream, is caught and the current collection stays.
			string dictionaries = storage.ReadString(STR_Section, STR_Dictionaries, string.Empty);
			if (dictionaries.Length > 0)
			{
				try
				{
					using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(dictionaries)))
					{
						BinaryFormatter formatter = new BinaryFormatter();
						// A SerializationBinder chooses the types that the stored type names are
						// bound to while deserializing.
						formatter.Binder = new SpellDictionarySerializationBinder();
						_Dictionaries = (SpellDictionaryCollection)formatter.Deserialize(stream);
					}
				}
				catch (Exception)
				{
				}
			}
			// The "Spelling" section is read into the existing SpellingOptions object; each
			// current value is the fallback.
			SpellingOptions.IgnoreEmails = storage.ReadEnum<DefaultBoolean>(STR_Spelling, STR_IgnoreEmails, SpellingOptions.IgnoreEmails);
			SpellingOptions.IgnoreMixedCaseWords = storage.ReadEnum<DefaultBoolean>(STR_Spelling, STR_IgnoreMixedCaseWords, SpellingOptions.IgnoreMixedCaseWords);
			SpellingOptions.IgnoreRepeatedWords = storage.ReadEnum<DefaultBoolean>(STR_Spelling, STR_IgnoreRepeatedWords, SpellingOptions.IgnoreRepeatedWords);
			SpellingOptions.IgnoreUpperCaseWords = storage.ReadEnum<DefaultBoolean>(STR_Spelling, STR_IgnoreUpperCaseWords, SpellingOptions.IgnoreUpperCaseWords);
			SpellingOptions.IgnoreUrls = storage.ReadEnum<DefaultBoolean>(STR_Spelling, STR_IgnoreUrls, SpellingOptions.IgnoreUrls);
			SpellingOptions.IgnoreWordsWithNumbers = storage.ReadEnum<DefaultBoolean>(STR_Spelling, STR_IgnoreWordsWithNumbers, SpellingOptions.IgnoreWordsWithNumbers);
		}

		/// <summary>
		/// Does nothing on a null storage; otherwise every value is written, including the whole
		/// dictionary collection.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteBoolean(STR_Section, STR_Enabled, Enabled);
			storage.WriteBoolean(STR_Section, STR_CheckOnlyVisibleText, CheckOnlyVisibleText);
			storage.WriteInt32(STR_Section, STR_SpellcheckContext, (int)SpellcheckContext);
			storage.WriteInt32(STR_Section, STR_WaitTime, WaitTime);
			// A null culture is stored as empty, which Load treats as not stored.
			storage.WriteString(STR_Section, STR_Culture, Culture != null ? Culture.Name : string.Empty);
			using (MemoryStream stream = new MemoryStream())
			{
				// The collection is serialized whole on each save, and the bytes are written as
				// Base64 so they fit in a string value.
				new BinaryFormatter().Serialize(stream, Dictionaries);
				storage.WriteString(STR_Section, STR_Dictionaries, Convert.ToBase64String(stream.ToArray()));
			}
			storage.WriteEnum(STR_Spelling, STR_IgnoreEmails, SpellingOptions.IgnoreEmails);
			storage.WriteEnum(STR_Spelling, STR_IgnoreMixedCaseWords, SpellingOptions.IgnoreMixedCaseWords);
			storage.WriteEnum(STR_Spelling, STR_IgnoreRepeatedWords, SpellingOptions.IgnoreRepeatedWords);
			storage.WriteEnum(STR_Spelling, STR_IgnoreUpperCaseWords, SpellingOptions.IgnoreUpperCaseWords);
			storage.WriteEnum(STR_Spelling, STR_IgnoreUrls, SpellingOptions.IgnoreUrls);
			storage.WriteEnum(STR_Spelling, STR_IgnoreWordsWithNumbers, SpellingOptions.IgnoreWordsWithNumbers);
		}

		/// <summary>
		/// A dictionary file's path as stored: relative when it lies in the settings folder.
		/// </summary>
		public static string GetRelativePath(string path)
		{
			// Null, empty and already relative paths come back unchanged. With SettingsFolder
			// "C:\Settings\" and path "C:\settings\Dict\en.dic", the case-insensitive prefix match
			// gives "Dict\en.dic". An empty SettingsFolder matches every path, and Substring(0)
			// then returns it whole.
			if (String.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
				return path;
			string folder = SettingsFolder;
			if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
				return path.Substring(folder.Length);
			return path;
		}

		/// <summary>
		/// The full path of a stored dictionary file path.
		/// </summary>
		public static string GetRealPath(string path)
		{
			// Null, empty and rooted paths come back unchanged. "Dict\en.dic" with SettingsFolder
			// "C:\Settings\" gives "C:\Settings\Dict\en.dic". With an empty folder, Path.Combine
			// returns the path as given.
			if (String.IsNullOrEmpty(path) || Path.IsPathRooted(path))
				return path;
			return Path.Combine(SettingsFolder, path);
		}

		static string SettingsFolder
		{
			get
			{
				string folder = SettingsManager.SettingsPath ?? string.Empty;
				// The trailing separator turns "C:\Settings" into "C:\Settings\". Without it, a
				// path in "C:\SettingsOld" would match the prefix, and a relative result would
				// start with a separator.
				if (folder.Length > 0 && !folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
					folder += Path.DirectorySeparatorChar;
				return folder;
			}
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public bool CheckOnlyVisibleText
		{
			get { return _CheckOnlyVisibleText; }
			set { _CheckOnlyVisibleText = value; }
		}
		public SpellcheckContexts SpellcheckContext
		{
			get { return _SpellcheckContext; }
			set { _SpellcheckContext = value; }
		}
		/// <summary>
		/// Milliseconds from the last change to the check of the visible text.
		/// </summary>
		public int WaitTime
		{
			get { return _WaitTime; }
			set { _WaitTime = value; }
		}
		public CultureInfo Culture
		{
			get { return _Culture; }
			set { _Culture = value; }
		}
		/// <summary>
		/// There is no setter, and Load replaces the field, so a caller holding the collection from
		/// before a Load won't see the loaded one.
		/// </summary>
		public SpellDictionaryCollection Dictionaries
		{
			get { return _Dictionaries; }
		}
		/// <summary>
		/// There is no setter; Load changes this same object in place, so references to it stay
		/// current.
		/// </summary>
		public OptionsSpelling SpellingOptions
		{
			get { return _SpellingOptions; }
		}
	}
}
