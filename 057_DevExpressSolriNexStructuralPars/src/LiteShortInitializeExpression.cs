/*
 * Represents a parenthesized argument list that initializes a value without naming its type, so
 * the type comes from the element that owns it. Arguments are appended through AddArgument, which
 * creates the list on first use. The list is then visited, enumerated, replaced, cloned and
 * serialized as the node's only children. Resolve asks the resolver for the owner's declared type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The short form of an initializer, a parenthesized list of arguments without a type.
	/// </summary>
	[Serializable]
	class LiteShortInitializeExpression : LiteExpression, IShortInitializeExpression
	{
		/// <summary>
		/// Null until the first non-null argument is added; until then, Arguments hands out the
		/// shared empty collection.
		/// </summary>
		LiteExpressionCollection _Arguments;

		public LiteShortInitializeExpression()
		{
		}
		public void AddArgument(LiteExpression argument)
		{
			if (argument == null)
				return;
			if (_Arguments == null)
				_Arguments = new LiteExpressionCollection();
			LiteElementHelper.AddElement(this, _Arguments, argument);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Arguments != null)
				LiteModelUtils.VisitNodeList(_Arguments, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Arguments != null)
				foreach (IElement argument in _Arguments)
					yield return argument;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_Arguments, oldElement))
				LiteElementHelper.Replace(_Arguments, oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteShortInitializeExpression initializer = source as LiteShortInitializeExpression;
			// Beyond the base data, only an argument list is copied, and only when the source has
			// one.
			if (initializer == null || initializer._Arguments == null)
				return;
			_Arguments = initializer._Arguments.DeepClone(options) as LiteExpressionCollection;
			SetParent(_Arguments);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteShortInitializeExpression result = new LiteShortInitializeExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// An initializer has no type of its own: it builds a value of the type of the variable
		/// that holds it.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// For a variable declared as Point whose initializer is this node, the parent's Type
			// is Point, and that is what the resolver resolves. A parent that is not an IHasType,
			// or that has no type, gives null.
			IHasType owner = Parent as IHasType;
			if (resolver == null || owner == null || owner.Type == null)
				return null;
			return resolver.ResolveType(owner.Type);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The argument list is the only data written after the base, and ReadData reads it
			// back from the same place.
			Write(writer, _Arguments);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteExpressionCollection>(ref _Arguments, reader);
		}
		public IExpressionCollection Arguments
		{
			get
			{
				if (_Arguments == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _Arguments;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ShortInitializeExpression; }
		}
		public override int ImageIndex
		{
			get { return 31; }
		}
	}
}
