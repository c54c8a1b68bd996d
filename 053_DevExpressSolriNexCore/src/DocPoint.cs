/*
 * Represents a row and column position in a text document that can stay fixed, follow an edit
 * point created through a TextView, or shift by the deltas of an attached IDocumentAnchor. The Row
 * and Column getters work out the effective position. A live binding point takes priority;
 * otherwise the stored _Row and _Column are offset by the anchor's deltas. Unbinding and anchor
 * removal fold the current effective values back into the stored fields, so the point stays where
 * it was when a source of movement is dropped.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
    public class DocPoint : DisposableObject, IDocumentAnchorable
    {
        /// <summary>
        /// Stored column, which the Column property offsets. Reading this field directly skips any
        /// binding point and anchor delta.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int _Column;

        /// <summary>
        /// Stored row, used as the base value whenever no row binding is live.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int _Row;
        float _PercentageOfRowHeight;
        float _PercentageOfColumnWidth;
        BindingOption _BindingOption;
        EditPoint _BindingPoint;
        /// <summary>
        /// Columns past the real line end at bind time. They are added to the edit point's offset
        /// so that a position in virtual space survives binding.
        /// </summary>
        int _VirtualColumnOffset;
        IDocumentAnchor _DocumentAnchor;

        public enum BindingOption
        {
            NoBinding,
            BindToRow,
            BindToRowAndColumn
        }
        public DocPoint()
        {
            _BindingOption = BindingOption.NoBinding;
        }
        public DocPoint(int row, float rowHeightPercentage, int column, float columnWidthPercentage)
        {
            _Column = column;
            _Row = row;
            _PercentageOfRowHeight = rowHeightPercentage;
            _PercentageOfColumnWidth = columnWidthPercentage;
            _BindingOption = BindingOption.NoBinding;
        }
        /// <summary>
        /// Copies the effective Row and Column, including any binding or anchor offset, but not the
        /// binding or anchor itself. The copy therefore starts unbound at a fixed position.
        /// </summary>
        public DocPoint(DocPoint docPoint)
        {
            _Column = docPoint.Column;
            _Row = docPoint.Row;
            _PercentageOfRowHeight = docPoint.PercentageOfRowHeight;
            _PercentageOfColumnWidth = docPoint.PercentageOfColumnWidth;
            _BindingOption = BindingOption.NoBinding;
        }
        #region Internal Methods
        /// <summary>
        /// Disposes the edit point only while it is still live; the anchor is left untouched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing & _BindingPoint != null && !_BindingPoint.IsDisposed)
            {
                _BindingPoint.Dispose();
                _BindingPoint = null;
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Only the row follows the text. Column keeps using the stored column plus any anchor
        /// delta.
        /// </summary>
        public void BindToRow(TextView textView)
        {
            _VirtualColumnOffset = 0;
            _BindingOption = BindingOption.BindToRow;
            int line = _Row;
            int offset = _Column;
            // The edit point is created at non-virtual coordinates, which may differ from the
            // stored row and column.
            textView.ConvertToNonVirtualCoordinates(ref line, ref offset);
            _BindingPoint = SolriNex.EditPoints.New(textView.TextDocument, line, offset);
        }
        public void BindToRowAndColumn(TextView textView)
        {
            _VirtualColumnOffset = 0;
            _BindingOption = BindingOption.BindToRowAndColumn;
            int line = _Row;
            int offset = _Column;
            textView.ConvertToNonVirtualCoordinates(ref line, ref offset);
            _BindingPoint = SolriNex.EditPoints.New(textView.TextDocument, line, offset);
            if (line == _Row)
                if (_Column > offset)
                    _VirtualColumnOffset = _Column - offset;
        }
        public void RemoveBinding()
        {
            if (_BindingPoint != null && !_BindingPoint.IsDisposed)
            {
                // Store new row and col before unbinding.
                _Row = Row;
                _Column = Column;
                _BindingPoint.Dispose();
                _BindingOption = BindingOption.NoBinding;
                _BindingPoint = null;
            }
        }
        public void SetAnchor(IDocumentAnchor anchor)
        {
            _DocumentAnchor = anchor;
        }
        public void RemoveAnchor()
        {
            // A row-bound point reads its row from the edit point. The anchor delta is therefore
            // folded into the stored values only when no row binding is live; otherwise the fixed
            // position would jump when the anchor goes away.
            if (! WasBoundToRow)
            {
                _Row = Row;
                _Column = Column;
            }
            _DocumentAnchor = null;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// True only for a row-and-column binding whose edit point exists and is not disposed.
        /// </summary>
        public bool WasBoundToColumn { get { return _BindingOption == BindingOption.BindToRowAndColumn && _BindingPoint != null && !_BindingPoint.IsDisposed; } }
        public bool WasBoundToRow 
        { 
            get 
            {
                // Either binding option counts as row-bound, provided the edit point is still
                // live.
                if (_BindingOption == BindingOption.BindToRowAndColumn || _BindingOption == BindingOption.BindToRow)
                    if (_BindingPoint != null)
                        return !_BindingPoint.IsDisposed;
                return false;
            } 
        }
        public float PercentageOfColumnWidth
        {
            get { return _PercentageOfColumnWidth; }
            set { _PercentageOfColumnWidth = value; }
        }
        public float PercentageOfRowHeight
        {
            get { return _PercentageOfRowHeight; }
            set { _PercentageOfRowHeight = value; }
        }
        public int Row
        {
            get 
            {
                // Example: stored row 5, an anchor delta of 3 and no binding give 8.
                if (WasBoundToRow)
                    return _BindingPoint.Line;
                else
                {
                    int anchorRowDelta = _DocumentAnchor != null ? _DocumentAnchor.AnchorRowDelta : 0;
                    return _Row + anchorRowDelta;
                }
            }
            set { _Row = value; }
        }
        public int Column
        {
            get 
            {
                // Only a row-and-column binding moves the column. A row-only binding falls through
                // to the stored column plus the anchor delta.
                if (WasBoundToColumn)
                    return _BindingPoint.Offset + _VirtualColumnOffset;
                else
                {
                    int deltaColumn = _DocumentAnchor != null ? _DocumentAnchor.AnchorColumnDelta : 0;
                    return _Column + deltaColumn;
                }
            }
            set { _Column = value; }
        }
        #endregion
    }
}
