/*
 * Represents an array type reference as a node that owns a base type reference and an optional
 * list of bound expressions, and also stores a rank. Children are attached through SetBaseType or
 * the bounds list from the constructors, ReplaceChild, cloning and reading, and each attached
 * child gets this node as parent. Visiting and child enumeration report the base type first and
 * then each bound in list order. The bounds list is created only when bounds are added, cloned or
 * read, and ArrayBounds gives callers a shared empty collection instead of null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteArrayTypeReferenceExpression : LiteTypeReferenceExpression
	{
		/// <summary>
		/// Set only through SetBaseType, which ignores null, so once a base type is set it can be
		/// replaced but never cleared.
		/// </summary>
		private LiteTypeReferenceExpression _BaseType;
		/// <summary>
		/// Stays null until bounds are added, read or cloned; the ArrayBounds property hides that
		/// null from callers.
		/// </summary>
		private LiteExpressionCollection _ArrayBoundsList;
		private ushort _Rank;
		public LiteArrayTypeReferenceExpression()
			: base() { }
		public LiteArrayTypeReferenceExpression(LiteTypeReferenceExpression baseType, ushort rank)
			: base()
		{
			_Rank = rank;
			SetBaseType(baseType);
		}
		public LiteArrayTypeReferenceExpression(LiteTypeReferenceExpression baseType, ushort rank, LiteExpression[] bounds)
			: base()
		{
			_Rank = rank;
			// SetBounds returns early for a null or empty array, so a reference built with only a
			// rank allocates no list.
			SetBounds(bounds);
			SetBaseType(baseType);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Matches by reference. If newElement is not a LiteTypeReferenceExpression, the cast
			// yields null and SetBaseType keeps the old base type; a matching bound is swapped
			// inside the list.
			if (_BaseType == oldElement)
				SetBaseType(newElement as LiteTypeReferenceExpression);
			else if (LiteElementHelper.Contains(_ArrayBoundsList, oldElement))
				LiteElementHelper.Replace(_ArrayBoundsList, oldElement, newElement);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_BaseType != null)
				visitor.Visit(_BaseType);
			if (_ArrayBoundsList != null)
				LiteModelUtils.VisitNodeList(_ArrayBoundsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_BaseType != null)
				yield return _BaseType;
			if (_ArrayBoundsList != null)
				foreach(IElement element in _ArrayBoundsList)
					yield return element;
		}
		protected void SetBounds(LiteExpression[] bounds)
		{
			if (bounds == null || bounds.Length == 0)
				return;
			ArrayBoundsList.AddRange(bounds);
			// Each bound is reparented to this node after the whole array has been added to the
			// list.
			for (int i = 0; i < bounds.Length; i++)
				bounds[i].SetParent(this);
		}
		protected void SetBaseType(LiteTypeReferenceExpression baseType)
		{
			if (baseType == null)
				return;
			_BaseType = baseType;
			_BaseType.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteArrayTypeReferenceExpression))
				return;
			LiteArrayTypeReferenceExpression sourceExpression = (LiteArrayTypeReferenceExpression)source;
			_Rank = sourceExpression._Rank;
			// The base type is deep-cloned through its own Clone and reparented to this copy, so
			// the source and the copy share no base type node.
			if (sourceExpression._BaseType != null)
				SetBaseType(sourceExpression._BaseType.Clone(options) as LiteTypeReferenceExpression);
			if (sourceExpression._ArrayBoundsList != null)
			{
				_ArrayBoundsList = sourceExpression._ArrayBoundsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArrayBoundsList);
			}
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArrayTypeReferenceExpression result = new LiteArrayTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void AddTypeArgument(ITypeReferenceExpression argument)
		{
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The order must match ReadData: base data, base type, bounds, and then the rank as a
			// two-byte unsigned value.
			LiteElement.Write(writer, _BaseType);
			LiteElement.Write(writer, _ArrayBoundsList);
			writer.Write(_Rank);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Reads in the same order WriteData writes; a null base type from the stream leaves
			// _BaseType as it was, because SetBaseType ignores null.
			SetBaseType((LiteTypeReferenceExpression)LiteElement.Read(reader));
			ReadElements(ref _ArrayBoundsList, reader);
			_Rank = reader.ReadUInt16();
		}
		#region Interface Implementations
		/// <summary>
		/// Creates the list on first use; only SetBounds goes through this property, and outside
		/// readers use ArrayBounds, which allocates nothing.
		/// </summary>
		private LiteExpressionCollection ArrayBoundsList
		{
			get
			{
				if (_ArrayBoundsList == null)
					_ArrayBoundsList = new LiteExpressionCollection();
				return _ArrayBoundsList;
			}
		}
		public override ITypeReferenceExpression BaseType
		{ get { return _BaseType; } }
		public override int Rank
		{ get { return _Rank; } }
		public override IExpressionCollection ArrayBounds
		{ get { if (_ArrayBoundsList == null) return EmptyLiteElements.EmptyIExpressionCollection; return _ArrayBoundsList; } }
		public override bool IsArrayType { get { return true; } }
		public override TypeReferenceType TypeReferenceType { get { return TypeReferenceType.Array; } }
		#endregion
	}
}
