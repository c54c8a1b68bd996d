/*
 * Walks a tree depth first, using an explicit stack of pending elements instead of recursion.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Walks the tree at an element: the element itself, then its subtree, parents before their
	/// children and detail nodes before nodes.
	/// </summary>
	public class SourceTreeEnumerator : IEnumerator
	{
		readonly LanguageElement _Root;
		readonly Stack<LanguageElement> _Pending = new Stack<LanguageElement>();
		LanguageElement _Current;

		public SourceTreeEnumerator(LanguageElement root)
		{
			_Root = root;
			Reset();
		}
		public bool MoveNext()
		{
			if (_Pending.Count == 0)
			{
				_Current = null;
				return false;
			}
			_Current = _Pending.Pop();
			// Children are pushed last to first, nodes before detail nodes, so detail nodes pop
			// first, in order, then nodes. Example: with details d1, d2 and nodes n1, n2, the
			// visit order is d1 with its subtree, d2, n1, n2. Entries that are not LanguageElement
			// are skipped.
			for (int i = _Current.NodeCount - 1; i >= 0; i--)
				if (_Current.Nodes[i] is LanguageElement)
					_Pending.Push((LanguageElement)_Current.Nodes[i]);
			for (int i = _Current.DetailNodeCount - 1; i >= 0; i--)
				if (_Current.DetailNodes[i] is LanguageElement)
					_Pending.Push((LanguageElement)_Current.DetailNodes[i]);
			return true;
		}
		public void Reset()
		{
			_Pending.Clear();
			_Current = null;
			// A null root leaves the stack empty, so the walk yields nothing.
			if (_Root != null)
				_Pending.Push(_Root);
		}
		public object Current
		{
			get
			{
				// Throws before the first MoveNext and after the walk has ended.
				if (_Current == null)
					throw new InvalidOperationException("The enumerator is not on an element.");
				return _Current;
			}
		}
	}
}
