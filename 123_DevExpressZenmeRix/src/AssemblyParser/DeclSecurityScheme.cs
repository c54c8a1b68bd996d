using System;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class DeclSecurityScheme : BaseTableScheme
    {
        private uint _Action;
        private uint _PermissionSet;

        /// <summary>
        /// The parent column is only stepped over, so the reader still lands on the permission set
        /// blob index that follows it.
        /// </summary>
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers)
        {
            if (reader == null)
            {
                return null;
            }
            DeclSecurityScheme scheme = new DeclSecurityScheme();
            // Action is a two byte column even though it is stored in a uint.
            scheme._Action = reader.ReadUInt16();
            reader.SkipDeclSecurity(rowsNumbers);
            scheme._PermissionSet = reader.ReadIndexForBlobHeap(heapSize);
            return scheme;
        }

        public uint Action
        {
            get { return this._Action; }
        }

        public uint PermissionSet
        {
            get { return this._PermissionSet; }
        }

        internal override TableType TableType
        {
            get { return TableType.DeclSecurity; }
        }
    }
}
