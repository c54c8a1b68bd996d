/*
 * Holds the three encapsulate member naming settings. LoadFrom starts from a fresh Default and
 * overwrites each key found under the General section. Each read uses the default as its fallback,
 * so a missing key keeps it. Save writes the same keys. The defaults are: field name not used,
 * placed Before, and not separated.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_EncapsulateMember
{
	/// <summary>
	/// How encapsulate member names the new member: after the encapsulated member alone, or with
	/// the field's name before or after it, joined by an underscore when SeparateFieldName is set.
	/// </summary>
	public class EncapsulateMemberOptions
	{
		const string STR_Section = "General";
		const string STR_UseFieldName = "UseFieldName";
		const string STR_FieldNamePosition = "FieldNamePosition";
		const string STR_SeparateFieldName = "SeparateFieldName";

		/// <summary>
		/// Default false, so a new or unconfigured instance names the new member from the
		/// encapsulated member alone.
		/// </summary>
		bool _UseFieldName;
		FieldNamePosition _FieldNamePosition = FieldNamePosition.Before;
		bool _SeparateFieldName;

		public static EncapsulateMemberOptions LoadFrom(DecoupledStorage storage)
		{
			// A null storage returns the defaults untouched rather than throwing.
			EncapsulateMemberOptions result = Default;
			if (storage == null)
				return result;
			result.UseFieldName = storage.ReadBoolean(STR_Section, STR_UseFieldName, result.UseFieldName);
			result.FieldNamePosition = storage.ReadEnum<FieldNamePosition>(STR_Section, STR_FieldNamePosition, result.FieldNamePosition);
			result.SeparateFieldName = storage.ReadBoolean(STR_Section, STR_SeparateFieldName, result.SeparateFieldName);
			return result;
		}

		/// <summary>
		/// Writes the three keys LoadFrom reads. A null storage writes nothing.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteBoolean(STR_Section, STR_UseFieldName, UseFieldName);
			storage.WriteEnum(STR_Section, STR_FieldNamePosition, FieldNamePosition);
			storage.WriteBoolean(STR_Section, STR_SeparateFieldName, SeparateFieldName);
		}

		public static EncapsulateMemberOptions Default
		{
			get { return new EncapsulateMemberOptions(); }
		}

		public bool UseFieldName
		{
			get { return _UseFieldName; }
			set { _UseFieldName = value; }
		}
		public FieldNamePosition FieldNamePosition
		{
			get { return _FieldNamePosition; }
			set { _FieldNamePosition = value; }
		}
		public bool SeparateFieldName
		{
			get { return _SeparateFieldName; }
			set { _SeparateFieldName = value; }
		}
	}
}
