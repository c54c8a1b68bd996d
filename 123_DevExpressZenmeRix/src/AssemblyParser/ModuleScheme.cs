namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class ModuleScheme : BaseTableScheme
    {
        private uint _NameIndex;
        private uint _Mvid;

        /// <summary>
        /// All five columns must be consumed so the reader ends at the next row, even where a value
        /// is not kept.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            ModuleScheme scheme = new ModuleScheme();
            reader.Skip(2);
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._Mvid = reader.ReadIndexForGuidHeap(heapSize);
            // The remaining two guid indexes are read only to advance the reader past them.
            reader.ReadIndexForGuidHeap(heapSize);
            reader.ReadIndexForGuidHeap(heapSize);
            return scheme;
        }

        public uint Mvid
        {
            get { return this._Mvid; }
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        internal override TableType TableType
        {
            get { return TableType.Module; }
        }
    }
}
