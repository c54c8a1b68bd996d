using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A reference to a member nested in what its qualifier names (C++: Outer::Inner).
	/// </summary>
	[Serializable]
	public class QualifiedNestedReference : QualifiedElementReference
	{
		public QualifiedNestedReference()
		{
		}
		public QualifiedNestedReference(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QualifiedNestedReference result = new QualifiedNestedReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QualifiedNestedReference; }
		}
	}
}
