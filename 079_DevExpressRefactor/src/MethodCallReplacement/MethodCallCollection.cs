using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.Refactor.MethodCallReplacement {
	/// <summary>
	/// The calls of a method found in a scope, each with the calls nested in its arguments, and
	/// what the calls need to know of the method: its parameter names and its return type.
	/// </summary>
	public class MethodCallCollection : CollectionBase {
		private Method _Method;
		private StringCollection _ParamNames = new StringCollection();
		private Expression _DefaultValueExpression;

		private MethodCallCollection(Method method) {
			_Method = method;
			foreach (LanguageElement parameter in method.Parameters)
				_ParamNames.Add(parameter.Name);
			if (method.MemberTypeReference != null)
				_DefaultValueExpression = DefaultValueGenerator.GetDefaultInitializerForType(method.MemberTypeReference);
			else if (!string.IsNullOrEmpty(method.MemberType))
				_DefaultValueExpression = DefaultValueGenerator.GetDefaultInitializerForType(method, method.MemberType);
		}

		/// <summary>
		/// Orders calls by file and place.
		/// </summary>
		private class PlaceComparer : IComparer {
			public int Compare(object x, object y) {
				LanguageElement first = (LanguageElement)x;
				LanguageElement second = (LanguageElement)y;
				int result = string.Compare(first.FileNode == null ? null : first.FileNode.Name,
					second.FileNode == null ? null : second.FileNode.Name, StringComparison.OrdinalIgnoreCase);
				if (result != 0)
					return result;
				if (first.Range.Start != second.Range.Start)
					return first.Range.Start < second.Range.Start ? -1 : 1;
				// Of two calls that start together (a.Foo().Bar()), the outer one comes first.
				return first.Range.End > second.Range.End ? -1 : (first.Range.End < second.Range.End ? 1 : 0);
			}
		}
		/// <summary>
		/// The description of a call: a child of the description of the nearest found call that
		/// holds it, or a new root.
		/// </summary>
		private MethodCallDescription GetDescription(LanguageElement call, Hashtable descriptions, ArrayList roots) {
			MethodCallDescription description = descriptions[call] as MethodCallDescription;
			if (description != null)
				return description;
			LanguageElement holder = call.Parent;
			while (holder != null && !descriptions.ContainsKey(holder))
				holder = holder.Parent;
			if (holder != null)
				description = GetDescription(holder, descriptions, roots).AddDescription(call);
			else {
				description = new MethodCallDescription(this, null, call);
				roots.Add(description);
			}
			descriptions[call] = description;
			return description;
		}

		/// <summary>
		/// Finds the calls of method in scope (a file, project or solution) with searcher, the
		/// calls of a method or the object creations of a constructor.
		/// </summary>
		public static MethodCallCollection CreateInstanceFromScope(LanguageElement scope, Method method, MemberWithParametersSearcher searcher) {
			MethodCallCollection collection = new MethodCallCollection(method);
			if (scope == null || searcher == null)
				return collection;
			IElementCollection found = searcher.Search(scope, method);
			ArrayList calls = new ArrayList();
			Hashtable descriptions = new Hashtable();
			foreach (IElement element in found) {
				// The searcher finds the calls in the solution's model: each is taken as the parsed call it stands for.
				LanguageElement call = element as LanguageElement ?? LanguageElementRestorer.ConvertToLanguageElement(element);
				if (call != null && !descriptions.ContainsKey(call)) {
					calls.Add(call);
					descriptions[call] = null;
				}
			}
			calls.Sort(new PlaceComparer());
			ArrayList roots = new ArrayList();
			foreach (LanguageElement call in calls)
				collection.GetDescription(call, descriptions, roots);
			Method lastMethod = null;
			foreach (MethodCallDescription root in roots) {
				Method callingMethod = root.Element.GetParentMethod();
				root.StartsInNewMethod = callingMethod != lastMethod;
				lastMethod = callingMethod;
				MethodCallRange range = root.ToMethodCallRange(null);
				if (range != null)
					collection.InnerList.Add(range);
			}
			return collection;
		}

		public int Find(MethodCallRange call) {
			return InnerList.IndexOf(call);
		}
		public void RemoveCalls(ArrayList calls) {
			if (calls == null)
				return;
			foreach (MethodCallRange call in calls)
				InnerList.Remove(call);
		}
		/// <summary>
		/// Whether the new signature differs from the method's: another name, a parameter that
		/// becomes the return value, the return value that becomes a parameter (-1 in the order),
		/// or parameters in another order.
		/// </summary>
		public bool GetChangeNecessity(string newMethodName, int newReturnParamNumber, ArrayList paramsOrder) {
			if (!string.IsNullOrEmpty(newMethodName) && newMethodName != _Method.Name)
				return true;
			if (newReturnParamNumber > -1)
				return true;
			if (paramsOrder == null)
				return false;
			if (paramsOrder.Count != _ParamNames.Count)
				return true;
			for (int i = 0; i < paramsOrder.Count; i++)
				if ((int)paramsOrder[i] != i)
					return true;
			return false;
		}

		public MethodCallRange this[int index] {
			get { return (MethodCallRange)InnerList[index]; }
		}
		/// <summary>
		/// The names of the method's parameters, in order.
		/// </summary>
		public StringCollection ParamNames {
			get { return _ParamNames; }
		}
		public string MemberType {
			get { return _Method.MemberType; }
		}
		public TypeReferenceExpression MemberTypeReference {
			get { return _Method.MemberTypeReference; }
		}
		/// <summary>
		/// The default value of the method's return type.
		/// </summary>
		public Expression DefaultValueExpression {
			get { return _DefaultValueExpression; }
		}
		public bool HasGenericType {
			get { return _Method.IsGeneric; }
		}
		public bool IsExtensionMethod {
			get { return _Method.IsExtensionMethod(); }
		}
	}
}
