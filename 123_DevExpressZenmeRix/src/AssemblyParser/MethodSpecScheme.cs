namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class MethodSpecScheme : BaseTableScheme, ISkipedScheme
    {
        /// <summary>
        /// Row size is a MethodDefOrRef coded index plus a blob index, each two or four bytes.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            uint result = reader.GetMethodDefOrRefSize(rowsNumbers);
            result += reader.GetIndexForBlobHeapSize(heapSize);
            return result;
        }

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.MethodSpec; }
        }
    }
}
