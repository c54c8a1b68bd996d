/*
 * Reads one row of the TypeSpec metadata table, whose only column is a blob heap index; the index
 * is kept raw for callers to look up the signature.
 */
namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class TypeSpecScheme : BaseTableScheme
    {
        private uint _Signature;

        /// <summary>
        /// A single blob heap index holding the type's signature.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            // Without a reader no row is produced, and the caller gets null.
            if (reader == null)
            {
                return null;
            }
            TypeSpecScheme scheme = new TypeSpecScheme();
            scheme._Signature = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }

        public uint Signature
        {
            get { return this._Signature; }
        }

        internal override TableType TableType
        {
            get { return TableType.TypeSpec; }
        }
    }
}
