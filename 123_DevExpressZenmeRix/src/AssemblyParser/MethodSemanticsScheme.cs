namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class MethodSemanticsScheme : BaseTableScheme
    {
        private ushort _Semantics;
        private uint _Method;
        private uint _Association;

        /// <summary>
        /// Semantics is a fixed two bytes; the method index and association coded index vary in
        /// width with the row counts.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            MethodSemanticsScheme scheme = new MethodSemanticsScheme();
            scheme._Semantics = reader.ReadUInt16();
            scheme._Method = reader.ReadTableIndex(TableType.MethodDef, rowsNumbers);
            scheme._Association = reader.ReadHasSemantic(rowsNumbers);
            return scheme;
        }

        public uint Association
        {
            get { return this._Association; }
        }

        public uint Method
        {
            get { return this._Method; }
        }

        public ushort Semantics
        {
            get { return this._Semantics; }
        }

        internal override TableType TableType
        {
            get { return TableType.MethodSemantics; }
        }
    }
}
