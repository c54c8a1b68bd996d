/*
 * Parses Visual Basic expressions from a token queue into syntax-tree nodes, supplying the
 * VB-specific token tests and parse routines that a shared expression parser base class calls back
 * into. Token kinds are compared as integer codes from a nested constant table. Predicate
 * overrides classify tokens as literals, operators, casts or keywords, and mapping methods turn
 * tokens into relational, assignment and binary operator values. ParseUnaryExpression and
 * ParsePrimaryExpression dispatch on the current token to specialised routines, and
 * ParsePrimaryExpressionTail then recursively wraps the result in member accesses, calls, indexers
 * and "!" lookups. The queue is the only shared state: each routine consumes tokens from its
 * front, and the next routine continues from wherever the previous one stopped.
 */
using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex {
  /// <summary>
  /// Abstract because a derived class must supply VBTokens, which answers the identifier, keyword,
  /// standard-type and cast-target questions that this class cannot answer from token codes alone.
  /// </summary>
  public abstract class VBExpressionParserBase : ExpressionParserBase {
    /// <summary>
    /// Integer codes matched against Token.Type by every switch below; they must agree with the
    /// codes the tokenizer assigns, or the predicates silently stop recognising those tokens.
    /// </summary>
    static class TokenTypes {
      public const int Colon = 23;
      public const int LeftCurly = 27;
      public const int Dot = 34;
      public const int EqualSign = 42;
      public const int StringLiteral = 47;
      public const int IsKeyword = 62;
      public const int NewKeyword = 68;
      public const int RefKeyword = 72;
      public const int LeftParen = 73;
      public const int RightParen = 74;
      public const int OutKeyword = 81;
      public const int CharLiteral = 98;
      public const int TypeOfKeyword = 100;
      public const int ObjectType = 109;
      public const int Times = 113;
      public const int Plus = 115;
      public const int Minus = 116;
      public const int Divide = 117;
      public const int Caret = 119;
      public const int Exclamation = 120;
      public const int LessThan = 121;
      public const int GreaterThan = 122;
      public const int LessOrEqual = 129;
      public const int GreaterOrEqual = 130;
      public const int IntegerLiteral = 131;
      public const int FloatLiteral = 132;
      public const int DecimalLiteral = 133;
      public const int DateLiteral = 134;
      public const int Ampersand = 135;
      public const int NotEqual = 139;
      public const int PlusEqual = 140;
      public const int MinusEqual = 141;
      public const int TimesEqual = 142;
      public const int DivideEqual = 143;
      public const int AmpersandEqual = 145;
      public const int CaretEqual = 147;
      public const int ShiftLeftEqual = 148;
      public const int ShiftRightEqual = 149;
      public const int BlankSpace = 162;
      public const int CBoolKeyword = 163;
      public const int CByteKeyword = 164;
      public const int CCharKeyword = 165;
      public const int CDateKeyword = 166;
      public const int CDblKeyword = 167;
      public const int CDecKeyword = 168;
      public const int CIntKeyword = 169;
      public const int CLngKeyword = 170;
      public const int CObjKeyword = 171;
      public const int CShortKeyword = 172;
      public const int CSngKeyword = 173;
      public const int CStrKeyword = 174;
      public const int AddressOfKeyword = 1002;
      public const int AndKeyword = 1004;
      public const int AndAlsoKeyword = 1005;
      public const int ByRefKeyword = 1009;
      public const int ByValKeyword = 1010;
      public const int CTypeKeyword = 1024;
      public const int DirectCastKeyword = 1028;
      public const int GetTypeKeyword = 1038;
      public const int LikeKeyword = 1045;
      public const int MeKeyword = 1047;
      public const int ModKeyword = 1048;
      public const int MyBaseKeyword = 1052;
      public const int MyClassKeyword = 1053;
      public const int NotKeyword = 1055;
      public const int NothingKeyword = 1056;
      public const int OrKeyword = 1062;
      public const int OrElseKeyword = 1063;
      public const int ParamArrayKeyword = 1067;
      public const int XorKeyword = 1092;
      public const int BackSlash = 1099;
      public const int BackSlashEqual = 1100;
      public const int XmlLiteral = 1108;
      public const int IsNotKeyword = 1109;
      public const int OfKeyword = 1113;
    }

    /// <summary>
    /// The parser passed here is later read back through Parser in IsMethodCall, to find the method
    /// that encloses the expression being parsed.
    /// </summary>
    public VBExpressionParserBase(ParserBase parser) : base(parser) { }

    #region AST
    #region Tokens
    /// <summary>
    /// Used for the identifier, standard-type, keyword and cast-target checks.
    /// </summary>
    public abstract VBTokensBase VBTokens { get; }
    /// <summary>
    /// Nothing and XML literals count as literals, so ParsePrimaryExpression sends them to
    /// ParsePrimitiveExpression along with strings, characters, numbers and dates.
    /// </summary>
    protected override bool IsLiteral(Token token) {
      switch (token.Type) {
        case TokenTypes.StringLiteral:
        case TokenTypes.CharLiteral:
        case TokenTypes.IntegerLiteral:
        case TokenTypes.FloatLiteral:
        case TokenTypes.DecimalLiteral:
        case TokenTypes.DateLiteral:
        case TokenTypes.NothingKeyword:
        case TokenTypes.XmlLiteral:
          return true;
        default:
          return false;
      }
    }
    protected override bool IsIdentifier(Token token) {
      return VBTokens.IsIdentifier(token);
    }
    /// <summary>
    /// Not is included here, but ParseUnaryOperatorExpression gives it a wider operand than + and
    /// -.
    /// </summary>
    protected override bool IsUnaryOperator(Token token) {
      switch (token.Type) {
        case TokenTypes.Plus:
        case TokenTypes.Minus:
        case TokenTypes.NotKeyword:
          return true;
        default:
          return false;
      }
    }
    protected override bool IsAddressOfOperator(Token token) {
      switch (token.Type) {
        case TokenTypes.AddressOfKeyword:
          return true;
        default:
          return false;
      }
    }
    protected override bool IsAdditiveOperator(Token token) {
      switch (token.Type) {
        case TokenTypes.Plus:
        case TokenTypes.Minus:
          return true;
        default:
          return false;
      }
    }
    /// <summary>
    /// The caret, Mod and backslash share this set with * and /, so the base parser gives them the
    /// same multiplicative level.
    /// </summary>
    protected override bool IsMultiplicativeOperator(Token token) {
      switch (token.Type) {
        case TokenTypes.Times:
        case TokenTypes.Divide:
        case TokenTypes.Caret:
        case TokenTypes.ModKeyword:
        case TokenTypes.BackSlash:
          return true;
        default:
          return false;
      }
    }
    /// <summary>
    /// Is and IsNot appear both here and in the type-check set, while = and &lt;&gt; are left to
    /// IsEqualityOperator.
    /// </summary>
    protected override bool IsRelationalOperator(Token token) {
      switch (token.Type) {
        case TokenTypes.IsKeyword:
        case TokenTypes.LessThan:
        case TokenTypes.GreaterThan:
        case TokenTypes.LessOrEqual:
        case TokenTypes.GreaterOrEqual:
        case TokenTypes.LikeKeyword:
        case TokenTypes.IsNotKeyword:
          return true;
        default:
          return false;
      }
    }
    /// <summary>
    /// CreateTypeCheckOperator uses the same two tokens to decide between an IsNot node and an Is
    /// node.
    /// </summary>
    protected override bool IsTypeCheckOperator(Token token) {
      switch (token.Type) {
        case TokenTypes.IsKeyword:
        case TokenTypes.IsNotKeyword:
          return true;
        default:
          return false;
      }
    }
    protected override bool IsEqualityOperator(Token token) {
      switch (token.Type) {
        case TokenTypes.EqualSign:
        case TokenTypes.NotEqual:
          return true;
        default:
          return false;
      }
    }
    /// <summary>
    /// Object is accepted in addition to whatever VBTokens reports as a standard type.
    /// </summary>
    protected override bool IsStandardType(Token token) {
      return VBTokens.IsStandardType(token.Type) || token.Match(TokenTypes.ObjectType);
    }
    /// <summary>
    /// Any of these three routes the token to ParseArgumentDirectionExpression from
    /// ParseUnaryExpression.
    /// </summary>
    protected override bool IsDirectionKeyword(Token token) {
      switch (token.Type) {
        case TokenTypes.ByRefKeyword:
        case TokenTypes.ByValKeyword:
        case TokenTypes.ParamArrayKeyword:
          return true;
        default:
          return false;
      }
    }
    /// <summary>
    /// Me and MyClass both yield an instance reference; MyBase is handled separately as a base
    /// reference.
    /// </summary>
    protected override bool IsInstanceReference(Token token) {
      return token.Match(TokenTypes.MeKeyword) || token.Match(TokenTypes.MyClassKeyword);
    }
    protected override bool IsBaseReference(Token token) {
      return token.Match(TokenTypes.MyBaseKeyword);
    }
    /// <summary>
    /// Both And and &amp; satisfy this test, although GetBinaryOperatorType maps &amp; to Concat
    /// rather than BitwiseAnd.
    /// </summary>
    protected override bool IsAndOperator(Token token) {
      return token.Type == TokenTypes.AndKeyword || token.Type == TokenTypes.Ampersand;
    }
    protected override bool IsXorOperator(Token token) {
      return token.Type == TokenTypes.XorKeyword;
    }
    protected override bool IsOrOperator(Token token) {
      return token.Type == TokenTypes.OrKeyword;
    }
    protected override bool IsConditionalAnd(Token token) {
      return token.Type == TokenTypes.AndAlsoKeyword;
    }
    protected override bool IsConditionalOr(Token token) {
      return token.Type == TokenTypes.OrElseKeyword;
    }
    /// <summary>
    /// A null token gives false here instead of being dereferenced, unlike the other predicates.
    /// </summary>
    protected override bool IsLogicalInversion(Token token) {
      return token == null ? false : token.Match(TokenTypes.NotKeyword);
    }
    /// <summary>
    /// Only compound operators are listed; a plain = is not treated as an assignment here, although
    /// GetAssignmentOperatorFromToken maps it to Assignment.
    /// </summary>
    protected override bool IsAssignment(Token token) {
      switch (token.Type) {
        case TokenTypes.PlusEqual:
        case TokenTypes.MinusEqual:
        case TokenTypes.TimesEqual:
        case TokenTypes.DivideEqual:
        case TokenTypes.AmpersandEqual:
        case TokenTypes.CaretEqual:
        case TokenTypes.ShiftLeftEqual:
        case TokenTypes.ShiftRightEqual:
        case TokenTypes.BackSlashEqual:
          return true;
        default:
          return false;
      }
    }
    /// <summary>
    /// Every token accepted here is passed to ParseTypeCastExpression, which builds a node only for
    /// cast-target tokens, DirectCast and CType and returns null for the rest.
    /// </summary>
    protected virtual bool IsTypeCastToken(Token token) {
      switch (token.Type) {
        case TokenTypes.CBoolKeyword:
        case TokenTypes.CByteKeyword:
        case TokenTypes.CCharKeyword:
        case TokenTypes.CDateKeyword:
        case TokenTypes.CDblKeyword:
        case TokenTypes.CDecKeyword:
        case TokenTypes.CIntKeyword:
        case TokenTypes.CLngKeyword:
        case TokenTypes.CObjKeyword:
        case TokenTypes.CShortKeyword:
        case TokenTypes.CSngKeyword:
        case TokenTypes.CStrKeyword:
        case TokenTypes.CTypeKeyword:
        case TokenTypes.DirectCastKeyword:
          return true;
        default:
          return false;
      }
    }
    protected bool IsCastTargetToken(Token token) {
      return VBTokens.IsCastTargetToken(token);
    }
    /// <summary>
    /// Is and IsNot are not listed, so they map to None even though IsRelationalOperator accepts
    /// them.
    /// </summary>
    protected override RelationalOperator GetRelationalOperatorFromToken(Token token) {
      if (token == null) return RelationalOperator.None;
      switch (token.Type) {
        case TokenTypes.EqualSign:
          return RelationalOperator.Equal;
        case TokenTypes.NotEqual:
          return RelationalOperator.NotEqualTo;
        case TokenTypes.LessThan:
          return RelationalOperator.LessThan;
        case TokenTypes.GreaterThan:
          return RelationalOperator.GreaterThan;
        case TokenTypes.LessOrEqual:
          return RelationalOperator.LessThanEqualTo;
        case TokenTypes.GreaterOrEqual:
          return RelationalOperator.GreaterThanEqualTo;
        case TokenTypes.LikeKeyword:
          return RelationalOperator.Like;
        default:
          return RelationalOperator.None;
      }
    }
    /// <summary>
    /// For example, a "+=" token maps to PlusEquals, while "&amp;=" maps to BitAndEquals and "^="
    /// maps to XorEquals.
    /// </summary>
    protected override AssignmentOperatorType GetAssignmentOperatorFromToken(Token currentToken) {
      if (currentToken == null) return AssignmentOperatorType.None;
      switch (currentToken.Type) {
        case TokenTypes.EqualSign:
          return AssignmentOperatorType.Assignment;
        case TokenTypes.PlusEqual:
          return AssignmentOperatorType.PlusEquals;
        case TokenTypes.MinusEqual:
          return AssignmentOperatorType.MinusEquals;
        case TokenTypes.TimesEqual:
          return AssignmentOperatorType.StarEquals;
        case TokenTypes.DivideEqual:
          return AssignmentOperatorType.SlashEquals;
        case TokenTypes.BackSlashEqual:
          return AssignmentOperatorType.BackSlashEquals;
        case TokenTypes.AmpersandEqual:
          return AssignmentOperatorType.BitAndEquals;
        case TokenTypes.CaretEqual:
          return AssignmentOperatorType.XorEquals;
        case TokenTypes.ShiftLeftEqual:
          return AssignmentOperatorType.ShiftLeftEquals;
        case TokenTypes.ShiftRightEqual:
          return AssignmentOperatorType.ShiftRightEquals;
        default:
          return AssignmentOperatorType.None;
      }
    }
    /// <summary>
    /// Tokens without a case, such as the backslash, caret, Like and IsNot, fall through to None.
    /// </summary>
    protected override BinaryOperatorType GetBinaryOperatorType(Token token) {
      if (token == null) return BinaryOperatorType.None;
      switch (token.Type) {
        case TokenTypes.Plus:
          return BinaryOperatorType.Add;
        case TokenTypes.EqualSign:
          return BinaryOperatorType.ValueEquality;
        case TokenTypes.AndKeyword:
          return BinaryOperatorType.BitwiseAnd;
        case TokenTypes.AndAlsoKeyword:
          return BinaryOperatorType.BooleanAnd;
        case TokenTypes.OrKeyword:
          return BinaryOperatorType.BitwiseOr;
        case TokenTypes.OrElseKeyword:
          return BinaryOperatorType.BooleanOr;
        case TokenTypes.XorKeyword:
          return BinaryOperatorType.LogicalXOr;
        case TokenTypes.ModKeyword:
          return BinaryOperatorType.Modulus;
        case TokenTypes.Minus:
          return BinaryOperatorType.Subtract;
        case TokenTypes.Times:
          return BinaryOperatorType.Multiply;
        case TokenTypes.Divide:
          return BinaryOperatorType.Divide;
        case TokenTypes.GreaterThan:
          return BinaryOperatorType.GreaterThan;
        case TokenTypes.LessThan:
          return BinaryOperatorType.LessThan;
        case TokenTypes.GreaterOrEqual:
          return BinaryOperatorType.GreaterThanOrEqual;
        case TokenTypes.LessOrEqual:
          return BinaryOperatorType.LessThanOrEqual;
        case TokenTypes.IsKeyword:
          return BinaryOperatorType.IdentityEquality;
        case TokenTypes.NotEqual:
          return BinaryOperatorType.IdentityInequality;
        case TokenTypes.Ampersand:
          return BinaryOperatorType.Concat;
        default:
          return BinaryOperatorType.None;
      }
    }
    #endregion
    /// <summary>
    /// Array bounds in a type reference are delimited by parentheses rather than square brackets.
    /// </summary>
    protected override TypeReferenceExpression ParseArrayTypeReference(TokenQueueBase queue, TypeReferenceExpression expression) {
      return ParseArrayTypeReference(queue, expression, TokenTypes.LeftParen, TokenTypes.RightParen, true);
    }
    /// <summary>
    /// Any token whose text is a keyword is accepted, checked by its value rather than by its type
    /// code.
    /// </summary>
    protected override bool IsTypeReferenceElement(Token token) {
      return IsIdentifier(token) || VBTokens.IsKeyword(token.Value) || IsStandardType(token);
    }
    protected override TypeCheck CreateTypeCheckOperator(Expression left, Token token, Expression right) {
      return token.Type == TokenTypes.IsNotKeyword ? new IsNot(left, token, right) : new Is(left, token, right);
    }
    /// <summary>
    /// Drops leading blank-space tokens but never removes the last token, so a queue of blank,
    /// blank, x becomes x, while a queue holding a single blank keeps it.
    /// </summary>
    void SkipBlankTokens(TokenQueueBase queue) {
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        while (queue.Count > 1 && token.Match(TokenTypes.BlankSpace)) {
          queue.Dequeue();
          // The current token is re-read after each dequeue so the loop tests the new front of the
          // queue.
          if (queue.Count > 0)
            token = queue.CurrentToken;
        }
      }
    }
    /// <summary>
    /// Consumes exactly one token and leaves the conversion of its text to a primitive type and
    /// value to VBPrimitiveTypeUtils; on an empty queue it returns null without touching anything.
    /// </summary>
    protected PrimitiveExpression ParsePrimitiveExpression(TokenQueueBase queue) {
      PrimitiveExpression primitiveExpression = null;
      if (queue.Count > 0) {
        Token token = queue.DequeueToken();
        primitiveExpression = new PrimitiveExpression(token.EscapedValue, token.Range);
        primitiveExpression.Literal = token.EscapedValue;
        primitiveExpression.PrimitiveType = VBPrimitiveTypeUtils.ToPrimitiveType(token);
        primitiveExpression.PrimitiveValue = VBPrimitiveTypeUtils.ToPrimitiveValue(token);
        primitiveExpression.SetStart(token.Range);
        primitiveExpression.SetEnd(token.Range);
      }
      return primitiveExpression;
    }
    /// <summary>
    /// Consumes the operator token and then parses its operand; if the operand cannot be parsed,
    /// null is returned but the operator token stays consumed.
    /// </summary>
    protected Expression ParseUnaryOperatorExpression(TokenQueueBase queue) {
      Expression expression = null;
      if (queue.Count > 0) {
        Token token = queue.DequeueToken();
        Expression rightExpression = null;
        UnaryOperatorExpression unaryOperatorExpression = null;
        if (IsLogicalInversion(token)) {
          // Not takes its operand from ParseRelationalExpression, so it covers a whole comparison,
          // while + and - bind only to the primary expression that follows.
          rightExpression = ParseRelationalExpression(queue);
          if (rightExpression != null)
            unaryOperatorExpression = CreateLogicalInversion(token, rightExpression) as UnaryOperatorExpression;
        }
        else {
          rightExpression = ParsePrimaryExpression(queue);
          if (rightExpression != null)
            unaryOperatorExpression = new UnaryOperatorExpression(token, rightExpression);
        }
        // The node spans from the operator token to the end of the operand.
        if (rightExpression != null && unaryOperatorExpression != null) {
          if (token != null)
            unaryOperatorExpression.SetStart(token.Range);
          unaryOperatorExpression.SetEnd(rightExpression.Range);
          expression = unaryOperatorExpression;
        }
      }
      return expression;
    }
    /// <summary>
    /// Parses a TypeOf test such as TypeOf obj Is Foo, producing obj as the left operand and Foo as
    /// the type; any failure returns null after the tokens read so far have been consumed.
    /// </summary>
    protected TypeOfIsExpression ParseTypeOfIsExpression(TokenQueueBase queue) {
      if (queue == null || queue.Count == 0)
        return null;
      Token token = queue.DequeueToken();
      if (token == null || !token.Match(TokenTypes.TypeOfKeyword))
        return null;
      // Parsing stops at shift-expression level, leaving the token between the two operands in the
      // queue.
      Expression beginning = ParseShiftExpression(queue);
      if (beginning == null)
        return null;
      if (queue.Count == 0)
        return null;
      // The token between the operand and the type is dropped without being examined.
      queue.Dequeue();
      Expression ending = ParseShiftExpression(queue);
      if (ending == null)
        return null;
      // Only a type reference or an element reference is accepted as the right operand; any other
      // expression makes the method return null.
      TypeReferenceExpression typeReference = null;
      if (ending is TypeReferenceExpression)
        typeReference = (TypeReferenceExpression)ending;
      else if (ending is ElementReferenceExpression) {
        // An element reference is rebuilt as a type reference with the same name and range.
        typeReference = new TypeReferenceExpression(ending.Name, ending.Range);
        typeReference.NameRange = ending.Range;
      }
      if (typeReference == null)
        return null;
      TypeOfIsExpression typeOfIsExpression = new TypeOfIsExpression(beginning, typeReference);
      if (typeReference != null) {
        typeOfIsExpression.AddNode(beginning);
        typeOfIsExpression.AddNode(typeReference);
      }
      // The range runs from the TypeOf token to the end of the type operand.
      typeOfIsExpression.SetStart(token.Range);
      typeOfIsExpression.SetEnd(ending.Range);
      return typeOfIsExpression;
    }
    /// <summary>
    /// The operand is parsed as a full unary expression; if it fails, null is returned with
    /// AddressOf already consumed.
    /// </summary>
    Expression ParseAddressOfExpression(TokenQueueBase queue, Token token) {
      Expression expression = null;
      queue.Dequeue(); // AddressOf
      Expression exp = ParseUnaryExpression(queue);
      if (exp != null) {
        AddressOfExpression qualifierExpression = new AddressOfExpression(token, exp);
        expression = qualifierExpression;
      }
      return expression;
    }
    /// <summary>
    /// Consumes the modifier and parses the rest with the full Parse entry point, so the operand
    /// can be any expression.
    /// </summary>
    Expression ParseArgumentDirectionExpression(TokenQueueBase queue, Token token) {
      Expression expression = null;
      queue.Dequeue(); // modifier
      Expression exp = Parse(queue);
      if (exp != null) {
        if (exp is ElementReferenceExpression) {
          // Only Out and Ref tokens mark an element-reference operand as modified; ByRef does not
          // set this flag.
          if (token.Match(TokenTypes.OutKeyword) || token.Match(TokenTypes.RefKeyword))
            (exp as ElementReferenceExpression).IsModified = true;
        }
        ArgumentDirectionExpression direction = new ArgumentDirectionExpression(token, exp);
        // Direction defaults to In, so ByVal and ParamArray both produce In, and only ByRef
        // changes it to Ref.
        direction.Direction = ArgumentDirection.In;
        if (token.Match(TokenTypes.ByRefKeyword))
          direction.Direction = ArgumentDirection.Ref;
        direction.AddDetailNode(exp);
        direction.SetStart(token.Range);
        direction.SetEnd(exp.Range);
        expression = direction;
      }
      return expression;
    }
    /// <summary>
    /// As called from ParsePrimaryExpression, the token passed in is still at the front of the
    /// queue, so the first of the two dequeues in each branch removes the keyword itself.
    /// </summary>
    protected virtual Expression ParseTypeCastExpression(TokenQueueBase queue, Token token) {
      if (IsCastTargetToken(token)) {
        queue.Dequeue(); // (
        queue.Dequeue(); // target
        // Whatever follows the two dropped tokens is parsed as the operand, and the next remaining
        // token, if any, is taken as the closing parenthesis that ends the node.
        Expression expression = Parse(queue);
        Token rParen = null;
        if (queue.Count > 0)
          rParen = queue.DequeueToken();
        CastTargetExpression castTarget = new CastTargetExpression(token, expression);
        if (rParen != null)
          castTarget.SetEnd(rParen.Range);
        return castTarget;
      }
      // Handles DirectCast(expr, Type): operand, a separating token dropped if present, a type
      // reference, then the closing token that supplies the end of the range.
      if (token.Match(TokenTypes.DirectCastKeyword)) {
        queue.Dequeue(); // '('
        queue.Dequeue(); // 'DirectCast'
        Expression expression = Parse(queue);
        if (queue.Count > 0)
          queue.Dequeue(); // ','
        TypeReferenceExpression typeReference = ParseTypeReferenceExpression(queue);
        Token rParen = null;
        if (queue.Count > 0)
          rParen = queue.DequeueToken();
        DirectCastExpression directCastExpression = new DirectCastExpression(typeReference, expression);
        directCastExpression.SetStart(token.Range);
        if (rParen != null)
          directCastExpression.SetEnd(rParen.Range);
        return directCastExpression;
      }
      // CType follows exactly the same token sequence as DirectCast but produces a
      // CTypeExpression.
      if (token.Match(TokenTypes.CTypeKeyword)) {
        queue.Dequeue(); // '('
        queue.Dequeue(); // 'CType'
        Expression expression = Parse(queue);
        if (queue.Count > 0)
          queue.Dequeue(); // ','
        TypeReferenceExpression typeReference = ParseTypeReferenceExpression(queue);
        Token rParen = null;
        if (queue.Count > 0)
          rParen = queue.DequeueToken();
        CTypeExpression cTypeExpression = new CTypeExpression(typeReference, expression);
        cTypeExpression.SetStart(token.Range);
        if (rParen != null)
          cTypeExpression.SetEnd(rParen.Range);
        return cTypeExpression;
      }
      return null;
    }
    /// <summary>
    /// Wraps the inner expression only when a right parenthesis follows it; otherwise the bare
    /// inner expression is returned and that next token is left in the queue.
    /// </summary>
    Expression ParseParenthesizedExpression(TokenQueueBase queue, Token token) {
      Expression expression = null;
      queue.Dequeue();
      expression = Parse(queue);
      if (expression != null && queue.Count > 0) {
        Token parenCurrentToken = queue.CurrentToken;
        if (parenCurrentToken != null && parenCurrentToken.Type == TokenTypes.RightParen) {
          queue.Dequeue();
          Expression parenthesized = new ParenthesizedExpression(expression);
          parenthesized.SetStart(token.Range);
          parenthesized.SetEnd(parenCurrentToken.Range);
          expression = parenthesized;
          }
        }
      return expression;
    }

    /// <summary>
    /// Parses <c>GetType (TheType)</c> to have an type reference of TheType and a range from GetType .. ).
    /// </summary>
    Expression ParseGetTypeExpression(TokenQueueBase queue, Token token) {
      // Two tokens are dropped before the type is parsed, and if no type reference results, null
      // is returned with those tokens gone.
      Expression expression = null;
      queue.Dequeue(); // GetType
      queue.Dequeue(); // (
      TypeReferenceExpression typeReference = ParseTypeReferenceExpression(queue);
      if (typeReference != null) {
        TypeOfExpression typeOfExpression = new TypeOfExpression(typeReference);
        typeOfExpression.AddNode(typeReference);
        typeOfExpression.SetStart(token.Range);
        // The token after the type is consumed as the closing parenthesis and supplies the end of
        // the range.
        Token rparen = queue.DequeueToken();
        if (rparen != null)
          typeOfExpression.SetEnd(rparen.Range);
        expression = typeOfExpression;
      }
      return expression;
    }
    /// <summary>
    /// Builds either an object creation or an array creation after New. For example, New Foo(1, 2)
    /// gives an ObjectCreationExpression with two arguments and a parentheses range, while New
    /// Integer(2) {1, 2, 3} gives an ArrayCreateExpression because a curly brace follows the
    /// arguments.
    /// </summary>
    Expression ParseObjectCreationExpression(TokenQueueBase queue, Token token) {
      Expression expression = null;
      queue.Dequeue(); // New

      // The queue is analyzed with the VB analyzer before HasUnparentedCurlyBraceOpen is read, and
      // that flag tells the type-reference parse whether an array type is wanted.
      VBTokenQueueAnalyzer analyzer = new VBTokenQueueAnalyzer();
      queue.Analyze(analyzer);
      bool needArray = queue.HasUnparentedCurlyBraceOpen;

      TypeReferenceExpression typeReference = ParseTypeReferenceExpression(queue, needArray);
      typeReference = ParseGenericTypeReference(queue, typeReference);
      Token lparen = null;
      Token rparen = null;

      if (typeReference != null) {
        // The range starts at New and ends at the type; it is extended to the closing parenthesis,
        // a type tail or an initializer, whichever is parsed last.
        SourcePoint start = token.Range.Start;
        SourcePoint end = typeReference.Range.End;

        ExpressionCollection args = null;
        ArrayInitializerExpression arrayInitializer = null;
        bool isArray = false;

        // When the type is followed by a parenthesis, that group is parsed as the argument list
        // and the next token is consumed as its closing parenthesis.
        if (queue.Count > 0 && queue.CurrentToken.Match(TokenTypes.LeftParen)) {
          lparen = queue.Dequeue(); // '('
          args = ParseExpressionList(queue);
          Token rp = queue.DequeueToken(); // ')'
          rparen = rp;
          if (rp != null)
            end = rp.Range.End;

          // A type that is already an array type makes the parenthesised group array bounds
          // instead of constructor arguments.
          if (typeReference.IsArrayType) {
            // case 2 (n,n)(n,n)
            isArray = true;
          }
          else if (queue.Count > 0 && queue.CurrentToken.Match(TokenTypes.LeftParen)) {
            // case 3 (n,n)(n)(n,n)
            isArray = true;
            // A second parenthesised group after the arguments is parsed as the remainder of the
            // type, and the end moves only if that remainder reaches further.
            typeReference = ParseTypeReferenceTail(queue, typeReference);
            if (typeReference.Range.End > end)
              end = typeReference.Range.End;
          }
        }
        // A curly brace forces an array creation whether or not bounds were given, and the
        // initializer supplies the end of the range.
        if (queue.Count > 0 && queue.CurrentToken.Match(TokenTypes.LeftCurly)) {
          isArray = true;
          arrayInitializer = ParseArrayInitializer(queue);
          end = arrayInitializer.Range.End;
        }
        if (isArray) {
          ArrayCreateExpression arrayCreate = new ArrayCreateExpression(typeReference, args, arrayInitializer);
          arrayCreate.AddNode(typeReference);
          if (args != null) {
            for (int i = 0; i < args.Count; i++)
              arrayCreate.AddDetailNode(args[i]);
          }
          if (arrayInitializer != null)
            arrayCreate.AddDetailNode(arrayInitializer);
          arrayCreate.SetStart(start);
          arrayCreate.SetEnd(end);
          expression = arrayCreate;
        }
        else {
          // Without a parenthesis, args stays null; the parentheses range is recorded only when
          // both the opening and the closing token were consumed.
          TypeReferenceExpression typeCreate = typeReference;
          ObjectCreationExpression objectCreate = new ObjectCreationExpression(typeCreate, args);
          objectCreate.AddNode(typeCreate);
          if (args != null) {
            for (int i = 0; i < args.Count; i++)
              objectCreate.AddDetailNode(args[i]);
          }
          objectCreate.SetStart(start);
          objectCreate.SetEnd(end);
          if (lparen != null && rparen != null)
            objectCreate.SetParensRange(lparen, rparen);
          expression = objectCreate;
        }
      }
      return expression;
    }
    /// <summary>
    /// Blank tokens are skipped first, then the current token chooses among unary operators,
    /// AddressOf, direction keywords and primary expressions, in that order; an empty queue gives
    /// null.
    /// </summary>
    protected override Expression ParseUnaryExpression(TokenQueueBase queue) {
      Expression expression = null;
      SkipBlankTokens(queue);
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsUnaryOperator(token))
          expression = ParseUnaryOperatorExpression(queue);
        else if (IsAddressOfOperator(token))
          expression = ParseAddressOfExpression(queue, token);
        else if (IsDirectionKeyword(token))
          expression = ParseArgumentDirectionExpression(queue, token);
        else
          expression = ParsePrimaryExpression(queue);
      }
      return expression;
    }
    /// <summary>
    /// The order of the tests matters: a token that is both a literal and an identifier, for
    /// example, is parsed as a literal because that test comes first.
    /// </summary>
    protected override Expression ParsePrimaryExpression(TokenQueueBase queue) {
      Expression expression = null;
      SkipBlankTokens(queue);

      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsLiteral(token))
          expression = ParsePrimitiveExpression(queue);
        else if (IsIdentifier(token))
          expression = CreateElementReferenceExpression(queue);
        else if (IsStandardType(token))
          expression = CreateTypeReferenceExpression(queue);
        else if (IsInstanceReference(token))
          expression = CreateInstanceReference(queue);
        else if (IsBaseReference(token))
          expression = CreateBaseReferenceExpression(queue);
        else if (IsTypeCastToken(token))
          expression = ParseTypeCastExpression(queue, token);
        else if (token.Type == TokenTypes.LeftParen)
          expression = ParseParenthesizedExpression(queue, token);
        else if (token.Type == TokenTypes.GetTypeKeyword)
          expression = ParseGetTypeExpression(queue, token);
        else if (token.Type == TokenTypes.TypeOfKeyword)
          expression = ParseTypeOfIsExpression(queue);
        else if (token.Type == TokenTypes.NewKeyword)
          expression = ParseObjectCreationExpression(queue, token);
        else if (token.Type == TokenTypes.LeftCurly) {
          // A leading curly brace is parsed as an array initializer.
          ArrayInitializerExpression arrayInitializer = ParseArrayInitializer(queue);
          if (arrayInitializer != null)
            expression = arrayInitializer;
        }
        else if (token.Type == TokenTypes.Dot) {
          // A leading dot or exclamation mark yields a MemberAccessExpression holding only that
          // token; ParsePrimaryExpressionTail treats such a node as already followed by a dot, so
          // the next token becomes its member name.
          queue.Dequeue();
          expression = new MemberAccessExpression(token.EscapedValue, token.Range);
          expression.SetStart(token.Range);
          expression.SetEnd(token.Range);
        }
          else if (token.Type == TokenTypes.Exclamation)
            {
            queue.Dequeue();
            expression = new MemberAccessExpression(token.EscapedValue, token.Range);
            expression.SetStart(token.Range);
            expression.SetEnd(token.Range);
            }
          }
      // An unrecognised token leaves expression null, and the tail then returns null with the
      // queue unchanged.
      return ParsePrimaryExpressionTail(queue, expression);
    }
    /// <summary>
    /// Returns the first variable named name in list order, searching each node's own children
    /// before moving on; the scan stops at the first call, expression or assignment node. Names are
    /// compared with string equality, so matching is case-sensitive.
    /// </summary>
    BaseVariable SearchLocalInNodes(NodeList nodes, string name) {
      int nodeCount = nodes.Count;
      for (int i = 0; i < nodeCount; i++) {
        LanguageElement node = (LanguageElement)nodes[i];
        BaseVariable variable = node as BaseVariable;
        if (variable != null && variable.Name == name)
          return variable;
        else if (node is MethodCallExpression || node is Expression || node is Assignment)
          break; //Only want the first variable.
        variable = FindLocalVariable(node, name);
        if (variable != null)
          return variable;
      }
      return null;
    }
    /// <summary>
    /// Detail nodes are searched before ordinary child nodes, and the first match found wins.
    /// </summary>
    BaseVariable FindLocalVariable(LanguageElement scope, string name) {
      return SearchLocalInNodes(scope.DetailNodes, name) ?? SearchLocalInNodes(scope.Nodes, name);
    }
    /// <summary>
    /// Returns true, meaning "parse as a method call", whenever it cannot decide: no parser, no
    /// context, no enclosing method, a qualified expression or an empty name. Otherwise x(1) is
    /// treated as a call only if no local variable named x is found in the enclosing method.
    /// </summary>
    bool IsMethodCall(Expression expression) {
      if (expression == null)
        return false;
      ParserBase parser = Parser;
      if (parser == null)
        return true;
      LanguageElement ctx = parser.Context;
      if (ctx == null)
        return true;
      Method m = null;
      if (ctx is Method)
        m = (Method)ctx;
      else
        m = ctx.GetParentMethod();
      if (m == null)
        return true;
      if (expression is IHasQualifier && ((IHasQualifier)expression).Qualifier != null)
        return true;
      if (expression.Name == null || expression.Name == string.Empty)
        return true;
      BaseVariable localVariable = FindLocalVariable(m, expression.Name);
      return localVariable == null;
    }
    /// <summary>
    /// Always returns null without consuming tokens, so in ParsePrimaryExpressionTail a "(Of" group
    /// is left in the queue unless a derived class overrides this.
    /// </summary>
    protected override TypeReferenceExpressionCollection ParseGenericTypeArguments(TokenQueueBase queue) {
      return null;
    }
    /// <summary>
    /// Nullable modifiers and unbound generic references are not recognised at this level: an empty
    /// range, false and an arity of zero are returned.
    /// </summary>
    protected override SourceRange ParseNullableTypeModifier(TokenQueueBase queue) {
      return SourceRange.Empty;
    }
    protected override bool IsUnboundGenericTypeReference(TokenQueueBase queue) {
      return false;
    }
    protected override int ParseUnboundGenericTypeReferenceArity(TokenQueueBase queue) {
      return 0;
    }
    /// <summary>
    /// Parses Name := value, dropping the colon and the equal sign that the caller has already
    /// checked; the range starts at the name and ends at the value, or at the name if the value
    /// could not be parsed.
    /// </summary>
    Expression ParseAttributeVariableInitializer(TokenQueueBase queue, Expression expression) {
      if (expression == null)
        return null;
      queue.Dequeue();//Colon
      queue.Dequeue();//Equal
      Expression intializerExpression = Parse(queue);
      AttributeVariableInitializer initializer = new AttributeVariableInitializer();
      initializer.LeftSide = expression;
      initializer.RightSide = intializerExpression;
      initializer.SetStart(expression.Range);
      initializer.SetEnd(expression.Range);
      if (intializerExpression != null)
        initializer.SetEnd(intializerExpression.Range);
      return initializer;
    }
    /// <summary>
    /// Drops the opening parenthesis, parses the argument list, and takes the next token, if any,
    /// as the closing parenthesis; the tail is then parsed again so that chains such as a(1)(2) or
    /// a(1).b continue.
    /// </summary>
    Expression ParseIndexer(Expression expression, TokenQueueBase queue) {
      if (queue == null || queue.Count == 0 || expression == null)
        return expression;
      queue.Dequeue();//LeftParen
      IndexerExpression indexer = new IndexerExpression(expression);
      indexer.SetStart(expression.Range);
      ExpressionCollection arguments = ParseExpressionList(queue);
      int count;
      for (count = 0; count < arguments.Count; count++)
        indexer.AddDetailNode(arguments[count]);
      indexer.Arguments = arguments;
      Token current = queue.CurrentToken;
      if (current != null) {
        queue.Dequeue();//RightParen
        indexer.SetEnd(current.Range);
      }
      return ParsePrimaryExpressionTail(queue, indexer);
    }
    /// <summary>
    /// The choice between call and indexer rests entirely on IsMethodCall.
    /// </summary>
    Expression ParseMethodCallExpressionOrIndexer(Expression expression, TokenQueueBase queue) {
      if (expression == null)
        return expression;
      return IsMethodCall(expression)? ParseMethodCallExpression(expression, queue) : ParseIndexer(expression, queue);
    }
    /// <summary>
    /// Each branch wraps the current expression in a new node and recurses, so a.b(c)!d is built
    /// left to right, with each node holding the previous one; a token that starts none of these
    /// forms ends the chain and leaves the queue as it is.
    /// </summary>
    protected override Expression ParsePrimaryExpressionTail(TokenQueueBase queue, Expression expression) {
      if (expression == null)
        return null;
      Expression temporaryExpression = expression;
      SkipBlankTokens(queue);
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        // The member branch also runs without a dot when the expression is a
        // MemberAccessExpression produced for a leading dot or exclamation mark.
        if (token.Type == TokenTypes.Dot || expression is MemberAccessExpression) {
          if (token.Type == TokenTypes.Dot)
            queue.Dequeue();
          if (queue.Count > 0) {
            token = queue.CurrentToken;
            // The token after the dot is taken as the member name whatever its type, so
            // keyword-named members are accepted too.
            queue.Dequeue();
            ElementReferenceExpression memberReference = new QualifiedElementReference(expression, token.EscapedValue, token.Range);
            memberReference.AddNode(expression);
            memberReference.SetStart(expression.Range);
            memberReference.SetEnd(token.Range);
            temporaryExpression = ParsePrimaryExpressionTail(queue, memberReference);
          }
        }
        else if (token.Type == TokenTypes.LeftParen) {
          // A parenthesis followed by Of starts a generic argument list rather than a call or
          // indexer.
          if (queue.NextToken.Type == TokenTypes.OfKeyword) {
            int countBefore = queue.Count;
            TypeReferenceExpressionCollection typeArguments = ParseGenericTypeArguments(queue);
            ReferenceExpressionBase reference = temporaryExpression as ReferenceExpressionBase;
            if (reference != null) {
              if (typeArguments != null && typeArguments.Count > 0) {
                reference.TypeArguments = typeArguments;
                if (queue.LastDequeuedToken != null)
                  reference.SetEnd(queue.LastDequeuedToken.Range);
              }
            }
            // The tail is parsed again only if tokens were consumed; recursing on an unchanged
            // queue would reach this same branch without end.
            if (queue.Count < countBefore)
              temporaryExpression = ParsePrimaryExpressionTail(queue, temporaryExpression);
          }
          else
            temporaryExpression = ParseMethodCallExpressionOrIndexer(temporaryExpression, queue);
        }
        else if (token.Type == TokenTypes.Exclamation) {
          // Typed Element Reference!!!
          queue.Dequeue();
          if (expression != null) {
            IndexerExpression indexer = new IndexerExpression(expression);
            indexer.SetStart(expression.Range);
            Expression exp = ParseUnaryExpression(queue);
            if (exp != null) {
              indexer.AddDetailNode(exp);
              indexer.Arguments = new ExpressionCollection();
              indexer.Arguments.Add(exp);
              indexer.SetEnd(exp.Range);
            }
            temporaryExpression = ParsePrimaryExpressionTail(queue, indexer);
          }
        }
        else if (token.Type == TokenTypes.Colon) {
          // A colon starts an attribute initializer only when an equal sign follows it; a lone
          // colon ends the chain and is left in the queue.
          Token nextToken = queue.LookUpToken(1);
          if (nextToken != null && nextToken.Type == TokenTypes.EqualSign)
            temporaryExpression = ParseAttributeVariableInitializer(queue, expression);
        }
      }
      return temporaryExpression;
    }
    #endregion AST
  }
}
