/*
 * Helper members for a parser that builds a language element tree from VB source. The constructor
 * wraps the source reader in a VB80NewTokenizer, and Parse hands that tokenizer to yyparse as its
 * input. The Parser property and CreateParseData read the parser object held by the tokenizer,
 * which SetParser assigns. The grammar's actions share state through properties such as
 * LastTypeRef, LastRank and LastVariableArrayModifier, which SetMemberType and GetTypeValue read.
 * The other helpers patch visibility, attributes, ranges and links onto elements the grammar has
 * already built.
 */
using System;
using System.Runtime.CompilerServices;
using DevExpress.SolriNex.StructuralParser;
using RalsaBex;

namespace CYLEREL.YaccParser
{
	public partial class VBYaccParser : YaccParserBase
	{
		#region Private methods
        private object temp;
        /// <summary>
        /// Always created as a VB80NewTokenizer. The Parser, LexerWrapper and SetParser members
        /// cast it back to that type.
        /// </summary>
        private yyInput lexerWrapper;
        private int yyMax;

        private ParseData CreateParseData()
        {
            // Each call gets a new, empty TokenQueueBase. The tokenizer must also implement
            // ITokenReader, or the cast throws.
            return new ParseData(Parser, new TokenQueueBase(), (ITokenReader)Parser.Tokenizer);
        }

        Token LastReturnType
        {
            set;
            get;
        }

        /// <summary>
        /// Holds the type reference that the one-argument SetMemberType overloads give to a member,
        /// together with LastRank.
        /// </summary>
        TypeReferenceExpression LastTypeRef
        {
            set;
            get;
        } 

        SourceRange EndRange
        {
            set;
            get;
        }

        public ParserBase Parser
        {
            get
            {
                return ((VB80NewTokenizer)lexerWrapper).Parser;
            }
        }
        public VB80NewTokenizer LexerWrapper
        {
            get
            {
                return (VB80NewTokenizer)lexerWrapper;
            }
        }
        public void SetParser(VB80NewParser parser)
        {
            ((VB80NewTokenizer)lexerWrapper).Parser = parser;
        }

        string GenericString = "(of string)";

        public VBYaccParser(ISourceReader SourceReader, int StartCol, int StartRow)
        {
            lexerWrapper = new VB80NewTokenizer(SourceReader);
        }

        /// <summary>
        /// The explicit cast throws if yyparse returns an object of any other type.
        /// </summary>
        public LanguageElementCollection Parse()
        {
            return (LanguageElementCollection)yyparse(lexerWrapper);
        }


        LanguageElementCollection LastVariableArrayModifier
        {
            set;
            get;
        }

        /// <summary>
        /// Uses LastVariableArrayModifier when the argument is not a collection. The result is the
        /// empty string when neither is available.
        /// </summary>
        string GetTypeValue(object list)
        {
            LanguageElementCollectionBase collection = list as LanguageElementCollectionBase;
            string result = string.Empty;
            if (collection == null)
                collection = LastVariableArrayModifier;
            if (collection != null)
                result = GetTypeValue(result, collection);
            return result;
        }
        
        /// <summary>
        /// Builds the text recursively from the list's nodes. For example, an EmptyParens whose
        /// nodes hold one EmptyCommaDelimiter gives "(,)". Expression nodes add their ToString
        /// text, and nodes of any other kind add nothing.
        /// </summary>
        string GetTypeValue(string result, NodeList lList)
        {
            for (int i = 0; i < lList.Count; i++)
            {
                if (lList[i] is EmptyParens)
                    result += "(" + GetTypeValue(string.Empty, ((LanguageElement)lList[i]).Nodes) + ")";
                if (lList[i] is EmptyCommaDelimiter)
                    result += ",";
                if (lList[i] is Expression)
                    result += ((Expression)lList[i]).ToString();
            }
            return result;
        }

        protected void SetMemberType(object Member)
        {
            SetMemberType(Member, true);
        }

        /// <summary>
        /// Every '(' and ',' anywhere in the text is counted, so "(,)(,)" gives 4, the same as four
        /// dimensions in a single group.
        /// </summary>
        private static int GetRank(string rank)
        {
            int result = 0;
            foreach (char c in rank)
                if (c == '(' || c == ',')
                    result++;
            return result;
        }

        /// <summary>
        /// When the rank is not zero, a new array type reference is built around t and given t's
        /// name and range. Otherwise t itself becomes the member's type. In both cases the
        /// reference is added as a detail node.
        /// </summary>
        private void SetMemberType(object Member, object Type, string rank)
        {
			Member m = Member as Member;
			TypeReferenceExpression t = Type as TypeReferenceExpression;

            if (m != null && t != null)
            {
                // Rank here counts the opening parens and commas in the rank text, so "()" gives 1
                // and "(,)" gives 2; an empty string keeps the plain type reference.
                if (GetRank(rank) != 0)
                {
                    m.MemberTypeReference = new TypeReferenceExpression(t, GetRank(rank));
                    m.MemberTypeReference._Name = t._Name;
                    m.AddDetailNode(m.MemberTypeReference);
                    m.MemberTypeReference.SetRange(t.Range);
                }
                else
                {
                    m.MemberTypeReference = t;
                    m.MemberTypeReference.SetRange(t.Range);
                    m.AddDetailNode(m.MemberTypeReference);
                }
            }
        }
		
