/*
 * Keeps the smart constructor settings in the "General" section of a storage: the field count
 * limit, three selection flags, four generation flags, the default summary text and the sort mode
 * of the field dialog. Load starts from a new default instance and passes each current value as
 * the fallback, so a null storage or a missing key keeps the default. Save writes all ten values
 * and does nothing on a null storage. The three selection flags are separate booleans; nothing
 * here keeps exactly one of them set, so setting one never clears another.
 */
using DevExpress.SolriNex.Core;

namespace CR_SmartConstructor
{
	/// <summary>
	/// The smart constructor settings that the options page shows and the plug-in and its field
	/// dialog read: when the fields are offered for selection (always, never, or when there are
	/// more than FieldsCount), what is generated besides the constructor, and the dialog's order.
	/// </summary>
	public class SmartConstructorOptions
	{
		/// <summary>
		/// Shared by Load and Save; each constant is the stored key of the property that uses it.
		/// </summary>
		const string STR_Section = "General";
		const string STR_FieldsCount = "FieldsCount";
		const string STR_AlwaysSelect = "AlwaysSelect";
		const string STR_SelectWhenGrater = "SelectWhenGreater";
		const string STR_NeverSelect = "NeverSelect";
		const string STR_UseSerialization = "UseSerialization";
		const string STR_GenerateProperties = "GenerateProperties";
		const string STR_GenerateBaseFields = "GenerateBaseFields";
		const string STR_GenerateXmlComments = "GenerateXmlComments";
		const string STR_DefaultSummaryText = "DefaultSummaryText";
		const string STR_SortMode = "SortMode";

		/// <summary>
		/// These initial values are the defaults: a limit of 5, AlwaysSelect on, the other flags
		/// off, and ByDeclaration order.
		/// </summary>
		int _FieldsCount = 5;
		bool _AlwaysSelect = true;
		bool _SelectWhenGrater;
		bool _NeverSelect;
		bool _UseSerialization;
		bool _GenerateProperties;
		bool _GenerateBaseFields;
		bool _GenerateXmlComments;
		string _DefaultSummaryText = "Initializes a new instance of the class.";
		FieldSelectorSortMode _SortMode = FieldSelectorSortMode.ByDeclaration;

		public static SmartConstructorOptions Load(DecoupledStorage storage)
		{
			// Default is a new instance, so the caller owns the result and can change it freely.
			SmartConstructorOptions result = Default;
			if (storage == null)
				return result;
			// The current value is passed as the fallback, so a FieldsCount missing from storage
			// stays 5.
			result.FieldsCount = storage.ReadInt32(STR_Section, STR_FieldsCount, result.FieldsCount);
			result.AlwaysSelect = storage.ReadBoolean(STR_Section, STR_AlwaysSelect, result.AlwaysSelect);
			result.SelectWhenGrater = storage.ReadBoolean(STR_Section, STR_SelectWhenGrater, result.SelectWhenGrater);
			result.NeverSelect = storage.ReadBoolean(STR_Section, STR_NeverSelect, result.NeverSelect);
			result.UseSerialization = storage.ReadBoolean(STR_Section, STR_UseSerialization, result.UseSerialization);
			result.GenerateProperties = storage.ReadBoolean(STR_Section, STR_GenerateProperties, result.GenerateProperties);
			result.GenerateBaseFields = storage.ReadBoolean(STR_Section, STR_GenerateBaseFields, result.GenerateBaseFields);
			result.GenerateXmlComments = storage.ReadBoolean(STR_Section, STR_GenerateXmlComments, result.GenerateXmlComments);
			// A stored empty string is read as is; only a missing key falls back to the default
			// text.
			result.DefaultSummaryText = storage.ReadString(STR_Section, STR_DefaultSummaryText, result.DefaultSummaryText);
			// A missing key leaves the mode at ByDeclaration.
			result.SortMode = storage.ReadEnum<FieldSelectorSortMode>(STR_Section, STR_SortMode, result.SortMode);
			return result;
		}

		/// <summary>
		/// Writes every value, whether or not it was changed.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteInt32(STR_Section, STR_FieldsCount, FieldsCount);
			storage.WriteBoolean(STR_Section, STR_AlwaysSelect, AlwaysSelect);
			storage.WriteBoolean(STR_Section, STR_SelectWhenGrater, SelectWhenGrater);
			storage.WriteBoolean(STR_Section, STR_NeverSelect, NeverSelect);
			storage.WriteBoolean(STR_Section, STR_UseSerialization, UseSerialization);
			storage.WriteBoolean(STR_Section, STR_GenerateProperties, GenerateProperties);
			storage.WriteBoolean(STR_Section, STR_GenerateBaseFields, GenerateBaseFields);
			storage.WriteBoolean(STR_Section, STR_GenerateXmlComments, GenerateXmlComments);
			storage.WriteString(STR_Section, STR_DefaultSummaryText, DefaultSummaryText);
			storage.WriteEnum(STR_Section, STR_SortMode, SortMode);
		}

		/// <summary>
		/// A new object on every read, so callers never share one mutable default.
		/// </summary>
		public static SmartConstructorOptions Default
		{
			get { return new SmartConstructorOptions(); }
		}

		/// <summary>
		/// With SelectWhenGrater, up to this many fields are taken without the dialog.
		/// </summary>
		public int FieldsCount
		{
			get { return _FieldsCount; }
			set { _FieldsCount = value; }
		}
		/// <summary>
		/// The three selection flags below are independent, so setting one leaves the others as
		/// they were.
		/// </summary>
		public bool AlwaysSelect
		{
			get { return _AlwaysSelect; }
			set { _AlwaysSelect = value; }
		}
		public bool SelectWhenGrater
		{
			get { return _SelectWhenGrater; }
			set { _SelectWhenGrater = value; }
		}
		public bool NeverSelect
		{
			get { return _NeverSelect; }
			set { _NeverSelect = value; }
		}
		public bool UseSerialization
		{
			get { return _UseSerialization; }
			set { _UseSerialization = value; }
		}
		public bool GenerateProperties
		{
			get { return _GenerateProperties; }
			set { _GenerateProperties = value; }
		}
		public bool GenerateBaseFields
		{
			get { return _GenerateBaseFields; }
			set { _GenerateBaseFields = value; }
		}
		public bool GenerateXmlComments
		{
			get { return _GenerateXmlComments; }
			set { _GenerateXmlComments = value; }
		}
		/// <summary>
		/// This is the text given by default and kept when the storage has no value under its key.
		/// </summary>
		public string DefaultSummaryText
		{
			get { return _DefaultSummaryText; }
			set { _DefaultSummaryText = value; }
		}
		public FieldSelectorSortMode SortMode
		{
			get { return _SortMode; }
			set { _SortMode = value; }
		}
	}
}
