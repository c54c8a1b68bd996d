using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Globalization;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;

namespace CR_SpellChecker
{
	#region SpellDictionaryType
	/// <summary>
	/// Dictionary types
	/// </summary>
	[Serializable()]
	public enum SpellDictionaryType
	{
		Standard,
		OpenOffice,
		Custom
	}
	#endregion
	#region class SpellDictionary
	/// <summary>
	/// Represents a spellchecker dictionary element.
	/// </summary>
	[Serializable()]
	public class SpellDictionary
	{
		private string _AlphabetPath;
		private string	_DictionaryPath;
		private string	_GrammarPath;
		private CultureInfo	_Culture;
		private Encoding	_Encoding;
		private string	_Name;
		bool _CaseSensitive;
		private SpellDictionaryType _Type;

		/// <summary>
		/// Builds the engine dictionary object for Type. Standard and OpenOffice get their affix
		/// file from GrammarPath, resolved from the stored relative form; Custom has no grammar
		/// file. An out-of-range Type falls back to an ISpell dictionary with no grammar path.
		/// </summary>
		private SpellCheckerDictionaryBase GetDictionaryByType()
		{
			switch(Type)
			{
				case SpellDictionaryType.Standard :
					SpellCheckerISpellDictionary ispell = new SpellCheckerISpellDictionary();
					ispell.GrammarPath = SpellcheckerOptions.GetRealPath(GrammarPath);
					return ispell;
				case SpellDictionaryType.OpenOffice :
					SpellCheckerOpenOfficeDictionary openOffice = new SpellCheckerOpenOfficeDictionary();
					openOffice.GrammarPath = SpellcheckerOptions.GetRealPath(GrammarPath);
					return openOffice;
				case SpellDictionaryType.Custom :
					return new SpellCheckerCustomDictionary();
				default :
					return new SpellCheckerISpellDictionary();
			}
		}

