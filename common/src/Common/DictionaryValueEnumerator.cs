using System.Collections;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Walks a dictionary's values (where its own enumerator gives key and value pairs).
  /// </summary>
  public class DictionaryValueEnumerator : IEnumerator
  {
    readonly IDictionaryEnumerator _Enumerator;

    public DictionaryValueEnumerator(IDictionaryEnumerator enumerator)
    {
      _Enumerator = enumerator;
    }

    public object Current
    {
      get { return _Enumerator.Value; }
    }
    public bool MoveNext()
    {
      return _Enumerator.MoveNext();
    }
    public void Reset()
    {
      _Enumerator.Reset();
    }
  }
}
