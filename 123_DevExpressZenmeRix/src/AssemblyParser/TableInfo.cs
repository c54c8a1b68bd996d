/*
 * Stores the row count of one metadata table, fixed at construction, and a byte Size that callers
 * may set afterwards.
 */
namespace DevExpress.ZenmeRix.AssemblyParser
{
    class TableInfo
    {
        private uint _RowsCount;
        public uint RowsCount
        {
            get { return _RowsCount; }
        }

        private uint _Size;
        public uint Size
        {
            get { return _Size; }
            set { _Size = value; }
        }

        public TableInfo(uint rowsCount)
        {
            _RowsCount = rowsCount;
        }
    }
}
