using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class ExportedTypeScheme : BaseTableScheme
    {
        private uint _Flags;
        private uint _TypeDefId;
        private uint _TypeNameIndex;
        private uint _TypeNamespaceIndex;
        private uint _Implementation;

        /// <summary>
        /// The two leading columns are always four bytes; the name, namespace and implementation
        /// widths vary with heap size and row counts.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            ExportedTypeScheme scheme = new ExportedTypeScheme();
            scheme._Flags = reader.ReadUInt32();
            // Read as a raw four byte value, not as a table index, so its width never depends on
            // the TypeDef row count.
            scheme._TypeDefId = reader.ReadUInt32();
            scheme._TypeNameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._TypeNamespaceIndex = reader.ReadIndexForStringHeap(heapSize);
            // Implementation is a coded index whose width depends on the row counts of the tables
            // it can refer to.
            scheme._Implementation = reader.ReadImplementation(rowsNumbers);
            return scheme;
        }

        public uint Flags
        {
            get { return this._Flags; }
        }

        public uint TypeDefId
        {
            get { return this._TypeDefId; }
        }

        public uint TypeNameIndex
        {
            get { return this._TypeNameIndex; }
        }

        public uint TypeNamespaceIndex
        {
            get { return this._TypeNamespaceIndex; }
        }

        public uint Implementation
        {
            get { return this._Implementation; }
        }

        internal override TableType TableType
        {
            get { return TableType.ExportedType; }
        }
    }
}
