namespace DevExpress.ZenmeRix.AssemblyParser
{
    using System;

    internal class ConstantScheme : BaseTableScheme
    {
        private ushort _Type;
        private uint _Parent;
        private uint _Value;

        /// <summary>
        /// Fields are read in table column order, and each read advances the reader, so reordering
        /// these calls shifts every later column. A null reader yields null rather than a row.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            ConstantScheme scheme = new ConstantScheme();
            // The type column is a fixed two bytes; the parent and value widths depend on row
            // counts and the heap size flags.
            scheme._Type = reader.ReadUInt16();
            scheme._Parent = reader.ReadHasConstant(rowsNumbers);
            scheme._Value = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }

        internal override TableType TableType
        {
            get { return TableType.Constant; }
        }

        public uint Parent
        {
            get { return this._Parent; }
        }

        public ushort Type
        {
            get { return this._Type; }
        }

        public uint Value
        {
            get { return this._Value; }
        }
    }
}
