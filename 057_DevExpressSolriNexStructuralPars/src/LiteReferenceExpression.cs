using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the compact reference expressions: a name, an optional name qualifier, and the
	/// type arguments of the generic base. Subclasses hold the name and the source.
	/// </summary>
	[Serializable]
	abstract class LiteReferenceExpression : LiteGenericExpression, IReferenceExpression
	{
		LiteExpression _NameQualifier;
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
		#region Children
		protected override void Accept(IElementVisitor visitor)
		{
			if (_NameQualifier != null)
				visitor.Visit(_NameQualifier);
			base.Accept(visitor);
		}
		IEnumerable<IElement> GetGenericAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_NameQualifier != null)
				yield return _NameQualifier;
			foreach (IElement argument in GetGenericAllChildren())
				yield return argument;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _NameQualifier)
			{
				SetNameQualifier(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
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
		}
		#endregion

		#region Serialization
		/// <summary>
		/// After the generic data: name qualifier and the operator flag.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _NameQualifier);
			writer.Write(_IsMulOperator);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetNameQualifier(Read(reader) as LiteExpression);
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
		#endregion
	}
}
