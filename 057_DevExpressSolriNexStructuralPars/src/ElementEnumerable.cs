using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The elements below a scope that pass a test (a type, an element type or a filter), parents
	/// before their children and detail nodes before nodes. Recursive walks the whole subtree
	/// (below an element the filter skips the children of, nothing is visited); otherwise only
	/// the scope's own nodes and detail nodes.
	/// </summary>
	public class ElementEnumerable : IEnumerable
	{
		readonly LanguageElement _Scope;
		readonly IElementFilter _Filter;
		readonly bool _Recursive;

		public ElementEnumerable(LanguageElement scope, IElementFilter filter, bool recursive)
		{
			_Scope = scope;
			_Filter = filter;
			_Recursive = recursive;
		}
		public ElementEnumerable(LanguageElement scope, bool recursive)
			: this(scope, (IElementFilter)null, recursive)
		{
		}
		public ElementEnumerable(LanguageElement scope, Type type, bool recursive)
			: this(scope, new TypesFilter(new Type[] { type }), recursive)
		{
		}
		public ElementEnumerable(LanguageElement scope, Type[] types, bool recursive)
			: this(scope, new TypesFilter(types), recursive)
		{
		}
		/// <summary>
		/// The scope's own nodes of the type.
		/// </summary>
		public ElementEnumerable(LanguageElement scope, Type type)
			: this(scope, type, false)
		{
		}
		public ElementEnumerable(LanguageElement scope, LanguageElementType elementType, bool recursive)
			: this(scope, new ElementTypeFilter(elementType), recursive)
		{
		}

		public IEnumerator GetEnumerator()
		{
			return GetElements().GetEnumerator();
		}
		IEnumerable<LanguageElement> GetElements()
		{
			if (_Scope == null)
				yield break;
			Stack<LanguageElement> pending = new Stack<LanguageElement>();
			PushChildren(pending, _Scope);
			while (pending.Count > 0)
			{
				LanguageElement element = pending.Pop();
				if (_Filter == null || _Filter.Apply(element))
					yield return element;
				if (_Recursive && (_Filter == null || !_Filter.SkipChildren(element)))
					PushChildren(pending, element);
			}
		}
		static void PushChildren(Stack<LanguageElement> pending, LanguageElement element)
		{
			for (int i = element.NodeCount - 1; i >= 0; i--)
				if (element.Nodes[i] is LanguageElement)
					pending.Push((LanguageElement)element.Nodes[i]);
			for (int i = element.DetailNodeCount - 1; i >= 0; i--)
				if (element.DetailNodes[i] is LanguageElement)
					pending.Push((LanguageElement)element.DetailNodes[i]);
		}

		class TypesFilter : ElementFilterBase
		{
			readonly Type[] _Types;

			public TypesFilter(Type[] types)
			{
				_Types = types;
			}
			public override bool Apply(IElement element)
			{
				for (int i = 0; i < _Types.Length; i++)
					if (_Types[i] != null && _Types[i].IsInstanceOfType(element))
						return true;
				return false;
			}
		}

		class ElementTypeFilter : ElementFilterBase
		{
			readonly LanguageElementType _ElementType;

			public ElementTypeFilter(LanguageElementType elementType)
			{
				_ElementType = elementType;
			}
			public override bool Apply(IElement element)
			{
				return element.ElementType == _ElementType;
			}
		}
	}
}
