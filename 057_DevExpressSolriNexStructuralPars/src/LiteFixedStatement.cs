/*
 * Holds two lazily created lists, the declared initializers and the body elements, and keeps them
 * in one order everywhere. Visiting, enumerating children, searching for a child to replace,
 * writing and reading all take the initializers first and the body second. Both lists stay null
 * until something is added, and the getters hand out empty collections in that case. Cloning
 * deep-copies each list and reparents it to the copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// fixed (int* p = ...): the pinned variables it declares and the statements that use them.
	/// </summary>
	[Serializable]
	internal class LiteFixedStatement : LiteStatement, IFixedStatement
	{
		LiteVariableDeclarationStatementCollection _Initializers;
		IElementCollection _ChildrenList;

		public LiteFixedStatement()
		{
		}
		/// <summary>
		/// A null initializer is ignored. The list is created on the first real one, and the
		/// element is passed to LiteElementHelper.AddElement together with this statement.
		/// </summary>
		public void AddInitializer(LiteVariableDeclarationStatement initializer)
		{
			if (initializer == null)
				return;
			if (_Initializers == null)
				_Initializers = new LiteVariableDeclarationStatementCollection();
			LiteElementHelper.AddElement(this, _Initializers, initializer);
		}
		public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;
			if (_ChildrenList == null)
				_ChildrenList = new IElementCollection();
			LiteElementHelper.AddElement(this, _ChildrenList, element);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Initializers != null)
				LiteModelUtils.VisitNodeList(_Initializers, visitor);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Initializers != null)
				foreach (IElement initializer in _Initializers)
					yield return initializer;
			if (_ChildrenList != null)
				foreach (IElement child in _ChildrenList)
					yield return child;
		}
		/// <summary>
		/// An element found among the initializers is replaced there and the body is not searched;
		/// an element found in neither list is left alone.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_Initializers, oldElement))
				LiteElementHelper.Replace(_Initializers, oldElement, newElement);
			else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteFixedStatement statement = source as LiteFixedStatement;
			if (statement == null)
				return;
			// Each list is deep-cloned and then given the clone as parent, so the copies point
			// back at the new statement rather than at the source.
			if (statement._Initializers != null)
			{
				_Initializers = statement._Initializers.DeepClone(options) as LiteVariableDeclarationStatementCollection;
				SetParent(_Initializers);
			}
			if (statement._ChildrenList != null)
			{
				_ChildrenList = statement._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFixedStatement result = new LiteFixedStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// After the statement data: the initializers, then the body.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Initializers);
			Write(writer, _ChildrenList);
		}
		/// <summary>
		/// Reads in the order WriteData writes; swapping the two calls would load body elements as
		/// initializers.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _Initializers, reader);
			ReadElements(ref _ChildrenList, reader);
		}
		public IVariableDeclarationStatementCollection Initializers
		{
			get
			{
				// Without initializers, a new empty collection is returned on every call and is
				// not stored in the statement.
				if (_Initializers == null)
					return new LiteVariableDeclarationStatementCollection();
				return _Initializers;
			}
		}
		public override IElementCollection CodeChildren
		{
			get
			{
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Fixed; }
		}
		public override int ImageIndex
		{
			get { return 58; }
		}
	}
}
