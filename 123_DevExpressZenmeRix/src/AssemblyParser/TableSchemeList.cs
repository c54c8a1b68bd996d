/*
 * Keeps the parsed rows of one metadata table in file order and exposes them by 0-based index;
 * Count and CountScheme both give the row count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    class TableSchemeList : ISchemeList
    {
        public TableSchemeList()
        {
            _AllRows = new List<BaseTableScheme>();
        }

        public void Add(BaseTableScheme row)
        {
            _AllRows.Add(row);
        }

        public void AddRange(IEnumerable<BaseTableScheme> range)
        {
            _AllRows.AddRange(range);
        }

        /// <summary>
        /// The second argument goes to List.GetRange as a row count; TableContainer.GetRows passes
        /// end - start + 1.
        /// </summary>
        public TableSchemeList GetRange(int start, int end)
        {
            TableSchemeList list = new TableSchemeList();
            
            List<BaseTableScheme> range = _AllRows.GetRange(start, end);
            list.AddRange(range);
                        
            return list;
        }

        /// <summary>
        /// A row that is not a T makes this cast throw InvalidCastException.
        /// </summary>
        public T Get<T>(int index) where T : BaseTableScheme
        {
            return (T)(object)_AllRows[index];
        }

        public BaseTableScheme Get(int index)
        {
            return _AllRows[index];
        }

        public int Count
        {
            get { return _AllRows.Count; }
        }
        
        public BaseTableScheme this[int index]
        {
            get { return _AllRows[index]; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int CountScheme
        {
            get { return _AllRows.Count; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Type
        {
            // Reports the table id from the first row's TableType, or -1 for an empty list.
            get
            {
                if (_AllRows == null || _AllRows.Count == 0)
                    return -1;

                BaseTableScheme scheme = _AllRows[0];
                return (int)scheme.TableType;
            }
        }

        List<BaseTableScheme> _AllRows;
    }
}
