using DevExpress.SolriNex.Common.Collections;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Entry point for one opened assembly's metadata; tables, assembly and module are all reached
	/// through it.
	/// </summary>
	public interface IMetaDataScope {
		IMetaDataTable GetTable(MetaDataTableType type);
		/// <summary>
		/// Loads all rows in all tables.
		/// Use with caution, since this can take a while.
		/// </summary>
		void ForceLoad();		
		IAssemblyInfo Assembly { get; }
		IModuleInfo Module { get; }
		IMetaDataTable[] Tables { get; }
		void Reload();

		bool ReloadIfModified();

		void Close();

		/// <summary>
		/// The release flag lets a caller choose how far closing goes; the parameterless overload
		/// leaves that choice to the implementation.
		/// </summary>
		void Close(bool release);

		bool IsAssemblyReferencesLoaded { get; set; }

		string[] FriendAssemblyNames { get; }

		string Location{ get; }
		
		XmlNamespaces XmlNamespaces { get; }
	}


}
