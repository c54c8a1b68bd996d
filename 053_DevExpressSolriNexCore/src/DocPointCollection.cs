/*
 * Keeps an ordered list of DocPoint objects. It also tracks the smallest and largest Row among
 * added points, each read at the moment that point is added.
 */
using System.Collections;

namespace DevExpress.SolriNex.Core
{
    public class DocPointCollection : CollectionBase
    {
        int _FirstRow;
        int _LastRow;

        public int Add(DocPoint docPoint)
        {
            // A LastRow of zero is taken to mean no range has been recorded yet, so the incoming
            // row sets both bounds. Later points can only widen the range.
            if (_LastRow == 0)
            {
                _FirstRow = docPoint.Row;
                _LastRow = docPoint.Row;
            }
            else
            {
                if (docPoint.Row < _FirstRow)
                    _FirstRow = docPoint.Row;
                if (docPoint.Row > _LastRow)
                    _LastRow = docPoint.Row;
            }
            return List.Add(docPoint);
        }
        public int IndexOf(DocPoint docPoint)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Matches with the == operator and returns the first matching index, or -1 when
                // nothing matches.
                if (this[i] == docPoint)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Insert and Remove leave FirstRow and LastRow as they are; only Add updates them.
        /// </summary>
        public void Insert(int index, DocPoint docPoint)
        {
            List.Insert(index, docPoint);
        }
        public void Remove(DocPoint docPoint)
        {
            List.Remove(docPoint);
        }
        public DocPoint Find(DocPoint docPoint)
        {
            foreach (DocPoint dp in this)
            {
                if (dp == docPoint)
                    return dp;
            }
            return null;
        }
        public bool Contains(DocPoint docPoint)
        {
            return Find(docPoint) != null;
        }

        #region Public Properties
        public DocPoint this[int index]
        {
            get { return List[index] as DocPoint; }
            set { List[index] = value; }
        }
        public int FirstRow
        {
            get { return _FirstRow; }
        }
        public int LastRow
        {
            get { return _LastRow; }
        }
        #endregion
    }
}
