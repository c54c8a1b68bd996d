/*
 * Represents a whole query as a list of clause children plus a separate translation expression.
 * The list is created only when a child is added or read; until then CodeChildren hands out a
 * shared empty collection. SetTranslation makes the translation's parent point here, but visiting
 * and child enumeration cover only the clause list. Unlike the clause elements here, Resolve
 * passes this query to the resolver.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser{
	[Serializable]
	class LiteQueryExpression : LiteQueryExpressionBase, IQueryExpression{
		#region Fields

		private IElementCollection _ChildrenList;
		private LiteExpression _Translation;

		#endregion
		public LiteQueryExpression(){
		}
		/// <summary>
		/// Stores the translation and makes this query its parent unless it is null.
		/// </summary>
		protected void SetTranslation(LiteExpression expression)
		{
			_Translation = expression;
			if (_Translation == null)
				return;
			_Translation.SetParent(this);
		}

		protected override void Accept(IElementVisitor visitor) {
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList,visitor);
		}

		 protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ChildrenList != null)
				foreach(IElement child in _ChildrenList)
					yield return child;
			
		}

				protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source,options);
			if (!(source is LiteQueryExpressionBase))
				return;
			LiteQueryExpression theQueryExpression = (LiteQueryExpression) source;
			// The clause list is deep-cloned and re-parented to the copy, and the translation is
			// cloned separately.
			if (theQueryExpression._ChildrenList != null) {
				_ChildrenList = theQueryExpression._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}			
			if (theQueryExpression._Translation != null)
				SetTranslation(theQueryExpression._Translation.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The clause list is checked first. If the old element is found there, it is replaced
			// in place and the translation is left untouched.
			if (LiteElementHelper.Contains(_ChildrenList, oldElement)){
				LiteElementHelper.Replace(_ChildrenList,oldElement,newElement);
				return;
			}
			if (_Translation == oldElement)
				SetTranslation(newElement as LiteExpression);
		}

		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			// Goes through the lazily creating ChildrenList property, so the first added child
			// allocates the list.
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return resolver.Resolve(this);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteQueryExpression result = new LiteQueryExpression();
			result.CloneDataFrom(this,options);
			return result;
		}
		public override string ToString() {
			return "QueryExpression";
		}
		#region Serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The translation is read before the children, matching WriteData; changing the order
			// on either side alone breaks reading of written data.
			SetTranslation((LiteExpression)LiteExpression.Read(reader));
			ReadElements<IElementCollection>(ref _ChildrenList,reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer,_Translation);
			LiteElement.Write(writer,_ChildrenList);
		}
		#endregion
		private IElementCollection ChildrenList{
			get{
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		public override IElementCollection CodeChildren {
			get{
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.QueryExpression;}
		}
		public override int ImageIndex {
			get { return 18;}
		}
		#region IQueryExpression Members
		public IExpression Translation {
			get { return _Translation; }
			set { SetTranslation(value as LiteExpression); }
		}
		#endregion
	}
}
