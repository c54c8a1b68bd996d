/*
 * Carries the element to IsValidMetric handlers. CodeMetricProvider returns IsValid, which stays
 * false unless a handler sets it.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Extensions {
  public class ValidMetricEventArgs : EventArgs {
    LanguageElement _LanguageElement;
    public bool IsValid;

    public ValidMetricEventArgs(LanguageElement element)
      : base() {
      _LanguageElement = element;
    }

    public LanguageElement LanguageElement {
      get { return _LanguageElement; }
    }
  }
}
