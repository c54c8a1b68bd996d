namespace DevExpress.ZenmeRix.AssemblyParser
{
    /// <summary>
    /// Exposes the parent type and the first property row through IMappingScheme, so a type's
    /// properties run from this row's start up to the next map row's start.
    /// </summary>
    internal class PropertyMapScheme : BaseTableScheme, IMappingScheme
    {
        private uint _Parent;
        private uint _PropertyList;

        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            PropertyMapScheme scheme = new PropertyMapScheme();
            // Both indexes are two or four bytes wide depending on the row counts of the TypeDef
            // and Property tables.
            scheme._Parent = reader.ReadTableIndex(TableType.TypeDef, rowsNumbers);
            scheme._PropertyList = reader.ReadTableIndex(TableType.Property, rowsNumbers);
            return scheme;
        }

        public uint Parent
        {
            get { return this._Parent; }
        }

        public uint PropertyList
        {
            get { return this._PropertyList; }
        }

        uint IMappingScheme.Parent
        {
            get { return this.Parent; }
        }

        uint IMappingScheme.Start
        {
            get { return this._PropertyList; }
        }

        internal override TableType TableType
        {
            get { return TableType.PropertyMap; }
        }
    }
}
