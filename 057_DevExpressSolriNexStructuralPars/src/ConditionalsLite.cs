/*
 * Represents if, else-if and else statements as lightweight tree nodes that own their body
 * statements, with the if node also owning a condition expression. Each node creates its body list
 * only on the first AddChild, so visiting, enumeration, cloning and replacement check for null,
 * and CodeChildren falls back to a shared empty collection. Cloning builds a fresh instance and
 * fills it through CloneDataFrom, which deep-clones the list and passes it to SetParent on the
 * copy. An if finds its else or else-if by looking at its next sibling rather than holding a
 * reference, and the else-if reuses the if's storage and binary layout unchanged.
 */
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[System.Serializable]
	internal class LiteElseStatement : LiteConditionalStatement, IElseStatement
	{
		/// <summary>
		/// Body statements of the else. This stays null until something is added, read from a
		/// stream or copied in by cloning.
		/// </summary>
		IElementCollection _ChildrenList;

		public LiteElseStatement()
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}

		/// <summary>
		/// This is an iterator, so the list is read when the caller enumerates, not when the method
		/// is called.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ChildrenList != null)
							foreach (IElement element in _ChildrenList)
					yield return element;
		}

		/// <summary>
		/// Base data is copied before the type check, so a source of another type still gives its
		/// base data but nothing else-specific.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);

			if (!(source is LiteElseStatement))
				return;

			LiteElseStatement liteSource = (LiteElseStatement)source;
			if (liteSource._ChildrenList != null)
			{
				_ChildrenList = liteSource._ChildrenList.DeepClone(options);
				// The cloned list is handed to SetParent on this copy, so its elements belong to
				// the new node rather than to the source.
				SetParent(_ChildrenList);
			}
		}
		/// <summary>
		/// Goes through the ChildrenList property rather than the field, so the list is created on
		/// the first add. A null element is ignored and no list is created.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;

			LiteElementHelper.AddElement(this, ChildrenList, element);
		}

		/// <summary>
		/// Replacement happens only when oldElement is found in the body; otherwise the call
		/// changes nothing.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteElseStatement result = new LiteElseStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Reads base data and then the body list. This must stay in the same order as WriteData or
		/// the stream is misread.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _ChildrenList, reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _ChildrenList);
		}
		/// <summary>
		/// Only the adding path creates the list, so an else that was never given children does not
		/// allocate one.
		/// </summary>
		private IElementCollection ChildrenList
		{
			get
			{
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		#region IElseStatement Members
		/// <summary>
		/// Returns the shared empty collection instead of null, so callers can enumerate without a
		/// null check.
		/// </summary>
		public override IElementCollection CodeChildren
		{
			get
			{
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				else
					return _ChildrenList;
			}
		}

		#endregion

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.Else;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 14;
			}
		}
	}
	[System.Serializable]
	internal class LiteIfStatement : LiteConditionalStatement, IIfStatement
	{
		/// <summary>
		/// Condition expression. It is set only through SetCondition so that it gets this node as
		/// its parent.
		/// </summary>
		LiteExpression _Condition;
		IElementCollection _ChildrenList;
    public LiteIfStatement()
		{
		}
    public LiteIfStatement(LiteExpression condition)
		{
      SetCondition(condition);
		}

		/// <summary>
		/// Visits the condition before the body, in the same order that GetAllChildren yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Condition != null)
				visitor.Visit(_Condition);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Condition != null)
				yield return _Condition;
			if (_ChildrenList != null)
							foreach (IElement element in _ChildrenList)
					yield return element;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);

			if (!(source is LiteIfStatement))
				return;

			LiteIfStatement liteSource = (LiteIfStatement)source;
			if (liteSource._Condition != null)
				SetCondition(liteSource._Condition.Clone(options) as LiteExpression);
			if (liteSource._ChildrenList != null)
			{
				_ChildrenList = liteSource._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
    public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;

			LiteElementHelper.AddElement(this, ChildrenList, element);
		}

		/// <summary>
		/// The condition is compared by reference and checked before the body. A newElement that is
		/// not a LiteExpression leaves the condition null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Condition == oldElement)
				SetCondition(newElement as LiteExpression);
			else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		/// <summary>
		/// A null condition is stored without any parent update, which clears the condition.
		/// </summary>
		public void SetCondition(LiteExpression condition)
		{
			_Condition = condition;
			if (_Condition != null)
				_Condition.SetParent(this);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteIfStatement result = new LiteIfStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The layout is base data, then the condition, then the body, matching WriteData. A
		/// non-expression element in the condition slot makes the cast throw.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetCondition((LiteExpression)Read(reader));
			ReadElements(ref _ChildrenList, reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Condition);
			Write(writer, _ChildrenList);
		}
		private IElementCollection ChildrenList
		{
			get
			{
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		#region IIfStatement Members
		public IExpression Condition
		{
			get
			{
				return _Condition;
			}
		}

		/// <summary>
		/// An else or else-if placed directly after this node among its siblings is taken as its
		/// else branch, and anything else gives null. Because the else-if inherits this, a chain is
		/// followed one sibling at a time. For if, else-if, else, the if returns the else-if and
		/// the else-if returns the else.
		/// </summary>
		public IStatement ElseStatement
		{
			get 
      {
        IElement nextSibling = NextSibling;
        if (nextSibling is IElseStatement)
          return (IElseStatement)nextSibling;
        if(nextSibling is IElseIfStatement)
          return (IElseIfStatement)nextSibling;
        return null;
      }
		}
		/// <summary>
		/// This is recomputed from NextSibling on each call, so it follows later changes to the
		/// sibling order.
		/// </summary>
		public bool HasElseStatement
		{
			get
			{
        return ElseStatement != null;
			}
		}
		public override IElementCollection CodeChildren
		{
			get
			{
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				else
					return _ChildrenList;
			}
		}

		#endregion
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.If;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 25;
			}
		}
	}
	/// <summary>
	/// Else-if that inherits the if's condition, body, visiting, cloning and serialization. It
	/// differs only in ElementType and in Clone, which creates an else-if so copies keep their
	/// type.
	/// </summary>
	[System.Serializable]
  internal class LiteElseIfStatement : LiteIfStatement, IElseIfStatement
	{
		public LiteElseIfStatement() : base()
		{
		}
    public LiteElseIfStatement(LiteExpression condition) : base(condition)
		{
		}
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteElseIfStatement result = new LiteElseIfStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// Adds no fields, so an else-if is read and written exactly like an if.
    /// </summary>
    public override void ReadData(BinaryReader reader)
    {
      base.ReadData(reader);
    }
    public override void WriteData(BinaryWriter writer)
    {
      base.WriteData(writer);
    }
    public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.ElseIf;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 25;
			}
		}
	}
}
