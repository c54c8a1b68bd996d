namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class EventScheme : BaseTableScheme
    {
        private uint _NameIndex;
        private uint _EventType;

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            EventScheme scheme = new EventScheme();
            // Steps over the two byte flags column so the name index is read from the right
            // offset.
            reader.Skip(2);
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._EventType = reader.ReadTypeDefOrRef(rowsNumbers);
            return scheme;
        }

        public uint EventType
        {
            get { return this._EventType; }
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        internal override TableType TableType
        {
            get { return TableType.Event; }
        }
    }
}
