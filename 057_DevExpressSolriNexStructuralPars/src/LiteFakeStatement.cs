/*
 * Defines a statement element that only serves as a container of child elements. It also defines
 * an unchecked-statement variant that reuses that storage and changes only its element type and
 * image index. Children are added through AddChild into a lazily created list. Visiting,
 * enumeration, replacement, deep cloning and binary read/write all use that list.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteFakeStatement : LiteStatement {
		private IElementCollection _ChildList;

		public LiteFakeStatement() : base() { }

		#region Overrides
		protected override void Accept(IElementVisitor visitor) {
			if(_ChildList != null) LiteModelUtils.VisitNodeList(_ChildList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren() {
			if(_ChildList != null) foreach(IElement item in _ChildList) yield return item;
		}

		/// <summary>
		/// The child list is deep-cloned and re-parented to the copy. A source that is not a
		/// LiteFakeStatement contributes only base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null) return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteFakeStatement)) return;
			LiteFakeStatement typedSource = (LiteFakeStatement)source;
			if(typedSource._ChildList != null) {
				_ChildList = typedSource._ChildList.DeepClone(options);
				SetParent(_ChildList);
			}
		}

		/// <summary>
		/// A call whose oldElement is not among the children leaves the list unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(_ChildList, oldElement))
				LiteElementHelper.Replace(_ChildList, oldElement, newElement);
		}
		public override void AddChild(LiteElement element) {
			if(element == null) return;
			LiteElementHelper.AddElement(this, ChildList, element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteFakeStatement result = new LiteFakeStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Reads the children after the base data, matching the order WriteData writes them.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements<IElementCollection>(ref _ChildList, reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _ChildList);
		}
		#endregion

		#region Properties
		private IElementCollection ChildList {
			get {
				if(_ChildList == null) _ChildList = new IElementCollection();
				return _ChildList;
			}
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
		public override int ImageIndex  { get { return 86; } }
		#endregion
	}

	/// <summary>
	/// Inherits child handling, visiting and serialization from LiteFakeStatement without change.
	/// </summary>
	[Serializable]
	class LiteUncheckedStatement : LiteFakeStatement, IUncheckedStatement {
		#region Overrides
		public override LanguageElementType ElementType { get { return LanguageElementType.Unchecked; } }
		public override int ImageIndex  { get { return 0; } }
		#endregion
	}
}
