/*
 * Holds one VariableScope setting that starts at a shared static default and can be read from or
 * written to a DecoupledStorage under section "General", key "VariableScope"; LoadFrom builds a
 * fresh instance and then loads it.
 */
using DevExpress.SolriNex.Core;
namespace Refactor_WidenScope
{
	public class WidenScopeOptions
	{
		private static VariableScope ENUM_VariableScopeDefault;
		private VariableScope _VariableScope;
		public WidenScopeOptions()
		{
			ResetToDefaults();
		}
		private void ResetToDefaults()
		{
			_VariableScope = ENUM_VariableScopeDefault;
		}
		public static WidenScopeOptions LoadFrom(DecoupledStorage storage)
		{
			var result = new WidenScopeOptions();
			result.Load(storage);
			return result;
		}
		public void Load(DecoupledStorage storage)
		{
			// A null storage leaves the current value untouched.
			if (storage == null)
				return ;
			// A missing entry falls back to the static default, not to the current value.
			_VariableScope = (VariableScope)storage.ReadEnum("General", "VariableScope", typeof(VariableScope), ENUM_VariableScopeDefault);
		}
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return ;
			storage.WriteEnum("General", "VariableScope", _VariableScope);
		}
		/// <summary>
		/// Each access builds a new instance, so changing one never affects another caller.
		/// </summary>
		public static WidenScopeOptions Default { get { return new WidenScopeOptions(); } }
		public VariableScope VariableScope { get { return _VariableScope; } set { if (_VariableScope == value) return ; _VariableScope = value; } }
	}
}
