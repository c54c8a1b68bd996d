using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class PropertyScheme : BaseTableScheme
    {
        private uint _NameIndex;
        private uint _Type;

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            PropertyScheme scheme = new PropertyScheme();
            // Steps over the two byte flags column so the name index is read from the right
            // offset.
            reader.Skip(2);
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._Type = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        public uint Type
        {
            get { return this._Type; }
        }

        internal override TableType TableType
        {
            get { return TableType.Property; }
        }
    }
}
