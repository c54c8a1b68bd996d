/*
 * Orders markers by line, then by column, returning 0 when both match; arguments are cast to
 * IMarker, so any other type throws InvalidCastException.
 */
namespace DX_MarkerEngine
{
    using System.Collections;
    using DevExpress.SolriNex.Core;

    public class MarkerCompareByLineAndColumn : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            IMarker marker1 = (IMarker)x;
            IMarker marker2 = (IMarker)y;
            
            if (marker1.Line < marker2.Line)
                return -1;
            if (marker1.Line > marker2.Line)
                return 1;
            if (marker1.Column < marker2.Column)
                return -1;
            if (marker1.Column > marker2.Column)
                return 1;
            return 0;
        }
    }
}
