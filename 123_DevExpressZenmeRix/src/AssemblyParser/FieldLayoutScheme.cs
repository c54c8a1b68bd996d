namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class FieldLayoutScheme : BaseTableScheme, ISkipedScheme
    {
 
        /// <summary>
        /// Four fixed bytes plus a Field index of two or four bytes, so a row is 6 or 8 bytes.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            uint result = 4;
            result += reader.GetTableIndexSize(TableType.Field, rowsNumbers);
            return result;
        }

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.FieldLayout; }
        }
    }
}
