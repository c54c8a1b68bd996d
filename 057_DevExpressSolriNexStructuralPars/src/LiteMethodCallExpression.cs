/*
 * Models a method call as a qualifier expression plus an optional list of argument expressions,
 * both parented to the call. Builders set the qualifier through the constructor and append
 * arguments with AddArgument. The children are then reached through Accept, GetAllChildren and
 * ReplaceChild, copied through CloneDataFrom, and written or read in one fixed order. Name and the
 * generic properties are read from the qualifier rather than stored. The aggregate subclass
 * changes only the element type and the class of its clone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A call of a method that returns a value: the qualifier that names the method and the
	/// arguments.
	/// </summary>
	[Serializable]
	class LiteMethodCallExpression : LiteExpression, IMethodCallExpression
	{
		/// <summary>
		/// Names the called method; it stays null for a call built with the parameterless
		/// constructor until a qualifier is set or read.
		/// </summary>
		LiteExpression _Qualifier;
		/// <summary>
		/// Created on the first non-null argument, so a call without arguments keeps it null and
		/// Arguments hands out the shared empty collection instead.
		/// </summary>
		LiteExpressionCollection _Arguments;

		public LiteMethodCallExpression()
		{
		}
		public LiteMethodCallExpression(LiteExpression qualifier)
		{
			SetQualifier(qualifier);
		}
		/// <summary>
		/// Every path that stores the qualifier goes through here, including ReplaceChild, cloning
		/// and reading, so the new qualifier always gets this call as its parent.
		/// </summary>
		protected void SetQualifier(LiteExpression qualifier)
		{
			_Qualifier = qualifier;
			if (_Qualifier != null)
				_Qualifier.SetParent(this);
		}
		public void AddArgument(LiteExpression argument)
		{
			// A null argument is dropped without creating the list.
			if (argument == null)
				return;
			if (_Arguments == null)
				_Arguments = new LiteExpressionCollection();
			LiteElementHelper.AddElement(this, _Arguments, argument);
		}

		#region Children
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Qualifier != null)
				visitor.Visit(_Qualifier);
			if (_Arguments != null)
				LiteModelUtils.VisitNodeList(_Arguments, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Qualifier != null)
				yield return _Qualifier;
			if (_Arguments != null)
				foreach (IElement argument in _Arguments)
					yield return argument;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// The qualifier is matched by reference before the arguments are searched.
			if (oldElement != null && oldElement == _Qualifier)
			{
				SetQualifier(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Arguments, oldElement))
				LiteElementHelper.Replace(_Arguments, oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another class contributes only the base data.
			LiteMethodCallExpression call = source as LiteMethodCallExpression;
			if (call == null)
				return;
			// The qualifier and arguments are cloned with the same options instead of being shared
			// with the source.
			if (call._Qualifier != null)
				SetQualifier(call._Qualifier.Clone(options) as LiteExpression);
			if (call._Arguments != null)
			{
				_Arguments = call._Arguments.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Arguments);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Creating the exact class here, and again in the aggregate subclass, keeps a clone of
			// an aggregate call an aggregate call.
			LiteMethodCallExpression result = new LiteMethodCallExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// Without a resolver there is nothing to ask, so the result is null.
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// Qualifier first, then arguments; ReadData reads them back in this order.
			Write(writer, _Qualifier);
			Write(writer, _Arguments);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Reading through SetQualifier restores the qualifier's parent link.
			SetQualifier(Read(reader) as LiteExpression);
			ReadElements<LiteExpressionCollection>(ref _Arguments, reader);
		}

		#region Properties
		/// <summary>
		/// The called method's name is the name of the qualifier that references it.
		/// </summary>
		public override string Name
		{
			// For a call whose qualifier is named Sum, Name is Sum; with no qualifier it is empty,
			// and the setter ignores the value.
			get { return _Qualifier == null ? String.Empty : _Qualifier.Name; }
			set { }
		}
		public IExpression Source
		{
			get { return _Qualifier; }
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
		public IExpressionCollection Args
		{
			get { return Arguments; }
		}
		/// <summary>
		/// The type arguments are those of the referenced method.
		/// </summary>
		public bool IsGeneric
		{
			get
			{
				// A qualifier that is not an IGenericExpression makes the call non-generic, with
				// the empty type-argument collection and an arity of 0.
				IGenericExpression generic = _Qualifier as IGenericExpression;
				return generic != null && generic.IsGeneric;
			}
		}
		public ITypeReferenceExpressionCollection TypeArguments
		{
			get
			{
				IGenericExpression generic = _Qualifier as IGenericExpression;
				if (generic == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return generic.TypeArguments;
			}
		}
		public int TypeArity
		{
			get
			{
				IGenericExpression generic = _Qualifier as IGenericExpression;
				return generic == null ? 0 : generic.TypeArity;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodCallExpression; }
		}
		public override int ImageIndex
		{
			get { return 31; }
		}
		#endregion
	}

	/// <summary>
	/// A call of an aggregate function in a VB Aggregate query (Sum, Count, ...).
	/// </summary>
	[Serializable]
	class LiteAggregateMethodCallExpression : LiteMethodCallExpression
	{
		public LiteAggregateMethodCallExpression()
		{
		}
		public LiteAggregateMethodCallExpression(LiteExpression qualifier)
			: base(qualifier)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAggregateMethodCallExpression result = new LiteAggregateMethodCallExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AggregateMethodCallExpression; }
		}
	}
}
