/*
 * Lets callers borrow a System.Text.StringBuilder from a pool, fill it and hand it back, instead
 * of allocating a new one each time. SharedStringBuilderManager.Request gets an object from the
 * base manager's Allocate, and new instances come from CreateObject. OnCreate builds the inner
 * builder. OnRelease empties it by setting Length to zero, so a reused builder starts with no text
 * but keeps the capacity it has grown. Disposing through IDisposable calls Release, so a using
 * block returns the builder. All other members forward to the inner builder unchanged.
 */
using System.Text;
using DevExpress.SolriNex.Patterns;

namespace DevExpress.SolriNex.Core
{

    public class SharedStringBuilder : SharedObject, System.IDisposable
    {
        /// <summary>
        /// The wrapped builder that holds all text state. The constructor leaves it null, so every
        /// forwarding member relies on OnCreate having run first.
        /// </summary>
        StringBuilder _StringBuilder;
        /// <summary>
        /// Internal, so only code in this assembly can construct instances, such as the manager's
        /// CreateObject. Outside callers obtain builders through Request.
        /// </summary>
        internal SharedStringBuilder() { }

        /// <summary>
        /// The args are ignored. Each call replaces any previous inner builder with a fresh, empty
        /// one of default capacity.
        /// </summary>
        protected internal override void OnCreate(object[] args)
        {
            _StringBuilder = new StringBuilder();
        }
        /// <summary>
        /// Setting Length to 0 removes the text but keeps the allocated buffer. The next borrower
        /// therefore sees an empty builder without paying for a reallocation.
        /// </summary>
        protected internal override void OnRelease()
        {
            _StringBuilder.Length = 0;
        }

        #region StringBuilder methods, properties, and events
        
        /// <summary>
        /// Assigning a value smaller than the current Length makes StringBuilder throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int Capacity 
        { 
            get { return _StringBuilder.Capacity; } 
            set { _StringBuilder.Capacity = value;}
        }
        
        /// <summary>
        /// Shortening truncates the text. Lengthening pads it with '\0' characters. Zero is the
        /// value OnRelease uses to clear the builder.
        /// </summary>
        public int Length
        {
          get { return _StringBuilder.Length; }
          set { _StringBuilder.Length = value; }
        }
        
        public int MaxCapacity 
        {
          get { return _StringBuilder.MaxCapacity; }
        }
        
        /// <summary>
        /// The Append overloads return void rather than the builder, so unlike StringBuilder their
        /// calls cannot be chained.
        /// </summary>
        public void Append(char[] value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(object value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(ulong value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(uint value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(ushort value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(decimal value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(double value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(float value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(long value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(int value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(short value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(char value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(byte value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(sbyte value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(bool value)
        {
          _StringBuilder.Append(value);
        }
        
        /// <summary>
        /// Appends a substring. For example, Append("abcdef", 2, 3) adds "cde".
        /// </summary>
        public void Append(string value, int startIndex, int count)
        {
          _StringBuilder.Append(value, startIndex, count);
        }
        
        public void Append(string value)
        {
          _StringBuilder.Append(value);
        }
        
        public void Append(char[] value, int startIndex, int charCount)
        {
          _StringBuilder.Append(value, startIndex, charCount);
        }
        
        /// <summary>
        /// Appends one character repeatedly. For example, Append('-', 3) adds "---".
        /// </summary>
        public void Append(char value, int repeatCount)
        {
          _StringBuilder.Append(value, repeatCount);
        }
        
        /// <summary>
        /// Formatting uses the given provider for culture-sensitive values. For example,
        /// AppendFormat(provider, "{0}-{1}", 1, 2) adds "1-2".
        /// </summary>
        public void AppendFormat(System.IFormatProvider provider, string format, params object[] args)
        {
          _StringBuilder.AppendFormat(provider, format, args);
        }
        
        public void AppendFormat(string format, params object[] args)
        {
          _StringBuilder.AppendFormat(format, args);
        }
        
        public void AppendFormat(string format, object arg0, object arg1, object arg2)
        {
          _StringBuilder.AppendFormat(format, arg0, arg1, arg2);
        }
        
        public void AppendFormat(string format, object arg0, object arg1)
        {
          _StringBuilder.AppendFormat(format, arg0, arg1);
        }
        
        public void AppendFormat(string format, object arg0)
        {
          _StringBuilder.AppendFormat(format, arg0);
        }
        
        public void EnsureCapacity(int capacity)
        {
          _StringBuilder.EnsureCapacity(capacity);
        }
        
        /// <summary>
        /// Every Insert overload requires an index from 0 to Length inclusive. Any other index
        /// makes StringBuilder throw.
        /// </summary>
        public void Insert(int index, object value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, ulong value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, uint value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, ushort value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, decimal value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, double value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, float value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, long value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, int value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, char[] value, int startIndex, int charCount)
        {
          _StringBuilder.Insert(index, value, startIndex, charCount);
        }
        
        public void Insert(int index, char[] value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, char value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, short value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, byte value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, sbyte value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, bool value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        public void Insert(int index, string value)
        {
          _StringBuilder.Insert(index, value);
        }
        
        /// <summary>
        /// Inserts value count times. For example, Insert(0, "ab", 2) on "x" gives "ababx".
        /// </summary>
        public void Insert(int index, string value, int count)
        {
          _StringBuilder.Insert(index, value, count);
        }
        
        /// <summary>
        /// Removes length characters starting at startIndex. For example, Remove(1, 3) on "hello"
        /// leaves "ho".
        /// </summary>
        public void Remove(int startIndex, int length)
        {
          _StringBuilder.Remove(startIndex, length);
        }

        /// <summary>
        /// Only characters from startIndex through startIndex + count - 1 are replaced. Text
        /// outside that range is left as it is.
        /// </summary>
        public void Replace(char oldChar, char newChar, int startIndex, int count)
        {
          _StringBuilder.Replace(oldChar, newChar, startIndex, count);
        }
        
        public void Replace(char oldChar, char newChar)
        {
          _StringBuilder.Replace(oldChar, newChar);
        }
        
        public void Replace(string oldValue, string newValue, int startIndex, int count)
        {
          _StringBuilder.Replace(oldValue, newValue, startIndex, count);
        }
        
        public void Replace(string oldValue, string newValue)
        {
          _StringBuilder.Replace(oldValue, newValue);
        }
        
        /// <summary>
        /// Returns a new string with the current contents. Call it before releasing the builder,
        /// because release clears the text.
        /// </summary>
        public override string ToString()
        {
          return _StringBuilder.ToString();
        }
        
        /// <summary>
        /// Exposes the inner builder itself. Writes through it change this object, and a reference
        /// kept past release will see the emptied text.
        /// </summary>
        public StringBuilder StringBuilder { get { return _StringBuilder; } }
        #endregion

        /// <summary>
        /// An explicit interface implementation, reachable only through an IDisposable reference or
        /// a using block. Disposing means returning the object to the pool through Release.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            base.Release();
        }

    }
    /// <summary>
    /// Pool manager whose CreateObject override tells the base SharedObjectManager to build
    /// SharedStringBuilder instances.
    /// </summary>
    public class SharedStringBuilderManager : SharedObjectManager
    {
        protected override SharedObject CreateObject()
        {
            return new SharedStringBuilder();
        }
        /// <summary>
        /// The cast relies on the base manager handing back objects made by CreateObject. Callers
        /// should release or dispose the result when done.
        /// </summary>
        public SharedStringBuilder Request()
        {
            return (SharedStringBuilder) Allocate();
        }
    }
}
