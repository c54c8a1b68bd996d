namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class MethodPtrScheme : BaseTableScheme, ISkipedScheme
    {
        /// <summary>
        /// Returns zero bytes to skip; rows of this table are not sized here.
        /// </summary>
        public uint GetSkipSchemeSize(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return 0;
        }

        /// <summary>
        /// Marks this table kind as one whose rows are never read.
        /// </summary>
        public override bool IsNullSheme
        {
            get { return true; } 
        }

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            return null;
        }

        internal override TableType TableType
        {
            get { return TableType.MethodPtr; }
        }
    }
}
