namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class NestedClassScheme : BaseTableScheme
    {
        private uint _NestedClass;
        private uint _EnclosingClass;

        /// <summary>
        /// Both columns are TypeDef indexes of the same width, read nested first and then
        /// enclosing.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            NestedClassScheme scheme = new NestedClassScheme();
            scheme._NestedClass = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            scheme._EnclosingClass = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            return scheme;
        }

        public uint EnclosingClass
        {
            get { return this._EnclosingClass; }
        }

        public uint NestedClass
        {
            get { return this._NestedClass; }
        }

        internal override TableType TableType
        {
            get { return TableType.NestedClass; }
        }
    }
}
