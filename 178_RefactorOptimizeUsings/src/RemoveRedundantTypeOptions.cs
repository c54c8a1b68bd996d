/*
 * Holds a single setting, RemoveTypeMethod, stored under section "General" and key
 * "RemoveTypeMethod" in a DecoupledStorage. Load and Save do nothing when the storage is null.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_OptimizeUsings
{
	public class RemoveRedundantTypeOptions
	{
	    //default values:
		static RemoveTypeMethod ENUM_RemoveTypeMethodDefault;
		//--- members
		RemoveTypeMethod _RemoveTypeMethod;

		public RemoveRedundantTypeOptions()
		{
			ResetToDefaults();
		}
		void ResetToDefaults() {
			this.RemoveTypeMethod = ENUM_RemoveTypeMethodDefault;
		}
		public static RemoveRedundantTypeOptions LoadFrom(DecoupledStorage storage) {
			RemoveRedundantTypeOptions options = new RemoveRedundantTypeOptions();
			options.Load(storage);
			return options;
		}

		public void Load(DecoupledStorage storage) {
			if (storage == null)
				return;
			this.RemoveTypeMethod = (RemoveTypeMethod)storage.ReadEnum("General", "RemoveTypeMethod", typeof(RemoveTypeMethod), ENUM_RemoveTypeMethodDefault);
		}
		public void Save(DecoupledStorage storage) {
			if (storage == null)
				return;
			storage.WriteEnum("General", "RemoveTypeMethod", RemoveTypeMethod);
		}

		#region Properties
		/// <summary>
		/// Each call returns a new instance, so changing it has no effect on other callers.
		/// </summary>
		public static RemoveRedundantTypeOptions Default {
			get { return new RemoveRedundantTypeOptions(); }
		}
		//--- Method for removing
		public RemoveTypeMethod RemoveTypeMethod {
			set {_RemoveTypeMethod = value; }
			get { return _RemoveTypeMethod;}
		}
		#endregion
		}
}
