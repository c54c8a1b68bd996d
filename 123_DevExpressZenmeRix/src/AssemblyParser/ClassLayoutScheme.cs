using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.AssemblyParser
{
	/// <summary>
	/// ClassLayout (0x0F)
	/// </summary>
    class ClassLayoutScheme : BaseTableScheme, ISkipedScheme
	{
		// 2 + 4 + 2/4 
		public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
			// The 2-byte PackingSize plus the 4-byte ClassSize; the Parent column that follows is
			// a TypeDef index of 2 or 4 bytes.
			uint size = 6;//packing size + class size

			size += reader.GetTableIndexSize(TableType.TypeDef, rowsNumbers);

			return size;
		}

		/* PackingSize
			This specifies the alignment that fields inside of a given object should be laid out 
			(according to the PackingSize algorithm specified in Partition II).
				The alignment shall be one of the following: 0, 1, 2, 4, 8, 16, 32, 64, or 128.
			A packing size of 0 shall indicate the same as 8 (see also §10.7.2.1).

		ClassSize
			This specifies the minimum size that the object shall take.
				The loader will use this to make the object a minimum of ClassSize bytes, 
			padding it if needed.
		*/
		protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
		{
			return null;
		}

		internal override TableType TableType
		{
			get { return TableType.ClassLayout; }
		}
	}
}
