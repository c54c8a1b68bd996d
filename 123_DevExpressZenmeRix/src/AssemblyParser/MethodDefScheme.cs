using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class MethodDefScheme : BaseTableScheme
    {
        private uint _Rva;
        private ushort _Flags;
        private uint _NameIndex;
        private uint _Signature;
        private uint _ParamList;

        /// <summary>
        /// Columns are read in row order; the two byte skip between the RVA and the flags keeps the
        /// following offsets aligned with the row layout.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            MethodDefScheme scheme = new MethodDefScheme();
            scheme._Rva = reader.ReadUInt32();
            // Steps over a two byte column that is not kept; removing it would read the wrong
            // bytes as flags.
            reader.Skip(2);
            scheme._Flags = reader.ReadUInt16();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._Signature = reader.ReadIndexForBlobHeap(heapSize);
            // The ParamList width depends on the Param table row count.
            scheme._ParamList = reader.ReadTableIndex(TableType.Param, rowsNumbers);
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

        public uint ParamList
        {
            get { return this._ParamList; }
        }

        public uint Rva
        {
            get { return this._Rva; }
        }

        public uint Signature
        {
            get { return this._Signature; }
        }

        internal override TableType TableType
        {
            get { return TableType.MethodDef; }
        }
    }
}
