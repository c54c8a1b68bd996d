/*
 * Models an array-creation expression made of three parts: an element type reference, a list of
 * dimension expressions, and an optional initializer. The type and the initializer are set through
 * setters that parent them to this node. The dimension list is created lazily on the first
 * AddDimension call. Visiting, child enumeration and binary reading and writing all use the same
 * order: base type, dimensions, initializer. Cloning copies the initializer before the dimensions,
 * which has no effect on the result because each part is stored separately.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteArrayCreateExpression : LiteExpression, IArrayCreateExpression
	{
		/// <summary>
		/// The element type being created; it may be null, for example after a failed cast in
		/// ReplaceChild.
		/// </summary>
		LiteTypeReferenceExpression _BaseType;
		/// <summary>
		/// Null until the first dimension is added, cloned or read.
		/// </summary>
		LiteExpressionCollection _DimensionsList;
		LiteArrayInitializerExpression _Initializer;

		public LiteArrayCreateExpression()
		{
		}

		public LiteArrayCreateExpression(LiteTypeReferenceExpression baseType, LiteArrayInitializerExpression initializer)
		{
			SetBaseType(baseType);
			SetInitializer(initializer);
		}

		/// <summary>
		/// Checks base type, then dimensions, then initializer, and stops at the first match. A
		/// replacement of the wrong type becomes null for the base type or initializer slot.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_BaseType == oldElement)
				SetBaseType(newElement as LiteTypeReferenceExpression);
			else if (LiteElementHelper.Contains(_DimensionsList, oldElement))
				LiteElementHelper.Replace(_DimensionsList, oldElement, newElement);
			else if (_Initializer == oldElement)
				SetInitializer(newElement as LiteArrayInitializerExpression);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_BaseType != null)
				visitor.Visit(_BaseType);
			if (_DimensionsList != null)
				LiteModelUtils.VisitNodeList(_DimensionsList, visitor);
			if (_Initializer != null)
				visitor.Visit(_Initializer);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_BaseType != null)
				yield return _BaseType;
			if (_DimensionsList != null)
				foreach (IElement element in _DimensionsList)
					yield return element;
			if (_Initializer != null)
				yield return _Initializer;
		}

		/// <summary>
		/// Null is accepted and simply clears the base type.
		/// </summary>
		protected void SetBaseType(LiteTypeReferenceExpression baseType)
		{
			_BaseType = baseType;
			if (_BaseType == null)
				return;
			_BaseType.SetParent(this);
		}
		protected void SetInitializer(LiteArrayInitializerExpression initializer)
		{
			_Initializer = initializer;
			if (_Initializer == null)
				return;
			_Initializer.SetParent(this);
		}

		/// <summary>
		/// Each non-null part of the source is cloned separately, so parts the source lacks remain
		/// null in a fresh clone.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source ==  null)
				return;

			base.CloneDataFrom(source, options);
			if (source is LiteArrayCreateExpression)
			{
				LiteArrayCreateExpression arrayCreateSource = (LiteArrayCreateExpression) source;
				if (arrayCreateSource._BaseType != null)
					SetBaseType(arrayCreateSource._BaseType.Clone(options) as LiteTypeReferenceExpression);
				if (arrayCreateSource._Initializer != null)
					SetInitializer(arrayCreateSource._Initializer.Clone(options) as LiteArrayInitializerExpression);
				if (arrayCreateSource._DimensionsList != null)
				{
					// The `as` cast gives null if DeepClone returns a different collection type.
					_DimensionsList = arrayCreateSource._DimensionsList.DeepClone(options) as LiteExpressionCollection;
					SetParent(_DimensionsList);
				}
			}
		}

		public override IElement Resolve (ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData (writer);
			LiteElement.Write(writer, _BaseType);
			LiteElement.Write(writer, _DimensionsList);
			LiteElement.Write(writer, _Initializer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData (reader);
			// A direct cast: it throws on an element of the wrong type but accepts null.
			SetBaseType((LiteTypeReferenceExpression) LiteElement.Read(reader));
			ReadElements<LiteExpressionCollection>(ref _DimensionsList, reader);
			SetInitializer((LiteArrayInitializerExpression) LiteElement.Read(reader));
		}

		private LiteExpressionCollection DimensionsList
		{
			get
			{
				if (_DimensionsList == null)
					_DimensionsList = new LiteExpressionCollection();
				return _DimensionsList;
			}
		}
		public void AddDimension(LiteExpression dimension)
		{
			if (dimension == null)
				return;
			LiteElementHelper.AddElement(this, DimensionsList, dimension);
		}
		/// <summary>
		/// Uses the raw field, which is still null when no dimension was ever added.
		/// </summary>
		public void RemoveDimension(LiteExpression dimension)
		{
			LiteElementHelper.RemoveElement(_DimensionsList, dimension);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArrayCreateExpression result = new LiteArrayCreateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}

		public ITypeReferenceExpression BaseType { get { return _BaseType; } }
		/// <summary>
		/// Returns the shared empty collection until a dimension exists, so reads never allocate.
		/// </summary>
		public IExpressionCollection Dimensions
		{
			get
			{
				if (_DimensionsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _DimensionsList;
			}
		}
		public IArrayInitializerExpression Initializer { get { return _Initializer; } }

		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayCreateExpression; } }
		public override int ImageIndex { get { return 103; } }
	}
}
