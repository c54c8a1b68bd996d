using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What differs between an element of an old tree and its pair in the new one. The comparer
	/// reports a new, a deleted and a changed body under the first names; the source tree monitor
	/// reads them as an addition, a removal and a body change.
	/// </summary>
	public enum CodeDifferenceType {
		None,
		ElementType,
		Name,
		SignatureChanged,
		MemberContent,
		NewElement,
		DeletedElement,
		ElementsChange,
		ElementLocationChange,
		Addition = NewElement,
		Removal = DeletedElement,
		BodyChange = MemberContent
	}

	/// <summary>
	/// One difference: its kind, the element it is about (the new one for an addition, the old
	/// one otherwise) and, for a changed body, the new element.
	/// </summary>
	public class CodeDifference {
		readonly CodeDifferenceType _Difference;
		readonly IElement _Element;
		readonly IElement _NewElement;

		public CodeDifference(CodeDifferenceType difference)
			: this(difference, null, null) {
		}
		public CodeDifference(CodeDifferenceType difference, IElement element)
			: this(difference, element, null) {
		}
		public CodeDifference(CodeDifferenceType difference, IElement element, IElement newElement) {
			_Difference = difference;
			_Element = element;
			_NewElement = newElement;
		}
		public CodeDifferenceType Difference {
			get { return _Difference; }
		}
		public IElement Element {
			get { return _Element; }
		}
		public IElement NewElement {
			get { return _NewElement; }
		}
		public override string ToString() {
			return String.Format("{0} {1}", _Difference, _Element == null ? String.Empty : _Element.Name);
		}
	}

	public class CodeDifferenceCollection : CollectionBase {
		public void Add(CodeDifference difference) {
			List.Add(difference);
		}
		public void AddRange(CodeDifferenceCollection differences) {
			if (differences == null)
				return;
			foreach (CodeDifference difference in differences)
				List.Add(difference);
		}
		public CodeDifference this[int index] {
			get { return (CodeDifference)List[index]; }
		}
	}
}
