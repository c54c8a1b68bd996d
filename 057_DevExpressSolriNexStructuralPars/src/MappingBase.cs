/*
 * Keeps element-to-element associations in a Hashtable behind the non-generic IDictionary
 * interface. The two subclasses differ only in what Add does. ReferenceDeclarationMapping stores
 * one declaration per reference and overwrites on repeat, while DeclarationReferencesMapping
 * gathers every reference to a declaration into an IElementCollection. The explicit IDictionary
 * members cast keys and values to IElement, so passing other objects fails with
 * InvalidCastException. The typed indexers of the subclasses go through GetValue and SetValue
 * instead.
 */
using System;
using System.Collections;
namespace DevExpress.SolriNex.StructuralParser {
	
	public abstract class MappingBase : IDictionary {
		private Hashtable _Mapping;
		public MappingBase() {
			_Mapping = new Hashtable();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		void IDictionary.Add(object key, object value) {
			Add((IElement)key, (IElement)value);
		}
		void IDictionary.Remove(object key) {
			Remove((IElement)key);
		}
		bool IDictionary.Contains(object key) {
			return Contains((IElement)key);
		}
		object IDictionary.this[object key] {
			get { return GetValue(key); }
			set { SetValue(key, value); }
		}
		protected object GetValue(object key) {
			return _Mapping[key];
		}
		/// <summary>
		/// Null keys are dropped silently here, since Hashtable itself rejects a null key with an
		/// exception.
		/// </summary>
		protected void SetValue(object key, object value) {
			if(key == null)
				return;
			_Mapping[key] = value;
		}
		public abstract void Add(IElement key, IElement value);
		public void Remove(IElement key) {
			_Mapping.Remove(key);
		}
		public bool Contains(IElement key) {
			return _Mapping.Contains(key);
		}
		public IDictionaryEnumerator GetEnumerator() {
			return _Mapping.GetEnumerator();
		}
		public void Clear() {
			_Mapping.Clear();
		}
		public void CopyTo(Array array, int index) {
			_Mapping.CopyTo(array, index);
		}
		public int Count {
			get { return _Mapping.Count; }
		}
		public ICollection Values {
			get { return _Mapping.Values; }
		}
		public ICollection Keys {
			get { return _Mapping.Keys; }
		}
		public bool IsReadOnly {
			get { return _Mapping.IsReadOnly; }
		}
		public bool IsFixedSize {
			get { return _Mapping.IsFixedSize; }
		}
		public bool IsSynchronized {
			get { return _Mapping.IsSynchronized; }
		}
		public object SyncRoot {
			get { return _Mapping.SyncRoot; }
		}
	}
	public class ReferenceDeclarationMapping : MappingBase {
		public ReferenceDeclarationMapping() : base() { }
		public override void Add(IElement key, IElement value) {
			// A later Add for the same reference replaces the earlier declaration; a null value is
			// still stored, so an unresolved reference stays listed as a key.
			if(key == null) return;
			this[key] = value;
		}
		public IElement this[IElement key] {
			get { return (IElement)GetValue(key); }
			set { SetValue(key, value); }
		}
	}
	public class DeclarationReferencesMapping : MappingBase {
		public DeclarationReferencesMapping() : base() { }
		public override void Add(IElement key, IElement value) {
			if(key == null) 
				return;
			// The list is created even when value is null, so a declaration seen only without
			// references still appears as a key with an empty collection.
			IElementCollection elements = this[key];
			if(elements == null) {
				elements = new IElementCollection();
				this[key] = elements;
			}
			if(value != null)
				elements.Add(value);
		}
		public IElementCollection this[IElement key] {
			get { return (IElementCollection)GetValue(key); }
			set { SetValue(key, value); }
		}
	}
}
