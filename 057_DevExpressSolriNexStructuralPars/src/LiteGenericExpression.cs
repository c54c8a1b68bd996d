/*
 * Keeps an optional list of type arguments beside the data of the base expression; the list is
 * null until the first AddTypeArgument. Visiting, child enumeration and replacement cover only
 * this list. Cloning and serialization handle it after the base data.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the compact expressions that can carry type arguments (the references, as in
	/// Method&lt;int&gt;). The arguments are its children and are written after the expression
	/// data.
	/// </summary>
	[Serializable]
	abstract class LiteGenericExpression : LiteExpression, IGenericExpression
	{
		LiteTypeReferenceExpressionCollection _TypeArguments;

		public LiteGenericExpression()
		{
		}
		/// <summary>
		/// A null argument is skipped and creates no list.
		/// </summary>
		public void AddTypeArgument(LiteTypeReferenceExpression argument)
		{
			if (argument == null)
				return;
			if (_TypeArguments == null)
				_TypeArguments = new LiteTypeReferenceExpressionCollection();
			LiteElementHelper.AddElement(this, _TypeArguments, argument);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_TypeArguments != null)
				LiteModelUtils.VisitNodeList(_TypeArguments, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_TypeArguments != null)
				foreach (IElement argument in _TypeArguments)
					yield return argument;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_TypeArguments, oldElement))
				LiteElementHelper.Replace(_TypeArguments, oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteGenericExpression generic = source as LiteGenericExpression;
			// A source of another class, or one with no arguments, leaves this copy's list as it
			// was.
			if (generic == null || generic._TypeArguments == null)
				return;
			_TypeArguments = generic._TypeArguments.DeepClone(options) as LiteTypeReferenceExpressionCollection;
			SetParent(_TypeArguments);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _TypeArguments);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteTypeReferenceExpressionCollection>(ref _TypeArguments, reader);
		}
		/// <summary>
		/// IsGeneric and TypeArity read the same list. For Method&lt;int, string&gt; the count is
		/// 2, so TypeArity is 2 and IsGeneric is true. With no list, or an empty one, TypeArity is
		/// 0 and IsGeneric is false.
		/// </summary>
		public bool IsGeneric
		{
			get { return _TypeArguments != null && _TypeArguments.Count > 0; }
		}
		public ITypeReferenceExpressionCollection TypeArguments
		{
			get
			{
				// With no list, the shared empty collection from EmptyLiteElements is returned.
				if (_TypeArguments == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return _TypeArguments;
			}
		}
		public int TypeArity
		{
			get { return _TypeArguments == null ? 0 : _TypeArguments.Count; }
		}
	}
}
