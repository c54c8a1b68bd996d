using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The object of a VB With block named by a leading "." (or "!") in the block: ".Name" is a
	/// reference qualified by it.
	/// </summary>
	[Serializable]
	public class MemberAccessExpression : Expression, IMemberAccessExpression
	{
		public MemberAccessExpression()
		{
		}
		public MemberAccessExpression(string name, SourceRange range)
		{
			_Name = name;
			SetRange(range);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			MemberAccessExpression result = new MemberAccessExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		/// <summary>
		/// The innermost With block around the expression, whose object it stands for.
		/// </summary>
		public LanguageElement ParentWith
		{
			get { return GetParent(LanguageElementType.With); }
		}
		IWithStatement IMemberAccessExpression.ParentWith
		{
			get { return ParentWith as IWithStatement; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MemberAccessExpression; }
		}
	}
}
