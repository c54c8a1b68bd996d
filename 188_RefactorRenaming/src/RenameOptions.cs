/*
 * Holds three rename settings (selection mode, cascade rename and progress visualization),
 * starting from defaults and reading or writing them as one group of keys in a storage object.
 * Load and Save use the same section and key names, so a saved value is read back under the same
 * key. When a key is absent, Load falls back to the matching default.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_Renaming
{
	public class RenameOptions
	{
		//Constants
		const string STR_Selection               = "Selection";
		const string STR_UseCascade              = "UseCascade";
		const string STR_VisualizeReferenceSearch= "Visualize";
		const string STR_Section                 = "General";
		
		const SelectionOption _DefaultSelectionOption   = Refactor_Renaming.SelectionOption.Smart;
		const bool            _DefaultUseCascade        = false;
		const bool            _DefaultVisualizeProgress = true;
		
		SelectionOption _SelectionOption;
		bool            _UseCascadeRename;
		bool            _VisualizeProgress;

		public RenameOptions()
		{
			_SelectionOption = _DefaultSelectionOption;
			_UseCascadeRename= _DefaultUseCascade;
			_VisualizeProgress= _DefaultVisualizeProgress;
		}

		/// <summary>
		/// A null storage leaves the current values untouched, so a fresh instance keeps its
		/// constructor defaults.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			_SelectionOption = (SelectionOption)storage.ReadEnum(STR_Section, STR_Selection, typeof(SelectionOption), SelectionOption.Smart);
			_UseCascadeRename = storage.ReadBoolean(STR_Section, STR_UseCascade, _DefaultUseCascade);
			_VisualizeProgress = storage.ReadBoolean(STR_Section, STR_VisualizeReferenceSearch, _DefaultVisualizeProgress);
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum(STR_Section, STR_Selection, _SelectionOption);
			storage.WriteBoolean(STR_Section, STR_UseCascade, _UseCascadeRename);
			storage.WriteBoolean(STR_Section, STR_VisualizeReferenceSearch, _VisualizeProgress);
		}

		/// <summary>
		/// Each call returns a new instance, so changing it never alters another caller's defaults.
		/// </summary>
		public static RenameOptions Default
		{
			get { return new RenameOptions(); }
		}

		public SelectionOption SelectionOption
		{
			get { return _SelectionOption; }
			set { _SelectionOption = value; }
		}

		public bool UseCascadeRename
		{
			get { return _UseCascadeRename; }
			set { _UseCascadeRename = value; }
		}

		public bool VisualizeProgress
		{
			get { return _VisualizeProgress; }
			set { _VisualizeProgress = value; }
		}
	}
}
