namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class ManifestResourceScheme : BaseTableScheme
    {
        private uint _Offset;
        private uint _Flags;
        private uint _NameIndex;
        private uint _Implementation;

        /// <summary>
        /// Offset and flags are both four byte columns read before the variable width name index
        /// and implementation coded index.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            ManifestResourceScheme scheme = new ManifestResourceScheme();
            scheme._Offset = reader.ReadUInt32();
            scheme._Flags = reader.ReadUInt32();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            // Implementation is a coded index whose width depends on the row counts of the tables
            // it can refer to.
            scheme._Implementation = reader.ReadImplementation(rowsNumbers);
            return scheme;
        }

        public uint Flags
        {
            get { return this._Flags; }
        }

        public uint Implementation
        {
            get { return this._Implementation; }
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        public uint Offset
        {
            get { return this._Offset; }
        }

        internal override TableType TableType
        {
            get { return TableType.ManifestResource; }
        }
    }
}
