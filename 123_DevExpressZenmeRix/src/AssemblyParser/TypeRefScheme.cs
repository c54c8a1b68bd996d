/*
 * Reads one row of the TypeRef metadata table and keeps its three columns as raw uint values for
 * callers to resolve: a resolution scope coded index, then the type name index and the namespace
 * index into the string heap.
 */
namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class TypeRefScheme : BaseTableScheme
    {
        private uint _ResolutionScope;
        private uint _TypeNameIndex;
        private uint _TypeNamespaceIndex;

        /// <summary>
        /// ResolutionScope is a coded index over Module, ModuleRef, AssemblyRef and TypeRef; the
        /// name and namespace are string heap indexes.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            // A null reader yields no row at all rather than a scheme whose indexes are all zero.
            if (reader == null)
            {
                return null;
            }
            TypeRefScheme scheme = new TypeRefScheme();
            // The three reads must stay in this order, since each one consumes the next column of
            // the row from the reader; the scope's read is given the table row counts, the names'
            // reads the heap size.
            scheme._ResolutionScope = reader.ReadResolutionScope(rowsNumbers);
            scheme._TypeNameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._TypeNamespaceIndex = reader.ReadIndexForStringHeap(heapSize);
            return scheme;
        }

        public uint ResolutionScope
        {
            get { return this._ResolutionScope; }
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
            get { return TableType.TypeRef; }
        }
    }
}
