namespace DevExpress.ZenmeRix.AssemblyParser
{
    /// <summary>
    /// Exposes the parent type and the first event row through IMappingScheme, so a type's events
    /// run from this row's start up to the next map row's start.
    /// </summary>
    internal class EventMapScheme : BaseTableScheme, IMappingScheme
    {
        private uint _Parent;
        private uint _EventList;

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            EventMapScheme scheme = new EventMapScheme();
            // Both indexes are two or four bytes wide depending on the row counts of the TypeDef
            // and Event tables.
            scheme._Parent = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            scheme._EventList = reader.ReadTableIndex(TableType.Event, rowsNumbers);
            return scheme;
        }

        public uint EventList
        {
            get { return this._EventList; }
        }

        public uint Parent
        {
            get { return this._Parent; }
        }

        uint IMappingScheme.Parent
        {
            get { return this.Parent; }
        }

        uint IMappingScheme.Start
        {
            get { return this._EventList; }
        }

        internal override TableType TableType
        {
            get { return TableType.EventMap; }
        }
    }
}
