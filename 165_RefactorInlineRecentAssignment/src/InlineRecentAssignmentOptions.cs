/*
 * Holds one setting, whether the declaration is removed, which starts as true in every new
 * instance, including Default. Load reads it from a storage object under section General, key
 * RemoveDeclaration, and Save writes it back there; a null storage leaves the options unchanged.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_InlineRecentAssignment {
	public class InlineRecentAssignmentOptions {
		#region Private Fields
		private bool _RemoveDeclaration;
		#endregion

		#region Construction
		public InlineRecentAssignmentOptions() {
			ResetToDefaults();
		}
		private void ResetToDefaults () {
			_RemoveDeclaration = BOOL_RemoveAssignment;
		}
		#endregion

		public static InlineRecentAssignmentOptions LoadFrom(DecoupledStorage storage) {
			InlineRecentAssignmentOptions options = new InlineRecentAssignmentOptions();
			options.Load(storage);
			return options;
		}
		public void Load(DecoupledStorage storage) {
			if (storage == null) return;
			RemoveDeclaration = storage.ReadBoolean("General", "RemoveDeclaration", BOOL_RemoveAssignment);
		}
		public void Save(DecoupledStorage storage) {
			if (storage == null) return;
			storage.WriteBoolean("General", "RemoveDeclaration", RemoveDeclaration);
		}
		#region Static
		public static InlineRecentAssignmentOptions Default {
			get { return new InlineRecentAssignmentOptions(); }
		}
		/// <summary>
		/// Default value for RemoveDeclaration, used by ResetToDefaults and passed to ReadBoolean
		/// as its fallback argument.
		/// </summary>
		private static bool BOOL_RemoveAssignment = true;
		#endregion
		public bool RemoveDeclaration {
			get { return _RemoveDeclaration; }
			set {
				if (_RemoveDeclaration == value) return;
				_RemoveDeclaration = value;
			}
		}
	}
}
