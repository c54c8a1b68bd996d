using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// DefaultEvent makes GetMetricValue the event the designer opens when the component is
  /// double-clicked.
  /// </summary>
  [DefaultEvent("GetMetricValue")]
  public class CodeMetricProvider : ProviderBase, ICodeMetricProvider {
    private int _WarningValue;
    private CalculateOption _CalculateOption;
    /// <summary>
    /// MetricGoal starts at Default. WarningValue and CalculateOption start at their zero
    /// defaults.
    /// </summary>
    private MetricGoal _MetricGoal = MetricGoal.Default;

    /// <summary>
    /// CodeMetricProvider constructor. Automatically creates a code metric provider.
    /// </summary>
    public CodeMetricProvider(IContainer container) {
      // Registers this component with the supplied container. A null container throws here.
      container.Add(this);
    }

    /// <summary>
    /// CodeMetricProvider constructor. Automatically creates a code metric provider.
    /// </summary>
    public CodeMetricProvider() : base() {
    }

    #region GetComparer

    /// <summary>
    /// Handle this event to provide comparer for the code metric provider. The comparer should contain implementation dependent operations for the code metric provider.
    /// </summary>
    [Category("ZenmeRix"), Description("Handle this optional event to provide comparer for the code metric provider. The comparer should contain implementation dependent operations for the code metric provider.")]
    public event GetMetricComparerEventHandler GetMetricComparer;

    /// <summary>
    /// Both a missing handler and handlers that leave Comparer null fall back to the default
    /// comparer, so Comparer never returns null.
    /// </summary>
    private IComparer OnGetMetricComparer() {
      if(GetMetricComparer == null) {
        return new DefaultCodeMetricComparer(this);
      }

      GetMetricComparerEventArgs args = new GetMetricComparerEventArgs();

      // All attached handlers share one args object, so the last one to set Comparer wins.
      GetMetricComparer(this, args);

      IComparer comparer = args.Comparer;

      if(comparer == null) {
        return new DefaultCodeMetricComparer(this);
      }

      return comparer;
    }

    #endregion

    protected internal override string ExtensionCategory {
      get { return "Code Metrics"; }
    }

    #region IsLanguageSupported(...)


    /// <summary>
    /// Handle this optional event if you want to restrict your code metric provider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your code metric provider available in all programming languages.
    /// </summary>
    [Category("ZenmeRix"), Description("Handle this optional event if you want to restrict your code metric provider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your code metric provider available in all programming languages.")]
    public event LanguageSupportedEventHandler LanguageSupported;

    /// <summary>
    /// With no handler attached, the provider counts as supported in every language. Otherwise the
    /// handlers' final Handled value decides.
    /// </summary>
    public override bool IsLanguageSupported(string languageID) {
      bool handled = true;
      if(LanguageSupported != null) {
        LanguageSupportedEventArgs ea = GetLanguageSupportedArgs(languageID);
        LanguageSupported(ea);
        handled = ea.Handled;
      }
      return handled;
    }

    #endregion

    #region IsValidMetric(...)
    /// <summary>
    /// Handle this event to return whether or not this code metric is valid for the supplied element.
    /// </summary>
    public event IsValidMetircEventHandler IsValidMetric;

    /// <summary>
    /// A null element throws before any handler runs. IsValid is false unless a handler sets it.
    /// </summary>
    bool ICodeMetricProvider.IsValidMetric(LanguageElement element) {
      if(element == null) {
        throw new ArgumentNullException("element");
      }
      ValidMetricEventArgs ea = new ValidMetricEventArgs(element);
      if(IsValidMetric != null) {
        IsValidMetric(this, ea);
      }
      return ea.IsValid;
    }
    #endregion

    #region GetValue(...)
    /// <summary>
    /// Handle this event to determine the value of this code metric for the supplied element.
    /// </summary>
    public event GetMetricValueEventHandler GetMetricValue;

    /// <summary>
    /// With no GetMetricValue handler every element scores 0, so the default comparer treats all
    /// elements as equal.
    /// </summary>
    int ICodeMetricProvider.GetValue(LanguageElement element) {
      if(element == null) {
        throw new ArgumentNullException("element");
      }
      if(GetMetricValue == null) {
        return 0;
      }
      GetMetricValueEventArgs ea = new GetMetricValueEventArgs(element);
      GetMetricValue(this, ea);
      return ea.Value;

    }
    #endregion


    #region WarningValue
    /// <summary>
    /// A threshold value indicating an excessively complex member when measured by this metric. This value is used for graphing member metrics.
    /// </summary>
    [Category("ZenmeRix"), Description("A threshold value indicating an excessively complex member when measured by this metric. This value is used for graphing member metrics.")]
    public int WarningValue {
      get { return _WarningValue; }
      set { _WarningValue = value; }
    }
    #endregion
    #region CalculateOption

    public CalculateOption CalculateOption {
      get { return _CalculateOption; }
      set { _CalculateOption = value; }
    }
    #endregion
    #region MetricGoal
    public MetricGoal MetricGoal {
      get { return _MetricGoal; }
      set { _MetricGoal = value; }
    }
    #endregion

    /// <summary>
    /// Use ICodeMetric interface explicitely to prevent end-user handling him or recursion...
    /// </summary>
    string ICodeMetricProvider.Description {
      get { return base.Description; }
    }

    /// <summary>
    /// Use ICodeMetric interface explicitely to prevent end-user handling him or recursion...
    /// </summary>
    string ICodeMetricProvider.DisplayName {
      get { return base.DisplayName; }
    }

    /// <summary>
    /// Use ICodeMetric interface explicitely to prevent end-user handling him or recursion...
    /// </summary>
    IComparer ICodeMetricProvider.Comparer {
      get { return OnGetMetricComparer(); }
    }

    /// <summary>
    /// Use ICodeMetric interface explicitely to prevent end-user handling him or recursion...
    /// </summary>
    int ICodeMetricProvider.WarningValue {
      get { return WarningValue; }
    }

    /// <summary>
    /// Use ICodeMetric interface explicitely to prevent end-user handling him or recursion...
    /// </summary>
    string ICodeMetricProvider.Name {
      // The interface Name comes from ProviderName, not from DisplayName.
      get { return base.ProviderName; }
    }
  }

  #region DefaultCodeMetricComparer class
  /// <summary>
  /// Default ordering behind ICodeMetricProvider.Comparer: elements are ranked by the provider's
  /// metric value, highest first.
  /// </summary>
  internal class DefaultCodeMetricComparer : ICodeMetricComparer {

    const string STR_WrongElementException = "This code metric comparer expects LanguageElement descendant.";

    private ICodeMetricProvider _Provider;

    public DefaultCodeMetricComparer(ICodeMetricProvider provider) {
      _Provider = provider;
    }

    private int GetMetricValue(LanguageElement element) {
      return Provider.GetValue(element);
    }

    #region IComparer Members

    /// <summary>
    /// Null sorts before any element, and two nulls are equal. A non-null argument that is not a
    /// LanguageElement throws ArgumentException.
    /// </summary>
    public int Compare(object x, object y) {
      if(x == null && y == null) {
        return 0;
      }

      if(x == null) {
        return -1;
      }

      if(y == null) {
        return 1;
      }

      if(!(x is LanguageElement)) {
        throw new ArgumentException(STR_WrongElementException, "x");
      }

      if(!(y is LanguageElement)) {
        throw new ArgumentException(STR_WrongElementException, "y");
      }

      // Each comparison calls GetValue once per side, so a sort runs the GetMetricValue handlers
      // about twice per comparison.
      int xValue = GetMetricValue((LanguageElement)x);
      int yValue = GetMetricValue((LanguageElement)y);

      // The order is reversed on purpose: the larger value returns -1 and sorts first. Values 7
      // and 3 give -1, and 3 and 7 give 1.
      if(xValue > yValue)
        return -1;
      else if(xValue < yValue)
        return 1;
      else
        return 0;
    }
    #endregion

    public ICodeMetricProvider Provider {
      get { return _Provider; }
    }
  }
  #endregion
}
