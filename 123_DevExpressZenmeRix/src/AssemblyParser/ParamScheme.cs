using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class ParamScheme : BaseTableScheme
    {
        private uint _Flags;
        private uint _Sequence;
        private uint _NameIndex;

        /// <summary>
        /// Flags and sequence are two byte columns stored in uints; the name index width follows
        /// the string heap size flag.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            ParamScheme scheme = new ParamScheme();
            scheme._Flags = reader.ReadUInt16();
            scheme._Sequence = reader.ReadUInt16();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            return scheme;
        }

        public uint Flags
        {
            get { return this._Flags; }
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        public uint Sequence
        {
            get { return this._Sequence; }
        }

        internal override TableType TableType
        {
            get { return TableType.Param; }
        }
    }
}
