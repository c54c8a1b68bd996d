/*
 * Computes a lack-of-cohesion score for a type from which of its methods refer to which of its
 * shared members. Both public entry points split the type's members into methods and common
 * elements by element type. They then build a metric cache: for each method, a list of indices
 * into the common-element list that the method refers to by name. Finally they count method pairs
 * that share at least one index against pairs that share none, and return the difference floored
 * at zero. Methods that refer to nothing are left out of the cache and count as pairs that share
 * nothing.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;

namespace MivoVo.Metrics {
	public abstract partial class LackCohesionOfMethods {

		public static int GetValue(ITypeElement type) {
			IEnumerable members = type.Members;
			IList commonElementsTypes = LackCohesionOfMethods.CommonElementsTypes;
			IList elementsTypes = LackCohesionOfMethods.MethodElementsTypes;
			ArrayList methods = MetricHelper.GetElementsListByElementsTypes(members, elementsTypes);
			ArrayList commonElements = MetricHelper.GetElementsListByElementsTypes(members, commonElementsTypes);
			return GetValue(methods, commonElements);
		}

		/// <summary>
		/// Gives the same result as GetValue, but gets the non-sharing pair count by subtracting
		/// from the total pair count instead of walking every pair.
		/// </summary>
		public static int GetFastValue(ITypeElement type) {
			IEnumerable members = type.Members;
			IList commonElementsTypes = LackCohesionOfMethods.CommonElementsTypes;
			IList elementsTypes = LackCohesionOfMethods.MethodElementsTypes;
			ArrayList methods = MetricHelper.GetElementsListByElementsTypes(members, elementsTypes);
			ArrayList commonElements = MetricHelper.GetElementsListByElementsTypes(members, commonElementsTypes);
			return GetFastValue(methods, commonElements);
		}

		/// <summary>
		/// The returned list holds only methods with at least one reference, so its positions do
		/// not line up with positions in methods when a method is skipped.
		/// </summary>
		private static ArrayList GetMetricCache(ArrayList methods, IList commonElements) {
			if(methods == null || methods.Count < 2)
				return null;
			if(commonElements == null || commonElements.Count == 0)
				return null;
			ArrayList result = new ArrayList();
			int methodsCount = methods.Count;
			for(int i = 0; i < methodsCount; i++) {
				LanguageElement method = methods[i] as LanguageElement;
				ArrayList elements = GetMetricCache(method, commonElements);
				if(elements != null)
					result.Add(elements);
			}
			return result;
		}
		private static ArrayList GetMetricCache(LanguageElement method, IList commonElements) {
			if(method == null || method.Nodes == null || method.NodeCount == 0)
				return null;
			if(commonElements == null || commonElements.Count == 0)
				return null;
			// A property is scanned once when it has a getter and once more when it has a setter.
			// The second pass reuses the first pass's list, so indices already found are skipped.
			Property property = method as Property;
			if(property != null)
				return GetMetricCacheInProperty(property, commonElements);
			return GetCommonElementNumbers(method as CodeElement, commonElements);
		}
		private static ArrayList GetMetricCacheInProperty(Property element, IList list) {
			if(element == null || element.Nodes == null || element.NodeCount == 0)
				return null;
			if(list == null || list.Count == 0)
				return null;
			Get getter = element.Getter;
			ArrayList resultList = null;
			if(getter != null)
				resultList = GetCommonElementNumbers(element, list);
			Set setter = element.Setter;
			if(setter != null)
				resultList = GetCommonElementNumbers(element, list, resultList);
			return resultList;
		}
		/// <summary>
		/// Walks the element's direct child nodes and adds each common-element index referenced
		/// under them. It stops early once every index is found, and returns null when nothing
		/// matched and no list was passed in.
		/// </summary>
		private static ArrayList GetCommonElementNumbers(CodeElement element, IList list, ArrayList resultList) {
			if(element == null || element.Nodes == null || element.NodeCount == 0)
				return null;
			if(list == null || list.Count == 0)
				return null;
			if(resultList == null)
				resultList = new ArrayList();
			int listCount = list.Count;
			if(resultList.Count == listCount)
				return resultList;
			NodeList nodes = element.Nodes;
			int nodesCount = element.NodeCount;
			for(int i = 0; i < nodesCount; i++) {
				CodeElement node = nodes[i] as CodeElement;
				SetCommonElementNumber(node, list, resultList);
				if(resultList.Count == listCount)
					return resultList;
			}
			if(resultList.Count == 0)
				return null;
			return resultList;
		}
		private static ArrayList GetCommonElementNumbers(CodeElement element, IList list) {
			return GetCommonElementNumbers(element, list, null);
		}
		private static bool HasCommonElement(ArrayList excludedList, int i) {
			if(excludedList.Count == 0 || i < 0)
				return false;
			return excludedList.Contains(i);
		}
		/// <summary>
		/// Reuses one enumerator of the element's ElementReferenceExpression nodes for every list
		/// index. The foreach restarts it for each index not already recorded.
		/// </summary>
		private static void SetCommonElementNumber(CodeElement element, IList list, ArrayList excludedList) {
			if(element == null || list == null || list.Count == 0 || excludedList == null)
				return;
			ElementEnumerable referencEnumerator = new ElementEnumerable(element, typeof(ElementReferenceExpression), true);
			int listCount = list.Count;
			for(int i = 0; i < listCount; i++) {
				if(HasCommonElement(excludedList, i))
					continue;
				LanguageElement languageElement = list[i] as LanguageElement;
				if(languageElement == null)
					continue;
				foreach(ElementReferenceExpression reference in referencEnumerator) {
					if(IsSimilarElements(reference, languageElement)) {
						excludedList.Add(i);
						break;
					}
				}
			}
		}
		/// <summary>
		/// Computes n(n-1)/2 by summation; for example, 4 gives 1+2+3 = 6.
		/// </summary>
		private static int CountOfPairs(int num) {
			if(num < 2)
				return 0;
			int result = 0;
			for(int i = 1; i < num; i++) {
				result += i;
			}
			return result;
		}
		private static int GetFastValue(ArrayList methods, IList commonElements) {
			if(methods == null || methods.Count < 2 || commonElements == null || commonElements.Count == 0)
				return 0;
			ArrayList metricCache = GetMetricCache(methods, commonElements);
			// With fewer than two cache lists, no pair can share an element, so every pair counts
			// as non-sharing.
			if(metricCache == null || metricCache.Count < 2)
				return CountOfPairs(methods.Count);

			int countOfWithDefaultPairs = CountOfPairs(methods.Count);
			int withoutDefault = 0;
			int subCount = metricCache.Count - 1;
			int countM = metricCache.Count - 1;

			if(countOfWithDefaultPairs < 1)
				return 0;
			for(int i = 0; i < subCount; i++) {
				ArrayList list1 = metricCache[i] as ArrayList;
				if(list1 == null || list1.Count == 0)
					continue;
				for(int j = i + 1; j <= countM; j++) {
					ArrayList list2 = metricCache[j] as ArrayList;
					if(list2 == null)
						continue;
					if(HasCommonElement(list1, list2)) {
						withoutDefault++;
					}
				}
			}
			// Total pairs minus sharing pairs gives the non-sharing pairs, and subtracting the
			// sharing pairs once more gives the same score as GetValue. With 4 methods and cache
			// A{0}, B{0}, C{1}: 6 - 1*2 = 4.
			int result = countOfWithDefaultPairs - withoutDefault * 2;
			if(result < 0)
				return 0;
			return result;
		}
		private static int GetValue(ArrayList methods, IList commonElements) {
			if(methods == null || methods.Count < 2 || commonElements == null || commonElements.Count == 0)
				return 0;
			ArrayList metricCache = GetMetricCache(methods, commonElements);
			if(metricCache == null || metricCache.Count < 2)
				return CountOfPairs(methods.Count);

			int subCount = metricCache.Count - 1;
			int countM = methods.Count;
			int countSubM = methods.Count - 1;
			int withoutDefault = 0;
			int withDefault = 0;
			// Pairs are indexed over methods. Once i or j passes the last cache position, the
			// remaining pairs are added to withDefault in bulk. For 4 methods and cache A{0},
			// B{0}, C{1}: the sharing count is 1 (A-B) and withDefault reaches 5, so the result is
			// 4.
			for(int i = 0; i < countSubM; i++) {
				if(i < subCount) {
					ArrayList listi = metricCache[i] as ArrayList;

					if(listi == null || listi.Count == 0)
						continue;

					for(int j = i + 1; j < countM; j++) {
						if(j <= subCount) {
							ArrayList listj = metricCache[j] as ArrayList;
							if(listj == null)
								continue;
							if(HasCommonElement(listi, listj)) {
								withoutDefault++;
							} else {
								withDefault++;
							}
						} else {
							// The countM - j methods from j onward have no cache entry, so they
							// are counted as sharing nothing with method i.
							withDefault += (countM - j);
							break;
						}
					}
				} else {
					withDefault += (countSubM - i);
				}
			}
			int result = withDefault - withoutDefault;
			if(result < 0)
				return 0;
			return result;
		}
		/// <summary>
		/// Checks whether two lists of boxed int indices intersect, by comparing every pair of
		/// entries.
		/// </summary>
		private static bool HasCommonElement(ArrayList fList, ArrayList sList) {
			if(fList == null || fList.Count == 0 || sList == null || sList.Count == 0)
				return false;
			int fCount = fList.Count;
			int sCount = sList.Count;
			for(int i = 0; i < fCount; i++) {
				int fIndex = (int)fList[i];
				for(int j = 0; j < sCount; j++) {
					int sIndex = (int)sList[j];
					if(fIndex == sIndex) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Compares names only, so any reference whose name equals the member's name counts,
		/// whatever it resolves to. A null or empty first name never matches.
		/// </summary>
		private static bool IsSimilarElements(LanguageElement fElement, LanguageElement sElement) {
			if(fElement == null || sElement == null)
				return false;
			string firstName = fElement.Name;
			if(firstName == null || firstName == string.Empty)
				return false;
			string secondName = sElement.Name;
			if(firstName == secondName)
				return true;
			return false;
		}
	}
}
