/*
 * Holds three strings (a type's full name, a property name and an enum value), and writes or reads
 * them as named string entries within one section of a DecoupledStorage.
 */
namespace ObreRio
{
	using System.Windows.Forms;
	using DevExpress.SolriNex.Core;

	public class EnumTypeRecord
	{
		const string STR_TypeFullName	= "TypeFullName";
		const string STR_PropertyName	= "PropertyName";
		const string STR_EnumValue		= "EnumValue";

		string _TypeFullName;
		string _PropertyName;
		string _EnumValue;

		#region Constructors
		/// <summary>
		/// Fields start as empty strings, so an unset record holds empty strings rather than null.
		/// </summary>
		public EnumTypeRecord()
		{
			_TypeFullName		= string.Empty;
			_PropertyName		= string.Empty;
			_EnumValue			= string.Empty;
		}
		#endregion

		public void SaveToStorage(DecoupledStorage storage, string section)
		{
			storage.WriteString(section, STR_TypeFullName, _TypeFullName);
			storage.WriteString(section, STR_PropertyName, _PropertyName);
			storage.WriteString(section, STR_EnumValue, _EnumValue);
		}

		/// <summary>
		/// A key missing from the section reads back as an empty string, which overwrites any
		/// earlier value.
		/// </summary>
		public void LoadFromStorage(DecoupledStorage storage, string section)
		{
			_TypeFullName		= storage.ReadString(section, STR_TypeFullName, string.Empty);
			_PropertyName		= storage.ReadString(section, STR_PropertyName, string.Empty);
			_EnumValue			= storage.ReadString(section, STR_EnumValue, string.Empty);
		}

		/// <summary>
		/// Builds a new record and fills it from the given section in one step.
		/// </summary>
		public static EnumTypeRecord FromStorage(DecoupledStorage storage, string section)
		{
			EnumTypeRecord newRecord = new EnumTypeRecord();
			newRecord.LoadFromStorage(storage, section);
			return newRecord;
		}

		public string TypeFullName
		{
			get { return _TypeFullName; } 
			set { _TypeFullName = value;  }
		}
		public string PropertyName
		{
			get { return _PropertyName; } 
			set { _PropertyName = value; }
		}
		public string EnumValue
		{
			get { return _EnumValue; } 
			set { _EnumValue = value; }
		}
	}
}
