/*
 * Orders ElementWrapper objects by Name in descending order, because it compares y's name to x's
 * with culture-sensitive string.Compare; any pair where either object is not an ElementWrapper
 * counts as equal.
 */
using System.Collections;

namespace CR_QuickNav
{
	/// <summary>
	/// Summary description for ElementComparer.
	/// </summary>
	public class ElementComparer : IComparer
    {
        #region Constructor - (1)

        public ElementComparer()
        {
        }

        #endregion Constructor

        #region Methods - (1)

        #region Public - (1)

        public int Compare(object x, object y)
        {
            ElementWrapper w = x as ElementWrapper;
            ElementWrapper v = y as ElementWrapper;
            if (w == null || v == null)
                return 0;
            return string.Compare(v.Name, w.Name);
        }

        #endregion Public
        #endregion Methods
    }
}
