namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class MethodImplScheme : BaseTableScheme, ISkipedScheme
    {
        /// <summary>
        /// A TypeDef index followed by two MethodDefOrRef coded indexes, so the coded size is
        /// counted twice.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            uint result = reader.GetTableIndexSize(TableType.TypeDef, rowsNumbers);
            result += reader.GetMethodDefOrRefSize(rowsNumbers);
            result += reader.GetMethodDefOrRefSize(rowsNumbers);
            return result;
        }

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.MethodImpl; }
        }
    }
}
