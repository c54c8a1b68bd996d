using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace CR_Navigation.NavExt
{
    /// <summary>
    /// Elements are equal when their names are.
    /// </summary>
    public class NameEqualityCamparer<T> : IEqualityComparer<T> where T : IElement
    {
        public bool Equals(T x, T y)
        {
            return x.Name == y.Name;
        }

        public int GetHashCode(T element)
        {
            return element.Name == null ? 0 : element.Name.GetHashCode();
        }
    }

    /// <summary>
    /// Elements are equal when they start on the same line.
    /// </summary>
    public class RangeStartLineEqualityCamparer<T> : IEqualityComparer<T> where T : IElement
    {
        static int GetStartLine(T element)
        {
            if (element.Ranges == null || element.Ranges.Count == 0)
                return -1;
            return element.Ranges[0].Start.Line;
        }

        public bool Equals(T x, T y)
        {
            return GetStartLine(x) == GetStartLine(y);
        }

        public int GetHashCode(T element)
        {
            return GetStartLine(element);
        }
    }
}
