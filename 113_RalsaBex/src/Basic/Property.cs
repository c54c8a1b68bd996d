/*
 * Parses a property declaration. It sets default public visibility, then reads attributes, access
 * specifiers, the keyword, the name, an optional parameter list, an optional type after a token of
 * type 11 (Object otherwise) and an optional implements list. The parameter-list hooks record the
 * opening and closing token ranges and join them into the parens range. For a property inside an
 * Interface, or one that is abstract, the context moves back to the parent and the end position is
 * marked at once.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class Property : DevExpress.SolriNex.StructuralParser.Property
	{
		public Property() : base()
		{
		}

		public Property(string Name, SourceRange range, LanguageElementCollection parameters) : this()
		{
			_Name = Name;
			SetParameters(parameters);
			_NameRange = range;
		}

		private void ReadImplements(ParseData data)
		{
			// ParseExpressionList is given token type 1041. Only a non-empty result makes this an
			// explicit interface member, and then each expression is added.
			IsExplicitInterfaceMember = false;
			ExpressionCollection expressions = ExpressionParseHelper.ParseExpressionList(data,
				1041);
			if (expressions == null || expressions.Count == 0)
				return;
			IsExplicitInterfaceMember = true;
			int count = expressions.Count;
			for (int i = 0; i < count; i++)
			{
				AddImplementsExpression(expressions[i]);
			}
		}

		/// <summary>
		/// Records the opening token's range for ReadParametersListEnd. It returns false and
		/// consumes nothing when data is missing or the token differs.
		/// </summary>
		protected override bool ReadParametersListStart(ParseData data)
		{
			if (data == null || data.TokenCount == 0)
				return false;

			if (!data.CurrentToken.Match(73))
				return false;

			_IndexOpenRange = data.TokenRange;
			data.Dequeue();
			return true;
		}
		
		/// <summary>
		/// Relies on _IndexOpenRange from ReadParametersListStart. The parens range runs from the
		/// start of the opening token to the end of the closing token.
		/// </summary>
		protected override void ReadParametersListEnd(ParseData data)
		{
			if (data == null || data.TokenCount == 0)
				return;

			if (!data.CurrentToken.Match(74))
				return;
			_IndexCloseRange = data.TokenRange;
			SetParensRange(new SourceRange(_IndexOpenRange.Start, _IndexCloseRange.End));
			data.Dequeue();
		}

		public override void Parse(ParseData data)
		{
			data.Parser.SetContext(this);
			this.SetVisibility(MemberVisibility.Public);
			// IsDefaultVisibility marks Public as assumed rather than read from the source.
			IsDefaultVisibility = true;
			ReadAttributes(data);

			ReadAccessSpecifiers(data);
			data.Dequeue(); //Property
			this.ReadNameAndRange(data, out _Name, out _NameRange);
			if (data.CurrentTokenType == 73)
				ReadParameters(data);

			if (data.CurrentTokenType == 11)
			{
				data.Dequeue();
				DevExpress.SolriNex.StructuralParser.TokenQueueBase memberTypeTokens;
				ReadTypeName(data, out _MemberType, out _TypeRange, out memberTypeTokens);
				ParseMemberTypeReference(data, memberTypeTokens);
			}
			else
				_MemberType = "Object";

			ReadImplements(data);
			// With no parent, the context stays on this property and no end is marked.
			if(Parent==null)
				return;

			if (Parent is Interface || IsAbstract)
			{
				data.Parser.SetContext(Parent);
				MarkEndPosition(data);
			}
		}
    public override BaseElement Clone(ElementCloneOptions options)
		{
			Property result = new Property();
			result.CloneDataFrom(this, options);
			return result;
		}
    public override MemberVisibility[] ValidVisibilities
    {
      get { return base.BaseValidVisibilities; }
    }
    /// <summary>
    /// Visibility counts as fixed only for static properties.
    /// </summary>
    public override bool VisibilityIsFixed
    {
      get
      {
        if (IsStatic)
          return true;
        else
          return false;
      }
    }
	}
}
