/*
 * Compares two element trees structurally and reports the first difference as a message. Compare
 * hands both sequences to InnerCompare, which materializes them, checks their counts and pairs
 * items by position. CheckEquals handles nulls, runs CheckProperties on each pair and recurses
 * into AllChildren. Any mismatch is thrown as the private LiteComparerExpection, which unwinds the
 * whole walk, so the message describes only the first difference found in depth-first order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.SolriNex.StructuralParser
{
	public class LiteComparer
	{
		static bool CanCheckPropertyValue(PropertyInfo prop) {
			return prop != null && (prop.Name.Contains("Name") || prop.Name.Contains("Range") || prop.Name.Contains("Paren") || prop.Name.Contains("Type"));
		}

		/// <summary>
		/// Indexes public instance properties by name so the other type's matching property can be
		/// looked up directly. Hashtable.Add throws ArgumentException if two properties share a
		/// name.
		/// </summary>
		static Hashtable GetProperties(Type type) {
			Hashtable retVal = new Hashtable();
			PropertyInfo[] list = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			if(list == null) return retVal;
			foreach(PropertyInfo item in list) {
				retVal.Add(item.Name, item);
			}
			return retVal;
		}

		/// <summary>
		/// Walks both type hierarchies in step, starting at the runtime types, whose full names
		/// must match. At each level the public property sets are compared by count, name, type
		/// name and value-type-ness. Values are compared with object.Equals only for value types
		/// and strings; reference-typed properties are checked by type alone. The do-while always
		/// checks the runtime types, then climbs until a base is null or the actual side's base is
		/// named LiteElement or DocumentElement; that level itself is not checked.
		/// </summary>
		static void CheckProperties(IElement expectedElement, IElement element) {
			Type expectingType = expectedElement.GetType(), checkingType = element.GetType();
			if(String.Compare(expectingType.FullName, checkingType.FullName, false) != 0)
				throw new LiteComparerExpection(string.Format("Names of elements are not equal. Expected {0} but was {1}", expectingType.FullName, checkingType.FullName));
			do {
				PropertyInfo[] properies = expectingType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
				Hashtable foundedProps = GetProperties(checkingType);
				if(properies.Length != foundedProps.Count)
					throw new LiteComparerExpection(string.Format("Fields count not equal for element {0}. Expected {1} but was {2}", expectedElement.FullName, properies.Length, foundedProps.Count));
				for(int i = 0; i < properies.Length; ++i) {
					PropertyInfo item = properies[i];
					PropertyInfo checkedProp = foundedProps[item.Name] as PropertyInfo;
					if(checkedProp == null)
						throw new LiteComparerExpection(string.Format("Property is absent in element {0}. Name {1}", expectedElement.FullName, item.Name));
					if(String.Compare(item.PropertyType.FullName, checkedProp.PropertyType.FullName, false) != 0)
						throw new LiteComparerExpection(string.Format("Property type names are not equal for element {0}. Expected {1} but was {2}", expectedElement.FullName, item.PropertyType.FullName, checkedProp.PropertyType.Name));
					if(item.PropertyType.IsValueType != checkedProp.PropertyType.IsValueType)
						throw new LiteComparerExpection(string.Format("Property value types are not equal for element {0}. Expected {1} but was {2}", expectedElement.FullName, item.PropertyType.IsValueType, checkedProp.PropertyType.IsValueType));
					object expectedVal = item.GetValue(expectedElement, null);
					object actualVal = checkedProp.GetValue(element, null);
					if(item.PropertyType.IsValueType || expectedVal is string) {
						if(!object.Equals(expectedVal, actualVal)) {
							throw new LiteComparerExpection(string.Format("Property values are not equal for element {0}. Property {1}. Expected {2} but was {3}", expectedElement.FullName, checkedProp.Name, expectedVal, actualVal));
						}
					}
				}
				expectingType = expectingType.BaseType;
				checkingType = checkingType.BaseType;
			} while(expectingType != null && checkingType != null && checkingType.Name != "LiteElement" && checkingType.Name != "DocumentElement");
		}

		/// <summary>
		/// Two nulls count as equal; exactly one null is a mismatch.
		/// </summary>
		static void CheckEquals(IElement expectedElement, IElement actualElement) {
			if(expectedElement == null && actualElement == null)
				return;
			if(expectedElement == null)
				throw new LiteComparerExpection(string.Format("Expected element is null but actual it now: {0}", actualElement.ToString()));
			if(actualElement == null)
				throw new LiteComparerExpection(string.Format("Actual element is null but expected it now: {0}", expectedElement.ToString()));

			CheckProperties(expectedElement, actualElement);

			InnerCompare(expectedElement.AllChildren, actualElement.AllChildren);
		}

		/// <summary>
		/// A null sequence counts as empty. Items are paired by index. For example, expected [A, B]
		/// against actual [A, C] checks A and its whole subtree before failing on B versus C.
		/// </summary>
		static void InnerCompare(IEnumerable expectedElements, IEnumerable actualElements) {
			IElementCollection expectedList = new IElementCollection();
			if(expectedElements != null) {
				foreach(IElement item in expectedElements) {
					expectedList.Add(item);
				}
			}

			IElementCollection checkingLIst = new IElementCollection();
			if(actualElements != null) {
				foreach(IElement item in actualElements) {
					checkingLIst.Add(item);
				}
			}
			if(expectedList.Count != checkingLIst.Count)
				throw new LiteComparerExpection(string.Format("Node count differs: expedtec {0} but was {1}", expectedList.Count, checkingLIst.Count));
			for(int i = 0; i < checkingLIst.Count; ++i) {
				CheckEquals(expectedList[i], checkingLIst[i]);
			}
		}

		/// <summary>
		/// Returns true with an empty message when the trees match, and false with the first
		/// mismatch text otherwise. Only the comparer's own exception is caught; anything else,
		/// such as an exception thrown by a property getter, propagates to the caller.
		/// </summary>
		public static bool Compare(IEnumerable expectedElements, IEnumerable actualElements, out string message) {
			bool retVal = true;
			message = string.Empty;
			try {
				InnerCompare(expectedElements, actualElements);
			} catch(LiteComparerExpection ex) {
				retVal = false;
				message = ex.Message;
			}
			return retVal;
		}

		class LiteComparerExpection : Exception
		{
			public LiteComparerExpection(string message): base(message) { }
		}
	}
}
