namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class StandAloneSigScheme : BaseTableScheme, ISkipedScheme
    {

        /// <summary>
        /// A row holds only a blob index, so its size is two or four bytes.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return reader.GetIndexForBlobHeapSize(heapSize);
        }

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.StandAloneSig; }
        }
    }
}
