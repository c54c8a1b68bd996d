/*
 * Exposes one AssemblyRef row. Name and culture come from the scope's string heap, the version is
 * put together from four scheme parts, and the key bytes come from the blob heap.
 */
using System;
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataAssemblyRefRow : MetaDataTableRow {
		/// <summary>
		/// Flags bit that marks PublicKeyOrToken as a full key rather than a token.
		/// </summary>
		const uint afPublicKey = 0x0001;
		AssemblyRefScheme m_Scheme;

		public MetaDataAssemblyRefRow(MetaDataTable table, int id, AssemblyRefScheme scheme)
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
			get { return new Version(m_Scheme.MajorVersion, m_Scheme.MinorVersion, m_Scheme.BuildNumber, m_Scheme.RevisionNumber); }
		}
		/// <summary>
		/// The full public key or its 8-byte token, as IsFullPublicKey tells; null when none.
		/// </summary>
		public byte[] PublicKeyOrToken {
			// A zero blob index stands for no key, so no heap read is made.
			get { return m_Scheme.PublicKeyOrToken == 0 ? null : Scope.GetBlob(m_Scheme.PublicKeyOrToken); }
		}
		public bool IsFullPublicKey {
			get { return (m_Scheme.Flags & afPublicKey) != 0; }
		}
	}
}
