namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class InterfaceImplScheme : BaseTableScheme
    {
        private uint _Class;
        private uint _Interface;

        /// <summary>
        /// Class is a plain TypeDef index and Interface a TypeDefOrRef coded index; both widths
        /// follow the row counts.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            InterfaceImplScheme scheme = new InterfaceImplScheme();
            scheme._Class = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            scheme._Interface = reader.ReadTypeDefOrRef(rowsNumbers);
            return scheme;
        }

        public uint Class
        {
            get { return this._Class; }
        }

        public uint Interface
        {
            get { return this._Interface; }
        }

        internal override TableType TableType
        {
            get { return TableType.InterfaceImpl; }
        }
    }
}
