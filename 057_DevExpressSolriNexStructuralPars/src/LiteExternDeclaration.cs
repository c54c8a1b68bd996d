/*
 * Represents an extern declaration as a partial element with a name, a brackets flag and a list of
 * child elements, on top of the file and range data kept by LitePartialElement. The list is null
 * until AddChild creates it through ChildrenList; until then, readers using CodeChildren get a
 * shared empty collection. Visiting, enumeration, replacement, cloning and binary read/write all
 * act on that same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteExternDeclaration : LitePartialElement, IExternDeclaration {
		private string _Name;
		private bool _HasBrackets;
		private IElementCollection _ChildrenList;

		public LiteExternDeclaration()
			: base() {
		}

		#region overrdies
		protected override void Accept(IElementVisitor visitor) {
			if(_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren() {
			if(_ChildrenList != null) foreach(IElement item in _ChildrenList) yield return item;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteExternDeclaration result = new LiteExternDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// Name and flag are plain copies. The child list is deep-cloned and re-parented, so the
		/// clone owns separate children.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null) return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteExternDeclaration)) return;
			LiteExternDeclaration typedSource = (LiteExternDeclaration)source;
			if(typedSource == null) return;
			this._Name = typedSource._Name;
			this._HasBrackets = typedSource._HasBrackets;
			if(typedSource._ChildrenList != null) {
				this._ChildrenList = typedSource._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}

		/// <summary>
		/// Only replaces when oldElement is in the list; otherwise nothing changes.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		/// <summary>
		/// A null element is ignored, so the list is not created for it.
		/// </summary>
		public override void AddChild(LiteElement element) {
			if(element == null) return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}

		/// <summary>
		/// Writes base data, then children, then the flag. ReadData reads in exactly this order, so
		/// any change must be made to both methods.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _ChildrenList);
			writer.Write(_HasBrackets);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements<IElementCollection>(ref _ChildrenList, reader);
			_HasBrackets = reader.ReadBoolean();
		}
		#endregion
		#region properties
		private IElementCollection ChildrenList {
			get {
				if(_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		public override IElementCollection CodeChildren {
			get {
				if(_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ExternDeclaration; } }
		public override int ImageIndex  { get { return 7; } }
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		public bool HasBrackets {
			get { return _HasBrackets; }
			set { _HasBrackets = value; }
		}
		#endregion
	}
}
