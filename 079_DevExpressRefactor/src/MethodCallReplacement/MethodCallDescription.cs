/*
 * Builds a tree of call descriptions, each wrapping one parsed language element with its parent
 * and children, and classifies the element by its runtime type. AddDescription grows the tree,
 * Find searches it depth-first, and ToMethodCallRange mirrors it into a MethodCallRange tree
 * sharing the same collection.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.General;
using System.Collections;

namespace DevExpress.Refactor.MethodCallReplacement {
	public class MethodCallDescription {
		private MethodCallCollection _Collection;
		private MethodCallDescription _Parent;
		private LanguageElement _Element;
		private ArrayList _Items;
		private bool _StartsInNewMethod;
		private CallObjectType _CallObjectType;

		public MethodCallDescription(MethodCallCollection collection, MethodCallDescription parent, LanguageElement element) {
			_Items = new ArrayList();
			_Collection = collection;
			_Parent = parent;
			_Element = element;
			_StartsInNewMethod = false;
			_CallObjectType = CallObjectType.MethodCall;
			if (element is MethodCallExpression)
				_CallObjectType = CallObjectType.MethodCallExpression;
			else if (element is ObjectCreationExpression)
				_CallObjectType = CallObjectType.ObjectCreationExpressions;
		}

		public MethodCallDescription AddDescription(LanguageElement element) {
			// A null element adds no child and yields null.
			if (element == null)
				return null;
			MethodCallDescription description = new MethodCallDescription(_Collection, this, element);
			_Items.Add(description);
			return description;
		}
		public MethodCallDescription Find(LanguageElement element) {
			// Compares references, so only the exact element instance matches; this node is
			// checked before its children, in order.
			if ((object)element == (object)_Element)
				return this;
			for (int i = 0; i < this.Count; i++) {
				MethodCallDescription description = this[i].Find(element);
				if (description != null)
					return description;
			}
			return null;
		}
		public MethodCallRange ToMethodCallRange(MethodCallRange parentRange) {
			MethodCallRange range = null;
			try {
				range = new MethodCallRange(_Collection, parentRange, _Element);
				range.StartsInNewMethod = _StartsInNewMethod;
				// Each child builds its range under this one and attaches itself, so the tree is
				// copied depth-first before this range joins its parent.
				for (int i = 0; i < Count; i++)
					this[i].ToMethodCallRange(range);
				if (parentRange != null && range != null)
					parentRange.MethodCallRanges.Add(range);
			} catch (Exception e) {
				// Errors yield null and are logged; since each child catches its own, a failing
				// child is just left out while its siblings stay.
				range = null;
				Log.SendError(string.Format("Exception occured during creation MethodCallRange {0}", e.Message));
			}
			return range;
		}

		public MethodCallDescription this[int index] {
			get {
				// Negative indexes yield null, but indexes at or past Count still throw from the
				// ArrayList.
				if (index < 0)
					return null;
				return (MethodCallDescription)_Items[index];
			}
			set {
				_Items[index] = value;
			}
		}
		public CallObjectType CallObjectType {
			get { return _CallObjectType; }
			set { _CallObjectType = value; }
		}
		public LanguageElement Element {
			get { return _Element; }
		}
		public MethodCallDescription Parent {
			get { return _Parent; }
		}
		public int Count {
			get { return _Items.Count; }
		}
		public bool StartsInNewMethod {
			get { return _StartsInNewMethod; }
			set { _StartsInNewMethod = value; }
		}
	}
}
