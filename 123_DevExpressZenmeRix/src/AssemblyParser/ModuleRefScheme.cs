namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class ModuleRefScheme : BaseTableScheme
    {
        private uint _NameIndex;

        /// <summary>
        /// The only column read is the name index, whose width follows the string heap size flag.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            ModuleRefScheme scheme = new ModuleRefScheme();
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            return scheme;
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        internal override TableType TableType
        {
            get { return TableType.ModuleRef; }
        }
    }
}
