/*
 * Wraps TableInfo entries indexed by table id; Get and both indexers resolve to the same array
 * slot, so a TableType value past the array end throws.
 */
namespace DevExpress.ZenmeRix.AssemblyParser
{
    class TableRowsInfo
    {
        private TableInfo[] _Info;
        public TableRowsInfo(TableInfo[] info)
        {
            _Info = info;
        }


        public TableInfo Get(TableType type)
        {
            return this[(int)type];            
        }
        
        public TableInfo this[TableType type]
        {
            get { return this[(int)type]; }
        }
        
        public TableInfo this[int id]
        {
            get { return _Info[id]; }
        }

        public int Count
        {
            get { return _Info.Length; }
        }
    }
}
