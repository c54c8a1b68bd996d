using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class CustomAttributeScheme : BaseTableScheme
    {
        private uint _Parent;
        private uint _Type;
        private uint _Value;

        /// <summary>
        /// Reads parent, type and value in column order; both coded indexes vary in width with the
        /// row counts of the tables they can point at.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            CustomAttributeScheme scheme = new CustomAttributeScheme();
            scheme._Parent = reader.ReadHasCustomAttribute(rowsNumbers);
            scheme._Type = reader.ReadCustomAttributeType(rowsNumbers);
            scheme._Value = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }

        public uint Parent
        {
            get { return this._Parent; }
        }

        public uint Type
        {
            get { return this._Type; }
        }

        public uint Value
        {
            get { return this._Value; }
        }

        internal override TableType TableType
        {
            get { return TableType.CustomAttribute; }
        }
    }
}
