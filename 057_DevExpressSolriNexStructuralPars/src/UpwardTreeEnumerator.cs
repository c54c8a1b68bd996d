/*
 * Enumerates elements upward from a start element. The start comes first, then each previous
 * sibling in turn, then the parent once no previous sibling remains, continuing the same way from
 * there. An optional filter skips rejected elements, and a table of visited elements ends the walk
 * if any element is reached twice.
 */
using System.Collections;
namespace DevExpress.SolriNex.StructuralParser {
	public class UpwardTreeEnumerator : IEnumerator {
		bool _InStart;
		IElement _Start,
			_Current;
		IElementFilter _Filter;
		Hashtable _IteratedNodes;
		public UpwardTreeEnumerator(IElement start): this(start, null) {
		}
		public UpwardTreeEnumerator(IElement start, IElementFilter filter) {
			_Start = start;
			_Current = start;
			_Filter = filter;
			_InStart = true;
		}
		/// <summary>
		/// Records each element on its first visit; a repeat visit returns true, which ends
		/// MoveNext.
		/// </summary>
		bool IsCycle(IElement node){
			if (node == null)
				return false;
			if (_IteratedNodes == null)
				_IteratedNodes = new Hashtable();
			if (_IteratedNodes.ContainsKey(node))
				return true;
			_IteratedNodes.Add(node, null);
			return false;
		}
		/// <summary>
		/// Without a filter, every element is yielded.
		/// </summary>
		bool IsFiltered(IElement current){
			if (_Filter == null)
				return true;
			return _Filter.Apply(current);
		}
		bool MoveNextInternal(){
			if(_Current == null)
				return false;
			if(_InStart){
				_InStart = false;
				return !IsCycle(_Current);
			}
			IElement next = _Current.PreviousSibling;
			if(next == null)
				next = _Current.Parent;
			_Current = next;
			return (_Current != null) && !IsCycle(_Current);
		}
		public IElement Current { get { return _Current; } }
		/// <summary>
		/// Afterwards, MoveNext returns false because the current element is null.
		/// </summary>
		public void Dispose() {
			_Start = null;
			_Current = null;
			_Filter = null;
			_InStart = false;
			_IteratedNodes = null;
		}
		object IEnumerator.Current { get { return Current; } }
		public bool MoveNext(){
			if (!MoveNextInternal()) 
				return false;
			while (!IsFiltered(_Current)) {
				if (!MoveNextInternal())
					return false;
			}
			return true;
		}
		public void Reset() {
			_Current = _Start;
			_InStart = true;
		}
	}
}
