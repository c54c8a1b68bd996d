namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class FieldMarshalScheme : BaseTableScheme, ISkipedScheme
    {

        /// <summary>
        /// Row size is the coded parent width plus the blob index width; for example 2 plus 4 gives
        /// 6 bytes.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            uint result = reader.GetHasFieldMarshalSize(rowsNumbers);
            result += reader.GetIndexForBlobHeapSize(heapSize);
            return result;
        }

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.FieldMarshal; }
        }
    }
}
