/*
 * Holds two unsigned 32-bit values, ridOfField then ulOffset, in their declared order.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	struct COR_FIELD_OFFSET {
		public uint ridOfField;
		public uint ulOffset;
	}
}
