using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A reference to a declaration by name, such as a local, a field or a type name. The
	/// qualified forms add a source.
	/// </summary>
	[Serializable]
	class LiteElementReferenceExpression : LiteReferenceExpression, IElementReferenceExpression
	{
		string _Name;
		bool _IsModified;

		public LiteElementReferenceExpression()
		{
		}
		public LiteElementReferenceExpression(string name)
			: this(name, false)
		{
		}
		public LiteElementReferenceExpression(string name, bool isModified)
		{
			_Name = name;
			_IsModified = isModified;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteElementReferenceExpression reference = source as LiteElementReferenceExpression;
			if (reference == null)
				return;
			_Name = reference._Name;
			_IsModified = reference._IsModified;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteElementReferenceExpression result = new LiteElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		/// <summary>
		/// The name is written by the element itself; only the modified flag follows the base data.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write(_IsModified);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_IsModified = reader.ReadBoolean();
		}
		public override string Name
		{
			get { return _Name == null ? String.Empty : _Name; }
			set { _Name = value; }
		}
		public override IExpression Source
		{
			get { return null; }
		}
		public bool IsModified
		{
			get { return _IsModified; }
			set { _IsModified = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ElementReferenceExpression; }
		}
		public override int ImageIndex
		{
			get { return 18; }
		}
	}

	/// <summary>
	/// A reference to a range variable of a VB Aggregate query.
	/// </summary>
	[Serializable]
	class LiteAggregateElementReferenceExpression : LiteElementReferenceExpression
	{
		public LiteAggregateElementReferenceExpression()
		{
		}
		public LiteAggregateElementReferenceExpression(string name, bool isModified)
			: base(name, isModified)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAggregateElementReferenceExpression result = new LiteAggregateElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AggregateElementReferenceExpression; }
		}
	}
}
