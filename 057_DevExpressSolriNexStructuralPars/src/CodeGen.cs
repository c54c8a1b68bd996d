namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of a language's code generator, which a language service hands out for a file
	/// extension (ILanguageService.GetCodeGenerator) and a language extension's GetCodeGenerator
	/// event returns. It hands each element to the generator of its kind (expressions, members,
	/// statements, ...), which the language creates, and collects the text they write in Code.
	/// </summary>
	public abstract class CodeGen
	{
		readonly CodeGenOptions _Options;
		CodeWriter _Code;
		ExpressionCodeGenBase _ExpressionGen;
		MemberCodeGenBase _MemberGen;
		StatementCodeGenBase _StatementGen;
		SupportElementCodeGenBase _SupportElementGen;
		TypeDeclarationCodeGenBase _TypeDeclarationGen;
		XmlCodeGenBase _XmlGen;
		NamespaceReferenceGenBase _NamespaceReferenceGen;
		NamespaceGenBase _NamespaceGen;
		SnippetCodeGenBase _SnippetGen;
		HtmlXmlCodeGenBase _HtmlXmlGen;
		TemplateCodeGenBase _TemplateGen;
		TemplateParameterCodeGenBase _TemplateParameterGen;
		DirectiveCodeGenBase _DirectiveGen;

		protected CodeGen()
			: this(new CodeGenOptions())
		{
		}
		protected CodeGen(CodeGenOptions options)
		{
			_Options = options == null ? new CodeGenOptions() : options;
			_Code = new CodeWriter(_Options);
		}

		#region Factory methods
		protected virtual ExpressionCodeGenBase CreateExpressionGen()
		{
			return null;
		}
		protected virtual MemberCodeGenBase CreateMemberGen()
		{
			return null;
		}
		protected virtual StatementCodeGenBase CreateStatementGen()
		{
			return null;
		}
		protected virtual SupportElementCodeGenBase CreateSupportElementGen()
		{
			return null;
		}
		protected virtual TypeDeclarationCodeGenBase CreateTypeDeclarationGen()
		{
			return null;
		}
		protected virtual XmlCodeGenBase CreateXmlGen()
		{
			return null;
		}
		protected virtual NamespaceReferenceGenBase CreateNamespaceReferenceGen()
		{
			return null;
		}
		protected virtual NamespaceGenBase CreateNamespaceGen()
		{
			return null;
		}
		/// <summary>
		/// The language's own writer of the elements given as code text; with none, their text is
		/// written as it is.
		/// </summary>
		protected virtual SnippetCodeGenBase CreateSnippetGen()
		{
			return null;
		}
		/// <summary>
		/// The writer of markup (tags, attributes, text, directives) and style sheets, for a
		/// language that has them.
		/// </summary>
		protected virtual HtmlXmlCodeGenBase CreateHtmlXmlGen()
		{
			return null;
		}
		protected virtual TemplateCodeGenBase CreateTemplateGen()
		{
			return null;
		}
		protected virtual TemplateParameterCodeGenBase CreateTemplateParameterGen()
		{
			return null;
		}
		protected virtual DirectiveCodeGenBase CreateDirectiveGen()
		{
			return null;
		}
		#endregion

		/// <summary>
		/// The generator of the element's kind; null when the language writes no such elements.
		/// </summary>
		protected virtual LanguageElementCodeGenBase GetGenerator(LanguageElement element)
		{
			if (element is TemplateModifier)
				return _TemplateGen != null ? _TemplateGen : (_TemplateGen = CreateTemplateGen());
			if (element is TemplateParameter)
				return _TemplateParameterGen != null ? _TemplateParameterGen : (_TemplateParameterGen = CreateTemplateParameterGen());
			if (element is CompilerDirective && !(element is XmlDocComment))
			{
				LanguageElementCodeGenBase directiveGen = _DirectiveGen != null ? _DirectiveGen : (_DirectiveGen = CreateDirectiveGen());
				if (directiveGen != null)
					return directiveGen;
			}
			if (element is Expression)
				return _ExpressionGen != null ? _ExpressionGen : (_ExpressionGen = CreateExpressionGen());
			if (element is Member)
				return _MemberGen != null ? _MemberGen : (_MemberGen = CreateMemberGen());
			if (element is Statement)
				return _StatementGen != null ? _StatementGen : (_StatementGen = CreateStatementGen());
			if (element is XmlDocComment)
				return _XmlGen != null ? _XmlGen : (_XmlGen = CreateXmlGen());
			if (element is XmlNode || element is BaseCssElement)
				return _HtmlXmlGen != null ? _HtmlXmlGen : (_HtmlXmlGen = CreateHtmlXmlGen());
			if (element is SupportElement)
				return _SupportElementGen != null ? _SupportElementGen : (_SupportElementGen = CreateSupportElementGen());
			if (element is TypeDeclaration)
				return _TypeDeclarationGen != null ? _TypeDeclarationGen : (_TypeDeclarationGen = CreateTypeDeclarationGen());
			if (element is NamespaceReference || element is ExternAlias)
				return _NamespaceReferenceGen != null ? _NamespaceReferenceGen : (_NamespaceReferenceGen = CreateNamespaceReferenceGen());
			if (element is Namespace)
				return _NamespaceGen != null ? _NamespaceGen : (_NamespaceGen = CreateNamespaceGen());
			return null;
		}

		/// <summary>
		/// Writes the element to Code: a snippet as its text, a file as its nodes, anything else
		/// through the generator of its kind.
		/// </summary>
		public virtual void GenerateElement(LanguageElement element)
		{
			if (element == null)
				return;
			ISnippetCodeElement snippet = element as ISnippetCodeElement;
			if (snippet != null)
			{
				if (_SnippetGen == null)
					_SnippetGen = CreateSnippetGen();
				if (_SnippetGen != null && _SnippetGen.GenerateElement(element))
					return;
				// A statement's snippet stands on lines of its own (the line breaks and blank lines
				// around its text are the generator's) and ends its line; an empty one writes nothing.
				string code = element is Expression ? snippet.Code : snippet.Code.Trim();
				Code.Write(code);
				if (!(element is Expression) && code.Length > 0)
					Code.WriteLine();
				return;
			}
			if (element is SourceFile || element is ElementList)
			{
				foreach (LanguageElement node in element.Nodes)
					GenerateElement(node);
				return;
			}
			MemberVisibilitySpecifier specifier = element as MemberVisibilitySpecifier;
			if (specifier != null)
			{
				GenerateMemberVisibilitySpecifier(specifier);
				return;
			}
			LanguageElementCodeGenBase generator = GetGenerator(element);
			if (generator != null && generator.GenerateElement(element))
				return;
			// What no other generator writes (C++ writes property accessors and constructor
			// initializers among the statements) goes to the statement generator.
			if (_StatementGen == null)
				_StatementGen = CreateStatementGen();
			if (_StatementGen != null && _StatementGen != generator)
				_StatementGen.GenerateElement(element);
		}
		/// <summary>
		/// An access label among a type's members; only a language that has them (C++) writes
		/// one.
		/// </summary>
		public virtual void GenerateMemberVisibilitySpecifier(MemberVisibilitySpecifier specifier)
		{
		}
		/// <summary>
		/// The code of the element, written on its own.
		/// </summary>
		public string GenerateCode(LanguageElement element)
		{
			CodeWriter code = new CodeWriter(_Options);
			GenerateCode(code, element);
			return code.ToString();
		}
		/// <summary>
		/// Writes the element to code, at code's indent level.
		/// </summary>
		public void GenerateCode(CodeWriter code, LanguageElement element)
		{
			CodeWriter saved = _Code;
			_Code = code;
			try
			{
				GenerateElement(element);
			}
			finally
			{
				_Code = saved;
			}
		}

		public CodeWriter Code
		{
			get { return _Code; }
		}
		public CodeGenOptions Options
		{
			get { return _Options; }
		}
	}
}
