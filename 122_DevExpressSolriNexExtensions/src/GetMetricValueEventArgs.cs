/*
 * Carries the element to a GetMetricValue handler. CodeMetricProvider returns the Value the
 * handler assigns, and that Value stays 0 if nothing sets it.
 */
using System;

using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Extensions {
  public class GetMetricValueEventArgs : EventArgs {
    LanguageElement _LanguageElement;
    int _Value;
    public GetMetricValueEventArgs(LanguageElement element)
      : base() {
      _LanguageElement = element;
    }

    public LanguageElement LanguageElement {
      get { return _LanguageElement; }
    }

    public int Value {
      get { return _Value; }
      set {
        if(_Value == value) return;
        _Value = value;
      }
    }
  }
}
