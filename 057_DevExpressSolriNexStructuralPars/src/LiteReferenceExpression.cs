using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the compact reference expressions: a name, an optional name qualifier and the
	/// type arguments written after the name. Subclasses hold the name and the source.
	/// </summary>
	[Serializable]
	abstract class LiteReferenceExpression : LiteExpression, IReferenceExpression
	{
		LiteExpression _NameQualifier;
		LiteTypeReferenceExpressionCollection _TypeArguments;
		bool _IsMulOperator;

		public LiteReferenceExpression()
		{
		}

		protected void SetNameQualifier(LiteExpression expression)
		{
			_NameQualifier = expression;
			if (_NameQualifier != null)
				_NameQualifier.SetParent(this);
		}
		public void AddTypeArgument(LiteTypeReferenceExpression argument)
		{
			if (argument == null)
				return;
			if (_TypeArguments == null)
				_TypeArguments = new LiteTypeReferenceExpressionCollection();
			LiteElementHelper.AddElement(this, _TypeArguments, argument);
		}

		#region Children
		protected override void Accept(IElementVisitor visitor)
		{
			if (_NameQualifier != null)
				visitor.Visit(_NameQualifier);
			if (_TypeArguments != null)
				LiteModelUtils.VisitNodeList(_TypeArguments, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_NameQualifier != null)
				yield return _NameQualifier;
			if (_TypeArguments != null)
				foreach (IElement argument in _TypeArguments)
					yield return argument;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _NameQualifier)
			{
				SetNameQualifier(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_TypeArguments, oldElement))
				LiteElementHelper.Replace(_TypeArguments, oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteReferenceExpression reference = source as LiteReferenceExpression;
			if (reference == null)
				return;
			_IsMulOperator = reference._IsMulOperator;
			if (reference._NameQualifier != null)
				SetNameQualifier(reference._NameQualifier.Clone(options) as LiteExpression);
			if (reference._TypeArguments != null)
			{
				_TypeArguments = reference._TypeArguments.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				SetParent(_TypeArguments);
			}
		}
		#endregion

		#region Serialization
		/// <summary>
		/// After the expression data: name qualifier, type arguments and the operator flag.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _NameQualifier);
			Write(writer, _TypeArguments);
			writer.Write(_IsMulOperator);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetNameQualifier(Read(reader) as LiteExpression);
			ReadElements<LiteTypeReferenceExpressionCollection>(ref _TypeArguments, reader);
			_IsMulOperator = reader.ReadBoolean();
		}
		#endregion

		#region IReferenceExpression
		public abstract IExpression Source { get; }
		/// <summary>
		/// The source's full signature and this part joined with a dot, e.g. "a.b" and "c" give
		/// "a.b.c"; either part alone when the other is empty.
		/// </summary>
		public virtual string FullSignature
		{
			get
			{
				string part = GetSignaturePart();
				IReferenceExpression source = Source as IReferenceExpression;
				string parentPath = source == null ? null : source.FullSignature;
				if (String.IsNullOrEmpty(parentPath))
					return part;
				if (String.IsNullOrEmpty(part))
					return parentPath;
				return parentPath + "." + part;
			}
		}
		public IExpression NameQualifier
		{
			get { return _NameQualifier; }
			set { SetNameQualifier(value as LiteExpression); }
		}
		public bool IsMulOperator
		{
			get { return _IsMulOperator; }
			set { _IsMulOperator = value; }
		}
		public bool IsGeneric
		{
			get { return _TypeArguments != null && _TypeArguments.Count > 0; }
		}
		public ITypeReferenceExpressionCollection TypeArguments
		{
			get
			{
				if (_TypeArguments == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return _TypeArguments;
			}
		}
		public int TypeArity
		{
			get { return _TypeArguments == null ? 0 : _TypeArguments.Count; }
		}
		#endregion
	}
}
