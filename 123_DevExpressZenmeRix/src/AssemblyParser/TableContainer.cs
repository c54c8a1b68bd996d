/*
 * Holds the parsed metadata rows as one TableSchemeList per table, indexed by table id; slots of
 * skipped tables hold null. The TableType lookups treat a null table as having zero rows. The int
 * overloads index the array directly and need the table to exist.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    class TableContainer
    {
        public TableContainer(TableSchemeList[] allTables)
        {
            _AllTables = allTables;
        }

        internal int GetNumberOfRows(TableType type)
        {
            TableSchemeList table = GetTable(type);
            if (table == null)
                return 0;

            return table.Count;
        }

        internal BaseTableScheme GetRow(TableType type, int id)
        {
            TableSchemeList table = GetTable(type);
            if (table == null)
                return null;

            // id is a 0-based list position; an id at or past Count yields null, and a negative id
            // throws from the list indexer.
            if (id >= table.Count)
                return null;

            return table[id];
        }

        internal BaseTableScheme GetRow(int type, int id)
        {
            TableSchemeList table = _AllTables[type];

            if (id >= table.Count)
                return null;

            return table[id];
        }

        /// <summary>
        /// Skips every check, so the caller must already know that the table exists and that id
        /// lies in 0..Count-1.
        /// </summary>
        internal BaseTableScheme GetRowFast(int type, int id)
        {
            TableSchemeList table = _AllTables[type];
            return table[id];
        }      

        internal TableSchemeList GetRows(TableType type, int start, int end)
        {
            TableSchemeList table = GetTable(type);
            if (table == null)
                return null;

            TableSchemeList rows = table;

            // Example: with 10 rows, start 3 and end 20 clamp end to 9 and return rows 3 through
            // 9; start 10 or -1 returns null.
            if (start < 0 || start >= rows.Count)
                return null;

            if (end < 0 || end < start || end >= rows.Count)
                end = rows.Count - 1;

            return rows.GetRange(start, end - start + 1);
        }

        internal TableSchemeList GetTable(TableType type)
        {
            return _AllTables[(int)type];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal List<ISchemeList> AllSchemes
        {
            get
            {
                if (_AllTables == null)
                    return null;

                // Only non-null tables are returned, in table id order.
                List<ISchemeList> _Schemes = new List<ISchemeList>();
                foreach (ISchemeList sch in _AllTables)
                {
                    if (sch != null)
                    {
                        _Schemes.Add(sch);
                    }
                }
                return _Schemes;
            }
        }

        TableSchemeList[] _AllTables;
    }
}
