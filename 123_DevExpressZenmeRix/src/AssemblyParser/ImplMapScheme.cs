namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class ImplMapScheme : BaseTableScheme, ISkipedScheme
    {
        /// <summary>
        /// Two fixed bytes, then a coded index, a string index and a ModuleRef index; for example 2
        /// + 2 + 2 + 2 gives 8 bytes.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            uint result = 2;
            result += reader.GetMemberForwarderSize(rowsNumbers);
            result += reader.GetIndexForStringHeapSize(heapSize);
            result += reader.GetTableIndexSize(TableType.ModuleRef, rowsNumbers);
            return result;
        }

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.ImplMap; }
        }
    }
}
