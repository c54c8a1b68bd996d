/*
 * Holds three resolver switches (searching assemblies, caching elements from assemblies, resolving
 * aliases) and persists them as booleans under the "General" section of a decoupled storage. The
 * constructor applies the defaults, so an instance that is never loaded still has usable values.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.Common;
	
	public class SourceTreeResolverOptions {
		const string STR_General = "General";
		const string STR_SearchInAssemblies = "SearchInAssemblies";
		const string STR_CacheElementsFromAssemblies = "CacheElementsFromAssemblies";
		const string STR_ResolveAliases = "ResolveAliases";

		const bool BOOL_SearchInAssembliesDefault = true;
		const bool BOOL_CacheElementsFromAssembliesDefault = true;
		/// <summary>
		/// Alias resolution is off by default, while both assembly switches are on.
		/// </summary>
		const bool BOOL_ResolveAliases = false;

		bool _SearchInAssemblies;
		bool _CacheElementsFromAssemblies;
		bool _ResolveAliases;

		public SourceTreeResolverOptions() {
			ResetToDefaults();
		}

		/// <summary>
		/// A null storage leaves the current values untouched; a missing key falls back to the same
		/// default that ResetToDefaults uses.
		/// </summary>
		public void Load(IDecoupledStorage storage) {
			if (storage == null)
				return;
			_SearchInAssemblies  = storage.ReadBoolean(STR_General, STR_SearchInAssemblies, BOOL_SearchInAssembliesDefault);
			_CacheElementsFromAssemblies = storage.ReadBoolean(STR_General, STR_CacheElementsFromAssemblies, BOOL_CacheElementsFromAssembliesDefault);
			_ResolveAliases = storage.ReadBoolean(STR_General, STR_ResolveAliases, BOOL_ResolveAliases);
		}

		/// <summary>
		/// A null storage is ignored and nothing is written.
		/// </summary>
		public void Save(IDecoupledStorage storage) {
			if (storage == null)
				return;
			storage.WriteBoolean(STR_General, STR_SearchInAssemblies, _SearchInAssemblies);
			storage.WriteBoolean(STR_General, STR_CacheElementsFromAssemblies, _CacheElementsFromAssemblies);
			storage.WriteBoolean(STR_General, STR_ResolveAliases, _ResolveAliases);
		}

		public void ResetToDefaults() {
			_SearchInAssemblies = BOOL_SearchInAssembliesDefault;
			_CacheElementsFromAssemblies = BOOL_CacheElementsFromAssembliesDefault;
			_ResolveAliases = BOOL_ResolveAliases;
		}

		/// <summary>
		/// Builds a new instance on every read, so changing the returned options never affects
		/// later callers.
		/// </summary>
		public static SourceTreeResolverOptions Default {
			get { return new SourceTreeResolverOptions(); }
		}

		public bool SearchInAssemblies {
			get { return _SearchInAssemblies; }
			set { _SearchInAssemblies = value; }
		}
		public bool CacheElementsFromAssemblies {
			get { return _CacheElementsFromAssemblies; }
			set { _CacheElementsFromAssemblies = value; }
		}
		public bool ResolveAliases {
			get { return _ResolveAliases; }
			set { _ResolveAliases = value; }
		}

	}
}
