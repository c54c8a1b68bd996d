using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The declaration that an extern alias name resolves to: the alias name and the assembly
	/// reference that the project gives that alias.
	/// </summary>
	[Serializable]
	public class ExternAliasDeclaration : LanguageElement
	{
		AssemblyReference _Reference;

		public ExternAliasDeclaration()
		{
		}
		public ExternAliasDeclaration(string name, AssemblyReference reference)
		{
			_Name = name;
			_Reference = reference;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ExternAliasDeclaration alias = source as ExternAliasDeclaration;
			if (alias != null)
				_Reference = alias._Reference;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ExternAliasDeclaration result = new ExternAliasDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ExternAlias; }
		}
		public AssemblyReference Reference
		{
			get { return _Reference; }
		}
	}
}
