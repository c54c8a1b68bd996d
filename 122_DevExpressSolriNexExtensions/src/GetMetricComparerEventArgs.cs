/*
 * A GetMetricComparer handler sets Comparer here; if it stays null, CodeMetricProvider uses
 * DefaultCodeMetricComparer.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.Extensions {
  public class GetMetricComparerEventArgs : EventArgs {
    private IComparer _Comparer;
    public GetMetricComparerEventArgs()
      : base() {
    }

    public IComparer Comparer {
      get { return _Comparer; }
      set { _Comparer = value; }
    }
  }
}
