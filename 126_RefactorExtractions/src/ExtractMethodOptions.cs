/*
 * Keeps the extract method settings as one mutable object that starts from its field initializers.
 * LoadFrom builds a fresh Default instance, then overwrites each stored key. Every read uses the
 * property's current value as its fallback, so a key absent from storage keeps its initializer
 * value. Save writes the same eleven keys, in the same order, under one section.
 * ExtractedMethodName is likewise never read or written, so after a load it is always the empty
 * string.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace Refactor_Extractions
{
	/// <summary>
	/// The extract method settings that the options page shows and the extract method plug-ins and
	/// refactoring read. The defaults are the page's designer values; the boxes it leaves unset
	/// that turn a feature off (returns, smart paste) default to on.
	/// </summary>
	public class ExtractMethodOptions
	{
		/// <summary>
		/// Every key sits in the single General section, so key names must stay unique across all
		/// settings in this storage.
		/// </summary>
		const string STR_Section = "General";
		const string STR_InsertCode = "InsertCode";
		const string STR_AllowFunctions = "AllowFunctions";
		const string STR_ReturnIfOneOutParam = "ReturnIfOneOutParam";
		const string STR_ReturnIfMoreThanOneOutParam = "ReturnIfMoreThanOneOutParam";
		const string STR_ReturnParam = "ReturnParam";
		const string STR_AllowReturns = "AllowReturns";
		const string STR_ReturnFlagName = "ReturnFlagName";
		const string STR_SmartPasteIsEnabled = "SmartPasteIsEnabled";
		const string STR_MaxNameLength = "MaxNameLength";
		const string STR_NewLine = "NewLine";
		const string STR_IsStaticMethod = "IsStaticMethod";

		/// <summary>
		/// These initializers are the defaults. Default returns a new instance, and LoadFrom falls
		/// back on those values key by key.
		/// </summary>
		InsertCode _InsertCode = InsertCode.UsePicker;
		bool _AllowFunctions = true;
		bool _ReturnIfOneOutParam;
		bool _ReturnIfMoreThanOneOutParam = true;
		ReturnParam _ReturnParam = ReturnParam.LastAssignOut;
		bool _AllowReturns = true;
		/// <summary>
		/// Default name for the flag variable used when the extracted code contains returns. It is
		/// stored as a plain string with no validation.
		/// </summary>
		string _ReturnFlagName = "shouldReturn";
		bool _SmartPasteIsEnabled = true;
		/// <summary>
		/// Default limit of 30. LoadFrom reads the stored value back without a range check.
		/// </summary>
		int _MaxNameLength = 30;
		InsertNewLine _NewLine = InsertNewLine.None;
		bool _IsStaticMethod;
		bool _OverrideExtractedMethodName;
		/// <summary>
		/// Starts as the empty string rather than null, so readers can use it without a null check.
		/// </summary>
		string _ExtractedMethodName = string.Empty;

		/// <summary>
		/// A null storage gives the defaults.
		/// </summary>
		public static ExtractMethodOptions LoadFrom(DecoupledStorage storage)
		{
			// A new object on every call, so callers may change the result without touching anyone
			// else's options.
			ExtractMethodOptions result = Default;
			if (storage == null)
				return result;
			// Each read passes the current property as its default. For example, with no
			// InsertCode key stored, InsertCode stays UsePicker.
			result.InsertCode = storage.ReadEnum<InsertCode>(STR_Section, STR_InsertCode, result.InsertCode);
			result.AllowFunctions = storage.ReadBoolean(STR_Section, STR_AllowFunctions, result.AllowFunctions);
			result.ReturnIfOneOutParam = storage.ReadBoolean(STR_Section, STR_ReturnIfOneOutParam, result.ReturnIfOneOutParam);
			result.ReturnIfMoreThanOneOutParam = storage.ReadBoolean(STR_Section, STR_ReturnIfMoreThanOneOutParam, result.ReturnIfMoreThanOneOutParam);
			result.ReturnParam = storage.ReadEnum<ReturnParam>(STR_Section, STR_ReturnParam, result.ReturnParam);
			result.AllowReturns = storage.ReadBoolean(STR_Section, STR_AllowReturns, result.AllowReturns);
			result.ReturnFlagName = storage.ReadString(STR_Section, STR_ReturnFlagName, result.ReturnFlagName);
			result.SmartPasteIsEnabled = storage.ReadBoolean(STR_Section, STR_SmartPasteIsEnabled, result.SmartPasteIsEnabled);
			// Taken as stored. A value below the page's minimum would still come through here
			// unchanged.
			result.MaxNameLength = storage.ReadInt32(STR_Section, STR_MaxNameLength, result.MaxNameLength);
			result.NewLine = storage.ReadEnum<InsertNewLine>(STR_Section, STR_NewLine, result.NewLine);
			result.IsStaticMethod = storage.ReadBoolean(STR_Section, STR_IsStaticMethod, result.IsStaticMethod);
			return result;
		}

		/// <summary>
		/// Mirrors LoadFrom key for key. A null storage writes nothing and does not throw.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum(STR_Section, STR_InsertCode, InsertCode);
			storage.WriteBoolean(STR_Section, STR_AllowFunctions, AllowFunctions);
			storage.WriteBoolean(STR_Section, STR_ReturnIfOneOutParam, ReturnIfOneOutParam);
			storage.WriteBoolean(STR_Section, STR_ReturnIfMoreThanOneOutParam, ReturnIfMoreThanOneOutParam);
			storage.WriteEnum(STR_Section, STR_ReturnParam, ReturnParam);
			storage.WriteBoolean(STR_Section, STR_AllowReturns, AllowReturns);
			storage.WriteString(STR_Section, STR_ReturnFlagName, ReturnFlagName);
			storage.WriteBoolean(STR_Section, STR_SmartPasteIsEnabled, SmartPasteIsEnabled);
			storage.WriteInt32(STR_Section, STR_MaxNameLength, MaxNameLength);
			storage.WriteEnum(STR_Section, STR_NewLine, NewLine);
			storage.WriteBoolean(STR_Section, STR_IsStaticMethod, IsStaticMethod);
		}

		/// <summary>
		/// Builds a new instance on each get, so changing a returned object never alters the
		/// defaults seen by the next caller.
		/// </summary>
		public static ExtractMethodOptions Default
		{
			get { return new ExtractMethodOptions(); }
		}

		public InsertCode InsertCode
		{
			get { return _InsertCode; }
			set { _InsertCode = value; }
		}
		public bool AllowFunctions
		{
			get { return _AllowFunctions; }
			set { _AllowFunctions = value; }
		}
		public bool ReturnIfOneOutParam
		{
			get { return _ReturnIfOneOutParam; }
			set { _ReturnIfOneOutParam = value; }
		}
		public bool ReturnIfMoreThanOneOutParam
		{
			get { return _ReturnIfMoreThanOneOutParam; }
			set { _ReturnIfMoreThanOneOutParam = value; }
		}
		public ReturnParam ReturnParam
		{
			get { return _ReturnParam; }
			set { _ReturnParam = value; }
		}
		public bool AllowReturns
		{
			get { return _AllowReturns; }
			set { _AllowReturns = value; }
		}
		public string ReturnFlagName
		{
			get { return _ReturnFlagName; }
			set { _ReturnFlagName = value; }
		}
		public bool SmartPasteIsEnabled
		{
			get { return _SmartPasteIsEnabled; }
			set { _SmartPasteIsEnabled = value; }
		}
		/// <summary>
		/// The longest name suggested from a comment (the page's spin box allows 2 and up).
		/// </summary>
		public int MaxNameLength
		{
			get { return _MaxNameLength; }
			set { _MaxNameLength = value; }
		}
		public InsertNewLine NewLine
		{
			get { return _NewLine; }
			set { _NewLine = value; }
		}
		public bool IsStaticMethod
		{
			get { return _IsStaticMethod; }
			set { _IsStaticMethod = value; }
		}
		/// <summary>
		/// When set, the extracted method takes ExtractedMethodName instead of a suggested name; not
		/// stored.
		/// </summary>
		public bool OverrideExtractedMethodName
		{
			get { return _OverrideExtractedMethodName; }
			set { _OverrideExtractedMethodName = value; }
		}
		public string ExtractedMethodName
		{
			get { return _ExtractedMethodName; }
			set { _ExtractedMethodName = value; }
		}
	}
}
