/*
 * Read-only IElementCollection: Add, Insert, Remove and the indexer setter all throw, while reads
 * go to the base collection.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class EmptyIElementCollection : IElementCollection {
		public override int Add(IElement element) {
			throw new Exception("Can not modify EmptyIElementCollection object.");
		}
		public override void Insert(int index, IElement element) {
			throw new Exception("Can not modify EmptyIElementCollection object.");
		}
		public override void Remove(IElement element) {
			throw new Exception("Can not modify EmptyIElementCollection object.");
		}
		/// <summary>
		/// Declared with new, not override, so the throwing setter applies only through an
		/// EmptyIElementCollection-typed reference.
		/// </summary>
		public new IElement this[int index] {
			get {
				return base[index];
			}
			set {
				throw new Exception("Can not modify EmptyIElementCollection object.");
			}
		}
	}
}
