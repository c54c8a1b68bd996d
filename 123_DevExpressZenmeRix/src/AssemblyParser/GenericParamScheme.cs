using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class GenericParamScheme : BaseTableScheme
    {
        private uint _Number;
        private uint _Flags;
        private uint _Owner;
        private uint _NameIndex;

        /// <summary>
        /// Number and flags are both two byte columns and must be read before the owner coded
        /// index, whose width depends on the TypeDef and MethodDef row counts.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            GenericParamScheme scheme = new GenericParamScheme();
            scheme._Number = reader.ReadUInt16();
            scheme._Flags = reader.ReadUInt16();
            scheme._Owner = reader.ReadTypeOrMethodDef(rowsNumbers);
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

        public uint Number
        {
            get { return this._Number; }
        }

        public uint Owner
        {
            get { return this._Owner; }
        }

        internal override TableType TableType
        {
            get { return TableType.GenericParam; }
        }
    }
}
