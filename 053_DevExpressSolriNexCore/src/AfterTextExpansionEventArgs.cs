/*
 * Adds an array of source ranges to the text expansion arguments. Range exposes the first entry,
 * or SourceRange.Empty when the array is empty.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class AfterTextExpansionEventArgs : TextExpansionEventArgs
    {
        private SourceRange[] _Ranges;

        public AfterTextExpansionEventArgs(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper, SourceRange[] ranges)
        {
            this.SetValues(locations, expansions, helper, ranges);
        }

        /// <summary>
        /// The base constructors call the virtual ClearValues, which runs this class's override, so
        /// a blank instance starts with an empty ranges array rather than null.
        /// </summary>
        public AfterTextExpansionEventArgs()
        {
        }

        public override void ClearValues()
        {
            base.ClearValues();
            _Ranges = new SourceRange[] { };
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void SetValues(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper, SourceRange[] ranges)
        {
            base.SetValues(locations, expansions, helper);
            _Ranges = ranges;
        }

        /// <summary>
        /// Needs a non-null array; an empty one yields SourceRange.Empty.
        /// </summary>
        public SourceRange Range
        {
            get
            {
                if (_Ranges.Length == 0)
                    return SourceRange.Empty;
                else
                    return _Ranges[0];
            }
        }

        public SourceRange[] Ranges { get { return _Ranges; } }
    }
}
