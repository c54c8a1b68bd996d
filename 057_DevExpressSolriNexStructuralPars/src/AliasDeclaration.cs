using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The declaration that an alias name resolves to while the resolver leaves aliases
	/// unresolved (SourceTreeResolverOptions.ResolveAliases): the alias name and the expression it
	/// stands for.
	/// </summary>
	[Serializable]
	public class AliasDeclaration : LanguageElement, IAliasDeclaration
	{
		IExpression _Expression;

		public AliasDeclaration()
		{
		}
		public AliasDeclaration(string name, IExpression expression)
		{
			_Name = name;
			_Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AliasDeclaration alias = source as AliasDeclaration;
			if (alias != null)
				_Expression = alias._Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AliasDeclaration result = new AliasDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.NamespaceReference; }
		}
		public string AliasName
		{
			get { return _Name; }
		}
		public IExpression Expression
		{
			get { return _Expression; }
		}
	}
}
