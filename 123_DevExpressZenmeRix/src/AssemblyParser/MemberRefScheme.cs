namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class MemberRefScheme : BaseTableScheme
    {
        private uint _Class;
        private uint _NameIndex;
        private uint _Signature;

        /// <summary>
        /// Class is a coded index whose width depends on the row counts of its target tables; name
        /// and signature follow the heap size flags.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            MemberRefScheme scheme = new MemberRefScheme();
            scheme._Class = reader.ReadMemberRefParent(rowsNumbers);
            scheme._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            scheme._Signature = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }

        public uint Class
        {
            get { return this._Class; }
        }

        public uint NameIndex
        {
            get { return this._NameIndex; }
        }

        public uint Signature
        {
            get { return this._Signature; }
        }

        internal override TableType TableType
        {
            get { return TableType.MemberRef; }
        }
    }
}
