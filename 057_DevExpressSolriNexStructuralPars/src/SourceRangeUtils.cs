/*
 * Computes source ranges over language elements, tokens or existing ranges, taking the start of
 * the first item and the end of the last; any other object gives an empty range.
 */
using System;

using System.CodeDom;
using EnvDTE;
using DevExpress.SolriNex.Common;


namespace DevExpress.SolriNex.StructuralParser
{
    public sealed class SourceRangeUtils
    {
        private SourceRangeUtils() { }
        public static SourceRange GetRange(object a, object b) 
        {
            return new SourceRange(GetRange(a).Start, GetRange(b).End);
		}
        public static SourceRange GetRange(object a)
        {
            if (a is LanguageElement)
                return ((LanguageElement)a).InternalRange;
            if (a is Token)
                return ((Token)a).Range;
            if (a is SourceRange)
                return (SourceRange)a;
            return SourceRange.Empty;
        }

        public static SourceRange GetRange(params object[] objs)
        {
            // Scans forward to the first non-null entry and backward to the last non-null entry.
            // The array must hold at least one non-null entry, because neither loop checks its
            // bounds.
            int i = 0;
            object a;
            do
            {
                a = objs[i];
                i++;
            } while (a == null);
            i = objs.Length - 1;
            object b;
            do
            {
                b = objs[i];
                i--;
            } while (b == null);
            return GetRange(a, b);
        }


    }
}
