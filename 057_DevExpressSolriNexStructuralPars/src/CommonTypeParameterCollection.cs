/*
 * Ordered list of type parameters for a generic element, built on CollectionBase, which throws
 * ArgumentNullException for null entries. Position follows the order of Add and Insert calls. The
 * count is what CommonElementWithTypeParameters uses to decide IsGeneric.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;
 using System.Collections;
	using DevExpress.SolriNex.StructuralParser;
	[Serializable]
	internal class CommonTypeParameterCollection : CollectionBase, ITypeParameterCollection {
		#region IList Members
		public int Add(CommonTypeParameter commonElementWithTypeParameters) {
			return List.Add(commonElementWithTypeParameters);
		}

		public int IndexOf(CommonTypeParameter commonElementWithTypeParameters) {
			for(int i = 0; i < List.Count; i++)
				if (this[i] == commonElementWithTypeParameters) 
					return i;
			return -1;
		}
                        
		public void Insert(int index, CommonTypeParameter commonElementWithTypeParameters) {
			List.Insert(index, commonElementWithTypeParameters);
		}

		public void Remove(CommonTypeParameter commonElementWithTypeParameters) {
			List.Remove(commonElementWithTypeParameters);
		}
		
		/// <summary>
		/// Returns the stored entry itself when found, else null. Contains relies on this, so
		/// Contains(null) is false.
		/// </summary>
		public CommonTypeParameter Find(CommonTypeParameter commonElementWithTypeParameters) {
			CommonTypeParameter result = null;
			foreach(CommonTypeParameter c in this)
				if (c == commonElementWithTypeParameters) {
					result = c;
					break;
				}
			return result;
		}
		
		public bool Contains(CommonTypeParameter commonElementWithTypeParameters) {
			return Find(commonElementWithTypeParameters) != null;
		}

		public CommonTypeParameter this[int index] {
			get { return (CommonTypeParameter)List[index]; }
			set { List[index] = value; }
		}
		#endregion
		#region ITypeParameterCollection Members
		ITypeParameter ITypeParameterCollection.this[int index] {
			get { return (ITypeParameter)List[index]; }
		}

		/// <summary>
		/// An argument of another ITypeParameter class becomes null and yields -1, since no stored
		/// entry is null.
		/// </summary>
		int ITypeParameterCollection.IndexOf(ITypeParameter t) {
			return IndexOf(t as CommonTypeParameter);
		}

		/// <summary>
		/// Returns null for any name, whatever the list holds.
		/// </summary>
		ITypeParameter ITypeParameterCollection.Find(string name) {
			return null;
		}
		#endregion
	}
}
