/*
 * Holds six settings for turning a property into methods and reads or writes them as keys in one
 * "General" section of a DecoupledStorage. LoadFrom fills a fresh default object from storage, and
 * Save writes every value back. Both use the same key constants, so a value saved under a key is
 * the one read back later. The properties are plain get and set wrappers over fields whose
 * initializers are the defaults.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_PropertyToMethod
{
	/// <summary>
	/// The property to method settings that the options page shows and the plug-in reads. The
	/// defaults are the page's designer values.
	/// </summary>
	public class PropertyToMethodOptions
	{
		/// <summary>
		/// All keys live in this one section, so renaming a key constant means values stored under
		/// the old name are no longer read.
		/// </summary>
		const string STR_Section = "General";
		const string STR_MethodsPosition = "MethodsPosition";
		const string STR_RemoveSourceProperty = "RemoveSourceProperty";
		const string STR_SetterMethodPrefix = "SetterMethodPrefix";
		const string STR_GetterMethodPrefix = "GetterMethodPrefix";
		const string STR_SetterMethodVisibility = "SetterMethodVisibility";
		const string STR_GetterMethodVisibility = "GetterMethodVisibility";

		MemberPosition _MethodsPosition = MemberPosition.AtCursor;
		bool _RemoveSourceProperty = true;
		string _SetterMethodPrefix = "Set";
		string _GetterMethodPrefix = "Get";
		MethodVisibility _SetterMethodVisibility = MethodVisibility.UseSourceVisibility;
		MethodVisibility _GetterMethodVisibility = MethodVisibility.UseSourceVisibility;

		public static PropertyToMethodOptions LoadFrom(DecoupledStorage storage)
		{
			// Each read passes the value already in result, which is the default, as its fallback,
			// so a key missing from storage keeps that default. A null storage returns all
			// defaults.
			PropertyToMethodOptions result = Default;
			if (storage == null)
				return result;
			result.MethodsPosition = storage.ReadEnum<MemberPosition>(STR_Section, STR_MethodsPosition, result.MethodsPosition);
			result.RemoveSourceProperty = storage.ReadBoolean(STR_Section, STR_RemoveSourceProperty, result.RemoveSourceProperty);
			result.SetterMethodPrefix = storage.ReadString(STR_Section, STR_SetterMethodPrefix, result.SetterMethodPrefix);
			result.GetterMethodPrefix = storage.ReadString(STR_Section, STR_GetterMethodPrefix, result.GetterMethodPrefix);
			result.SetterMethodVisibility = storage.ReadEnum<MethodVisibility>(STR_Section, STR_SetterMethodVisibility, result.SetterMethodVisibility);
			result.GetterMethodVisibility = storage.ReadEnum<MethodVisibility>(STR_Section, STR_GetterMethodVisibility, result.GetterMethodVisibility);
			return result;
		}

		public void Save(DecoupledStorage storage)
		{
			// A null storage writes nothing and simply returns.
			if (storage == null)
				return;
			storage.WriteEnum(STR_Section, STR_MethodsPosition, MethodsPosition);
			storage.WriteBoolean(STR_Section, STR_RemoveSourceProperty, RemoveSourceProperty);
			storage.WriteString(STR_Section, STR_SetterMethodPrefix, SetterMethodPrefix);
			storage.WriteString(STR_Section, STR_GetterMethodPrefix, GetterMethodPrefix);
			storage.WriteEnum(STR_Section, STR_SetterMethodVisibility, SetterMethodVisibility);
			storage.WriteEnum(STR_Section, STR_GetterMethodVisibility, GetterMethodVisibility);
		}

		public static PropertyToMethodOptions Default
		{
			// A new object comes back on every read, so callers such as LoadFrom can change the
			// result without altering later defaults.
			get { return new PropertyToMethodOptions(); }
		}

		public MemberPosition MethodsPosition
		{
			get { return _MethodsPosition; }
			set { _MethodsPosition = value; }
		}
		public bool RemoveSourceProperty
		{
			get { return _RemoveSourceProperty; }
			set { _RemoveSourceProperty = value; }
		}
		public string SetterMethodPrefix
		{
			get { return _SetterMethodPrefix; }
			set { _SetterMethodPrefix = value; }
		}
		public string GetterMethodPrefix
		{
			get { return _GetterMethodPrefix; }
			set { _GetterMethodPrefix = value; }
		}
		public MethodVisibility SetterMethodVisibility
		{
			get { return _SetterMethodVisibility; }
			set { _SetterMethodVisibility = value; }
		}
		public MethodVisibility GetterMethodVisibility
		{
			get { return _GetterMethodVisibility; }
			set { _GetterMethodVisibility = value; }
		}
	}
}
