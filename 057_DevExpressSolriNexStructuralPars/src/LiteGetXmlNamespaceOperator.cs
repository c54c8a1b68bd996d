/*
 * Marks a method-call expression as the GetXmlNamespace operator. It adds no fields, so writing
 * and reading only delegate to the base. Its own overrides create copies of this exact type, hand
 * the node to the resolver or return null when there is none, and report the
 * GetXmlNamespaceOperator element type.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteGetXmlNamespaceOperator : LiteMethodCallExpression, IGetXmlNamespaceOperator
	{
		public LiteGetXmlNamespaceOperator()
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteGetXmlNamespaceOperator m = new LiteGetXmlNamespaceOperator();
			m.CloneDataFrom(this, options);
			return m;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.GetXmlNamespaceOperator; }
		}
	}
}
