using DevExpress.SolriNex.Core;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// The plug-in's options, read from and written to its options page's storage.
	/// </summary>
	public class VBPropertyCollapseOptions
	{
		const string STR_Section = "General";
		bool _Enable = true;
		bool _UseAutoCollapse = true;

		public static VBPropertyCollapseOptions LoadFrom(DecoupledStorage storage)
		{
			VBPropertyCollapseOptions result = new VBPropertyCollapseOptions();
			result.Load(storage);
			return result;
		}
		public void Load(DecoupledStorage storage)
		{
			// A null storage keeps the defaults.
			if (storage == null)
				return;
			_Enable = storage.ReadBoolean(STR_Section, "Enable", true);
			_UseAutoCollapse = storage.ReadBoolean(STR_Section, "UseAutoCollapse", true);
		}
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteBoolean(STR_Section, "Enable", _Enable);
			storage.WriteBoolean(STR_Section, "UseAutoCollapse", _UseAutoCollapse);
		}
		public static VBPropertyCollapseOptions Default { get { return new VBPropertyCollapseOptions(); } }
		/// <summary>Whether fields and their simple properties are folded in Visual Basic documents.</summary>
		public bool Enable { get { return _Enable; } set { _Enable = value; } }
		/// <summary>Whether a pair folds and unfolds by itself as the caret leaves and enters it.</summary>
		public bool UseAutoCollapse { get { return _UseAutoCollapse; } set { _UseAutoCollapse = value; } }
	}
}