		#region public SpellDictionary()
		/// <summary>
		/// Parameterless constructor leaves Type at Standard, Culture null and Encoding null; the
		/// Encoding getter later fills in the default, but Culture stays null until set.
		/// </summary>
		public SpellDictionary()
		{
		}
		#endregion
		#region public SpellDictionary(string name)
		/// <summary>
		/// Initializes a new instance of the SpellDictionary class
		/// with the specified name
		/// </summary>
		/// <param name="name">The name of dictionary</param>
		public SpellDictionary(string name)
		{
			_Name = name;
		}
		#endregion
		#region public SpellDictionary(string name, SpellDictionaryType type)
		/// <summary>
		/// Initializes a new instance of the SpellDictionary class
		/// with the specified name and type
		/// </summary>
		/// <param name="name">The name of dictionary</param>
		/// <param name="type">The type of dictionary</param>
		public SpellDictionary(string name, SpellDictionaryType type)
		{
			_Name = name;
			_Type = type;

			// Only this constructor sets culture, encoding and case defaults, so dictionaries made
			// with the other constructors start without them.
			_Culture = CultureInfo.CurrentCulture;
			_Encoding = Encoding.Default;
			_CaseSensitive = false;
		}
		#endregion
		#region public string Name
		/// <summary>
		/// The name of dictionary
		/// </summary>
		[Description("The name of dictionary")]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		#endregion
		#region public Encoding Encoding
		/// <summary>
		/// The dictionary text encoding
		/// </summary>
		[Editor(typeof(EncodingEditor), typeof(UITypeEditor))]
		[Description("The dictionary text encoding")]
		[TypeConverter(typeof(EncodingTypeConverter))]
		public Encoding Encoding
		{
			get
			{ 
				// A dictionary restored from saved settings may hold no encoding, so the system
				// default is filled in lazily and then kept.
				if (_Encoding == null)
				{
					_Encoding = Encoding.Default;
				}
				return _Encoding; 
			}
			set { _Encoding = value;}
		}
		#endregion
		#region public CultureInfo Culture
		/// <summary>
		/// The culture specific setting for dictionary
		/// </summary>
		[Description("The culture specific setting for dictionary")]
		public CultureInfo Culture
		{
			get { return _Culture; }
			set { _Culture = value;	}
		}
		#endregion
		#region public string GrammarPath
		/// <summary>
		/// The filename of the affix file for the dictionary
		/// </summary>
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[Description("The filename of the affix file for the dictionary")]
		public string GrammarPath
		{
			get { return _GrammarPath; }
			// The path is stored relative to the options location and turned back into a full path
			// only when the engine dictionary is built, so saved settings stay valid if that
			// location moves.
			set { _GrammarPath = SpellcheckerOptions.GetRelativePath(value);}
		}
		#endregion
		#region public string DictionaryPath
		/// <summary>
		/// The path to the dictionary file
		/// </summary>
		[Description("The path to the dictionary file")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string DictionaryPath
		{
			get { return _DictionaryPath;	}
			set { _DictionaryPath = SpellcheckerOptions.GetRelativePath(value);	}
		}
		#endregion
		#region public string AlphabetPath
		/// <summary>
		/// The path to the alphabet file
		/// </summary>
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[Description("The path to the alphabet file")]
		public string AlphabetPath
		{
			get { return _AlphabetPath; }
			set { _AlphabetPath = SpellcheckerOptions.GetRelativePath(value); }
		}
		#endregion
		#region public bool CaseSensitive
		/// <summary>
		/// The flag that affects the case sensitivity of the search algorithm and the rules of comparison.
		/// </summary>
		[Description("The flag that affects the case sensitivity of the search algorithm and the rules of comparison")]
		public bool CaseSensitive
		{
			get { return _CaseSensitive; }
			set { _CaseSensitive = value; }
		}
		#endregion
		#region public SpellDictionaryType Type
		/// <summary>
		/// The type of dictionary
		/// </summary>
		[Description("The type of dictionary")]
		public SpellDictionaryType Type
		{
			// Read-only: the type can be set only through the constructor or by restoring saved
			// settings, so changing the kind of a dictionary means creating a new one.
			get { return _Type; }
		}
		#endregion
		#region public SpellCheckerDictionaryBase ToSpellCheckerISpellDictionary()
		/// <summary>
		/// Despite the name, the result's concrete type follows Type. Paths are resolved here, so
		/// the files named must exist at check time, not when the settings are edited.
		/// </summary>
		public SpellCheckerDictionaryBase ToSpellCheckerISpellDictionary()
		{
			SpellCheckerDictionaryBase dictionary = GetDictionaryByType();
			dictionary.AlphabetPath = SpellcheckerOptions.GetRealPath(AlphabetPath);
			dictionary.Culture = Culture;
			dictionary.DictionaryPath = SpellcheckerOptions.GetRealPath(DictionaryPath);
			dictionary.Encoding = Encoding;
			dictionary.CaseSensitive = CaseSensitive;
			return dictionary;
		}
		#endregion
		#region public override string ToString()
		public override string ToString()
		{
			return Name;
		}
		#endregion
	}
	#endregion
	#region class SpellDictionaryCollection
	/// <summary>
	/// Represents a collection of SpellDictionary objects
	/// </summary>
	[Serializable()]
	public class SpellDictionaryCollection :  CollectionBase
	{
		#region public int Add(SpellDictionary spellDictionary)
		/// <summary>
		/// Adds the specified spell dictionary to the end of the collection
		/// </summary>
		public int Add(SpellDictionary spellDictionary)
		{
			return List.Add(spellDictionary);
		}
		#endregion
		#region public int IndexOf(SpellDictionary spellDictionary)
		/// <summary>
		/// Returns the index of the spell dictionary in collection
		/// </summary>
		public int IndexOf(SpellDictionary spellDictionary)
		{
			for(int i = 0; i < List.Count; i++)
			{
				// Compares by reference, so a different instance with the same settings is not
				// found and the result is -1.
				if(this[i] == spellDictionary)
					return i;	
			}
			return -1;
		}
		#endregion
		#region public void Insert(int index, SpellDictionary spellDictionary)
		/// <summary>
		/// Inserts the specified spell dictionary to the collection at the specified position
		/// </summary>
		public void Insert(int index, SpellDictionary spellDictionary)
		{
			List.Insert(index, spellDictionary);
		}
		#endregion
		#region public void Remove(SpellDictionary spellDictionary)
		/// <summary>
		/// Removes the specified SpellDictionary object from the collection
		/// </summary>
		public void Remove(SpellDictionary spellDictionary)
		{
			List.Remove(spellDictionary);
		}
		#endregion
		#region public SpellDictionary Find(SpellDictionary spellDictionary)
		public SpellDictionary Find(SpellDictionary spellDictionary)
		{
			foreach(SpellDictionary dictionary in this)
			{
				// Reference comparison, as in IndexOf; Contains depends on this method and
				// therefore also matches only the same instance.
				if(dictionary == spellDictionary)
				{
					return dictionary;
				}
			}
			return null;
		}
		#endregion
		#region public bool Contains(SpellDictionary spellDictionary)
		public bool Contains(SpellDictionary spellDictionary)
		{
			return Find(spellDictionary) != null;
		}
		#endregion
		#region public DictionaryCollection ToDictionaryCollection()
		/// <summary>
		/// Converts SpellDictionaryCollection to DictionaryCollection
		/// </summary>
		public DictionaryCollection ToDictionaryCollection()
		{
			DictionaryCollection dictionaryCollection = new DictionaryCollection();
			foreach(SpellDictionary spellDictionary in this)
			{
				// Every branch adds the same object; the casts only assert that Custom and other
				// types produce the matching engine class and would throw if GetDictionaryByType
				// ever returned something else.
				if(spellDictionary.Type == SpellDictionaryType.Standard)
				{
					dictionaryCollection.Add(spellDictionary.ToSpellCheckerISpellDictionary());
				}
				else if(spellDictionary.Type == SpellDictionaryType.Custom)
				{
					dictionaryCollection.Add((SpellCheckerCustomDictionary)spellDictionary.ToSpellCheckerISpellDictionary());
				}
				else
				{
					dictionaryCollection.Add((SpellCheckerOpenOfficeDictionary)spellDictionary.ToSpellCheckerISpellDictionary());
				}
			}
			return dictionaryCollection;
		}
		#endregion
		#region public SpellDictionary this[int index] 
		/// <summary>
		/// Indexer property to access collection members
		/// </summary>
		public SpellDictionary this[int index] 
		{
			// The cast throws if a non-SpellDictionary object was placed in the underlying list.
			get { return (SpellDictionary)List[index]; }
			set { List[index] = value; }
		}
		#endregion
	}
	#endregion
}
