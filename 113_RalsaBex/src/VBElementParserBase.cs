/*
 * Holds the element-parsing logic shared by the VB parser versions: type names with array
 * suffixes, Inherits and Implements clauses, access specifiers, block delimiters and array bounds,
 * all read from the ParseData token queue. Keyword and directive checks go through the abstract
 * VBTokens table that each subclass supplies. The clause readers dequeue the tokens they accept,
 * so each one starts where the previous one stopped. ReadBlockStart and ReadBlockEnd only look at
 * the current token. PostponeCodeBlockTokens pulls a method or property body from an ITokenReader
 * up to its matching End keyword and returns those tokens as a separate queue.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
   public abstract class VBElementParserBase : ElementParserBase
   {
      /// <summary>
      /// Token type codes compared with Token.Type or passed to Match; they have to agree with the
      /// codes the token queue carries.
      /// </summary>
      private const int TokenIdentifier = 1;
      private const int TokenComma = 24;
      private const int TokenPeriod = 34;
      private const int TokenModifier = 42;
      private const int TokenOpenParen = 73;
      private const int TokenCloseParen = 74;
      private const int TokenAttributesStart = 121;
      private const int TokenAttributesEnd = 122;
      private const int TokenWhiteSpace = 162;
      private const int TokenEnd = 1031;
      private const int TokenFunction = 1037;
      private const int TokenImplements = 1041;
      private const int TokenInherits = 1042;
      private const int TokenMe = 1047;
      private const int TokenMyBase = 1052;
      private const int TokenMyClass = 1053;
      private const int TokenProperty = 1069;
      private const int TokenSub = 1080;

      /// <summary>
      /// Version-specific token table used for keyword and directive checks, so the same base logic
      /// serves each VB version.
      /// </summary>
      public abstract VBTokensBase VBTokens
      {
         get;
      }

      public VBElementParserBase(ParserBase parser)
         : base(parser)
      {
      }

      #region Protected members
      /// <summary>
      /// Keywords count as identifier parts too, tested on the escaped text against the current
      /// version's keyword set.
      /// </summary>
      protected virtual bool IsPartOfIdentifier(Token token)
      {
         return (token.Type == TokenIdentifier) || VBTokens.IsKeyword(token.EscapedValue);
      }
      /// <summary>
      /// True only when the current token is an opening parenthesis; a null or empty queue gives
      /// false.
      /// </summary>
      protected virtual bool IsArray(TokenQueueBase queue)
      {
         if (queue == null || queue.Count == 0)
            return false;
         Token token = queue.CurrentToken;
         Token next = queue.NextToken;
         if (!token.Match(TokenOpenParen))
            return false;
         return true;
      }
      /// <summary>
      /// Generic suffixes are never detected here, so the generic branch in ReadTypeName stays
      /// inert unless a subclass overrides this together with ReadGenericTypeNameModifier.
      /// </summary>
      protected virtual bool IsGeneric(TokenQueueBase queue)
      {
         return false;
      }
      /// <summary>
      /// Consumes a parenthesised suffix and returns its text, tokens and merged range. For the
      /// tokens "(", ",", ")" the text is "(,)"; the next token outside the parentheses stops the
      /// loop without being consumed. A token that is not an opening parenthesis ends reading at
      /// once, giving an empty result.
      /// </summary>
      protected virtual SourceTextRange ReadArrayTypeNameModifier(TokenQueueBase queue)
      {
         SourceTextRange result = new SourceTextRange();
         StringBuilder text = new StringBuilder();
         TokenQueueBase tokens = new TokenQueueBase();
         bool isInArray = false;
         int bracketLevel = 0; // think in case of nested parentheses

         while (queue.Count > 0)
         {
            Token token = queue.CurrentToken;
            // Whitespace ends reading even inside the parentheses.
            if (token.Type == TokenWhiteSpace)
               break;
            else if (token.Type == TokenOpenParen)
            {
               isInArray = true;
               bracketLevel++;
            }
            else if (token.Type == TokenCloseParen && bracketLevel == 1)
            {
               isInArray = false;
               bracketLevel--;
            }
            else if (!isInArray)
               break;

            // Every accepted token, parentheses included, goes into the text, the token queue and
            // the range before being dequeued.
            text.Append(token.EscapedValue);
            tokens.Enqueue(token);
            result.Range = SourceRange.Union(result.Range, token.Range);
            queue.Dequeue();
         }

         result.Text = text.ToString();
         result.Tokens = tokens;

         return result;
      }
      protected virtual SourceTextRange ReadGenericTypeNameModifier(TokenQueueBase queue)
      {
         return null;
      }
      #endregion            

      #region Common
      public override int GetAttributesStartToken()
      {
         return TokenAttributesStart;
      }
      public override int GetAttributesEndToken()
      {
         return TokenAttributesEnd;
      }
      /// <summary>
      /// VBSpecifiersHelper reads the specifiers straight from the queue and applies them to the
      /// element.
      /// </summary>
      public override void ReadAccessSpecifiers(ParseData data, AccessSpecifiedElement element)
      {
         VBSpecifiersHelper.ParseSpecifiers(data.Queue, element);
      }
      /// <summary>
      /// Reads from the queue first; with markEnd the element's end is marked after those tokens
      /// have been consumed.
      /// </summary>
      public override SourceTextRange ReadQualifiedIdentifier(ParseData data, LanguageElement element, bool markEnd)
      {
         SourceTextRange result = ReadQualifiedIdentifier(data.Queue);
         if (markEnd)
            element.MarkEndPosition(data);
         return result;
      }
      /// <summary>
      /// Builds a dotted type name segment by segment: each pass reads one name, appends any
      /// generic or array suffix, and loops again only when a period follows, consuming that
      /// period. Reading stops when the queue empties after a name.
      /// </summary>
      public override SourceTextRange ReadTypeName(ParseData data, LanguageElement element)
      {
         SourceTextRange result = new SourceTextRange();
         SourceTextRange genericModifier = null;
         while (true)
         {
            genericModifier = null;
            SourceTextRange name = ReadNameAndRange(data, element);
            result.Text += name.Text;
            result.Range = SourceRange.Union(result.Range, name.Range);
            // The first segment's token queue becomes the result's queue; later segments and
            // suffixes are appended to it.
            if (result.Tokens == null)
               result.Tokens = name.Tokens;
            else
               result.Tokens.Append(name.Tokens);

            TokenQueueBase queue = data.Queue;
            if (queue.Count <= 0) break;
            // A generic suffix is read first so an array suffix after it can be merged onto it and
            // added as one piece.
            if (IsGeneric(queue))
               genericModifier = ReadGenericTypeNameModifier(queue);
            if (IsArray(queue))
            {
               SourceTextRange arrayModifier = ReadArrayTypeNameModifier(queue);
               if(arrayModifier != null)
               {
                  if (genericModifier != null)
                  {
                     genericModifier.Text += arrayModifier.Text;
                     genericModifier.Range = SourceRange.Union(genericModifier.Range, arrayModifier.Range);
                     genericModifier.Tokens.Append(arrayModifier.Tokens);
                  }
                  else
                     genericModifier = arrayModifier;
               }
            }
            // An empty suffix, such as an array read that stopped at once, adds nothing.
            if (genericModifier != null && genericModifier.Text != null && genericModifier.Text.Length > 0)
            {
               result.Text += genericModifier.Text;
               result.Range = SourceRange.Union(result.Range, genericModifier.Range);
               result.Tokens.Append(genericModifier.Tokens);
            }

            if (queue.CurrentToken != null && queue.CurrentToken.Match(TokenPeriod))
            {
               Token token = queue.Dequeue();
               result.Text += token.EscapedValue;
               result.Range = SourceRange.Union(result.Range, token.Range);
               result.Tokens.Enqueue(token);
               continue;
            }
            break;
         }
         return result;
      }

      private TypeReferenceExpressionCollection ParseTypeReferencesList(TokenQueueBase queue)
      {
         ExpressionParserBase expressionParser = Parser.ExpressionParser;
         return expressionParser.ParseTypeReferencesList(queue);
      }
      /// <summary>
      /// Returns an empty string unless the element is a TypeDeclaration and the next token, after
      /// at most one whitespace token, is Inherits. On success the parsed type becomes the
      /// declaration's PrimaryAncestorType and its string form is returned.
      /// </summary>
      public override string ReadInherits(ParseData data, LanguageElement element)
      {
         string inheritedFrom = string.Empty;
         if (element == null || !(element is TypeDeclaration))
            return inheritedFrom;
         TokenQueueBase queue = data.Queue;
         if (queue.Count <= 0)
            return inheritedFrom;
         if (queue.CurrentToken.Type == TokenWhiteSpace)
            queue.Dequeue();
         if (queue.Count <= 0 || queue.CurrentToken.Type != TokenInherits)
            return inheritedFrom;
         queue.Dequeue();
         TypeReferenceExpression inheritedType = this.ParseTypeReferenceExpression(queue);
         if (inheritedType == null)
            return inheritedFrom;
         TypeDeclaration typeDeclaration = (TypeDeclaration)element;
         typeDeclaration.PrimaryAncestorType = inheritedType;
         inheritedFrom = inheritedType.ToString();

         // One more token is dequeued after the parsed type reference.
         queue.Dequeue();

         return inheritedFrom;
      }
      /// <summary>
      /// Collects types from consecutive Implements clauses, each optionally preceded by one
      /// whitespace token; the first token that is not Implements ends the loop. The declaration's
      /// SecondaryAncestorTypes is only replaced when at least one type was parsed; otherwise an
      /// empty collection is returned.
      /// </summary>
      public override StringCollection ReadImplements(ParseData data, LanguageElement element)
      {
         StringCollection result = new StringCollection();
         if (element == null || !(element is TypeDeclaration))
            return result;
         TokenQueueBase queue = data.Queue;
         if (queue.Count <= 0)
            return result;
         TypeReferenceExpressionCollection list = new TypeReferenceExpressionCollection();
         bool continueLoop = false;
         while (queue.Count > 0 && !continueLoop)
         {
            if (queue.CurrentToken != null && queue.CurrentToken.Type == TokenWhiteSpace)
               queue.Dequeue();

            if (queue.CurrentToken != null && queue.CurrentToken.Type == TokenImplements)
               queue.Dequeue();
            else
            {
               // Setting the flag ends the loop; the continue skips parsing for this pass.
               continueLoop = true;
               continue;
            }
            if (queue.Count > 0)
            {
               TypeReferenceExpressionCollection references = ParseTypeReferencesList(queue);
               if (references != null)
                  list.AddRange(references);
            }
            else
               continueLoop = true;
         }
         if (list.Count > 0)
         {
            TypeDeclaration typeDeclaration = (TypeDeclaration)element;
            typeDeclaration.SecondaryAncestorTypes = list;
            return list.ToStringCollection();
         }
         return result;
      }
      #endregion

      #region Accessibility
      public override bool IsModifierToken(Token token)
      {
         if (token != null && token.Type == TokenModifier)
            return true;
         return false;
      }
      #endregion

      #region Resolve
      /// <summary>
      /// Besides plain identifiers, the Me, MyBase and MyClass tokens also count as element
      /// references.
      /// </summary>
      public override bool IsElementReferenceToken(Token token)
      {
         if (token.Type == TokenIdentifier)
            return true;
         else if (token.Type == TokenMe)
            return true;
         else if (token.Type == TokenMyBase)
            return true;
         else if (token.Type == TokenMyClass)
            return true;
         return false;
      }
      #endregion

      #region Block delimitation
      /// <summary>
      /// Directive tokens are dropped only when an element is given; with a null element nothing is
      /// consumed.
      /// </summary>
      public override void SkipDirectives(ParseData data, LanguageElement element)
      {
         if (element != null)
            while (data.TokenCount > 0 && VBTokens.IsDirective(data.CurrentTokenType))
               data.Dequeue();
      }
      /// <summary>
      /// Records the current token's range as the block start without consuming it; non-delimiter
      /// elements and an empty queue are ignored.
      /// </summary>
      public override void ReadBlockStart(ParseData data, LanguageElement element)
      {
         DelimiterCapableBlock delimiterCapableBlock = element as DelimiterCapableBlock;
         if (delimiterCapableBlock != null && data.TokenCount > 0)
         {
            Token token = data.CurrentToken;
            delimiterCapableBlock.SetBlockStart(token.Range);
         }
      }
      /// <summary>
      /// Marks the current token's range as the block end and sets the block type to StartWithEnd;
      /// the token stays in the queue.
      /// </summary>
      public override void ReadBlockEnd(ParseData data, LanguageElement element)
      {
         DelimiterCapableBlock delimiterCapableBlock = element as DelimiterCapableBlock;
         if (delimiterCapableBlock != null && data.TokenCount > 0)
         {
            Token token = data.CurrentToken;
            delimiterCapableBlock.SetBlockEnd(token.Range);
            delimiterCapableBlock.SetBlockType(DelimiterBlockType.StartWithEnd);
         }
      }

      /// <summary>
      /// Sub, Delegate and Lambda methods all end with the Sub keyword; every other method kind is
      /// treated as a Function.
      /// </summary>
      private Boolean IsSub(Basic.Method method)
      {
         MethodTypeEnum type = method.MethodType;
         return (type == MethodTypeEnum.Sub || type == MethodTypeEnum.Delegate || type == MethodTypeEnum.Lambda);
      }
      /// <summary>
      /// Gives the keyword that must follow End to close the element, or -1 for elements that are
      /// neither methods nor properties.
      /// </summary>
      private Int32 GetEndTokenType(LanguageElement element)
      {
         if (element is Basic.Method)
         {
            if (IsSub((Basic.Method)element))
               return TokenSub;
            return TokenFunction;
         }
         else if (element is Basic.Property)
            return TokenProperty;
         return -1;
      }
      /// <summary>
      /// Moves body tokens from the reader into a new queue until End followed by the expected
      /// keyword. Example for a Sub: "End If" inside the body does not match, so End is queued and
      /// reading goes on; at "End Sub" the loop stops and neither token is queued or passed.
      /// Returns null for elements without an end keyword or when either argument is null.
      /// </summary>
      public override TokenQueueBase PostponeCodeBlockTokens(ParseData data, LanguageElement element, ITokenReader reader)
      {
         if (element == null || reader == null)
            return null;
         int type = GetEndTokenType(element);
         if (type == -1)
            return null;
         TokenQueueBase postponedTokens = new TokenQueueBase();

         Token token = null;
         bool completed = false;

         while (!completed)
         {
            token = reader.CurrentToken;
            if (token == null)
               break;

            if (token.Match(TokenEnd))
            {
               Token nextToken = reader.NextToken;
               // An End with nothing after it stops the loop; that End is neither queued nor
               // passed, but it still marks the end.
               if (nextToken == null)
                  break;

               if (nextToken.Match(type))
                  completed = true;

               // The closing keyword token, not the End before it, becomes the token used to mark
               // the element's end.
               if (completed)
                  token = nextToken;
            }

            if (!completed)
            {
               postponedTokens.EnqueueToken(token);
               reader.MoveForward();
            }
         }

         // token is null only when the reader ran out, and then no end position is set.
         if (token != null)
            element.MarkEndPosition(data, token);

         return postponedTokens;
      }
      #endregion

      #region Arrays
      /// <summary>
      /// Reads array bounds such as "(5, 10)": the opening parenthesis is consumed, each bound is
      /// read as an expression, and each comma adds one to the rank, giving rank 2 with bounds 5
      /// and 10. Returns null when the first token is not an opening parenthesis.
      /// </summary>
      public override ArrayNameModifier ParseArrayNameModifier(ParseData data)
      {
         if (data == null || data.TokenCount == 0)
            return null;

         // A single pair of parentheses with no commas is rank 1.
         int rank = 1;

         ExpressionCollection boundsList = new ExpressionCollection();
         Token start = data.CurrentToken;
         Token startToken = null;
         Token end = null;
         bool hasArrayDefinition = false;
         bool isArrayDef = false;
         int bracketLevel = 0; // think in case of nested parentheses
         while (data.TokenCount > 0)
         {
            Token token = data.CurrentToken;
            if (token == null || token.Type == TokenWhiteSpace)
               break;
            else if (token.Type == TokenOpenParen)
            {
               startToken = token;
               hasArrayDefinition = isArrayDef = true;
               bracketLevel++;
               data.Dequeue();
            }
            else if (token.Type == TokenCloseParen && bracketLevel == 1)
            {
               isArrayDef = false;
               bracketLevel--;
               end = token;
               data.Dequeue();
            }

            // Stops after the closing parenthesis at level 1, or at once when no parenthesis
            // opened the modifier.
            if (!isArrayDef)
               break;

            // A comma means an empty bound, so no expression is read for that position.
            if (!data.CurrentTokenMatches(TokenComma))
            {
               Expression bound = ReadExpression(data);
               if (bound != null)
                  boundsList.Add(bound);
            }

            if (data.CurrentTokenMatches(TokenComma))
            {
               rank++;
               data.Dequeue();
            }

            // If a pass consumed nothing, the current token equals the one from the previous pass
            // and the loop stops to avoid spinning.
            token = data.CurrentToken;
            if (token == start)
               break;
            else
               start = token;
         }

         // Only a modifier that started with an opening parenthesis yields a result; the bounds
         // list may still be empty, as for "()".
         if (!hasArrayDefinition)
            return null;

         ArrayNameModifier result = new ArrayNameModifier(rank, boundsList);
         if (startToken != null)
            result.SetStart(startToken);
         if (end != null)
            result.SetEnd(end.Range.End);

         return result;
      }
      /// <summary>
      /// Returns only the suffix text, tokens and range, using the same reader that ReadTypeName
      /// uses for array suffixes.
      /// </summary>
      public override SourceTextRange ParseArrayNameModifierString(ParseData data)
      {
         return ReadArrayTypeNameModifier(data.Queue);
      }
      #endregion
   }
}
