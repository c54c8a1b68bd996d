using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    /// <summary>
    /// Flags is four bytes here, unlike the two byte flags of Field and MethodDef rows.
    /// </summary>
    internal class FileScheme : BaseTableScheme
    {
        private uint _Flags;
        private uint _NameIndex;
        private uint _HashValue;

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            FileScheme scheme = new FileScheme();
            scheme._Flags = reader.ReadUInt32();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._HashValue = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }

        public uint Flags
        {
            get { return this._Flags; }
        }

        public uint HashValue
        {
            get { return this._HashValue; }
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        internal override TableType TableType
        {
            get { return TableType.File; }
        }
    }
}
