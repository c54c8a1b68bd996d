/*
 * Compact lock statement node that holds the locked expression and a body list, both parented to
 * this statement. Visiting, enumerating, replacing, cloning and the binary read and write all take
 * the expression before the body, so WriteData and ReadData must keep that same order. Added
 * children go into the body, which is created on first use; until then CodeChildren gives an empty
 * collection from EmptyLiteElements.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// lock (SyncLock): the object it locks and the statements it guards.
	/// </summary>
	[Serializable]
	internal class LiteLockStatement : LiteStatement, ILockStatement
	{
		#region Internal Members
		private LiteExpression _Expression;
		/// <summary>
		/// Body elements; null until the first AddChild, clone or read that fills it, so every
		/// reader checks for null.
		/// </summary>
		private IElementCollection _ChildrenList;
		#endregion
		#region .ctor
		public LiteLockStatement()
		{
		}
		public LiteLockStatement(LiteExpression expression)
		{
			SetExpression(expression);
		}
		#endregion

		/// <summary>
		/// Visits the locked object before the body, matching the order of GetAllChildren.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_ChildrenList != null)
				 LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
			if (_ChildrenList != null)
				foreach (IElement element in _ChildrenList)
					yield return element;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteLockStatement))
				return;
			LiteLockStatement statement = (LiteLockStatement) source;
			if (statement._Expression != null)
				SetExpression(statement._Expression.Clone(options) as LiteExpression);
			if (statement._ChildrenList != null)
			{
				// The copied body is reparented to this statement, so its elements do not point
				// back at the source's statement.
				_ChildrenList = statement._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;
			// The ChildrenList property creates the body list if needed, so adding never meets a
			// null list.
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// The locked object is checked first, then the body.
			if (_Expression == oldElement)
			{
				// A replacement that is not a LiteExpression becomes null here and clears the
				// locked object.
				SetExpression(newElement as LiteExpression);
				return;
			}
			// An element found in neither place leaves the statement unchanged.
			if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		public void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			// Null clears the locked object; only a real expression gets this statement as its
			// parent.
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}

		#region ISerializableElement Members
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteLockStatement statement = new LiteLockStatement();
			statement.CloneDataFrom(this, options);
			return statement;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Same order as WriteData: base, locked object, then body elements.
			SetExpression((LiteExpression) LiteElement.Read(reader));
			ReadElements(ref _ChildrenList, reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// Written right after the base data and before the body, the order ReadData reads
			// back.
			LiteElement.Write(writer, _Expression);
			LiteElement.Write(writer, _ChildrenList);
		}
		#endregion
		#region ILiteElement Members
		private IElementCollection ChildrenList
		{
			get
			{
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		public override IElementCollection CodeChildren
		{
			get
			{
				// Answers with an empty collection without creating the list, unlike ChildrenList.
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		#endregion
		#region ILockStatement Members
		public IExpression Expression
		{
			get
			{
				return _Expression;
			}
		}
		#endregion
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.Lock;
			}
		}

		public override int ImageIndex
		{
			get
			{
				return 58;
			}
		}
	}
}
