/*
 * Represents a method call statement in the lite syntax tree: one source expression naming the
 * call target plus an optional list of argument expressions. Both are attached as children through
 * SetParent. Accept and GetAllChildren walk them in the same order (source, then arguments), and
 * WriteData and ReadData store them in that order. The argument list stays null until the first
 * AddArgument, clone or read, and public readers get a shared empty collection instead of null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
	
	[Serializable]
	internal class LiteMethodCallStatement : LiteStatement, IMethodCallStatement
	{
		#region Internal Members

		/// <summary>
		/// Null until first needed; the ArgumentsList property creates it on demand.
		/// </summary>
		private LiteExpressionCollection _ArgumentsList;
		private LiteExpression _Source;
		#endregion
		#region .ctor
		public LiteMethodCallStatement()
		{
		}
		public LiteMethodCallStatement(LiteExpression source)
		{
			SetSource(source);
		}
		#endregion
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Source != null)
				visitor.Visit(_Source);
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Source != null)
				yield return _Source;
			if (_ArgumentsList != null)
				foreach (IElement element in _ArgumentsList)
					yield return element;
		}
		/// <summary>
		/// A null source is stored as-is; only a non-null expression gets this statement as its
		/// parent.
		/// </summary>
		protected void SetSource(LiteExpression source)
		{
			_Source = source;
			if (_Source == null)
				return;
			_Source.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// Base data is copied from any source element, but the call target and arguments are
			// copied only when the source is also a method call.
			if (!(source is LiteMethodCallStatement))
				return;
			LiteMethodCallStatement methodCall = (LiteMethodCallStatement) source;
			if (methodCall._Source != null)
				SetSource(methodCall._Source.Clone(options) as LiteExpression);
			if (methodCall._ArgumentsList != null)
			{
				_ArgumentsList = methodCall._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// The source is checked first; when it matches, the argument list is left untouched
			// even if it holds the same element.
			if (_Source == oldElement)
			{
				SetSource(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
		}
		public void AddArgument(LiteExpression argument)
		{
			if (argument == null)
				return;
			// Reading ArgumentsList here creates the collection when the first argument is added.
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument)
		{
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		#region ISerializableElement Members
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMethodCallStatement methodCall = new LiteMethodCallStatement();
			methodCall.CloneDataFrom(this, options);
			return methodCall;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Must mirror WriteData: base data, then the source, then the arguments.
			SetSource((LiteExpression) LiteElement.Read(reader));
			ReadElements(ref _ArgumentsList, reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Source);
			LiteElement.Write(writer, _ArgumentsList);
		}
		#endregion
		#region ILiteElement Members
		private LiteExpressionCollection ArgumentsList
		{
			get
			{
				if (_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.MethodCall;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 31;
			}
		}
		public override string Name
		{
			get
			{
				// For example, a source expression whose Name is Foo gives Foo here; with no
				// source the result is an empty string, and the setter discards any value.
				if (Source != null)
					return Source.Name;
				else
					return string.Empty;
			}
			set
			{
			}
		}
		#endregion
		#region IMethodCallStatement Members

		public IExpression Source
		{
			get { return _Source; }
		}
		#endregion

		#region IGenericExpression Members

		public bool IsGeneric
		{
			get
			{ 
				return this.TypeArguments != null && this.TypeArguments.Count > 0;
			}
		}

		public ITypeReferenceExpressionCollection TypeArguments
		{
			get 
			{
				// Type arguments come only from a generic source expression; any other source, or
				// none, yields the shared empty collection, so IsGeneric is then false.
				if (this.Source != null && this.Source is LiteGenericExpression)
					return ((LiteGenericExpression)this.Source).TypeArguments;
				return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
			}
		}

		public int TypeArity
		{
			get { return 0; }
		}

		#endregion

		#region IWithArguments Members

		public IExpressionCollection Arguments
		{
			get
			{
				// Returns a shared empty collection rather than null, without allocating a list
				// for calls that have no arguments.
				if (_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}
		IExpressionCollection IWithArguments.Args
		{
			get { return this.Arguments; }
		}
		#endregion
	}
}
