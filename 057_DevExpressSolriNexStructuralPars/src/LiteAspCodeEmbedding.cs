/*
 * Keeps the code elements of an embedded code block in a list that stays null until the first
 * child is added. Visiting, enumeration and CodeChildren all treat a null list as empty. Cloning
 * and binary reading and writing handle the base data first and the list second.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Collections.Generic;
	/// <summary>
	/// Code embedded in an ASP.NET page (&lt;% ... %&gt;) in compact form: the elements of the
	/// code it holds.
	/// </summary>
	[Serializable]
	internal class LiteAspCodeEmbedding : LiteXmlNode, IAspCodeEmbedding {
		/// <summary>
		/// Stays null until AddChild runs; until then, CodeChildren returns the shared empty
		/// collection.
		/// </summary>
		IElementCollection _ChildrenList;

		protected override void Accept(IElementVisitor visitor) {
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_ChildrenList != null)
				foreach (IElement element in _ChildrenList)
					yield return element;
		}
		public override void AddChild(LiteElement element) {
			// A null child is ignored rather than stored.
			if (element == null)
				return;
			if (_ChildrenList == null)
				_ChildrenList = new IElementCollection();
			LiteElementHelper.AddElement(this, _ChildrenList, element);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Nothing changes when the old element is not in the list.
			if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			base.CloneDataFrom(source, options);
			LiteAspCodeEmbedding embedding = source as LiteAspCodeEmbedding;
			if (embedding == null || embedding._ChildrenList == null)
				return;
			_ChildrenList = embedding._ChildrenList.DeepClone(options);
			// Reparents the copied children so they point at the clone, not at the source.
			SetParent(_ChildrenList);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteAspCodeEmbedding clone = new LiteAspCodeEmbedding();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// Written after the base data. ReadData reads in the same order, so the two methods
			// must change together.
			Write(writer, _ChildrenList);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements(ref _ChildrenList, reader);
		}
		public override IElementCollection CodeChildren {
			get { return _ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.AspCodeEmbedding; }
		}
		public override int ImageIndex {
			get { return 58; }
		}
	}
}
