using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// The parameters of a tutorial tag, by name: its attributes.
  /// </summary>
  public class StringInxDictionary : NameValueCollection {
    public StringInxDictionary() {
    }
    public StringInxDictionary(NameValueCollection values) : base(values) {
    }
  }
}
