/*
 * Keeps values both in insertion order and by key, pairing an ArrayList for index order with a
 * Hashtable for key lookup. Add and Insert write to the Hashtable first, so a duplicate key throws
 * before the list changes. Index-based removal and replacement find a value's key by a linear scan
 * that compares references. Count, enumeration and CopyTo follow list order, while Keys and Values
 * follow the Hashtable's order.
 */
using System;
using System.Collections;

namespace ElmeLix
{
    public class HashList : ICollection
    {
        ArrayList _ValueByIndex = new ArrayList();
        Hashtable _ValueByKey = new Hashtable();

        /// <summary>
        /// Returns the key of the first entry holding the same reference, or null when none
        /// matches; the cost grows with the number of entries.
        /// </summary>
        object KeyFromValue(object value)
        {
          foreach (DictionaryEntry element in _ValueByKey)
          {
            if (element.Value == value)
              return element.Key;
          }

          return null;
        }

        #region ICollection Members

        public void CopyTo(System.Array array, int index)
        {
            _ValueByIndex.CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            get { return _ValueByIndex.Count; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        #endregion

        #region IEnumerable Members

        class HashListEnumerator : IEnumerator
        {
            HashList _List;
            int _Index;
            object _CurrentElement;

            /// <summary>
            /// The list object itself marks "no current element"; Current throws while it is set.
            /// </summary>
            public HashListEnumerator(HashList list)
            {
                _List = list;
                _Index = -1;
                _CurrentElement = list;
            }

            #region IEnumerator Members

            public object Current
            {
                get
                {
                    if (_CurrentElement != _List)
                        return _CurrentElement;

                    if (_Index == -1)
                        throw new InvalidOperationException("Enumeration has not started.");
                    else
                        throw new InvalidOperationException("Enumeration has ended.");
                }
            }

            /// <summary>
            /// Advances while a next index exists. At the end, it restores the marker and parks
            /// _Index at Count, so Current reports that enumeration has ended.
            /// </summary>
            public bool MoveNext()
            {
                if (_Index < _List.Count - 1)
                {
                    _CurrentElement = _List[++_Index];
                    return true;
                }
                else
                {
                    _CurrentElement = _List;
                    _Index = _List.Count;
                    return false;
                }
            }

            public void Reset()
            {
                _CurrentElement = _List;
                _Index = -1;
            }

            #endregion
        }

        public IEnumerator GetEnumerator()
        {
            return new HashListEnumerator(this);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the value's position in the list.
        /// </summary>
        public int Add(object key, object value)
        {
            _ValueByKey.Add(key, value);
            return _ValueByIndex.Add(value);
        }

        public bool Contains(object value)
        {
            return _ValueByIndex.Contains(value);
        }

        public bool ContainsKey(object key)
        {
            return _ValueByKey.ContainsKey(key);
        }

        public void CopyTo(Array array)
        {
            CopyTo(array, 0);
        }

        public int IndexOf(object value)
        {
            return _ValueByIndex.IndexOf(value);
        }

        /// <summary>
        /// A missing key yields a null value, so the result is the position of the first null
        /// value, or -1.
        /// </summary>
        public int IndexOfKey(object key)
        {
            object value = _ValueByKey[key];
            return IndexOf(value);
        }

        public void Insert(int index, object key, object value)
        {
            _ValueByKey.Add(key, value);
            _ValueByIndex.Insert(index, value);
        }

        /// <summary>
        /// Removes the first list element equal to the key's value, then the key itself.
        /// </summary>
        public void Remove(object key)
        {
            object value = _ValueByKey[key];
            _ValueByIndex.Remove(value);
            _ValueByKey.Remove(key);
        }

        /// <summary>
        /// Finds the key by scanning for the removed value after it has left the list.
        /// </summary>
        public void RemoveAt(int index)
        {
            object value = _ValueByIndex[index];
            _ValueByIndex.RemoveAt(index);
            _ValueByKey.Remove(KeyFromValue(value));
        }

        public object[] ToArray()
        {
            return _ValueByIndex.ToArray();
        }

        public System.Array ToArray(Type type)
        {
            return _ValueByIndex.ToArray(type);
        }

        /// <summary>
        /// Keys and Values come from the Hashtable, so their order need not match index order.
        /// </summary>
        public ICollection Keys
        {
            get { return _ValueByKey.Keys; }
        }

        public ICollection Values
        {
            get { return _ValueByKey.Values; }
        }
        #endregion

        #region Properties

        public object this[int index]
        {
            get { return _ValueByIndex[index]; }
            // Replaces the value under the key found by the reference scan, then in the list at
            // the same index.
            set
            {
                object val = _ValueByIndex[index];
                _ValueByKey[KeyFromValue(val)] = value;
                _ValueByIndex[index] = value;
            }
        }
        public object this[object key]
        {
            get { return _ValueByKey[key]; }
            // An unknown key is appended as by Add; a known key has its value replaced in both
            // stores, keeping its position.
            set
            {
                if (!_ValueByKey.ContainsKey(key))
                {
                    Add(key, value);
                    return;
                }
                object val = _ValueByKey[key];
                int index = _ValueByIndex.IndexOf(val);
                _ValueByKey[key] = value;
                _ValueByIndex[index] = value;
            }
        }
        #endregion
    }
}
