/*
 * Exposes the single Assembly row of a scope, turning the scheme's heap indexes into name, culture
 * and key, and its four number parts into a Version.
 */
using System;
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataAssemblyRow : MetaDataTableRow {
		AssemblyScheme m_Scheme;

		public MetaDataAssemblyRow(MetaDataTable table, int id, AssemblyScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
		public string Culture {
			get { return Scope.GetString(m_Scheme.CultureIndex); }
		}
		public Version Version {
			// A new Version is made on each read; parts 1, 2, 3 and 4 give 1.2.3.4.
			get { return new Version(m_Scheme.MajorVersion, m_Scheme.MinorVersion, m_Scheme.BuildNumber, m_Scheme.RevisionNumber); }
		}
		/// <summary>
		/// The full public key, or null when the assembly is not signed.
		/// </summary>
		public byte[] PublicKey {
			get { return m_Scheme.PublicKey == 0 ? null : Scope.GetBlob(m_Scheme.PublicKey); }
		}
	}
}
