using System;
using System.Windows.Forms;  
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;

namespace JalmeVo
{
  #region SmartTagUsageComparer

  /// <summary>
  /// SmartTag context comparer.
  /// </summary>
  public class SmartTagUsageComparer : ObjectUsageComparer
  {
    #region Constructors

    /// <summary>
    /// Create context comparer.
    /// </summary>
    /// <param name="history">SmartTag MRU history object.</param>
    /// <param name="context">Object context.</param>
    public SmartTagUsageComparer(ObjectUsageHistoryWithContext history, string context) : base(history, context)
    {}

    #endregion
    #region Implementation

    /// <summary>
    ///  Object to string.
    /// </summary>
    /// <param name="obj">Object to string converting.</param>
    /// <returns>Object string.</returns>
    public override object ToComparableItem(object obj)
    {
      // Objects that are not smart tag items fall back to the base comparison.
      if (!(obj is ISmartTagItem))
        return base.ToComparableItem(obj);

      ISmartTagItem item = (ISmartTagItem)obj;
      // Smart tag items are compared by their history context string, so items that share a
      // context rank as the same entry.
      return SmartTagHistory.GetContext(item);
    }

    #endregion

  }
  #endregion SmartTagUsageComparer
}
