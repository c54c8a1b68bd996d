/*
 * Orders namespace references for sorting. Null references come first, non-alias references come
 * before aliases, and aliases sort by case-insensitive name. Non-alias names follow the chosen
 * sort mode and can optionally put "System" and its sub-namespaces ahead of the rest.
 */
namespace Refactor_OptimizeUsings
{
    #region Using directives.

    using System;
    using System.Collections;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;

    #endregion

    public class NamespaceReferenceComparer : IComparer
    {
        private const string STR_System = "System";

        private NamespaceReferencesSortMode _SortMode;
        private bool _SortSystemReferences;
        private bool _IgnoreCase;

        /// <summary>
        /// Defaults to ignoring case and not grouping System references.
        /// </summary>
        public NamespaceReferenceComparer(NamespaceReferencesSortMode sortMode)
            : this(sortMode, true)
        {
        }

        public NamespaceReferenceComparer(NamespaceReferencesSortMode sortMode, bool ignoreCase)
            : this(sortMode, false, ignoreCase)
        {
        }

        public NamespaceReferenceComparer(NamespaceReferencesSortMode sortMode, bool sortSystemReferences, bool ignoreCase)
        {
            _SortMode = sortMode;
            _SortSystemReferences = sortSystemReferences;
            _IgnoreCase = ignoreCase;
        }

        /// <summary>
        /// Always compares without regard to case, so "system.io" and "System.IO" are equal.
        /// </summary>
        private int CompareByAlphabet(string first, string second)
        {
            return string.Compare(first, second, true);
        }

        /// <summary>
        /// Compares only lengths: "System.IO" (9) sorts before "System.Xml" (10), and equal lengths
        /// tie at 0.
        /// </summary>
        private int CompareByLength(string first, string second)
        {
            int firstLength = first.Length;
            int secondLength = second.Length;
            if (firstLength == secondLength)
                return 0;

            return firstLength < secondLength ? -1 : 1;
        }

        /// <summary>
        /// Matches "System" exactly or "System" followed by the type access operator, so a name
        /// like "SystemX" does not count.
        /// </summary>
        private bool IsSystemReference(string name)
        {
            return (name == STR_System) || name.StartsWith(STR_System + SolriNex.Language.TypeAccessOperator);
        }

        private int CompareNames(string first, string second, NamespaceReferencesSortMode sortMode)
        {
            NamespaceReferencesSortMode currentSortMode = sortMode;
            switch (currentSortMode)
            {
                case NamespaceReferencesSortMode.ByAlphabet:
                    return CompareByAlphabet(first, second);

                case NamespaceReferencesSortMode.ByLength:
                    return CompareByLength(first, second);

                // Any other sort mode leaves the pair unordered.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Equal names tie, and an empty name sorts first. When System grouping is on and exactly
        /// one name is a System reference, that one wins; for example "System.IO" sorts before
        /// "Foo.Bar" regardless of mode.
        /// </summary>
        private int CompareNames(string x, string y)
        {
            if (x == y)
                return 0;

            if (SolriNex.StrUtil.IsNullOrEmpty(x))
                return -1;

            if (SolriNex.StrUtil.IsNullOrEmpty(y))
                return 1;

            bool systemReferenceX = IsSystemReference(x);
            bool systemReferenceY = IsSystemReference(y);
            if (_SortSystemReferences == false || systemReferenceX == systemReferenceY)
                return CompareNames(x, y, _SortMode);

            if (!systemReferenceX)
                return 1;

            return -1;
        }

        #region Implementation of IComparer
        /// <summary>
        /// Identical references, including two nulls or two non-references, tie. Otherwise a
        /// non-alias sorts before an alias, and two aliases compare by name case-insensitively.
        /// </summary>
        public int Compare(object x, object y)
        {
            NamespaceReference xRef = x as NamespaceReference;
            NamespaceReference yRef = y as NamespaceReference;

            if (xRef == yRef)
                return 0;

            if (xRef == null)
                return -1;

            if (yRef == null)
                return 1;

            if (xRef.IsAlias == yRef.IsAlias)
            {
                if (xRef.IsAlias)
                    return string.Compare(xRef.Name, yRef.Name, true);

                return CompareNames(xRef.Name, yRef.Name);
            }
            
            if (!xRef.IsAlias)
                return -1;
            
            return 1;
        }
        #endregion

        public bool IgnoreCase
        {
            get { return _IgnoreCase; }
            set { _IgnoreCase = value; }
        }

        public bool SortSystemReferences
        {
            get { return _SortSystemReferences; }
            set { _SortSystemReferences = value; }
        }

        public NamespaceReferencesSortMode SortMode
        {
            get { return _SortMode; }
            set { _SortMode = value; }
        }
    }
}
