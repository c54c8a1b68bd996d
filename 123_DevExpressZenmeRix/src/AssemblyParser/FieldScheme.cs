using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class FieldScheme : BaseTableScheme
    {
        private ushort _Flags;
        private uint _NameIndex;
        private uint _Signature;

        /// <summary>
        /// Flags is a fixed two bytes; the name and signature widths follow the heap size flags, so
        /// this order must match the row layout.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            FieldScheme scheme = new FieldScheme();
            scheme._Flags = reader.ReadUInt16();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._Signature = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }

        public ushort Flags
        {
            get { return this._Flags; }
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        public uint Signature
        {
            get { return this._Signature; }
        }

        internal override TableType TableType
        {
            get { return TableType.Field; }
        }
    }
}
