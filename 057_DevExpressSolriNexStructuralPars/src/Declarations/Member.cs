using System;
using System.Collections;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A member of a type: a method, property, event, field, accessor or delegate. It has a type
	/// (the return or declared type), written as text and as a type reference, and the interface
	/// members it implements.
	/// </summary>
	[Serializable]
	public abstract class Member : AccessSpecifiedElement, IMemberElement, IHasType, IHasAttributes, IGenericElement
	{
		protected string _MemberType = String.Empty;
		protected SourceRange _TypeRange;
		[NonSerialized]
		TokenQueueBase _TypeTokens;
		[NonSerialized]
		PostponedParsingData _PostponedData;
		TypeReferenceExpression _MemberTypeReference;
		ExpressionCollection _ImplementsExpressions;

		protected Member()
		{
		}
		protected Member(string name)
		{
			_Name = name;
		}
		protected Member(string memberType, string name)
			: this(name)
		{
			_MemberType = memberType == null ? String.Empty : memberType;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Member member = source as Member;
			if (member == null)
				return;
			_MemberType = member._MemberType;
			_TypeRange = member._TypeRange;
			_MemberTypeReference = CloneDetail(member, member._MemberTypeReference, options) as TypeReferenceExpression;
			if (member._ImplementsExpressions != null)
				foreach (Expression expression in member._ImplementsExpressions)
					AddImplementsExpression(CloneDetail(member, expression, options) as Expression);
		}
		/// <summary>
		/// The name qualified with the namespace and the types that hold the member.
		/// </summary>
		public string FullName
		{
			get { return GetFullName(); }
		}
		/// <summary>
		/// The range of Basic's As keyword before the member's type; empty where the declaration has none.
		/// </summary>
		public SourceRange AsRange
		{
			get { return _AsRange; }
			set { _AsRange = value; }
		}
		SourceRange _AsRange = SourceRange.Empty;
		#region Type
		/// <summary>
		/// The member's type as written: the return type of a method, the type of a field.
		/// </summary>
		public string MemberType
		{
			get
			{
				if (_MemberTypeReference != null)
					return _MemberTypeReference.ToString();
				return _MemberType;
			}
			set { _MemberType = value == null ? String.Empty : value; }
		}
		public TypeReferenceExpression MemberTypeReference
		{
			get { return _MemberTypeReference; }
			set
			{
				if (_MemberTypeReference != null)
					RemoveDetailNode(_MemberTypeReference);
				_MemberTypeReference = value;
				if (value != null)
				{
					AddDetailNode(value);
					_MemberType = value.ToString();
				}
			}
		}
		public void SetMemberTypeReference(TypeReferenceExpression typeReference)
		{
			MemberTypeReference = typeReference;
		}
		/// <summary>
		/// Reads the type name as the queue form does; lastToken is the type's last token (null
		/// when none stands there), for ParseMemberTypeReference.
		/// </summary>
		protected void ReadTypeName(ParseData data, out string typeName, out SourceRange range, out Token lastToken)
		{
			ReadTypeName(data, out typeName, out range, out _TypeTokens);
			lastToken = _TypeTokens.Count > 0 ? data.LastDequeuedToken : null;
		}
		/// <summary>
		/// Reads the type tokens that ReadTypeName gave, up to lastToken, into the member's type
		/// reference.
		/// </summary>
		protected void ParseMemberTypeReference(ParseData data, Token lastToken)
		{
			if (lastToken != null)
				ParseMemberTypeReference(data, _TypeTokens);
		}
		protected void ParseMemberTypeReference(ParseData data, TokenQueueBase queue)
		{
			ParseMemberTypeReference(data, queue, false);
		}
		/// <summary>
		/// Reads the type tokens that ReadTypeName gave into the member's type reference; with
		/// keepTypeName the type text read before stays the member's type name.
		/// </summary>
		protected void ParseMemberTypeReference(ParseData data, TokenQueueBase queue, bool keepTypeName)
		{
			if (data == null || data.Parser == null || data.Parser.ExpressionParser == null || queue == null || queue.Count == 0)
				return;
			TokenQueueBase tokens = queue.Clone();
			Token first = tokens.CurrentToken;
			StringBuilder text = new StringBuilder();
			int line = first.Line;
			int column = first.Column;
			while (tokens.Count > 0)
			{
				Token token = tokens.Dequeue();
				for (; line < token.Line; line++)
				{
					text.Append("\r\n");
					column = 1;
				}
				if (token.Column > column)
					text.Append(' ', token.Column - column);
				text.Append(token.Value);
				line = token.EndLine;
				column = token.EndColumn;
			}
			TypeReferenceExpression typeReference = data.Parser.ExpressionParser.ParseTypeReferenceExpression(new SourceStringReader(text.ToString(), first.Line, first.Column));
			if (typeReference == null)
				return;
			string typeName = _MemberType;
			MemberTypeReference = typeReference;
			if (keepTypeName)
				_MemberType = typeName;
		}
		/// <summary>
		/// The range of the type in the source.
		/// </summary>
		public SourceRange TypeRange
		{
			get { return _TypeRange; }
			set { _TypeRange = value; }
		}
		#endregion

		#region Parsing
		/// <summary>
		/// Starts the member; when its statement opens a block (a body, accessors), takes the
		/// tokens up to the brace and the brace, which starts the block.
		/// </summary>
		public override void Parse(ParseData data)
		{
			base.Parse(data);
			if (data == null || !data.Queue.HasUnparentedCurlyBraceOpen)
				return;
			while (data.TokenCount > 0 && data.CurrentToken.Value != "{")
				data.Dequeue();
			Token brace = data.Dequeue();
			SetBlockType(DelimiterBlockType.Curly);
			SetBlockStart(brace.Range);
		}
		/// <summary>
		/// Sets the block's start and end of a member built from ready-made parts.
		/// </summary>
		public void PatchIt(SourceRange blockStart, SourceRange blockEnd)
		{
			SetBlockStart(blockStart);
			SetBlockEnd(blockEnd);
		}
		/// <summary>
		/// Readies the member for its body, which starts after token: the member becomes the
		/// parser's context, so that the statements read next go into it.
		/// </summary>
		protected virtual void PrepareOnDemandParsing(ParseData data, Token token)
		{
			if (data == null)
				return;
			if (token != null && token.Value == "{" && BlockStart.IsEmpty)
				SetBlockStart(token.Range);
			data.SetContext(this);
		}
		/// <summary>
		/// The body kept unparsed for now, of a member whose language reads it when it is needed.
		/// </summary>
		public PostponedParsingData PostponedData
		{
			get { return _PostponedData; }
			set { _PostponedData = value; }
		}
		/// <summary>
		/// Moves the comments that the parser's tokenizer read inside range to the postponed body.
		/// </summary>
		protected void PostponeComments(SourceRange range, ParserBase parser)
		{
			if (_PostponedData == null || parser == null || parser.Tokenizer == null)
				return;
			CommentCollection comments = parser.Tokenizer.Comments;
			for (int i = comments.Count - 1; i >= 0; i--)
			{
				Comment comment = comments[i];
				if (range.Contains(comment.Range))
				{
					comments.RemoveAt(i);
					_PostponedData.Comments.Add(comment);
				}
			}
		}
		/// <summary>
		/// True for members whose language reads their bodies only when they are needed.
		/// </summary>
		public virtual bool UsePostponedParsing
		{
			get { return false; }
		}
		#endregion

		#region Implements
		/// <summary>
		/// The interface members this one implements (VB's Implements clause).
		/// </summary>
		public ExpressionCollection ImplementsExpressions
		{
			get
			{
				if (_ImplementsExpressions == null)
					_ImplementsExpressions = new ExpressionCollection();
				return _ImplementsExpressions;
			}
		}
		public ExpressionCollection Implements
		{
			get { return ImplementsExpressions; }
		}
		public int ImplementsCount
		{
			get { return _ImplementsExpressions == null ? 0 : _ImplementsExpressions.Count; }
		}
		public void AddImplementsExpression(Expression expression)
		{
			if (expression == null)
				return;
			ImplementsExpressions.Add(expression);
			AddDetailNode(expression);
		}
		public void RemoveImplementsExpression(Expression expression)
		{
			if (expression == null || _ImplementsExpressions == null)
				return;
			_ImplementsExpressions.Remove(expression);
			RemoveDetailNode(expression);
		}
		#endregion

		#region Support elements
		/// <summary>
		/// Attaches a comment, an xml doc comment or an attribute section to the member.
		/// </summary>
		public void AddSupportElement(SupportElement element)
		{
			if (element is XmlDocComment)
				SetDocComment((XmlDocComment)element);
			else if (element is Comment)
				AddCommentNode((Comment)element);
			else if (element is AttributeSection)
				AddAttributeSection(element);
		}
		#endregion

		#region Description
		/// <summary>
		/// The type that declares the member.
		/// </summary>
		public ITypeElement ParentType
		{
			get { return GetParentTypeDeclaration() as ITypeElement; }
		}
		public TypeDeclaration GetParentClass()
		{
			return GetParentTypeDeclaration() as TypeDeclaration;
		}
		/// <summary>
		/// The name with the types of the parameters, if the member has any: Name(Type, Type).
		/// </summary>
		public virtual string Signature
		{
			get { return Name; }
		}
		public virtual bool IsField
		{
			get { return false; }
		}
		#endregion

		#region IMemberElement
		string IMemberElement.GetOverrideCode()
		{
			return SourceModelUtils.GetOverrideCode(this, false, String.Empty, String.Empty);
		}
		string IMemberElement.GetOverrideCode(bool callBase)
		{
			return SourceModelUtils.GetOverrideCode(this, callBase, String.Empty, String.Empty);
		}
		string IMemberElement.GetOverrideCode(bool callBase, string codeBefore, string codeAfter)
		{
			return SourceModelUtils.GetOverrideCode(this, callBase, codeBefore, codeAfter);
		}
		IExpressionCollection IMemberElement.Implements
		{
			get { return ImplementsExpressions; }
		}
		IExpression IMemberElement.NameQualifier
		{
			get { return NameQualifier; }
		}
		#endregion

		#region IHasType, IHasAttributes, IGenericElement
		/// <summary>
		/// The member's type.
		/// </summary>
		ITypeReferenceExpression IHasType.Type
		{
			get { return _MemberTypeReference; }
		}
		/// <summary>
		/// True when the member's type is the given one (or descends from it).
		/// </summary>
		public virtual bool Is(string fullTypeName)
		{
			return _MemberTypeReference != null && _MemberTypeReference.Is(fullTypeName);
		}
		public virtual bool Is(ITypeElement type)
		{
			return _MemberTypeReference != null && _MemberTypeReference.Is(type);
		}
		public virtual bool Is(Type type)
		{
			return _MemberTypeReference != null && _MemberTypeReference.Is(type);
		}
		public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return _MemberTypeReference != null && _MemberTypeReference.Is(resolver, fullTypeName);
		}
		IAttributeElementCollection IHasAttributes.Attributes
		{
			get { return AttributeElements; }
		}
		ITypeParameterCollection IGenericElement.TypeParameters
		{
			get { return TypeParameters; }
		}
		/// <summary>
		/// A declaration in source is the template of its activations, not one of them.
		/// </summary>
		public bool IsActivatedGeneric
		{
			get { return false; }
		}
		IGenericElement IGenericElement.GenericTemplate
		{
			get { return null; }
		}
		#endregion
	}

	/// <summary>
	/// A member with a parameter list: a method, an indexed property, an event, an accessor, a
	/// delegate. The parameters are kept in order; they are also detail nodes when parsed.
	/// </summary>
	[Serializable]
	public abstract class MemberWithParameters : Member, IHasParameters, IWithParameters
	{
		protected LanguageElementCollection _Parameters;
		protected SourceRange _ParamOpenRange;
		protected SourceRange _ParamCloseRange;

		protected MemberWithParameters()
		{
		}
		protected MemberWithParameters(string name)
			: base(name)
		{
		}
		protected MemberWithParameters(string memberType, string name)
			: base(memberType, name)
		{
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			MemberWithParameters member = source as MemberWithParameters;
			if (member == null)
				return;
			_ParamOpenRange = member._ParamOpenRange;
			_ParamCloseRange = member._ParamCloseRange;
			_Parameters = null;
			if (member._Parameters != null)
				foreach (LanguageElement parameter in member._Parameters)
					Parameters.Add(CloneDetail(member, parameter, options));
		}

		#region Parsing
		/// <summary>
		/// Reads the parameter list at the start of the tokens, with its delimiters.
		/// </summary>
		protected void ReadParameters(ParseData data)
		{
			if (!ReadParametersListStart(data))
				return;
			ReadParametersList(data);
			ReadParametersListEnd(data);
		}
		/// <summary>
		/// Takes the parenthesis or bracket that opens the list; false when none stands first.
		/// </summary>
		protected virtual bool ReadParametersListStart(ParseData data)
		{
			if (data == null || data.CurrentToken == null || (data.CurrentToken.Value != "(" && data.CurrentToken.Value != "["))
				return false;
			_ParamOpenRange = data.Dequeue().Range;
			return true;
		}
		/// <summary>
		/// Reads the parameters up to the delimiter that closes the list.
		/// </summary>
		protected virtual void ReadParametersList(ParseData data)
		{
			ElementParserBase parser = _ElementParser;
			if (data == null || parser == null)
				return;
			int depth = 0;
			int closeType = -1;
			foreach (Token token in data.Queue)
			{
				if (token.Value == "(" || token.Value == "[")
					depth++;
				else if ((token.Value == ")" || token.Value == "]") && depth-- == 0)
				{
					closeType = token.Type;
					break;
				}
			}
			SetParameters(parser.ReadParameterList(data, this, closeType));
		}
		/// <summary>
		/// Takes the parenthesis or bracket that closes the list.
		/// </summary>
		protected virtual void ReadParametersListEnd(ParseData data)
		{
			if (data == null || data.CurrentToken == null || (data.CurrentToken.Value != ")" && data.CurrentToken.Value != "]"))
				return;
			_ParamCloseRange = data.Dequeue().Range;
		}
		#endregion

		/// <summary>
		/// The parameters in order.
		/// </summary>
		public LanguageElementCollection Parameters
		{
			get
			{
				if (_Parameters == null)
					_Parameters = new LanguageElementCollection();
				return _Parameters;
			}
		}
		public int ParameterCount
		{
			get { return _Parameters == null ? 0 : _Parameters.Count; }
		}
		IParameterElementCollection IWithParameters.Parameters
		{
			get
			{
				LiteParameterElementCollection result = new LiteParameterElementCollection();
				if (_Parameters != null)
					foreach (object parameter in _Parameters)
						if (parameter is IParameterElement)
							result.Add(parameter);
				return result;
			}
		}
		/// <summary>
		/// Sets the parameter list; the parser adds the parameters as detail nodes too.
		/// </summary>
		public void SetParameters(LanguageElementCollection parameters)
		{
			_Parameters = new LanguageElementCollection();
			if (parameters == null)
				return;
			foreach (object parameter in parameters)
				_Parameters.Add(parameter);
		}
		/// <summary>
		/// Adds a parameter to the list and as a detail node.
		/// </summary>
		public void AddParameter(Param parameter)
		{
			if (parameter == null)
				return;
			Parameters.Add(parameter);
			AddDetailNode(parameter);
		}
		public void RemoveParameter(Param parameter)
		{
			if (parameter == null || _Parameters == null)
				return;
			_Parameters.Remove(parameter);
			RemoveDetailNode(parameter);
		}

		public SourceRange ParamOpenRange
		{
			get { return _ParamOpenRange; }
		}
		public SourceRange ParamCloseRange
		{
			get { return _ParamCloseRange; }
		}
		/// <summary>
		/// From the opening to the closing parenthesis of the parameter list.
		/// </summary>
		public SourceRange ParensRange
		{
			get
			{
				if (_ParamOpenRange.IsEmpty || _ParamCloseRange.IsEmpty)
					return SourceRange.Empty;
				return new SourceRange(_ParamOpenRange.Start, _ParamCloseRange.End);
			}
		}
		public void SetParensRange(SourceRange range)
		{
			if (range.IsEmpty)
			{
				_ParamOpenRange = SourceRange.Empty;
				_ParamCloseRange = SourceRange.Empty;
				return;
			}
			_ParamOpenRange = new SourceRange(range.Start, range.Start.OffsetPoint(0, 1));
			_ParamCloseRange = new SourceRange(range.End.OffsetPoint(0, -1), range.End);
		}
		public void SetParensRange(SourceRange openParen, SourceRange closeParen)
		{
			_ParamOpenRange = openParen;
			_ParamCloseRange = closeParen;
		}

		/// <summary>
		/// The name with the types of the parameters: Name(Type, ref Type).
		/// </summary>
		public override string Signature
		{
			get
			{
				StringBuilder result = new StringBuilder(Name);
				result.Append('(');
				for (int i = 0; i < ParameterCount; i++)
				{
					if (i > 0)
						result.Append(", ");
					Param parameter = Parameters[i] as Param;
					if (parameter == null)
						continue;
					if (parameter.Direction == ArgumentDirection.Ref || parameter.Direction == ArgumentDirection.Out)
						result.Append(parameter.Direction == ArgumentDirection.Ref ? "ref " : "out ");
					else if (parameter.IsParamArray)
						result.Append("params ");
					result.Append(parameter.ParamType);
				}
				result.Append(')');
				return result.ToString();
			}
		}
	}
}
