using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace Refactor_Extractions
{
	/// <summary>
	/// The extract property settings that the options page shows and the plug-in reads. The
	/// defaults are the page's designer values.
	/// </summary>
	public class ExtractPropertyOptions
	{
		const string STR_Section = "General";
		const string STR_InsertCode = "InsertCode";
		const string STR_EmbedInParens = "EmbedInParens";

		InsertCode _InsertCode;
		bool _EmbedInParens;

		public ExtractPropertyOptions()
		{
			ResetToDefaults();
		}

		public void ResetToDefaults()
		{
			_InsertCode = InsertCode.UsePicker;
			_EmbedInParens = false;
		}

		/// <summary>
		/// A null storage leaves the current values.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			InsertCode = storage.ReadEnum<InsertCode>(STR_Section, STR_InsertCode, InsertCode);
			EmbedInParens = storage.ReadBoolean(STR_Section, STR_EmbedInParens, EmbedInParens);
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum(STR_Section, STR_InsertCode, InsertCode);
			storage.WriteBoolean(STR_Section, STR_EmbedInParens, EmbedInParens);
		}

		public InsertCode InsertCode
		{
			get { return _InsertCode; }
			set { _InsertCode = value; }
		}
		public bool EmbedInParens
		{
			get { return _EmbedInParens; }
			set { _EmbedInParens = value; }
		}
	}
}
