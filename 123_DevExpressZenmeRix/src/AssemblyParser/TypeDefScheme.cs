namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class TypeDefScheme : BaseTableScheme
    {
        private uint _TypeAttributesMask;
        private uint _TypeNameIndex;
        private uint _TypeNamespaceIndex;
        private uint _Extends;
        private uint _FieldList;
        private uint _MethodList;

        /// <summary>
        /// Columns are read in row order; only the flags have a fixed width, while every other
        /// column's width depends on heap sizes or row counts.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            TypeDefScheme scheme = new TypeDefScheme();
            scheme._TypeAttributesMask = reader.ReadUInt32();
            scheme._TypeNameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._TypeNamespaceIndex = reader.ReadIndexForStringHeap(heapSize);
            // Extends is a TypeDefOrRef coded index whose width depends on the TypeDef, TypeRef
            // and TypeSpec row counts.
            scheme._Extends = reader.ReadTypeDefOrRef(rowsNumbers);
            // FieldList and MethodList give the first row of this type's fields and methods in
            // their tables.
            scheme._FieldList = reader.ReadTableIndex(TableType.Field, rowsNumbers);
            scheme._MethodList = reader.ReadTableIndex(TableType.MethodDef, rowsNumbers);
            return scheme;
        }

        public uint Extends
        {
            get { return this._Extends; }
        }

        public uint FieldList
        {
            get { return this._FieldList; }
        }

        public uint MethodList
        {
            get { return this._MethodList; }
        }

        public uint TypeAttributesMask
        {
            get { return this._TypeAttributesMask; }
        }

        public uint TypeNameIndex
        {
            get { return this._TypeNameIndex; }
        }

        public uint TypeNamespaceIndex
        {
            get { return this._TypeNamespaceIndex; }
        }

        internal override TableType TableType
        {
            get { return TableType.TypeDef; }
        }
    }
}
