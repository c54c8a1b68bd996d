using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	/// <summary>
	/// An Event row; its accessors come from the MethodSemantics rows that name it, less those that
	/// the scope hides.
	/// </summary>
	internal class MetaDataEventRow : MetaDataTableRow {
		EventScheme m_Scheme;
		uint m_AddMethod;
		uint m_RemoveMethod;
		uint m_FireMethod;
		bool m_IsVisible;

		public MetaDataEventRow(MetaDataTable table, int id, EventScheme scheme)
			: base(table, id) {
			m_Scheme = scheme;
			m_IsVisible = Scope.GetEventAccessors(id).GetAccessorsIfVisible(out m_AddMethod, out m_RemoveMethod, out m_FireMethod, Scope);
		}
		public string Name {
			get { return Scope.GetString(m_Scheme.NameIndex); }
		}
		/// <summary>
		/// The token of the event's delegate type.
		/// </summary>
		public uint Type {
			get { return MetaDataToken.FromCodedIndex(m_Scheme.EventType, MetaDataToken.TypeDefOrRef); }
		}
		public uint AddMethod {
			get { return m_AddMethod; }
		}
		public uint RemoveMethod {
			get { return m_RemoveMethod; }
		}
		public uint FireMethod {
			get { return m_FireMethod; }
		}
		/// <summary>
		/// False when the scope hides every accessor, and with them the event.
		/// </summary>
		public bool IsVisible {
			get { return m_IsVisible; }
		}
	}
}
