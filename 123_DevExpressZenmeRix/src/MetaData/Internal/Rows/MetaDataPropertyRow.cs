using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	/// <summary>
	/// A Property row; its accessors come from the MethodSemantics rows that name it, less those
	/// that the scope hides.
	/// </summary>
	internal class MetaDataPropertyRow : MetaDataTableRow {
		PropertyScheme m_Scheme;
		uint m_Setter;
		uint m_Getter;
		bool m_IsVisible;

		public MetaDataPropertyRow(MetaDataTable table, int id, PropertyScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
			m_IsVisible = Scope.GetPropertyAccessors(id).GetAccessorsIfVisible(out m_Setter, out m_Getter, Scope);
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
		/// <summary>
		/// The property signature blob.
		/// </summary>
		public byte[] Blob {
			get { return Scope.GetBlob(m_Scheme.Type); }
		}
		public uint Getter {
			get { return m_Getter; }
		}
		public uint Setter {
			get { return m_Setter; }
		}
		/// <summary>
		/// False when the scope hides both accessors, and with them the property.
		/// </summary>
		public bool IsVisible {
			get { return m_IsVisible; }
		}
	}
}
