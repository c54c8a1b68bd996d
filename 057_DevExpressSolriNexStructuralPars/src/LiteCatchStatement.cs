/*
 * Models a catch block with an optional exception variable, an optional condition and a body of
 * statements kept in a lazily created collection. The two single slots are typed as plain
 * LiteElement rather than expression, and each setter makes this catch the parent of its value.
 * Accept, GetAllChildren, WriteData and ReadData all handle the parts in one order: variable,
 * condition, body. Clone starts from an empty instance, copies the base data, then clones each
 * non-null part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteCatchStatement : LiteConditionalStatement, ICatchStatement {
		LiteElement _ExceptionVariable;
		LiteElement _Condition;
		IElementCollection _ChildrenList;

		public LiteCatchStatement() : base() { }
		/// <summary>
		/// Only the exception variable is set; the condition and the body start null.
		/// </summary>
		public LiteCatchStatement(LiteElement exceptionVariable) {
			SetExceptionVariable(exceptionVariable);
		}

		protected override void Accept(IElementVisitor visitor) {
			if (_ExceptionVariable != null)
				visitor.Visit(_ExceptionVariable);
			if (_Condition != null)
				visitor.Visit(_Condition);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren() {
			if (_ExceptionVariable != null)
				yield return _ExceptionVariable;
			if (_Condition != null)
				yield return _Condition;
			if (_ChildrenList != null) {
				foreach (IElement iElement in _ChildrenList)
					yield return iElement;
			}
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteCatchStatement))
				return;
			// Each single child is cloned through its own Clone and then re-parented by its
			// setter. No cast is needed, because both fields are typed LiteElement.
			LiteCatchStatement literalSource = (LiteCatchStatement)source;
			if (literalSource._ExceptionVariable != null)
				SetExceptionVariable(literalSource._ExceptionVariable.Clone(options));
			if (literalSource._Condition != null)
				SetCondition(literalSource._Condition.Clone(options));
			// The body is deep-cloned as one collection.
			if (literalSource._ChildrenList != null) {
				_ChildrenList = literalSource._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}

		/// <summary>
		/// Null elements are ignored. Anything else goes into the body collection, which is
		/// allocated on the first add.
		/// </summary>
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}

		/// <summary>
		/// Compares references against the variable, the condition and then the body. Both slots
		/// accept any LiteElement, so the replacement is stored as given.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_ExceptionVariable == oldElement)
				SetExceptionVariable(newElement);
			if (_Condition == oldElement)
				SetCondition(newElement);
			else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}

		/// <summary>
		/// Null clears the slot without touching the parent of the element held before.
		/// </summary>
		public void SetExceptionVariable(LiteElement variable) {
			this._ExceptionVariable = variable;
			if (_ExceptionVariable != null)
				_ExceptionVariable.SetParent(this);
		}

		public void SetCondition(LiteElement condition) {
			this._Condition = condition;
			if (_Condition != null)
				_Condition.SetParent(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCatchStatement result = new LiteCatchStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// Reads the variable, the condition and the body in the order WriteData writes them, after
		/// the base data.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetExceptionVariable(LiteElement.Read(reader));
			SetCondition(LiteElement.Read(reader));
			ReadElements(ref _ChildrenList, reader);
		}

		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _ExceptionVariable);
			Write(writer, _Condition);
			Write(writer, _ChildrenList);
		}

		/// <summary>
		/// Allocates on first use, so only AddChild goes through it; readers use CodeChildren.
		/// </summary>
		IElementCollection ChildrenList {
			get {
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}

		public IElement ExceptionVariable { get { return _ExceptionVariable; } }

		public IElement Condition { get { return _Condition; } }

		/// <summary>
		/// Never null: returns the shared empty collection when no body statement has been added.
		/// </summary>
		public override IElementCollection CodeChildren {
			get {
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Catch; } }

		public override int ImageIndex { get { return 23; } }
	}
}
