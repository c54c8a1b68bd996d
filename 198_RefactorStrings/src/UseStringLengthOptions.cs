/*
 * Holds two settings, a method-call flag and a prefix string, with defaults and load and save
 * methods that use a storage object. Both the constructor and Load fall back to the same static
 * defaults.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;

namespace Refactor_Strings
{
	public enum NullOrEmptyCheckType { Unknown, StringReferenceNull, StringReferenceEmpty, IntReferenceAndZero, IntReferenceAndOne };
	public class UseStringLengthOptions
	{
		/// <summary>
		/// These defaults are used at construction and whenever a key is missing from storage.
		/// </summary>
		private static bool BOOL_UseForMethodCall = false;
		private static string STR_Prefix = "str";
		private bool _UseForMethodCall;
		private string _Prefix;

		public UseStringLengthOptions()
		{
			ResetToDefaults();
		}

		private void ResetToDefaults()
		{
			_UseForMethodCall = BOOL_UseForMethodCall;
			_Prefix = STR_Prefix;
		}

		public static UseStringLengthOptions LoadFrom(DecoupledStorage storage)
		{
			UseStringLengthOptions options = new UseStringLengthOptions();
			options.Load(storage);
			return options;
		}

		public void Load(DecoupledStorage storage)
		{
			// With null storage, the current values, normally the defaults, are kept.
			if (storage == null)
				return;
			// Save writes the same sections and keys, so a saved object loads back unchanged.
			UseForMethodCall = storage.ReadBoolean("General", "UseForMethodCall", BOOL_UseForMethodCall);
			Prefix = storage.ReadString("Types", "Prefix", STR_Prefix);
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			storage.WriteBoolean("General", "UseForMethodCall", UseForMethodCall);
			storage.WriteString("Types", "Prefix", Prefix);
		}
		/// <summary>
		/// Each read returns a new instance, so changing one does not affect other callers.
		/// </summary>
		public static UseStringLengthOptions Default{ get{ return new UseStringLengthOptions();}}
		public bool UseForMethodCall{ get{ return _UseForMethodCall;} set{ _UseForMethodCall = value;}}
		public string Prefix{ get{ return _Prefix;} set{ _Prefix = value;}}
	}
}
