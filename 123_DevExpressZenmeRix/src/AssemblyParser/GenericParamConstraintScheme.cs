namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class GenericParamConstraintScheme : BaseTableScheme, ISkipedScheme
    {
        /// <summary>
        /// Row size is a GenericParam index plus a TypeDefOrRef coded index, each two or four
        /// bytes.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            uint result = reader.GetTableIndexSize(TableType.GenericParam, rowsNumbers);
            result += reader.GetTypeDefOrRefSize(rowsNumbers);
            return result;
        }

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.GenericParamConstraint; }
        }
    }
}
