/*
 * Tracks one attribute of the tag being reordered: its position in the worker's list, its current
 * name, and a text reference in the worker's buffer. Reorder swaps the text and name with the
 * attribute one index lower, and saves the text, range and name each had before the swap for the
 * animation.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System;

namespace Refactor_ReorderAttributes
{
    public class ReorderingAttributeInfo : ICloneable
    {
        #region Members
        private int _Index;
        private string _AttributeName;
        private string _PreviousName;
        private string _PreviousText;
        private SourceRange _PreviousRange;
        private TextReference _Reference;
        private ReorderWorker _Worker;
        #endregion
        #region Properties
        public int Index
        {
            get { return _Index; }
        }
        public string AttributeName
        {
            get { return _AttributeName; }
        }
        /// <summary>
        /// Returns null for index 0, so the first attribute has no left neighbour.
        /// </summary>
        public ReorderingAttributeInfo PreviousAttribute
        {
            get
            {
                if (_Index == 0)
                    return null;
                return _Worker.ReorderingAttributeInfos[_Index - 1];
            }
        }
        public SourceRange PreviousRange
        {
            get { return _PreviousRange; }
        }
        public string PreviousText
        {
            get { return _PreviousText; }
        }
        public string Text
        {
            get { return _Reference.Text; }
        }
        /// <summary>
        /// Read from the reference each time and mapped back to document coordinates through the
        /// worker's origin, so it reflects every swap made so far.
        /// </summary>
        public SourceRange Range
        {
            get { return _Reference.Range.RestoreToDocument(_Worker.Origin); }
        }
        #endregion

        #region Constructors
        public ReorderingAttributeInfo(ReorderWorker worker, int index, HtmlAttribute attribute)
        {
            _Worker = worker;
            _Index = index;
            _Reference = _Worker.Buffer.CreateReference(
                attribute.Range.ExtractFromDocument(_Worker.Origin));
            _AttributeName = String.Copy(attribute.Name);
        }

        private ReorderingAttributeInfo(ReorderingAttributeInfo attribute)
        {
            _Worker = attribute._Worker;
            _Index = attribute._Index;
            _Reference = attribute._Reference.Clone();
            _AttributeName = String.Copy(attribute._AttributeName);
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Example: a="1" at index 0 and b="2" at index 1; calling this on index 1 first records
        /// b="2" and a="1" as the previous texts, then writes a="1" into index 1 and b="2" into
        /// index 0. Both sides are saved before either SetText, because Text reads the live buffer.
        /// </summary>
        public void Reorder()
        {
            if (PreviousAttribute == null)
                return;
            _PreviousText = String.Copy(Text);
            _PreviousRange = Range;
            _PreviousName = String.Copy(_AttributeName);

            PreviousAttribute._PreviousName = String.Copy(PreviousAttribute._AttributeName);
            PreviousAttribute._PreviousText = String.Copy(PreviousAttribute.Text);
            PreviousAttribute._PreviousRange = PreviousAttribute.Range;

            _AttributeName = PreviousAttribute._AttributeName;
            PreviousAttribute._AttributeName = _PreviousName;

            _Worker.Buffer.SetText(_Reference, PreviousAttribute.PreviousText);
            _Worker.Buffer.SetText(PreviousAttribute._Reference, PreviousText);

        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// The copy shares the worker, clones the reference, and leaves the previous-state fields
        /// unset.
        /// </summary>
        public object Clone()
        {
            return new ReorderingAttributeInfo(this);
        }
        #endregion
    }
}
