/*
 * Ordered, typed list of parsed parameters built on CollectionBase, which rejects null entries on
 * add, insert and set. The typed members serve code that builds the list. The explicit interface
 * members let readers index and search it as parameter elements.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;
 using System.Collections;
	using DevExpress.SolriNex.StructuralParser;
	[Serializable]
	internal class CommonParameterCollection : CollectionBase, IParameterElementCollection {
		#region IList Members
		public int Add(CommonParameter myClass) {
			return List.Add(myClass);
		}

		/// <summary>
		/// Linear scan from index 0 that returns the first position whose entry is == the argument,
		/// or -1 when none is.
		/// </summary>
		public int IndexOf(CommonParameter myClass) {
			for(int i = 0; i < List.Count; i++)
				if (this[i] == myClass) 
					return i;
			return -1;
		}
                        
		public void Insert(int index, CommonParameter myClass) {
			List.Insert(index, myClass);
		}

		public void Remove(CommonParameter myClass) {
			List.Remove(myClass);
		}
		
		public CommonParameter Find(CommonParameter myClass) {
			CommonParameter result = null;
			foreach(CommonParameter c in this)
				if (c == myClass) {
					result = c;
					break;
				}
			return result;
		}
		
		public bool Contains(CommonParameter myClass) {
			return Find(myClass) != null;
		}

		public CommonParameter this[int index] {
			get { return (CommonParameter)List[index]; }
			set { List[index] = value; }
		}
		#endregion

		#region IParameterElementCollection Members
		/// <summary>
		/// An argument that is not a CommonParameter becomes null. Since no stored entry can be
		/// null, the result is then -1.
		/// </summary>
		int IParameterElementCollection.IndexOf(IParameterElement e) {
			return IndexOf(e as CommonParameter);
		}

		IParameterElement IParameterElementCollection.this[int index] {
			get { return (IParameterElement)List[index]; }
		}
		#endregion

	}
}
