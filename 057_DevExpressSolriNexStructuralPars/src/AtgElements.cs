namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A production of a grammar (.atg) file: the rule that a name stands for.
	/// </summary>
	public class AtgParserRule : CodeElement
	{
		public AtgParserRule()
		{
		}
		public AtgParserRule(string name)
		{
			_Name = name;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AtgParserRule result = new AtgParserRule();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AtgParserRule; }
		}
	}

	/// <summary>
	/// A token declared in the TOKENS section of a grammar file.
	/// </summary>
	public class AtgTokenDeclaration : CodeElement
	{
		public AtgTokenDeclaration()
		{
		}
		public AtgTokenDeclaration(string name)
		{
			_Name = name;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AtgTokenDeclaration result = new AtgTokenDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AtgTokenDeclaration; }
		}
	}

	/// <summary>
	/// A token's name with the alias (its literal spelling) that stands for it in the productions.
	/// </summary>
	public class AtgTokenAlias : CodeElement
	{
		SourceRange _AliasRange;

		public AtgTokenAlias()
		{
		}
		public AtgTokenAlias(string name, SourceRange aliasRange)
		{
			_Name = name;
			_AliasRange = aliasRange;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AtgTokenAlias alias = source as AtgTokenAlias;
			if (alias != null)
				_AliasRange = alias._AliasRange;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AtgTokenAlias result = new AtgTokenAlias();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AtgTokenAlias; }
		}
		public SourceRange AliasRange
		{
			get { return _AliasRange; }
			set { _AliasRange = value; }
		}
	}

	/// <summary>
	/// A use of a production or a token by name in a production's expression.
	/// </summary>
	public class AtgFactor : CodeElement
	{
		public AtgFactor()
		{
		}
		public AtgFactor(string name)
		{
			_Name = name;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AtgFactor result = new AtgFactor();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AtgFactor; }
		}
	}
}