		/// <summary>
		/// Array rank used with LastTypeRef. Zero means the type is not an array.
		/// </summary>
		int LastRank
		{
			set;
			get;
		}
        /// <summary>
        /// Works like the overload that takes a rank text, but uses LastTypeRef and LastRank.
        /// AddDetail decides whether the reference is also added as a detail node. Nothing happens
        /// if LastTypeRef is null.
        /// </summary>
        private void SetMemberType(object Member, bool AddDetail)
        {
            Member m = Member as Member;
            if (m != null && LastTypeRef != null)
            {
                if (LastRank != 0)
                {
                    m.MemberTypeReference = new TypeReferenceExpression(LastTypeRef, LastRank);
                    m.MemberTypeReference._Name = LastTypeRef._Name;
                    m.MemberTypeReference.SetRange(LastTypeRef.Range);
                    if (AddDetail)
                        m.AddDetailNode(m.MemberTypeReference);
                }
                else
                {
                    m.MemberTypeReference = LastTypeRef;
                    m.MemberTypeReference.SetRange(LastTypeRef.Range);
                    if (AddDetail)
                        m.AddDetailNode(m.MemberTypeReference);
                }
            }
        }

        /// <summary>
        /// A null token and any unlisted token type both give Private.
        /// </summary>
        private MemberVisibility GetVisibility(Token modifiers)
        {
            if (modifiers == null)
                return MemberVisibility.Private;
            switch (modifiers.Type)
            {
                case 78: return MemberVisibility.Public;
                case 77:
                    // A type-77 token that spans more than 11 characters counts as
                    // ProtectedInternal. A shorter one counts as Protected.
                    if (modifiers.Range.End.Offset - modifiers.Range.Start.Offset > 11)
                        return MemberVisibility.ProtectedInternal;
                    else
                        return MemberVisibility.Protected;
                case 76: return MemberVisibility.Private;
                default: return MemberVisibility.Private;
            }
        }

        private void ProcessAttributes(object list, object attributes)
        {
        }

        /// <summary>
        /// Attributes are set on every element, even when attributeList is null. Visibility is set
        /// only when modifiers is non-null. If modifiers is not a Token, GetVisibility receives
        /// null and gives Private. An element that is not an AccessSpecifiedElement makes the cast
        /// throw.
        /// </summary>
        private void ProcessAttributesAndModifierInDeclaration(object list, object attributes, object modifiers, int IsConst)
        {
            LanguageElementCollection elements = list as LanguageElementCollection;
            LanguageElementCollection attributeList = attributes as LanguageElementCollection;
            Token modifierToken = modifiers as Token;
            if (elements != null)
                foreach (CodeElement element in elements)
                {
                    if (modifiers != null)
                        ((AccessSpecifiedElement)element).SetVisibility(GetVisibility(modifierToken));
                    element.SetAttributes(attributeList);
                }
        }

        /// <summary>
        /// An AccessSpecifiedElement takes priority. It gets the visibility and its token, a fresh
        /// AccessSpecifiers, and the token's range. An Accessor gets only the Visibility value. Any
        /// other element is left unchanged.
        /// </summary>
        private void PatchVisibility(object element, object visibilityToken)
        {
            AccessSpecifiedElement elem = element as AccessSpecifiedElement;
            Token visibility = visibilityToken as Token;
            if (elem != null && visibility != null)
            {
                MemberVisibility memberVisibility = GetVisibility(visibility);
                elem.SetVisibility(memberVisibility, visibility);
                elem.SetAccessSpecifiers(new AccessSpecifiers());
                elem.AccessSpecifiers.SetVisibilityRange(visibility.Range);
                return;
            }
            Accessor ma = element as Accessor;
            if (ma != null && visibility != null)
            {
                ma.Visibility = GetVisibility(visibility);
                return;
            }
        }

        /// <summary>
        /// The call does nothing unless both arguments have the expected types.
        /// </summary>
        private void AddInitializer(object arrayInitializer, object initializer)
        {
            ArrayInitializerExpression elem = arrayInitializer as ArrayInitializerExpression;
            LanguageElement val = initializer as LanguageElement;
            if (elem == null || val == null)
                return;
            elem.Initializers.Add(val);
        }
        
        /// <summary>
        /// A declaration with exactly one variable gives that variable the range of the whole
        /// collection. Non-collections give null.
        /// </summary>
        private object ProcessVariables(object variables)
        {
            RangedLanguageElementCollection collection = variables as RangedLanguageElementCollection;
            if (collection == null)
                return null;
            if (collection.Count == 1)
                collection[0].SetRange(collection.Range);
            return collection;
        }

        /// <summary>
        /// The range is taken from GetRange, and TypeRange is assigned only when that range is not
        /// SourceRange.Empty.
        /// </summary>
        private void SetTypeRange(object target, object type, object modif)
        {
            Member m = target as Member;
            if (m != null && type != null)
            {
                SourceRange range = GetRange(type, type, modif);
                if (range != SourceRange.Empty)
                    m.TypeRange = range;
            }
        }

        /// <summary>
        /// Links the declared variables into a chain in both directions. With three variables, item
        /// 0 gets next 1, item 2 gets previous 1, and the loop runs once (i = 1) to give item 1
        /// next 2 and previous 0. The first item's previous and the last item's next are left
        /// unset. Lists with fewer than two items get no links. A non-Variable item makes the cast
        /// throw.
        /// </summary>
        private void ProcessDeclarators(object elements)
        {
            LanguageElementCollection list = elements as LanguageElementCollection;
            if (list == null)
                return;
            if (list.Count > 1)
            {
                ((Variable)list[0]).SetNextVariable((Variable)list[1]);
                ((Variable)list[list.Count - 1]).SetPreviousVariable((Variable)list[list.Count - 2]);
                for (int i = 1; i < list.Count - 1; i++)
                {
                    ((Variable)list[i]).SetNextVariable((Variable)list[i + 1]);
                    ((Variable)list[i]).SetPreviousVariable((Variable)list[i - 1]);
                }
            }
        }
		#endregion
    }
}
