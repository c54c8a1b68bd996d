/*
 * Holds the semantic actions of the VB parser, run by a table-driven LALR loop. yyparse pulls
 * tokens from yyInput and shifts them onto a state stack and a value stack kept in parallel. On
 * each reduction it runs the matching case, which builds parse-tree nodes from the right-hand-side
 * values yyv[yyTop-k] and leaves the result in yyVal. Actions share state across reductions
 * through fields such as EndRange, LastReturnType, LastTypeRef, LastRank,
 * LastVariableArrayModifier and temp. A rule that reads one of these fields therefore depends on
 * an earlier reduction having set it. Source positions are built with GetRange, SetRange and
 * PatchIt from the token and node values on the stack.
 */
namespace CYLEREL.YaccParser
{
  using System;
  using DevExpress.SolriNex.StructuralParser;
  using AddHandler = RalsaBex.Basic.AddHandler;
  using Assignment = RalsaBex.Basic.Assignment;
  using Attribute = RalsaBex.Basic.Attribute;
  using AttributeSection = RalsaBex.Basic.AttributeSection;
  using Case = RalsaBex.Basic.Case;
  using CaseClause = RalsaBex.Basic.CaseClause;
  using Catch = RalsaBex.Basic.Catch;
  using Class = RalsaBex.Basic.Class;
  using Continue = RalsaBex.Basic.Continue;
  using DelegateDefinition = RalsaBex.Basic.DelegateDefinition;
  using DoLoop = RalsaBex.Basic.DoLoop;
  using Else = RalsaBex.Basic.Else;
  using ElseIf = RalsaBex.Basic.ElseIf;
  using EnumElement = RalsaBex.Basic.EnumElement;
  using Enumeration = RalsaBex.Basic.Enumeration;
  using Erase = RalsaBex.Basic.Erase;
  using ExitStatement = RalsaBex.Basic.ExitStatement;
  using Finally = RalsaBex.Basic.Finally;
  using For = RalsaBex.Basic.For;
  using ForEach = RalsaBex.Basic.ForEach;
  using Get = RalsaBex.Basic.Get;
  using If = RalsaBex.Basic.If;
  using Imports = RalsaBex.Basic.Imports;
  using InitializedVariable = RalsaBex.Basic.InitializedVariable;
  using Method80 = RalsaBex.Basic.Method80;
  using MethodCallExpression = RalsaBex.Basic.MethodCallExpression;
  using Module = RalsaBex.Basic.Module;
  using Namespace = RalsaBex.Basic.Namespace;
  using OnError = RalsaBex.Basic.OnError;
  using Param = RalsaBex.Basic.Param;
  using Property = RalsaBex.Basic.Property;
  using RaiseEvent = RalsaBex.Basic.RaiseEvent;
  using ReDim = RalsaBex.Basic.ReDim;
  using RemoveHandler = RalsaBex.Basic.RemoveHandler;
  using Return = RalsaBex.Basic.Return;
  using Select = RalsaBex.Basic.Select;
  using Set = RalsaBex.Basic.Set;
  using Stop = RalsaBex.Basic.Stop;
  using SyncLock = RalsaBex.Basic.SyncLock;
  using Throw = RalsaBex.Basic.Throw;
  using Try = RalsaBex.Basic.Try;
  using UsingStatement = RalsaBex.Basic.UsingStatement;
  using Variable = RalsaBex.Basic.Variable;
  using While = RalsaBex.Basic.While;
  using RangedLanguageElementCollection = RalsaBex.RangedLanguageElementCollection;
  using RangedTypeParameterCollection = RalsaBex.RangedTypeParameterCollection;
  using RangedTypeParameterConstraintCollection = RalsaBex.RangedTypeParameterConstraintCollection;
  using VB80NewTokenizer = RalsaBex.VB80NewTokenizer;
  using VBPrimitiveTypeUtils = RalsaBex.VBPrimitiveTypeUtils;

  public partial class VBYaccParser : RalsaBex.YaccParserBase
  {
          /// <summary>
          /// Table-driven LALR driver: it shifts tokens, runs the semantic action for each
          /// reduction, and returns the value of the goal symbol. yyStates and yyv grow together,
          /// so one index (yyTop) addresses a state and the value it carries.
          /// </summary>
          private object yyparse(yyInput yyLex)
          {
            // A non-positive yyMax falls back to 256. It is the starting depth of both stacks and
            // also the step by which they grow.
            if (yyMax <= 0) yyMax = 256;			// initial size
            // Parsing starts in state 0. The accept test after each reduction looks for state 0 as
            // well.
            int yyState = 0;
            // Holds one parser state per stack level. It must stay exactly as long as yyv because
            // both are indexed by yyTop.
            int[] yyStates = new int[yyMax];	// state stack 
            object yyVal = null;
            // Holds the semantic value for each stack level. The actions read right-hand-side
            // symbols from here as yyv[yyTop-k].
            object[] yyv = new object[yyMax];	// value stack
            // -1 means no lookahead has been read yet. 0 is end of input, because advance()
            // returning false maps to token 0.
            int yyToken = -1;	// current input
            // Counts down from 3 after an error. While it is above zero, new errors are not
            // reported again, so a single mistake produces only one message.
            int yyErrorFlag = 0;		// #tks to shift

    // Every pass pushes one state and value. A shift continues the loop, and a reduction falls
    // through to the goto logic at the end.
    for (int yyTop = 0; ; ++yyTop)
    {
            // The stacks grow by yyMax entries at a time. For example, with yyMax 256, the
            // capacity goes from 256 to 512 to 768. Both arrays must be grown together or
            // yyv[yyTop] would run out of bounds.
            if (yyTop >= yyStates.Length)
            {			// dynamically increase
              int[] state = new int[yyStates.Length+yyMax];
              yyStates.CopyTo(state, 0);
              yyStates = state;
              object[] val = new object[yyv.Length+yyMax];
              yyv.CopyTo(val, 0);
              yyv = val;
            }
            // Pushes the current state together with the value that was just shifted or produced
            // by the last reduction.
            yyStates[yyTop] = yyState; yyv[yyTop] = yyVal;
            // After the inner loop, yyN holds the rule number to reduce by. It is read only when
            // shifted is still false.
            int yyN;
            // Set by a normal shift and also by the simulated shift of the error token. In both
            // cases the outer loop moves on to push the new state instead of reducing.
            bool shifted = false;
      for (;;)
      {
        // A nonzero yyDefRed entry means this state reduces by that rule no matter what comes
        // next, so no lookahead is read. That lets rules finish before the tokenizer is asked for
        // more input.
        if ((yyN = yyDefRed[yyState]) != 0)
          break;			// [default] reduce (yyN)
        // Reads the lookahead lazily, only when the tables actually need it.
        if (yyToken < 0) yyToken = yyLex.advance() ? yyLex.token() : 0;
        // Shift test: the row offset plus the token must land inside yyTable, and yyCheck must
        // confirm that the slot belongs to this token. Without the check, rows packed into the
        // same table would give false hits.
        if ((yyN = yySindex[yyState]) != 0 && (yyN += yyToken) >= 0
          && yyN < yyTable.Length && yyCheck[yyN] == yyToken)
        {			// state is changing
          yyState = yyTable[yyN];		// shift to yyN
          // The token's value becomes the pushed value. Tokens therefore reach the actions as
          // Token objects, which GetTokenValue and GetRange read.
          yyVal = yyLex.value();
          // Marks the lookahead as consumed, so the next state that needs one reads a new token.
          yyToken = -1;
          // Each token shifted successfully brings the parser one step closer to normal error
          // reporting.
          if (yyErrorFlag > 0) -- yyErrorFlag;
          shifted = true;
          break;
        }
        // Reduce test on the lookahead, using the same bounds and check guard as the shift test.
        if ((yyN = yyRindex[yyState]) != 0 && (yyN += yyToken) >= 0
          && yyN < yyTable.Length && yyCheck[yyN] == yyToken)
        {
          // From here on, yyN is a rule number rather than a table index.
          yyN = yyTable[yyN];			// reduce (yyN)
          break;
        }
        // The parser is still recovering from an error: the bad token is thrown away and the same
        // state is tried with the next token. At end of input this only reports the error. The
        // loop then reads token 0 again, so the repeat is governed by the end-of-file branch of
        // the tokenizer.
        if (yyErrorFlag == 3)
        {
            if (yyToken == 0) 
            {
                yyerror("irrecoverable syntax error at end-of-file");
            }
            yyToken = -1;
            continue;		// leave stack alone
        }
        // Only the first error in a burst is reported. Later ones are suppressed while yyErrorFlag
        // is above zero.
        if (yyErrorFlag == 0)
            yyerror("syntax error");
        yyErrorFlag = 3;
        // Pops states until one can shift the special error token, numbered 256. The grammar's
        // error rules, the PushError cases below, then take over from that state.
        do {
          if ((yyN = yySindex[yyStates[yyTop]]) != 0 
            && (yyN += 256) >= 0 && yyN < yyTable.Length 
            && yyCheck[yyN] == 256) {
            // The error token is shifted with whatever value the lexer currently holds, so error
            // actions see that token as yyv[yyTop].
            yyState = yyTable[yyN];	// simulate a shift of "error"
            yyVal = yyLex.value();
            shifted = true;
            break;
          }
        } while (--yyTop >= 0);
        if (shifted)
          break;
        yyerror("irrecoverable syntax error");
      }
      // A shift skips the reduction. The loop header then increments yyTop and pushes the new
      // state with its value.
      if (shifted)
        continue;

      // yyV is the stack index of the first right-hand-side symbol. For example, with yyTop 9 and
      // a rule of length 3, yyV is 7, so the symbols are yyv[7], yyv[8] and yyv[9].
      int yyV = yyTop + 1-yyLen[yyN];
      // Default action $$ = $1. For an empty rule yyV passes yyTop, and the value is null. Actions
      // that only call AddToList or SetRange on yyVal rely on it already holding the first symbol.
      yyVal = yyV > yyTop ? null : yyv[yyV];

      // A rule without a case here keeps the default value set just above.
      switch (yyN)
      {
      case  2:
        {
          // Error at end of file: the error is recorded, and the default value is kept.
          PushError("end of file error at", yyv[yyTop]);
        }
        break;
      case  3:
        {
          // Takes the value of the last right-hand-side symbol in place of the default
          // first-symbol value.
          yyVal = yyv[yyTop];
        }
        break;
      case  7:
        {
          // Keeps the second-to-last symbol's value and drops the last one.
          yyVal = yyv[yyTop-1];
        }
        break;
      case  8:
        {
          yyVal = yyv[yyTop];
        }
        break;
      case  13:
        {
          yyVal = yyv[yyTop];
        }
        break;
      // Appends a member to the list. A null member, for example a blank separator, leaves the
      // list unchanged and does not widen its range.
      case  15:
        { 
            if (yyv[yyTop] == null)
            {
                yyVal = yyv[yyTop-2];
                break;
            }
            yyVal = yyv[yyTop-2];
            AddToList(yyVal, yyv[yyTop], true);
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      // Either side may be null. Whichever side is present is passed through, so a missing first
      // part does not lose the rest.
      case  17:
        {
            if (yyv[yyTop-2] == null)
            {
                yyVal = yyv[yyTop];
                break;
            }
            if (yyv[yyTop] == null)
            {
                yyVal = yyv[yyTop-2];
                // yyVal here is still the default first-symbol value, which is the list. The new
                // item is appended to it in place.
                break;
            }
            yyVal = yyv[yyTop-2];
            AddToList(yyVal, yyv[yyTop], true);
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      case  20:
        {
          // Wraps a single value in a new element list. Rules 199, 458 and 883 call the same
          // helper with null to start an empty list.
          yyVal = CreateLanguageElementList(yyv[yyTop]);
        }
        break;
      // An empty list still gets the range of its single token, so later range merges have a start
      // point.
      case  170:
        {
            // The type parameter collection is the middle symbol. The modifier's range runs from
            // the first symbol, yyTop-2, to the third, yyTop.
            yyVal = new GenericModifier((DevExpress.SolriNex.StructuralParser.TypeParameterCollection)yyv[yyTop-1], GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      // Null on both sides yields the default value. When the list so far has an empty range, the
      // merged range starts from the separator instead, because starting from an empty range would
      // stretch it back to the beginning.
      case  173:
        {
          // Passes the middle symbol up unchanged and sets no range.
          yyVal = yyv[yyTop-1];
        }
        break;
      case  174:
        {
            // The first type parameter starts a new ranged collection with that parameter's range.
            // Rule 175 then widens the range with each parameter added.
            yyVal = new RangedTypeParameterCollection();
            AddToList(yyVal, yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      case  175:
        {
            // Appends in place and stretches the collection's range to the end of the new
            // parameter. The separator at yyTop-1 is not stored.
            AddToList(yyv[yyTop-2], yyv[yyTop]);
            yyVal = yyv[yyTop-2];
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        // A bare name used as a statement is wrapped as a call with an empty argument list, so the
        // statement has the same shape as a call written with parentheses.
        break;
      // Expression statement. yyVal holds the default first-symbol value. A bare Token is turned
      // into an element reference first, so the IsStatement cast and the detail node both operate
      // on an Expression.
      case  178:
        {
          // The parameter is named by the token at yyTop-1 and takes the constraint collection at
          // yyTop. Its own range covers only the name token, not the constraints.
          yyVal = new TypeParameter(GetTokenValue(yyv[yyTop-1]), (TypeParameterConstraintCollection)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop-1]));
        }
        // PatchIt takes the range of the opening keyword and EndRange. EndRange is set by rule 624
        // or 625 when the End line is reduced, so this action must run after that rule has fired.
        break;
      case  180:
        {
            // Wraps one constraint in a new collection whose range also takes in the symbol after
            // it.
            yyVal = new TypeParameterConstraintCollection();
            AddToList(yyVal, yyv[yyTop-1]);
            // Recovery node, built the same way as the With recovery at 229.
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  181:
        {
          // Passes the inner collection up but widens its range over four symbols, from yyTop-3 to
          // yyTop.
          yyVal = yyv[yyTop-1];
          // Unbalanced parentheses. An empty argument list spanning the open parenthesis to the
          // error is used in place of the arguments.
          SetRange(yyVal, yyv[yyTop-3], yyv[yyTop]);
        }
        break;
      case  182:
        {
            // A constraint that names a type. No range is set here.
            yyVal = new NamedTypeParameterConstraint((TypeReferenceExpression)yyv[yyTop]);
        }
        break;
      case  183:
        {
            // Rules 183 to 185 differ only in the node type. Each keeps the text and range of its
            // single token.
            yyVal = new NewTypeParameterConstraint(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop], yyv[yyTop]));
        }
        break;
      case  184:
        {
            yyVal = new ClassTypeParameterConstraint(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop], yyv[yyTop]));
        }
        break;
      case  185:
        {
            yyVal = new StructTypeParameterConstraint(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop], yyv[yyTop]));
        }
        break;
      case  186:
        {
            // Same pattern as rule 174, for a list of constraints.
            yyVal = new RangedTypeParameterConstraintCollection();
            AddToList(yyVal, yyv[yyTop]);
            // Single-line If...Else produces a two-element list, the If followed by its Else, and
            // not a nested node. Callers receive a list.
            SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      // Like 265, but the If also has a statement list before Else.
      case  187:
        {
            // yyVal is the collection, from the default first symbol. The new constraint is
            // appended, and the range runs from that collection to the new constraint.
            AddToList(yyVal, yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      case  192:
        {
          // An expression list with one member. Rule 193 appends further members and keeps what
          // AddToList returns as the value.
          yyVal = CreateExpressionList(yyv[yyTop]);
        }
        break;
      case  193:
        {
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
        }
        // When a new ElseIf is appended, the previous one is patched to end where the new one
        // starts.
        break;
      // Narrows the keyword token to its last 6 characters, ending at its End offset, on the same
      // line. For example, a token ending at column 20 becomes 14 to 20. This assumes the whole
      // span sits on the end line.
      case  194:
        {
            // Same narrowing as 284, but to the last 4 characters of the token.
            PushError("TypeArList error", yyv[yyTop]);
        }
        break;
      // Select with neither expression nor cases. Only the element at yyv[yyTop-1] is kept.
      case  195:
        {
            // Error rules 194 to 196 only record a message against the given symbol. The value
            // stays the default first-symbol value, so parsing goes on with whatever had been
            // collected.
            PushError("TypeArList error", yyv[yyTop]);
        }
        break;
      // yyVal is the case list, from the default first-symbol value.
      case  196:
        {
            PushError("TypeArList error", yyv[yyTop-1]);
        }
        break;
      case  199:
        {
          // Case Is <op> expr. The operator string comes from rules 304–308.
          yyVal = CreateLanguageElementList(null);
          // The list is created empty from null and is ranged to the lone token at yyTop.
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      case  200:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      // Case Else has no conditions, so the conditions argument is null.
      case  201:
        {
          // Passes the value at yyTop-1 up and widens its range to take in the symbol after it.
          yyVal = yyv[yyTop-1];
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        // The condition is added as a detail node as well, so it is reachable in the tree apart
        // from the While's own field.
        break;
      case  202:
        {
          // The value is what AddToList returns. Its range is built from the list, the separator
          // and the new item.
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      // The loop kind comes from the keyword text, compared case-insensitively. Any keyword that
      // is neither while nor until gives false for both flags.
      case  203:
        {
          // The node range stops at yyv[yyTop-1], but PatchIt still ends at the Loop token
          // yyv[yyTop].
          if (yyv[yyTop] == null)
            break; 
          // A null last symbol leaves the default first-symbol value in place. Otherwise a new
          // one-item list becomes the value.
          Object list = CreateLanguageElementList(yyv[yyTop]);
          SetRange(list, yyv[yyTop], yyv[yyTop]); 
          yyVal = list;
        }
        break;
      // For with Step. The bounds and the trailing symbol are also added as detail nodes so they
      // show up in the tree.
      case  204:
        {
          // When both sides are null the value is the default first symbol, which is that null
          // list. So the rule yields null.
          if ((yyv[yyTop] == null && yyv[yyTop-2] == null)) break;
          // When only the new item is null, the list is kept and its range is extended over the
          // trailing separator at yyTop-1.
          if (yyv[yyTop] == null)
          {
            yyVal = yyv[yyTop-2];
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop-1]); 
            break;
          }
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
          if (((RangedLanguageElementCollection)yyv[yyTop-2]).Range == SourceRange.Empty)
          {
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
            break;
          }
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        // Try with optional Catch list and Finally. Try ends where the first Catch starts, or at
        // Finally, or at the end token. Each Catch ends where the next one starts. The last Catch
        // ends at Finally when present, or otherwise reaches the end token, and Finally ends at
        // the end token.
        break;
      case  206:
        {
          yyVal = yyv[yyTop];
        }
        break;
      // Turns the parsed call expression at yyTop into a MethodCall statement, whose range starts
      // one symbol earlier at yyTop-1.
      case  221:
        {
          // yyVal is a fresh node here, so all three range symbols have to be given.
          yyVal = MethodCall.FromMethodCallExpression((MethodCallExpression)yyv[yyTop]);
          // The type text is read from the parsed variable, and the variable is added as a detail
          // node so its range can still be reached.
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        // Catch with both a variable and a When filter. Both are attached as details.
        break;
      case  222:
        {
          // The callee name comes from an Expression cast, so the value at yyTop must already be
          // an Expression and not a raw Token. Both the name range and the argument range are that
          // expression's own range.
          MethodCallExpression methodCallExpression = new MethodCallExpression(((Expression)yyv[yyTop]).Name, yyv[yyTop], GetRange(yyv[yyTop]), CreateExpressionList(null), GetRange(yyv[yyTop], yyv[yyTop])); 
          yyVal = MethodCall.FromMethodCallExpression(methodCallExpression); 
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  223:
        {
          Object underlyingVariable = yyVal; 
          Statement statement = new Statement();
          yyVal = statement;
          // The statement's range is set from the underlying value before any Token is replaced,
          // so it matches the original token's position.
          SetRange((object)statement, underlyingVariable, underlyingVariable);
          if (underlyingVariable is Token)
          {
            ElementReferenceExpression ElementReferenceExpression_newParserNode = new ElementReferenceExpression(GetTokenValue(underlyingVariable), GetRange(underlyingVariable, underlyingVariable));
            underlyingVariable = ElementReferenceExpression_newParserNode;
          }
          ((Expression)underlyingVariable).IsStatement = true;
          AddDetailNode(statement, underlyingVariable);
          // The statement's name is copied only when the underlying value is a LanguageElement.
          if (!(underlyingVariable is LanguageElement))
            break;
          statement._Name = ((LanguageElement)underlyingVariable).Name;
        }
        break;
      case  224:
        {
          // The declarator collection at yyTop becomes the value. Both the collection and its
          // first declarator are stretched back to start at yyTop-1. ProcessDeclarators runs only
          // after both ranges are set.
          yyVal = yyv[yyTop];
          LanguageElementCollection leCollection = yyVal as LanguageElementCollection;
          SetRange(leCollection, yyv[yyTop-1], yyv[yyTop]); 
          // An empty collection skips the first-declarator step.
          if (leCollection.Count > 0)
            SetRange((object)leCollection[0], yyv[yyTop-1], leCollection[0]); 
          ProcessDeclarators(yyVal);
        }
        break;
      // The same steps as rule 224.
      case  225:
        {
          yyVal = yyv[yyTop];
          LanguageElementCollection leCollection = yyVal as LanguageElementCollection;
          SetRange(leCollection, yyv[yyTop-1], yyv[yyTop]); 
          if (leCollection.Count > 0)
            SetRange((object)leCollection[0], yyv[yyTop-1], leCollection[0]); 
          // Before the next declarator is appended, the previous one is extended to the comma that
          // follows it.
          ProcessDeclarators(yyVal);
        }
        // A bare name with no As clause: the type name is null, and all four ranges are the name
        // token.
        break;
      // The implicit type text is the type name followed by its array suffix, for example
      // "Integer" + "()" gives "Integer()".
      case  226:
        {
          yyVal = yyv[yyTop];
          LanguageElementCollection leCollection = yyVal as LanguageElementCollection;
          // The array suffix after a name is remembered in LastVariableArrayModifier for
          // SetMemberType to read. Rules 340, 571, 631, 684 and 878 clear it so it applies to one
          // declarator only.
          SetRange(leCollection, yyv[yyTop-1], yyv[yyTop]); 
          if (leCollection.Count > 0)
            SetRange((object)leCollection[0], yyv[yyTop-1], leCollection[0]); 
          // No attributes or modifiers are passed here, and the last argument is 1. Rule 632
          // passes the real attributes and modifiers, with -1.
          ProcessAttributesAndModifierInDeclaration(yyVal, null, null, 1);
          ProcessDeclarators(yyVal);
        }
        break;
      // A range bound becomes "a TO b", for example "0 TO 9".
      case  227:
        {
          // The object expression is at yyTop-3 and the body at yyTop-1. The node spans five
          // symbols, from yyTop-4 to yyTop.
          With With_newParserNode = new With((Expression)yyv[yyTop-3], (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-4], yyv[yyTop])); 
          yyVal = With_newParserNode; 
          // Appends another bound: "(0" becomes "(0,5".
          With_newParserNode.PatchIt(GetRange(yyv[yyTop-4]), EndRange);
        }
        break;
      case  228:
        {
          // The same shape with no object expression; null is passed in its place.
          With With_newParserNode = new With(null, (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-4], yyv[yyTop])); 
          yyVal = With_newParserNode; 
          With_newParserNode.PatchIt(GetRange(yyv[yyTop-4]), EndRange);
        }
        break;
      case  229:
        {
            // The error message covers three symbols. An empty With is still built, so the tree
            // keeps a node at this position.
            PushError("with error", yyv[yyTop-2], yyv[yyTop]);
            With With_newParserNode = new With((Expression)null, (LanguageElementCollection)null, GetRange(yyv[yyTop-2], yyv[yyTop])); 
            // A leading-dot member access with nothing before it gets a placeholder
            // MemberAccessExpression.
            yyVal = With_newParserNode; 
            // The range is set on the default value before yyVal is reassigned. That default is
            // the same list, so both point to one object.
            With_newParserNode.PatchIt(GetRange(yyv[yyTop-2]), EndRange);
        }
        break;
      case  230:
        {
          // Follows the With pattern exactly: the lock expression is at yyTop-3, the body at
          // yyTop-1, and PatchIt runs from the opening token's range.
          SyncLock SyncLock_newParserNode = new SyncLock((Expression)yyv[yyTop-3], (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-4], yyv[yyTop])); 
          yyVal = SyncLock_newParserNode; 
          SyncLock_newParserNode.PatchIt(GetRange(yyv[yyTop-4]), EndRange);
        }
        break;
      case  231:
        {
          // The modifier tokens set Direction and IsOptional. The modifiers are applied in order,
          // so a later ByVal or ByRef overrides an earlier one. Unknown modifiers are ignored.
          // IsOptional is reset first so that it is true only if Optional appears.
          SyncLock SyncLock_newParserNode = new SyncLock(null, (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-4], yyv[yyTop])); 
          // The variant without an expression passes null but keeps the same ranges.
          yyVal = SyncLock_newParserNode; 
          // An empty string as the type name means untyped. Here the As type is given, and its
          // range is recorded separately.
          SyncLock_newParserNode.PatchIt(GetRange(yyv[yyTop-4]), EndRange);
        }
        break;
      case  232:
        {
            // As in rule 229, an error yields an empty SyncLock node in place of the block.
            PushError("synclock error", yyv[yyTop-2], yyv[yyTop]);
            SyncLock SyncLock_newParserNode = new SyncLock(null, (LanguageElementCollection)null, GetRange(yyv[yyTop-2], yyv[yyTop])); 
            yyVal = SyncLock_newParserNode; 
            SyncLock_newParserNode.PatchIt(GetRange(yyv[yyTop-2]), EndRange);
        }
        break;
      // The event expression is at yyTop. The range starts one symbol before it.
      case  233:
        {
          // Starts a new array-rank count at 1 for the first dimension. Rule 465 adds one for each
          // further comma.
          yyVal = new RaiseEvent((Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        // Named attribute argument (name := value), stored as its own node in a new expression
        // list.
        break;
      case  234:
        {
          // AddHandler and RemoveHandler take the event at yyTop-2 and the handler at yyTop. The
          // separator at yyTop-1 is not stored, and the range starts at yyTop-3.
          yyVal = new AddHandler((Expression)yyv[yyTop-2], (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-3], yyv[yyTop]); 
        }
        break;
      case  235:
        {
          yyVal = new RemoveHandler((Expression)yyv[yyTop-2], (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-3], yyv[yyTop]); 
        }
        break;
      case  236:
        {
          // An empty expression list ranged over the two symbols.
          yyVal = CreateExpressionList(null);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  237:
        {
          // The inner list is kept, but its range is widened to include the symbols on both sides.
          yyVal = yyv[yyTop-1];
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      case  238:
        {
            // The message is attached to yyTop-2. The recovered list's range ends at yyTop-1 and
            // does not include the last symbol.
            PushError("in parens error - recovered", yyv[yyTop-2]);
            yyVal = CreateExpressionList(null);
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop-1]);
        }
        break;
      case  240:
        {
          // Only widens the default first-symbol value to cover three symbols; the value itself
          // does not change.
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  264:
        {
          // The single-line forms, rules 264 to 268, pass true as the second If argument. The
          // multi-line forms, rules 275 to 277, pass false.
          yyVal = new If((Expression)yyv[yyTop-1], true, (LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  265:
        {
            // The If's range stops at yyTop-2, while the list spans the whole line. The Else is
            // ranged from yyTop-1 to its body at yyTop.
            yyVal = CreateLanguageElementList(new If((Expression)yyv[yyTop-3], true, (LanguageElementCollection)null, GetRange(yyv[yyTop-4], yyv[yyTop-2]))); SetRange(yyVal, yyv[yyTop-4], yyv[yyTop]); 
            AddToList(yyVal, new Else((LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop])));
        }
        break;
      case  266:
        {
            // The condition is at yyTop-2 and the statements at yyTop. The symbol between them is
            // not stored.
            yyVal = new If((Expression)yyv[yyTop-2], true, (LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-3], yyv[yyTop])); 
        }
        break;
      case  267:
        {
            PushError("lineif error", yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  268:
        {
            // The If carries the statements at yyTop-2 and ends there. The Else body is the last
            // symbol.
            yyVal = CreateLanguageElementList(new If((Expression)yyv[yyTop-4], true, (LanguageElementCollection)yyv[yyTop-2], GetRange(yyv[yyTop-5], yyv[yyTop-2]))); SetRange(yyVal, yyv[yyTop-5], yyv[yyTop]); 
            AddToList(yyVal, new Else((LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop])));
        }
        break;
      case  269:
        {
            yyVal = yyv[yyTop];
        }
        break;
      case  270:
        {
            yyVal = CreateLanguageElementList(yyv[yyTop]);
            // Joins two keyword tokens into one, separated by a space, so multi-word keywords
            // compare as a single value.
            SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      case  271:
        {
            // Appends each statement in place to the list at yyTop-1 and widens its range to the
            // new statement.
            yyVal = yyv[yyTop-1];
            AddToList(yyVal, yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  273:
        {
            yyVal = CreateLanguageElementList(yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      case  274:
        {
            yyVal = yyv[yyTop-1];
            AddToList(yyVal, yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      // yyVal is the default first symbol. When it is null, nothing is appended.
      case  275:
        {
          // The condition is at yyTop-6, the body at yyTop-3, an optional ElseIf list at yyTop-2
          // and the Else at yyTop-1. The result is a flat list: the If, then the Else, then the
          // ElseIf list added last.
          If ifStatement = new If((Expression)yyv[yyTop-6], false, (LanguageElementCollection)yyv[yyTop-3], GetRange(yyv[yyTop-7], yyv[yyTop-3])); 
          yyVal = CreateLanguageElementList(ifStatement);
          AddToList(yyVal, yyv[yyTop-1]);
          Else Else_newParserNode = yyv[yyTop-1] as Else;
          // With no ElseIf list, the If is patched to end where the Else begins, and the Else runs
          // to EndRange.
          if (yyv[yyTop-2] == null)
          {
            ifStatement.PatchIt(GetRange(yyv[yyTop-7]), GetRange(yyv[yyTop-1])); 
            Else_newParserNode.PatchIt(GetRange(yyv[yyTop-1]), EndRange); 
            // Enum with an As type: the underlying type is applied through SetMemberType, and its
            // range through SetTypeRange.
            break;
          }
          // With ElseIfs, the If ends where the ElseIf list begins, and the last ElseIf is patched
          // to end at the Else.
          ifStatement.PatchIt(GetRange(yyv[yyTop-7]), GetRange(yyv[yyTop-2])); 
          LanguageElementCollection elseIfs = yyv[yyTop-2] as LanguageElementCollection;
          if (elseIfs != null)
          {
            ElseIf lastElseIf = (ElseIf)elseIfs[elseIfs.Count - 1]; 
            lastElseIf.PatchIt(lastElseIf.Range, GetRange(yyv[yyTop-1])); 
          }
          Else_newParserNode.PatchIt(GetRange(yyv[yyTop-1]), EndRange); 
          AddToList(yyVal, yyv[yyTop-2]);
        }
        break;
      case  276:
        {
          // The If spans to the last symbol. With ElseIfs, its patched end is the start of the
          // ElseIf list; without them, it is EndRange.
          If ifStatement = new If((Expression)yyv[yyTop-5], false, (LanguageElementCollection)yyv[yyTop-2], GetRange(yyv[yyTop-6], yyv[yyTop])); 
          yyVal = CreateLanguageElementList(ifStatement);
          if (yyv[yyTop-1] == null) 
          { 
            ifStatement.PatchIt(GetRange(yyv[yyTop-6]), EndRange); 
            break; 
          }
          ifStatement.PatchIt(GetRange(yyv[yyTop-6]), GetRange(yyv[yyTop-1]));  
          AddToList(yyVal, yyv[yyTop-1]);
        }
        break;
      case  277:
        {
          // A null condition is passed. The If stands alone here instead of being wrapped in a
          // list.
          If ifStatement = new If(null, false, (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-5], yyv[yyTop])); 
          ifStatement.PatchIt(GetRange(yyv[yyTop-5]), EndRange); 
          yyVal = ifStatement;
        }
        break;
      case  282:
        {
            yyVal = CreateLanguageElementList(yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      case  283:
        {
            // The ElseIf fetched after the append is the one just added, so it is patched with its
            // own range at both ends. Rule 275 later moves the end of the last one to the Else.
            yyVal = yyv[yyTop-1];
            AddToList(yyVal, yyv[yyTop]);
            ElseIf elseIf = (ElseIf)((LanguageElementCollection)yyVal)[((LanguageElementCollection)yyVal).Count - 1]; 
            elseIf.PatchIt(elseIf.Range, GetRange(yyv[yyTop])); 
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  284:
        {
          // When there is no modifier token, the keyword range stands in for the start of the
          // declaration.
          SourceRange range = GetRange(yyv[yyTop-4]); 
          SourceRange newRange = new SourceRange(range.End.Line, range.End.Offset - 6, range.End.Line, range.End.Offset); 
          // The token is narrowed in place, so the ElseIf built next starts at the narrowed part
          // and not at the start of the original token.
          SetRange((Token)yyv[yyTop-4], newRange); 
          // Records the range of the End keyword in EndRange, which block actions reduced
          // afterwards read. It also extends that token over the keyword that follows it.
          ElseIf ElseIf_newParserNode = new ElseIf((Expression)yyv[yyTop-3], (LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-4], yyv[yyTop])); 
          yyVal = ElseIf_newParserNode;
        }
        break;
      case  286:
        {
          // Empty As clause: resets the return-type state so the previous member's type does not
          // carry over.
          SourceRange range = GetRange(yyv[yyTop-2]); 
          // Records the return type for the enclosing member's action. LastRank is the suffix
          // length divided by 2 with integer division. For example, a suffix of length 4 gives 2.
          SourceRange newRange = new SourceRange(range.End.Line, range.End.Offset - 4, range.End.Line, range.End.Offset); 
          // The first declarator's range starts at the modifiers, or at the declarators when there
          // are none, and ends at its own end.
          SetRange((Token)yyv[yyTop-2], newRange); 
          // The Else's range starts at the narrowed token. For example, a token ending at offset
          // 30 now starts at 26.
          yyVal = new Else((LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  287:
        {
          // The expression is at yyTop-4, the case list at yyTop-2 and a separate element at
          // yyTop-1. Rule 288 has no case list, rule 289 has neither expression nor case list, and
          // rule 290 has only the expression.
          yyVal = new Select((Expression)yyv[yyTop-4], (LanguageElementCollection)yyv[yyTop-2], (LanguageElement)yyv[yyTop-1], GetRange(yyv[yyTop-6], yyv[yyTop])); 
        }
        break;
      case  288:
        {
          yyVal = new Select((Expression)yyv[yyTop-3], null, (LanguageElement)yyv[yyTop-1], GetRange(yyv[yyTop-5], yyv[yyTop])); 
        }
        break;
      case  289:
        {
          yyVal = new Select(null, null, (LanguageElement)yyv[yyTop-1], GetRange(yyv[yyTop-4], yyv[yyTop])); 
        }
        break;
      case  290:
        {
          yyVal = new Select((Expression)yyv[yyTop-3], null, null, GetRange(yyv[yyTop-5], yyv[yyTop])); 
        }
        break;
      case  293:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          // Tells the tokenizer to collect the body as one code block, which the next rule
          // receives as yyv[yyTop]. That lets the body be parsed later, on demand.
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      // Operator declaration: it is marked static and as a class operator. The "widening" and
      // "narrowing" checks use IndexOf > 0, so a match at the very start of the modifier text is
      // ignored.
      case  294:
        {
          // Same deferred-body scheme as 660, for a Function.
          AddToList(yyVal, yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  295:
        {
          LanguageElementCollection conditions = (LanguageElementCollection)yyv[yyTop-2];
          LanguageElementCollection statements = (LanguageElementCollection)yyv[yyTop];
          // The range is built from yyTop-3, yyTop-1 and yyTop, so the conditions at yyTop-2 lie
          // inside the span rather than defining it.
          yyVal = new Case(conditions, statements, GetRange(yyv[yyTop-3], yyv[yyTop-1], yyv[yyTop]));
        }
        break;
      case  296:
        {
          // A Case with neither conditions nor statements ends at yyTop-1.
          yyVal = new Case(null, null, GetRange(yyv[yyTop-3], yyv[yyTop-1]));
        }
        break;
      case  297:
        {
            PushError("case error", yyv[yyTop-1]);
        }
        break;
      case  298:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          // The Property is stored in the temp field at this mid-rule action, so the completing
          // rule at 689 can get it back.
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  299:
        {
          // Appends to the default first-symbol list and widens its range from yyTop-2 to the new
          // clause.
          AddToList(yyVal, yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  300:
        {
            PushError("case clauses error", yyv[yyTop-2]);
        }
        break;
      case  301:
        {
          // The operator text at yyTop-1 is one of the strings from rules 304 to 308; for example,
          // rule 308 gives ">=". Only this clause form sets the first flag.
          yyVal = new CaseClause(true, false, null, (Expression)yyv[yyTop], (string)yyv[yyTop-1], GetRange(yyv[yyTop-2], yyv[yyTop])); 
        }
        break;
      case  302:
        {
          // A plain value clause: there is no operator, both flags are false and the value is the
          // fourth argument.
          yyVal = new CaseClause(false, false, null, (Expression)yyv[yyTop], null, GetRange(yyv[yyTop], yyv[yyTop])); 
        }
        break;
      case  303:
        {
          // The lower bound at yyTop-2 goes in the fourth position and the upper bound at yyTop in
          // the third, with "TO" as the operator text. Only this form sets the second flag.
          yyVal = new CaseClause(false, true, (Expression)yyv[yyTop], (Expression)yyv[yyTop-2], "TO", GetRange(yyv[yyTop-2], yyv[yyTop])); 
        }
        break;
      case  304:
        {
          // Rules 304 to 308 turn an operator token into its text. Rule 301 reads these strings
          // through its string cast.
          yyVal = "<>";
        }
        break;
      case  305:
        {
          yyVal = "<";
        }
        break;
      case  306:
        {
          yyVal = ">";
        }
        break;
      case  307:
        {
          yyVal = "<=";
        }
        break;
      case  308:
        {
          yyVal = ">=";
        }
        break;
      case  311:
        {
          LanguageElementCollection statements = (LanguageElementCollection)yyv[yyTop];
          // Uses the same range pattern as rule 295, with null for the conditions.
          yyVal = new Case(null, statements, GetRange(yyv[yyTop-3], yyv[yyTop-1], yyv[yyTop]));
        }
        break;
      case  316:
        {
          // The range is set from yyTop-4 to yyTop before PatchIt runs, and PatchIt starts at the
          // first symbol's range. Rule 317 builds the same node without a condition.
          While whileStatement = new While((Expression)yyv[yyTop-3], (LanguageElementCollection)yyv[yyTop-1]); 
          SetRange(whileStatement, yyv[yyTop-4], yyv[yyTop]);
          yyVal = whileStatement;
          whileStatement.PatchIt(GetRange(yyv[yyTop-4]), EndRange); 
          AddDetailNode(yyVal, yyv[yyTop-3]);
        }
        break;
      case  317:
        {
          While whileStatement = new While(null, (LanguageElementCollection)yyv[yyTop-1]); 
          SetRange(whileStatement, yyv[yyTop-4], yyv[yyTop]);
          yyVal = whileStatement;
          whileStatement.PatchIt(GetRange(yyv[yyTop-4]), EndRange); 
        }
        break;
      case  323:
        {
          // The token at yyTop-4 decides between while and until, and the condition is at yyTop-3.
          // PatchIt ends at the last symbol's range, not at EndRange.
          DoLoop doLoopStatement = new DoLoop(GetTokenValue(yyv[yyTop-4]).ToLower() == "while", GetTokenValue(yyv[yyTop-4]).ToLower() == "until", (Expression)yyv[yyTop-3], (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-5], yyv[yyTop])); 
          yyVal = doLoopStatement; 
          doLoopStatement.PatchIt(GetRange(yyv[yyTop-5]), GetRange(yyv[yyTop]));  
          AddDetailNode(yyVal, yyv[yyTop-3]);
      }
        break;
      case  324:
        {
          // No condition is given; the flags are passed as true and false.
          DoLoop doLoopStatement = new DoLoop(true, false, null, (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-5], yyv[yyTop])); 
          yyVal = doLoopStatement; 
          doLoopStatement.PatchIt(GetRange(yyv[yyTop-5]), GetRange(yyv[yyTop]));  
        }
        break;
      case  325:
        {
          // Both flags are false and there is no condition, unlike rule 324, which sets the first
          // flag.
          DoLoop doLoopStatement = new DoLoop(false, false, null, (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-3], yyv[yyTop-1])); 
          yyVal = doLoopStatement; 
          // The generic marker is appended to the base name, and the arguments are kept as
          // TypeArguments.
          doLoopStatement.PatchIt(GetRange(yyv[yyTop-3]), GetRange(yyv[yyTop]));   
        }
        // Primitive type keyword: the value is set to the type itself. For a literal, rule 842
        // sets the actual value.
        break;
      case  326:
        {
            // Error recovery still yields an empty DoLoop spanning the three symbols, so the tree
            // keeps a loop node.
            PushError("DO error", yyv[yyTop-2]);
          DoLoop doLoopStatement = new DoLoop(false, false, null, null, GetRange(yyv[yyTop-2], yyv[yyTop])); 
          yyVal = doLoopStatement; 
          doLoopStatement.PatchIt(GetRange(yyv[yyTop-2]), GetRange(yyv[yyTop]));    
        }
        break;
      case  327:
        {
            PushError("DO error", yyv[yyTop-2]);
        }
        break;
      case  330:
        {
          // The condition is the last symbol, the keyword is still at yyTop-4, the body is at
          // yyTop-3, and PatchIt ends at yyTop-2.
          DoLoop doLoopStatement = new DoLoop(GetTokenValue(yyv[yyTop-4]).ToLower() == "while", GetTokenValue(yyv[yyTop-4]).ToLower() == "until", (Expression)yyv[yyTop], (LanguageElementCollection)yyv[yyTop-3], GetRange(yyv[yyTop-5], yyv[yyTop])); 
          yyVal = doLoopStatement; 
          doLoopStatement.PatchIt(GetRange(yyv[yyTop-5]), GetRange(yyv[yyTop-2])); 
          AddDetailNode(yyVal, yyv[yyTop]);
        }
        break;
      case  331:
        {
          // The same as rule 330, with a null condition.
          DoLoop doLoopStatement = new DoLoop(GetTokenValue(yyv[yyTop-4]).ToLower() == "while", GetTokenValue(yyv[yyTop-4]).ToLower() == "until", null, (LanguageElementCollection)yyv[yyTop-3], GetRange(yyv[yyTop-5], yyv[yyTop])); 
          yyVal = doLoopStatement; 
          doLoopStatement.PatchIt(GetRange(yyv[yyTop-5]), GetRange(yyv[yyTop-2]));   
        }
        break;
      case  332:
        {
          // The variable is at yyTop-8, the bounds at yyTop-6 and yyTop-4, and the body at
          // yyTop-2. The range is built from yyTop-9, yyTop-1 and yyTop, and PatchIt ends at
          // yyTop-1.
          LanguageElement placeHolder = (LanguageElement)yyv[yyTop-8];
          Expression min = (Expression)yyv[yyTop-6];
          Expression max = (Expression)yyv[yyTop-4];
          LanguageElementCollection statements = (LanguageElementCollection)yyv[yyTop-2];
          SourceRange fullRange = GetRange(yyv[yyTop-9], yyv[yyTop-1], yyv[yyTop]);
          For forStatement = new For(placeHolder, min, max, statements, fullRange); 
          forStatement.AddDetailNode((LanguageElement)yyv[yyTop-6]);
          forStatement.AddDetailNode((LanguageElement)yyv[yyTop-4]);
          // IsNot and Is have their own node types. Rule 826 covers the other comparison
          // operators, with RelationalOperator.None.
          forStatement.AddDetailNode((LanguageElement)yyv[yyTop]);
          yyVal = forStatement; 
          forStatement.PatchIt(GetRange(yyv[yyTop-9]), GetRange(yyv[yyTop-1])); 
        }
        break;
      case  333:
        {
          // Only one bound is given; it is passed as min, and max is null. The last symbol is
          // still added as a detail node.
          LanguageElement placeHolder = (LanguageElement)yyv[yyTop-6];
          Expression min = (Expression)yyv[yyTop-4];
          Expression max = null;
          LanguageElementCollection statements = (LanguageElementCollection)yyv[yyTop-2];
          SourceRange fullRange = GetRange(yyv[yyTop-7], yyv[yyTop-1], yyv[yyTop]);
          For forStatement = new For(placeHolder, min, max, statements, fullRange); 
          forStatement.AddDetailNode((LanguageElement)yyv[yyTop]);
          yyVal = forStatement; 
          forStatement.PatchIt(GetRange(yyv[yyTop-7]), GetRange(yyv[yyTop-1])); 
        }
        break;
      case  334:
        {
            PushError("FOR error", yyv[yyTop-2]);
        }
        break;
      case  335:
        {
            PushError("FOR error", yyv[yyTop-2]);
        }
        break;
      case  340:
        {
          // The name is at yyTop-5, the initializer at yyTop, and the type symbols at yyTop-3 and
          // yyTop-2. Unlike rule 407, no type range is recorded.
          yyVal = new InitializedVariable(GetTokenValue(yyv[yyTop-5]), (Expression)yyv[yyTop], GetRange(yyv[yyTop-5], yyv[yyTop]));
          LastVariableArrayModifier = null;
          SetMemberType(yyVal, yyv[yyTop-3], GetTypeValue(yyv[yyTop-2]));
      }
        break;
      case  345:
        {
          // The variable is at yyTop-6, the collection at yyTop-4 and the body at yyTop-2. The
          // last symbol is passed in the third position, and PatchIt ends at yyTop-1.
          ForEach forEachStatement = new ForEach((LanguageElement)yyv[yyTop-6], (Expression)yyv[yyTop-4], (Expression)yyv[yyTop], (LanguageElementCollection)yyv[yyTop-2], GetRange(yyv[yyTop-8], yyv[yyTop])); 
          yyVal = forEachStatement;
          forEachStatement.PatchIt(GetRange(yyv[yyTop-8]), GetRange(yyv[yyTop-1])); 
        }
        break;
      case  346:
        {
          // The third argument is null here, and PatchIt ends at the last symbol.
          ForEach forEachStatement = new ForEach((LanguageElement)yyv[yyTop-5], (Expression)yyv[yyTop-3], null, (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-7], yyv[yyTop])); 
          yyVal = forEachStatement; 
          forEachStatement.PatchIt(GetRange(yyv[yyTop-7]), GetRange(yyv[yyTop])); 
        }
        break;
      // TypeOf ... Is: the parsed Is expression is split into its left operand and the type being
      // checked. Anything else gives an empty node.
      case  349:
        {
          Try tryStatement = new Try((LanguageElementCollection)yyv[yyTop-3], null, null, new SourceRange(GetRange(yyv[yyTop-5]).Start, yyv[yyTop-2] != null ? GetRange(yyv[yyTop-2]).Start : yyv[yyTop-1] != null ? GetRange(yyv[yyTop-1]).Start : GetRange(yyv[yyTop]).Start)); 
          yyVal = CreateLanguageElementList(tryStatement);
          // The argument part is kept only when it is an expression list. Any other suffix, such
          // as array bounds, is passed through null.
          tryStatement.PatchIt(GetRange(yyv[yyTop-5]), yyv[yyTop-2] != null ? GetRange(yyv[yyTop-2]) : yyv[yyTop-1] != null ? GetRange(yyv[yyTop-1]) : EndRange); 
          // The result is a flat list: the Try first, then the Catch list as one item, then the
          // Finally.
          SetRange(yyVal, yyv[yyTop-5], yyv[yyTop]); 
          AddToList(yyVal, yyv[yyTop-2]);
          SetRange(yyv[yyTop-1], yyv[yyTop-1], yyv[yyTop]); 
          AddToList(yyVal, yyv[yyTop-1]);
          LanguageElementCollection catches = yyv[yyTop-2] as LanguageElementCollection;
          if (yyv[yyTop-1] != null)
          {
            SetRange(yyv[yyTop-1], yyv[yyTop-1], yyv[yyTop]); 
            ((Finally)yyv[yyTop-1]).PatchIt(GetRange(yyv[yyTop-1]), GetRange(yyv[yyTop])); 
          }
          if (catches == null || catches.Count == 0) 
            break;
          // Each Catch except the last is ranged and patched to end where the next one starts.
          // With three Catches, this loop runs twice.
          for (int i = 0; i < catches.Count - 1; i++)
          {
            ((Catch)catches[i]).SetRange(new SourceRange(catches[i].Range.Start, catches[i + 1].Range.Start));
            ((Catch)catches[i]).PatchIt(catches[i].Range, catches[i + 1].Range); 
          }
          Catch lastCatch = (Catch)catches[catches.Count - 1];
          if (yyv[yyTop-1] != null)
          {
            lastCatch.SetRange(new SourceRange(lastCatch.Range.Start, ((LanguageElement)yyv[yyTop-1]).Range.Start));
            // The last Catch before a Finally is patched with two single-point ranges: its own
            // start, and the start of the Finally.
            lastCatch.PatchIt(new SourceRange(lastCatch.Range.Start, lastCatch.Range.Start), new SourceRange(((LanguageElement)yyv[yyTop-1]).Range.Start, ((LanguageElement)yyv[yyTop-1]).Range.Start)); 
            break;
          }
          // With no Finally, the last Catch is ranged to the last symbol and patched up to
          // EndRange.
          SetRange((object)lastCatch, lastCatch, yyv[yyTop]);
          lastCatch.PatchIt(new SourceRange(lastCatch.Range.Start, lastCatch.Range.Start), EndRange); 
        }
        break;
      case  350:
        {
            PushError("try error", yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  355:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  356:
        {
          AddToList(yyVal, yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  357:
        {
          // The body is at yyTop. The range is built from yyTop-2, yyTop-1 and yyTop.
          yyVal = new Finally((LanguageElementCollection)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  358:
        {
          // The as-cast yields null for any value that is not a Variable. The filter argument is
          // null, and the range is built from yyTop-3, yyTop-1 and yyTop.
          Variable exceptionVar = yyv[yyTop-2] as Variable;
          string exceptionName = exceptionVar.Name; 
          string exceptionTypeName = exceptionVar.GetTypeName(); 
          Catch catchStatement = new Catch(exceptionName, exceptionTypeName, null, (LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-3], yyv[yyTop-1], yyv[yyTop])); 
          catchStatement.AddDetailNode(exceptionVar); 
          yyVal = catchStatement;
        }
        break;
      case  359:
        {
          // Only a filter expression, at yyTop-2. Name and type are null, and the filter is kept
          // as a detail node.
          Catch catchStatement = new Catch(null, null, (Expression)yyv[yyTop-2], (LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-4], yyv[yyTop-1], yyv[yyTop])); 
          catchStatement.AddDetailNode((Expression)yyv[yyTop-2]); 
          yyVal = catchStatement;
        }
        break;
      case  360:
        {
          // Both the variable at yyTop-4 and the filter at yyTop-2 are passed and attached, the
          // variable first.
          Variable exceptionVar = yyv[yyTop-4] as Variable;
          string exceptionName = exceptionVar.Name; 
          string exceptionTypeName = exceptionVar.GetTypeName(); 
          Catch catchStatement = new Catch(exceptionName, exceptionTypeName, (Expression)yyv[yyTop-2], (LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-5], yyv[yyTop-1], yyv[yyTop])); 
          catchStatement.AddDetailNode(exceptionVar); 
          catchStatement.AddDetailNode((Expression)yyv[yyTop-2]); 
          yyVal = catchStatement;
        }
        break;
      case  361:
        {
          // A bare Catch, with all three leading arguments null.
          yyVal = new Catch(null, null, null, (LanguageElementCollection)yyv[yyTop], GetRange(yyv[yyTop-2], yyv[yyTop-1], yyv[yyTop]));
        }
        break;
      case  362:
        {
          // The range runs from yyTop-1 to the expression. Rule 363 has no expression, so its
          // range is the single token.
          yyVal = new Throw((Expression)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop]));
        }
        break;
      case  363:
        {
          yyVal = new Throw(null, GetRange(yyv[yyTop]));
        }
        break;
      case  365:
        {
          // The target text is the last symbol's ToString, not GetTokenValue.
          yyVal = new OnError(yyv[yyTop].ToString(), GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  377:
        {
          // The text of the token at yyTop gives the kind; the range starts at yyTop-1.
          yyVal = new ExitStatement(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop-1], yyv[yyTop])); 
        }
        break;
      case  378:
        {
          // The token at yyTop is stored in the node, and yyTop-1 appears twice in the range call.
          // Rule 379 passes null for the token.
          yyVal = new Continue((Token)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop-1], yyv[yyTop]));
        }
        break;
      case  379:
        {
          yyVal = new Continue(null, GetRange(yyv[yyTop])); 
        }
        break;
      case  380:
        {
          yyVal = new Stop();
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  381:
        {
          // The returned expression is also attached as a detail node. Rule 382 builds a Return
          // with none.
          yyVal = new Return((Expression)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop]));
          AddDetailNode(yyVal, yyv[yyTop]);
        }
        break;
      case  382:
        {
          yyVal = new Return(null, GetRange(yyv[yyTop]));
        }
        break;
      case  392:
        {
           // With Preserve, the range starts at yyTop-2, one symbol earlier than plain ReDim in
           // rule 393.
           ReDim ReDim_newParserNode = new ReDim(true, (ExpressionCollection)yyv[yyTop]);
           SetRange((object)ReDim_newParserNode, yyv[yyTop-2], yyv[yyTop]);
           yyVal = ReDim_newParserNode;
        }
        break;
      case  393:
        {
          ReDim ReDim_newParserNode = new ReDim(false, (ExpressionCollection)yyv[yyTop]);
          SetRange((object)ReDim_newParserNode, yyv[yyTop-1], yyv[yyTop]);
          yyVal = ReDim_newParserNode;
        }
        break;
      case  394:
        {
            // The expression list at yyTop becomes the statement's detail nodes, and the range
            // starts one symbol before it.
            yyVal = new Erase((ExpressionCollection)yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  395:
        {
          yyVal = CreateExpressionList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  396:
        {
          // Appends in place to the list at yyTop-2, which stays the value, and widens its range
          // to the new item.
          AddToList(yyv[yyTop-2], yyv[yyTop]);
          yyVal = yyv[yyTop-2];
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  398:
        {
          // The collection at yyTop-4 and the body at yyTop-2 are passed as element collections;
          // the range spans six symbols.
          UsingStatement UsingStatement_newParserNode = new UsingStatement((LanguageElementCollection)yyv[yyTop-4], (LanguageElementCollection)yyv[yyTop-2], GetRange(yyv[yyTop-5], yyv[yyTop])); 
          yyVal = UsingStatement_newParserNode;
        }
        break;
      case  399:
        {
          // Error rules 399 and 400 only record the span; the value stays the default first
          // symbol.
          PushError("using error", yyv[yyTop-5], yyv[yyTop]);
        }
        break;
      case  400:
        {
          PushError("using error", yyv[yyTop-3], yyv[yyTop]);
        }
        break;
      case  402:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  403:
        {
          NodeList variables = yyv[yyTop-2] as NodeList;
          LanguageElement variable = (LanguageElement)variables[variables.Count - 1]; 
          if (variable != null)
            SetRange((object)variable, variable, yyv[yyTop-1]); 
          // The value is what AddToList returns, ranged over all three symbols.
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      case  404:
        {
          PushError("VariableDeclarators error", yyv[yyTop-2], yyv[yyTop-2]);
        }
        break;
      case  405:
        {
          yyVal = new Variable(GetTokenValue(yyv[yyTop]), (string)null, GetRange(yyv[yyTop], yyv[yyTop]), GetRange(yyv[yyTop], yyv[yyTop]), GetRange(yyv[yyTop], yyv[yyTop]), GetRange(yyv[yyTop], yyv[yyTop]));
        }
        break;
      case  406:
        {
          string explicitValue = GetTokenValue(yyv[yyTop-3]); 
          string implicitValue = GetTokenValue(yyv[yyTop-1]) + GetTypeValue(yyv[yyTop]); 
          // The first range spans from the name to the type, and the other three cover the name
          // token alone. SetMemberType and SetTypeRange then record the type from yyTop-1 and its
          // suffix.
          yyVal = new Variable(explicitValue, implicitValue, GetRange(yyv[yyTop-3], yyv[yyTop-1], yyv[yyTop]), GetRange(yyv[yyTop-3], yyv[yyTop-3]), GetRange(yyv[yyTop-3], yyv[yyTop-3]), GetRange(yyv[yyTop-3], yyv[yyTop-3])); 
          SetMemberType(yyVal, yyv[yyTop-1], GetTypeValue(yyv[yyTop]));
          SetTypeRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  407:
        {
          // The name is at yyTop-5, the type at yyTop-3 with its suffix at yyTop-2, and the
          // initializer at yyTop. Unlike rule 340, this rule records the type range and does not
          // clear LastVariableArrayModifier.
          yyVal = new InitializedVariable(GetTokenValue(yyv[yyTop-5]), (Expression)yyv[yyTop], GetRange(yyv[yyTop-5], yyv[yyTop]));
          SetMemberType(yyVal, yyv[yyTop-3], GetTypeValue(yyv[yyTop-2]));
          SetTypeRange(yyVal, yyv[yyTop-3], yyv[yyTop-2]);
        }
        break;
      case  408:
        {
          // No type is given, so no member type is set.
          yyVal = new InitializedVariable(GetTokenValue(yyv[yyTop-2]), (Expression)yyv[yyTop], GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  409:
        {
          // The same as rule 408, except that SetMemberType is called with false.
          yyVal = new InitializedVariable(GetTokenValue(yyv[yyTop-2]), (Expression)yyv[yyTop], GetRange(yyv[yyTop-2], yyv[yyTop]));
          SetMemberType(yyVal, false);
        }
        break;
      case  410:
        {
            // Keeps the suffix collection for the next SetMemberType call. The name at yyTop-1 is
            // passed up unchanged.
            LastVariableArrayModifier = (LanguageElementCollection)yyv[yyTop];
            yyVal = yyv[yyTop-1];
        }
        break;
      case  412:
        {
          ((Token)yyv[yyTop-1]).Value += GetTokenValue(yyv[yyTop]);
          // The token at yyTop-1 is changed in place: the next piece of suffix text is appended to
          // it.
          yyVal = yyv[yyTop-1];
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  415:
        {
          Token lastParameterExpression = (Token)yyv[yyTop-2]; 
          // The token at yyTop-2 takes the text of yyTop-1 and a closing ")". For example, "("
          // plus "3" gives "(3)".
          lastParameterExpression.Value += GetTokenValue(yyv[yyTop-1]) + ")";
          yyVal = yyv[yyTop-2];
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  416:
        {
          ((Token)yyv[yyTop-1]).Value = "()";
          yyVal = yyv[yyTop-1];
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  417:
        {
          // A new Token is created instead of reusing either bound, and its range spans both
          // bounds.
          yyVal = new Token();
          ((Token)yyVal).Value = GetTokenValue(yyv[yyTop-2]) + " TO " + GetTokenValue(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  418:
        {
          // A single bound is copied into a new Token as well, so the appends in rules 412 to 422
          // change that copy and never the bound's own token.
          yyVal = new Token();
          ((Token)yyVal).Value = GetTokenValue(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  420:
        {
          ((Token)yyv[yyTop-1]).Value += ",";
          yyVal = yyv[yyTop-1];
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  421:
        {
          Token lastParameterExpression = (Token)yyv[yyTop-2];
          lastParameterExpression.Value += "," + GetTokenValue(yyv[yyTop]);
          yyVal = yyv[yyTop-2];
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  422:
        {
          Token lastParameterExpression = (Token)yyv[yyTop-4];
          // Appends a range bound; for example, "(0" with bounds "1" and "9" becomes "(0,1 TO 9".
          // The bound tokens at yyTop-2 and yyTop are read but not changed.
          lastParameterExpression.Value = (lastParameterExpression.Value + "," + ((Token)yyv[yyTop-2]).Value + " TO " + ((Token)yyv[yyTop]).Value);
          yyVal = yyv[yyTop-4];
          SetRange(yyVal, yyv[yyTop-4], yyv[yyTop]);
        }
        break;
      case  423:
        {
          // An empty initializer ranged over its two symbols.
          yyVal = new ArrayInitializerExpression();
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  424:
        {
          yyVal = new ArrayInitializerExpression((ExpressionCollection)yyv[yyTop-2]);
          SetRange(yyVal, yyv[yyTop-3], yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  425:
        {
          // Passes the value at yyTop-2 up but re-ranges it over three symbols.
          yyVal = yyv[yyTop-2];
          SetRange(yyVal, yyv[yyTop-3], yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  426:
        {
          yyVal = new ArrayInitializerExpression((ExpressionCollection)yyv[yyTop-1]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  427:
        {
            yyVal = new ArrayInitializerExpression();
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  429:
        {
            // Each of the two values is added both as an initializer and as a detail node. No
            // range is set here.
            yyVal = new ArrayInitializerExpression();
            AddInitializer(yyVal, yyv[yyTop-2]);
            AddDetailNode(yyVal, yyv[yyTop-2]);
            AddInitializer(yyVal, yyv[yyTop]);
            AddDetailNode(yyVal, yyv[yyTop]);
        }
        break;
      case  434:
        {
            yyVal = yyv[yyTop-1];
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  435:
        {
          // The list starts with an empty MemberAccessExpression and is ranged over two symbols.
          yyVal = CreateExpressionList(new MemberAccessExpression());
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  436:
        {
          AddToList(yyv[yyTop-2], yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
          yyVal = yyv[yyTop-2];
        }
        break;
      case  445:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  446:
        {
          yyVal = yyv[yyTop-1];
          AddToList(yyVal, yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  448:
        {
          yyVal = yyv[yyTop];
          // The parameter's range is pulled back to start at the modifiers at yyTop-1, and its
          // attributes come from yyTop-2. The later casts act on whatever CreateNodeWithAttribute
          // returns.
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
          ((Param)yyVal).SetParamAttributes((NodeList)yyv[yyTop-2]);
          PatchVisibility(yyVal, yyv[yyTop-1]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-2]);
          ((Param)yyVal).IsOptional = false; 
          if (yyv[yyTop-1] == null)
            break;
          foreach (Token modifier in (LanguageElementCollection)yyv[yyTop-1])
          {
            // The text is lowercased first, so "ByVal" and "BYVAL" match alike. ParamArray writes
            // the same Direction field as ByVal and ByRef, so "ByVal ParamArray" ends as
            // ParamArray.
            switch(modifier.EscapedValue.ToLower())
            {
              case "byval":
                ((Param)yyVal).Direction = ArgumentDirection.In;
                continue;
              case "byref":
                ((Param)yyVal).Direction = ArgumentDirection.Ref;
                continue;
              case "optional":
                ((Param)yyVal).IsOptional = true;
                continue;
              case "paramarray":
                ((Param)yyVal).Direction = ArgumentDirection.ParamArray;
                continue;
            }
          }
        }
        break;
      case  449:
        {
            yyVal = new Param(GetTokenValue(yyv[yyTop]), string.Empty, (Expression)null);
            SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  450:
        {
            // The name is at yyTop-2 and the type text at yyTop. Only the type token's range is
            // recorded as the type range.
            yyVal = new Param(GetTokenValue(yyv[yyTop-2]), GetTokenValue(yyv[yyTop]), (Expression)null);
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
            SetTypeRange(yyVal, yyv[yyTop], null);
        }
        break;
      case  451:
        {
            // With a default value at yyTop, the type moves to yyTop-2 and the range is built from
            // three symbols.
            yyVal = new Param(GetTokenValue(yyv[yyTop-4]), GetTokenValue(yyv[yyTop-2]), (Expression)yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop-4], yyv[yyTop-1], yyv[yyTop]);
            SetTypeRange(yyVal, yyv[yyTop-2], null);
        }
        break;
      case  452:
        {
          // A default value with no type; the type name is an empty string.
          yyVal = new Param(GetTokenValue(yyv[yyTop-2]), string.Empty, (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  453:
        {
            yyVal = CreateLanguageElementList(yyv[yyTop]);
        }
        break;
      case  454:
        {
            // yyVal is not reassigned, so the value is the rule's default first symbol.
            AddToList(yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  457:
        {
            yyVal = yyv[yyTop-1];
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  458:
        {
            yyVal = CreateLanguageElementList(null);
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  460:
        {
            yyVal = yyv[yyTop];
        }
        break;
      case  462:
        {
          yyVal = CreateExpressionList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  463:
        {
          // Starts a dimension list with no bound. After this rule and two reductions of rule 465,
          // LastRank is 3.
          yyVal = CreateExpressionList(null);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
          LastRank = 1;
      }
        break;
      case  464:
        {
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      case  465:
        {
          yyVal = yyv[yyTop-1];
          // Raises the rank by one and keeps the list at yyTop-1. No item is added for the new
          // dimension.
          LastRank++;
        }
        break;
      case  466:
        {
          // The initializer node and the list holding it get the same three-symbol range.
          AttributeVariableInitializer AttributeVariableInitializer_newParserNode = new AttributeVariableInitializer((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop]);
          SetRange((object)AttributeVariableInitializer_newParserNode, yyv[yyTop-2], yyv[yyTop]);
          yyVal = CreateExpressionList(AttributeVariableInitializer_newParserNode); 
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  467:
        {
            // Appends the item at yyTop-2 to the list at yyTop-4, but the range runs two symbols
            // past that item, to yyTop.
            yyVal = AddToList(yyv[yyTop-4], yyv[yyTop-2]);
            SetRange(yyVal, yyv[yyTop-4], yyv[yyTop]);
        }
        break;
      case  468:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  469:
        {
            yyVal = yyv[yyTop-2];
            AddToList(yyVal, yyv[yyTop]);
        }
        break;
      case  474:
        {
          // Rules 474 to 480 keep no content. Only a range over two or three symbols is recorded.
          yyVal = new OptionDirective();
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  475:
        {
          yyVal = new OptionDirective();
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  478:
        {
          yyVal = new OptionDirective();
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  479:
        {
          yyVal = new OptionDirective();
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  480:
        {
          yyVal = new OptionDirective();
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  483:
        {
            yyVal = CreateLanguageElementList(yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      case  484:
        {
            // Appends to the default first symbol and ranges it from yyTop-2.
            AddToList(yyVal, yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      case  486:
        {
            // Stores the text of the last token and spans from the symbol before it.
            Imports Imports_newParserNode = new Imports(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop-1], yyv[yyTop]));
            yyVal = Imports_newParserNode;
        }
        break;
      case  495:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  496:
        {
          yyVal = AddToList(yyv[yyTop-1], yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  497:
        {
            // The attribute list at yyTop-1 becomes the section, ranged over it and the symbols on
            // either side.
            yyVal = new AttributeSection((LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  498:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
        }
        break;
      case  499:
        {
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  500:
        {
            yyVal = new ElementReferenceExpression(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
        }
        break;
      case  501:
        {
            // A qualified name keeps its qualifier as a child node. Its range covers the qualifier
            // and the last name.
            yyVal = new QualifiedElementReference((Expression)yyv[yyTop-2], GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
            ((QualifiedElementReference)yyVal).AddNode((Expression)yyv[yyTop-2]); 
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      case  502:
        {
            // Rules 502 and 503 are identical. The arguments at yyTop are passed twice to the
            // range call.
            yyVal = new Attribute(GetTokenValue(yyv[yyTop-1]), (ExpressionCollection)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop], yyv[yyTop])); 
        }
        break;
      case  503:
        {
            yyVal = new Attribute(GetTokenValue(yyv[yyTop-1]), (ExpressionCollection)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop], yyv[yyTop])); 
        }
        break;
      case  512:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
        }
        break;
      case  513:
        {
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  515:
        {
          // The ranges passed are the name, the block from yyTop-5 to yyTop-1, the first token,
          // and yyTop-1 as the end token.
          Namespace Namespace_newParserNode = new Namespace(GetTokenValue(yyv[yyTop-4]), (LanguageElementCollection)yyv[yyTop-2], GetRange(yyv[yyTop-4], yyv[yyTop-4]), GetRange(yyv[yyTop-5], yyv[yyTop-1]), GetRange(yyv[yyTop-5], yyv[yyTop-5]), GetRange(yyv[yyTop-1], yyv[yyTop-1])); 
          yyVal = Namespace_newParserNode;
        }
        break;
      case  516:
        {
          // With no members, the end token is the last symbol.
          Namespace Namespace_newParserNode = new Namespace(GetTokenValue(yyv[yyTop-2]), null, GetRange(yyv[yyTop-2], yyv[yyTop-2]), GetRange(yyv[yyTop-3], yyv[yyTop]), GetRange(yyv[yyTop-3], yyv[yyTop-3]), GetRange(yyv[yyTop], yyv[yyTop])); 
          yyVal = Namespace_newParserNode;
        }
        break;
      case  517:
        {
          Namespace Namespace_newParserNode = new Namespace(GetTokenValue(yyv[yyTop-4]), (LanguageElementCollection)yyv[yyTop-2], GetRange(yyv[yyTop-4], yyv[yyTop-4]), GetRange(yyv[yyTop-5], yyv[yyTop-1]), GetRange(yyv[yyTop-5], yyv[yyTop-5]), GetRange(yyv[yyTop-1], yyv[yyTop-1])); 
          yyVal = Namespace_newParserNode;
        }
        break;
      case  518:
        {
          Namespace Namespace_newParserNode = new Namespace(GetTokenValue(yyv[yyTop-3]), (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-3], yyv[yyTop-3]), GetRange(yyv[yyTop-4], yyv[yyTop]), GetRange(yyv[yyTop-4], yyv[yyTop-4]), GetRange(yyv[yyTop], yyv[yyTop])); 
          yyVal = Namespace_newParserNode;
        }
        break;
      case  519:
        {
            PushError("namespace error", yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  529:
        {
          // Visibility comes from yyTop-5 and attributes from yyTop-6. Rules 530 and 531 build a
          // module named "NoName" with an empty name range.
          Module Module_newParserNode = new Module(GetTokenValue(yyv[yyTop-3]), GetRange(yyv[yyTop-3]), (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop])); 
          yyVal = Module_newParserNode;
          PatchVisibility(Module_newParserNode, yyv[yyTop-5]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
        }
        break;
      case  530:
        {
          yyVal = new Module("NoName", SourceRange.Empty, (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop]));
          PatchVisibility(yyVal, yyv[yyTop-5]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
        }
        break;
      case  531:
        {
          yyVal = new Module("NoName", SourceRange.Empty, null, GetRange(yyv[yyTop-6], yyv[yyTop-5], yyv[yyTop]));
          PatchVisibility(yyVal, yyv[yyTop-6]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-7]);
        }
        break;
      case  532:
        {
            PushError("module error", yyv[yyTop-1]);
        }
        break;
      case  538:
        {
            Token t;
            t = (Token)yyv[yyTop-1];
            // The first token is changed in place; for example, "Partial" and "Class" become
            // "Partial Class". The range is set on the default value, not on that token.
            t.Value = t.Value + " " + ((Token)(yyv[yyTop])).Value;
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  560:
        {
           yyVal = CreateLanguageElementList(yyv[yyTop]);
           SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  561:
        {
            if (yyVal == null)
            {
                SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
                break;
            }
            yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  565:
        {
          yyVal =  ProcessVariables(yyv[yyTop]);
        }
        break;
      case  570:
        {
          // The member at yyTop has its range pulled back to the modifiers at yyTop-1, and
          // attributes come from yyTop-2.
          yyVal = yyv[yyTop];
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
          PatchVisibility(yyVal, yyv[yyTop-1]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-2]);
        }
        break;
      case  571:
        {
          string identifier = GetTokenValue(yyv[yyTop-6]); 
          SourceRange identifierLocation = ((Token)yyv[yyTop-6]).Range; 
          // The identifier is at yyTop-6, the members at yyTop-1, the modifiers at yyTop-8 and the
          // attributes at yyTop-9. SetTypeRange runs on the value that CreateNodeWithAttribute
          // returns.
          Enumeration Enumeration_newParserNode = new Enumeration(identifier, identifierLocation, GetRange(yyv[yyTop-8], yyv[yyTop-7], yyv[yyTop]), (LanguageElementCollection)yyv[yyTop-1]); 
          yyVal = Enumeration_newParserNode; 
          LastVariableArrayModifier = null;
          SetMemberType(Enumeration_newParserNode, yyv[yyTop-4], GetTypeValue(yyv[yyTop-3]));
          PatchVisibility(yyVal, yyv[yyTop-8]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-9]); 
          SetTypeRange(yyVal, yyv[yyTop-4], yyv[yyTop-3]);
        }
        break;
      case  572:
        {
          string identifier = GetTokenValue(yyv[yyTop-3]); 
          SourceRange identifierLocation = ((Token)yyv[yyTop-3]).Range; 
          // This form has no type symbols, so no member type or type range is set.
          Enumeration Enumeration_newParserNode = new Enumeration(identifier, identifierLocation, GetRange(yyv[yyTop-6], yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop]), (LanguageElementCollection)yyv[yyTop-1]); 
          yyVal = Enumeration_newParserNode; 
          PatchVisibility(yyVal, yyv[yyTop-5]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
        }
        break;
      case  573:
        {
            PushError("enum error", yyv[yyTop-1]);
        }
        break;
      case  574:
        {
            PushError("enum error", yyv[yyTop-3]);
        }
        break;
      case  575:
        {
            string identifier = GetTokenValue(yyv[yyTop-6]); 
            SourceRange identifierLocation = GetRange(yyv[yyTop-6]); 
            // The identifier is at yyTop-6 and the members at yyTop-2. The attributes at yyTop-9
            // go both to the constructor and to CreateNodeWithAttribute.
            Class Class_newParserNode = new Class(identifier, identifierLocation, (LanguageElementCollection)yyv[yyTop-2], GetRange(yyv[yyTop-8], yyv[yyTop-7], yyv[yyTop]), GetRange(yyv[yyTop-7]), GetRange(yyv[yyTop]), (LanguageElementCollection)yyv[yyTop-9], GetVisibility((Token)yyv[yyTop-8]), (Token)yyv[yyTop-8]); 
            PatchVisibility(Class_newParserNode, yyv[yyTop-8]);
            yyVal = CreateNodeWithAttribute(Class_newParserNode, yyv[yyTop-9]);
        }
        break;
      case  576:
        {
            string identifier = GetTokenValue(yyv[yyTop-4]); 
            SourceRange identifierLocation = GetRange(yyv[yyTop-4]); 
            // The same node without members; the attributes are at yyTop-7.
            Class Class_newParserNode = new Class(identifier, identifierLocation, null, GetRange(yyv[yyTop-7], yyv[yyTop-6], yyv[yyTop-5], yyv[yyTop]), GetRange(yyv[yyTop-5]), GetRange(yyv[yyTop]), (LanguageElementCollection)yyv[yyTop-7], GetVisibility((Token)yyv[yyTop-6]), (Token)yyv[yyTop-6]); 
            PatchVisibility(Class_newParserNode, yyv[yyTop-6]);
            yyVal = CreateNodeWithAttribute(Class_newParserNode, yyv[yyTop-7]);
        }
        break;
      case  577:
        {
            PushError("structure error", yyv[yyTop-1]);
        }
        break;
      case  583:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
        }
        break;
      case  584:
        {
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  595:
        {
            PushError("interface error", yyv[yyTop-1]);
        }
        break;
      case  596:
        {
            PushError("interface error", yyv[yyTop-3]);
        }
        break;
      case  621:
        { 
            string identifier = GetTokenValue(yyv[yyTop-6]); 
            SourceRange identifierLocation = ((Token)yyv[yyTop-6]).Range; 
            // The second range is the modifier token when one is present, otherwise the symbol at
            // yyTop-7. The generic modifier at yyTop-5 is attached after construction.
            yyVal = new Class(identifier, identifierLocation, (LanguageElementCollection)yyv[yyTop-1], GetRange(yyv[yyTop-9], yyv[yyTop-8], yyv[yyTop-7], yyv[yyTop]), yyv[yyTop-8] != null ? GetRange(yyv[yyTop-8], yyv[yyTop-8]) : GetRange(yyv[yyTop-7], yyv[yyTop-7]), GetRange(yyv[yyTop], yyv[yyTop]), (LanguageElementCollection)yyv[yyTop-9], GetVisibility((Token)yyv[yyTop-8]), (Token)yyv[yyTop-8]);
            PatchVisibility(yyVal, yyv[yyTop-8]);
            ((Class)yyVal).SetGenericModifier((GenericModifier)yyv[yyTop-5]);
            yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-9]);
        }
        break;
      case  622:
        {
            PushError("class error", yyv[yyTop-1]);
        }
        break;
      case  623:
        {
            PushError("class error", yyv[yyTop-1]);
        }
        break;
      case  624:
        {
            // EndRange is read before the token at yyTop-1 is stretched over yyTop, so it holds
            // only that first token's range.
            EndRange = GetRange(yyv[yyTop-1]);
            SetRange(yyv[yyTop-1], yyv[yyTop-1], yyv[yyTop]);
            yyVal = yyv[yyTop-1];
        }
        break;
      case  625:
        {
            // With a single token, EndRange is that token's range.
            EndRange = GetRange(yyv[yyTop]);
        }
        break;
      case  628:
        {
          string identifier = GetTokenValue(yyv[yyTop-2]); 
          // The type range comes from LastReturnType, which rule 631 sets and rule 630 clears.
          // Rule 629 repeats the same steps.
          yyVal = new DelegateDefinition(identifier, GetRange(yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop]), (LanguageElementCollection)yyv[yyTop]);
          SetMemberType(yyVal);
          PatchVisibility(yyVal, yyv[yyTop-5]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
          SetTypeRange(yyVal, LastReturnType, null);
        }
        break;
      case  629:
        {
          string identifier = GetTokenValue(yyv[yyTop-2]); 
          yyVal = new DelegateDefinition(identifier, GetRange(yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop]), (LanguageElementCollection)yyv[yyTop]);
          SetMemberType(yyVal);
          PatchVisibility(yyVal, yyv[yyTop-5]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
          SetTypeRange(yyVal, LastReturnType, null);
        }
        break;
      case  630:
        {
          // All three return-type fields are reset together, so rules that read them next, such as
          // 628 and 664, see null and zero.
          LastReturnType = null; 
          LastTypeRef = null;
          LastRank = 0;
        }
        break;
      case  631:
        {
          // The value at yyTop-4 is ranged over three symbols. LastReturnType is a new Token
          // holding the type name and suffix; LastTypeRef keeps the parsed type expression itself.
          yyVal = yyv[yyTop-4];
          SetRange(yyVal, yyv[yyTop-4], yyv[yyTop-1], yyv[yyTop]);
          LastReturnType = new Token();
          LastReturnType.Value = GetTokenValue(yyv[yyTop-1]) + GetTypeValue(yyv[yyTop]); 
          LastVariableArrayModifier = null;
          SetRange((object)LastReturnType, yyv[yyTop-1], yyv[yyTop]); 
          LastTypeRef = (TypeReferenceExpression)yyv[yyTop-1];
          LastRank = GetTypeValue(yyv[yyTop]).Length / 2;
        }
        break;
      case  632:
        {
          yyVal = yyv[yyTop];
          SourceRange declaratorsRange = new SourceRange(GetRange(yyv[yyTop-1] != null ? yyv[yyTop-1] : yyv[yyTop]).Start, GetRange((LanguageElement)((LanguageElementCollection)yyVal)[0]).End); 
          ((LanguageElement)((LanguageElementCollection)yyVal)[0]).SetRange(declaratorsRange); 
          // Modifiers and attributes are applied only after the first declarator's range is fixed.
          // Visibility is then patched on the collection before CreateNodeWithAttribute.
          ProcessAttributesAndModifierInDeclaration(yyVal, yyv[yyTop-2], yyv[yyTop-1], -1);
          PatchVisibility(yyVal, yyv[yyTop-1]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-2]);
        }
        break;
      case  638:
        {
            PushError("event error", yyv[yyTop-1]);
        }
        break;
      case  644:
        {
            PushError("addhandler error", yyv[yyTop-1]);
        }
        break;
      case  646:
        {
            PushError("removehandler error", yyv[yyTop-1]);
        }
        break;
      case  648:
        {
            PushError("raiseevent error", yyv[yyTop-1]);
        }
        break;
      case  655:
        { 
            string identifier = GetTokenValue(yyv[yyTop-6]); 
            LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-9]; 
            LanguageElementCollection typeParameters = (LanguageElementCollection)yyv[yyTop-1]; 
            LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-4]; 
            // The name is at yyTop-6, the parameters at yyTop-4, an expression collection at
            // yyTop-3 and the generic modifier at yyTop-5. PatchIt starts at the modifiers when
            // they are present, otherwise at yyTop-7.
            yyVal = new Method80(identifier, attributes, typeParameters, parameters, GetRange(yyv[yyTop-8], yyv[yyTop-7], yyv[yyTop]), (ExpressionCollection)yyv[yyTop-3], MethodTypeEnum.Void, (GenericModifier)yyv[yyTop-5]);
            ((Method80)yyVal).PatchIt(GetRange(yyv[yyTop-6]), GetRange(yyv[yyTop-8] != null ? yyv[yyTop-8] : yyv[yyTop-7]), EndRange, GetRange(yyv[yyTop-7]), GetParenOpenRange(yyv[yyTop-4]), GetParenCloseRange(yyv[yyTop-4]), (Token)yyv[yyTop-8], GetVisibility((Token)yyv[yyTop-8])); 
            yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-9]); 
        }
        break;
      case  656:
        {
            PushError("sub error", yyv[yyTop-1]);
        }
        break;
      case  657:
        {
          // The identifier is empty, and yyTop-6 is passed in the parameters position. PatchIt
          // uses yyTop-2 for the name and yyTop-4 for the keyword and both parentheses.
          string identifier = ""; 
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-6]; 
          yyVal = new Method80(identifier, parameters, null, null, GetRange(yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop]), null, MethodTypeEnum.Void, null);
          ((Method80)yyVal).PatchIt(GetRange(yyv[yyTop-2]), GetRange(yyv[yyTop-5] != null ? yyv[yyTop-5] : yyv[yyTop-4]), EndRange, GetRange(yyv[yyTop-4]), GetRange(yyv[yyTop-4]), GetRange(yyv[yyTop-4]), (Token)yyv[yyTop-5], GetVisibility((Token)yyv[yyTop-5])); 
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
      }
        break;
      // This mid-rule action has to set the flag before the tokenizer reads the body, which is why
      // it runs here and not in rule 660.
      case  659:
        { 
          ((VB80NewTokenizer)lexerWrapper).getCodeBlock = true; 
        }
        break;
      case  660:
        {
          string identifier = GetTokenValue(yyv[yyTop-6]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-9];  
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-4];
          yyVal = new Method80(identifier, attributes, null, parameters, GetRange(yyv[yyTop-8], yyv[yyTop-7], yyv[yyTop]), (ExpressionCollection)yyv[yyTop-3], MethodTypeEnum.Void, (GenericModifier)yyv[yyTop-5]);
          ((Method80)yyVal).PatchIt(GetRange(yyv[yyTop-6]), GetRange(yyv[yyTop-8] != null ? yyv[yyTop-8] : yyv[yyTop-7]), ((VB80NewTokenizer)lexerWrapper).EndRange, GetRange(yyv[yyTop-7]), GetParenOpenRange(yyv[yyTop-4]), GetParenCloseRange(yyv[yyTop-4]), (Token)yyv[yyTop-8], GetVisibility((Token)yyv[yyTop-8]));
          // The body token is ranged from its own start to the end of the tokenizer's EndRange. It
          // is then moved to start at yyTop-7 and ranged to the whole method before
          // PrepareDemandParsing.
          SourceRange implementationRange = new SourceRange(GetRange(yyv[yyTop]).Start, ((VB80NewTokenizer)lexerWrapper).EndRange.End);
          SetRange(yyv[yyTop], implementationRange);
          Token lastStatement = (Token)yyv[yyTop]; 
          lastStatement.StartPosition = ((Token)yyv[yyTop-7]).StartPosition; 
          if (lastStatement != null) 
            SetRange(lastStatement, ((Method80)yyVal).Range); 
          ((Method80)yyVal).PrepareDemandParsing(CreateParseData(), lastStatement); 
          SetMemberType(yyVal);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-9]);
      }
        break;
      case  661:
        { 
          ((VB80NewTokenizer)lexerWrapper).getCodeBlock = true; 
        }
        break;
      case  662:
        {
          string identifier = GetTokenValue(yyv[yyTop-4]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-7]; 
          LanguageElementCollection typeParameters = (LanguageElementCollection)yyv[yyTop-3]; 
          // Unlike rule 660, the return type text from LastReturnType goes to the constructor, and
          // the method is then marked as a static class operator.
          yyVal = new Method80(identifier, attributes, null, typeParameters, GetRange(yyv[yyTop-6], yyv[yyTop-5], yyv[yyTop]), null, MethodTypeEnum.Function, null, GetTokenValue(LastReturnType));
          ((Method80)yyVal).PatchIt(GetRange(yyv[yyTop-4]), GetRange(yyv[yyTop-6] != null ? yyv[yyTop-6] : yyv[yyTop-5]), ((VB80NewTokenizer)lexerWrapper).EndRange, GetRange(yyv[yyTop-5]), GetParenOpenRange(yyv[yyTop-2]), GetParenCloseRange(yyv[yyTop-2]), (Token)yyv[yyTop-6], GetVisibility((Token)yyv[yyTop-6]));
          SourceRange implementationRange = new SourceRange(GetRange(yyv[yyTop]).Start, ((VB80NewTokenizer)lexerWrapper).EndRange.End);
          SetRange(yyv[yyTop], implementationRange);
          Token lastStatement = (Token)yyv[yyTop]; 
          lastStatement.StartPosition = ((Token)yyv[yyTop-5]).StartPosition; 
          if (lastStatement != null) 
            SetRange(lastStatement, ((Method80)yyVal).Range); 
          ((Method80)yyVal).PrepareDemandParsing(CreateParseData(), lastStatement); 
          SetMemberType(yyVal);
          ((Method80)yyVal).IsClassOperator = true;
          ((Method80)yyVal).IsStatic = true; 
          // Only the text of the modifier token at yyTop-6 decides the cast flags. When neither
          // word is found, both flags keep their earlier values.
          if (yyv[yyTop-6] != null)
          {
            string text = GetTokenValue(yyv[yyTop-6]).ToLower(); 
            if (text.IndexOf("widening") > 0)
            {
              ((Method80)yyVal).IsImplicitCast = true; 
              ((Method80)yyVal).IsExplicitCast = false; 
            }
            else if (text.IndexOf("narrowing") > 0)
            {
              ((Method80)yyVal).IsImplicitCast = false; 
              ((Method80)yyVal).IsExplicitCast = true; 
            }
          }
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-7]);
          SetTypeRange(yyVal, LastReturnType, null);
        }
        break;
      case  663:
        { 
          ((VB80NewTokenizer)lexerWrapper).getCodeBlock = true; 
        }
        break;
      case  664:
        {
          string identifier = GetTokenValue(yyv[yyTop-6]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-9]; 
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-4]; 
          yyVal = new Method80(identifier, attributes, null, parameters, GetRange(yyv[yyTop-8], yyv[yyTop-7], yyv[yyTop]), (ExpressionCollection)yyv[yyTop-3], MethodTypeEnum.Function, (GenericModifier)yyv[yyTop-5]);
          Method80 tempMethod = (Method80)yyVal;
          // Unlike rule 660, the body range and the start position are set before PatchIt runs.
          SourceRange implementationRange = new SourceRange(GetRange(yyv[yyTop]).Start, ((VB80NewTokenizer)lexerWrapper).EndRange.End); 
          SetRange(yyv[yyTop], implementationRange); 
          Token lastStatement = (Token)yyv[yyTop]; 
          lastStatement.StartPosition = ((Token)yyv[yyTop-7]).StartPosition; 
          ((Method80)yyVal).PatchIt(GetRange(yyv[yyTop-6]), GetRange(yyv[yyTop-8] != null ? yyv[yyTop-8] : yyv[yyTop-7]), ((VB80NewTokenizer)lexerWrapper).EndRange, GetRange(yyv[yyTop-7]), GetParenOpenRange(yyv[yyTop-4]), GetParenCloseRange(yyv[yyTop-4]), (Token)yyv[yyTop-8], GetVisibility((Token)yyv[yyTop-8]));
          if (lastStatement != null) 
            SetRange(lastStatement, tempMethod.Range); 
          tempMethod.PrepareDemandParsing(CreateParseData(), lastStatement); 
          SetMemberType(yyVal);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-9]);
          SetTypeRange(yyVal, LastReturnType, null);
        }
          break;
      case  667:
        { 
          string identifier = GetTokenValue(yyv[yyTop-3]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-6];
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-1];
          // There is no body. No PatchIt is run; only visibility and attributes are applied.
          yyVal = new Method80(identifier, attributes, null, parameters, GetRange(yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop]), (ExpressionCollection)yyv[yyTop], MethodTypeEnum.Void, (GenericModifier)yyv[yyTop-2]);
          PatchVisibility(yyVal, yyv[yyTop-5]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
        }
        break;
      case  668:
        {
          string identifier = GetTokenValue(yyv[yyTop-6]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-9]; 
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-1]; 
          LanguageElementCollection typeParameters = (LanguageElementCollection)yyv[yyTop-4]; 
          // The return type text passed to the constructor comes from LastReturnType.
          yyVal = new Method80(identifier, attributes, parameters, typeParameters, GetRange(yyv[yyTop-8], yyv[yyTop-7], yyv[yyTop]), (ExpressionCollection)yyv[yyTop-3], MethodTypeEnum.Function, (GenericModifier)yyv[yyTop-5], GetTokenValue(LastReturnType));
          ((Method80)yyVal).PatchIt(GetRange(yyv[yyTop-4]), GetRange(yyv[yyTop-8] != null ? yyv[yyTop-8] : yyv[yyTop-7]), EndRange, GetRange(yyv[yyTop-7]), GetParenOpenRange(yyv[yyTop-4]), GetParenCloseRange(yyv[yyTop-4]), (Token)yyv[yyTop-8], GetVisibility((Token)yyv[yyTop-8]));
          SetMemberType(yyVal);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-9]); 
          SetTypeRange(yyVal, LastReturnType, null);
      }
        break;
      case  669:
        {
          string identifier = string.Empty; 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-8]; 
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-1]; 
          LanguageElementCollection typeParameters = (LanguageElementCollection)yyv[yyTop-3]; 
          yyVal = new Method80(identifier, attributes, parameters, typeParameters, GetRange(yyv[yyTop-7], yyv[yyTop-6], yyv[yyTop]), (ExpressionCollection)yyv[yyTop-3], MethodTypeEnum.Function, (GenericModifier)yyv[yyTop-5], GetTokenValue(LastReturnType));
          Method80 method = (Method80)yyVal; 
          // PatchIt gets SourceRange.Empty for the name range, since the identifier is empty.
          method.PatchIt(SourceRange.Empty, GetRange(yyv[yyTop-7] != null ? yyv[yyTop-7] : yyv[yyTop-6]), EndRange, GetRange(yyv[yyTop-6]), GetParenOpenRange(yyv[yyTop-4]), GetParenCloseRange(yyv[yyTop-4]), (Token)yyv[yyTop-7], GetVisibility((Token)yyv[yyTop-7]));
          SetMemberType(yyVal);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-8]);
          SetTypeRange(yyVal, LastReturnType, null);
      }
        break;
      case  670:
        {
            PushError("function error", yyv[yyTop-1]);
        }
        break;
      case  671:
        {
            PushError("function error", yyv[yyTop-1]);
        }
        break;
      case  672:
        {
          string identifier = GetTokenValue(yyv[yyTop-3]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-6]; 
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-1]; 
          // There is no body; the range is built from four symbols.
          yyVal = new Method80(identifier, attributes, null, parameters, GetRange(yyv[yyTop-6], yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop]), (ExpressionCollection)yyv[yyTop], MethodTypeEnum.Function, (GenericModifier)yyv[yyTop-2]);
          SetMemberType(yyVal);
          PatchVisibility(yyVal, yyv[yyTop-5]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
          SetTypeRange(yyVal, LastReturnType, null);
        }
        break;
      case  673:
      case  674:
          yyVal = yyv[yyTop];
          break;
      case  678:
        { 
          string identifier = GetTokenValue(yyv[yyTop-3]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-8];
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop]; 
          yyVal = new Method80(identifier, attributes, null, parameters, GetRange(yyv[yyTop-7], yyv[yyTop-6], yyv[yyTop]), null, MethodTypeEnum.Void, null);
      }
        break;
      case  684:
        {
          string identifier = GetTokenValue(yyv[yyTop-7]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-12]; 
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-4]; 
          // The type at yyTop-1 with its suffix at yyTop is applied directly, not through
          // LastReturnType, after the suffix state has been cleared.
          yyVal = new Method80(identifier, attributes, null, parameters, GetRange(yyv[yyTop-11], yyv[yyTop-10], yyv[yyTop-1], yyv[yyTop]), null, MethodTypeEnum.Function, null);
          LastVariableArrayModifier = null;
          SetMemberType(yyVal, yyv[yyTop-1], GetTypeValue(yyv[yyTop]));
          PatchVisibility(yyVal, yyv[yyTop-11]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-12]);
      }
        break;
      case  685:
        {
          string identifier = GetTokenValue(yyv[yyTop-3]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-8]; 
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop];
          yyVal = new Method80(identifier, attributes, null, parameters, GetRange(yyv[yyTop-8], yyv[yyTop-7], yyv[yyTop-6], yyv[yyTop]), null, MethodTypeEnum.Function, null);
      }
        break;
      case  688:
        {
          string identifier = GetTokenValue(yyv[yyTop-3]); 
          // temp holds the Property while its accessors are parsed, and rule 689 reads it back. No
          // other action may reassign temp in between.
          temp = new Property(identifier, GetRange(yyv[yyTop-3], yyv[yyTop-3]), (LanguageElementCollection)yyv[yyTop-2]);
          SetMemberType(temp);
      }
        break;
      case  689:
        {
          // The accessor list at yyTop-2 becomes child nodes. Any accessor still at default
          // visibility takes the property's modifiers from yyTop-9.
          yyVal = temp;
          SetRange(yyVal, yyv[yyTop-9], yyv[yyTop-8], yyv[yyTop-1]);
          ((Property)yyVal).AddNodes((LanguageElementCollection)yyv[yyTop-2]);
          SetName(yyv[yyTop-2]);
          PatchVisibility(yyVal, yyv[yyTop-9]);
          foreach (Accessor accessor in (LanguageElementCollection)yyv[yyTop-2])
          {
            if (accessor.Visibility == MemberVisibility.Default)
              PatchVisibility(accessor, yyv[yyTop-9]);
          }
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-10]);
          SetTypeRange(yyVal, LastReturnType, null);
        }
        break;
      case  690:
        {
            PushError("property error", yyv[yyTop-1]);
          }
        break;
      case  691:
        {
            PushError("property error", yyv[yyTop-3]);
          }
        break;
      case  692:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]); 
          SetRange(yyVal, yyv[yyTop]); 
      }
        break;
      case  693:
        {
          AddToList(yyv[yyTop-2], yyv[yyTop]);
          yyVal = yyv[yyTop-2];
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
      }
        break;
      case  696:
        {
          // The body is at yyTop-1 and the keyword at yyTop-3. The modifiers at yyTop-4 and the
          // attributes at yyTop-5 are applied after PatchIt.
          Get Get_newParserNode = new Get(GetRange(yyv[yyTop-3]), (LanguageElementCollection)yyv[yyTop-1]);
          SetRange((object)Get_newParserNode, yyv[yyTop-4], yyv[yyTop-3], yyv[yyTop]); 
          yyVal = Get_newParserNode;
          Get_newParserNode.PatchIt(GetRange(yyv[yyTop-3]), EndRange); 
          PatchVisibility(yyVal, yyv[yyTop-4]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-5]);
      }
        break;
      case 697:
        {
            PushError("get or set error", yyv[yyTop-1]);
        }
        break;
      case  698:
        {
          // Set also takes the parameter list at yyTop-3, between the keyword and the body.
          Set Set_newParserNode = new Set(GetRange(yyv[yyTop-4]), (LanguageElementCollection)yyv[yyTop-3], (LanguageElementCollection)yyv[yyTop-1]);
          SetRange((object)Set_newParserNode, yyv[yyTop-5], yyv[yyTop-4], yyv[yyTop]); 
          yyVal = Set_newParserNode;
          Set_newParserNode.PatchIt(GetRange(yyv[yyTop-4]), EndRange); 
          PatchVisibility(yyVal, yyv[yyTop-5]);
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-6]);
      }
        break;
      case 699:
        {
            PushError("set error", yyv[yyTop-1]);
        }
        break;
      case  709:
        {
            yyVal = CreateLanguageElementList(yyv[yyTop]); 
            SetRange(yyVal, yyv[yyTop], yyv[yyTop]); 
        }
        break;
      case  710:
        {
            yyVal = yyv[yyTop-1]; 
            AddToList(yyVal, yyv[yyTop]);
            SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]); 
        }
        break;
      case  712:
        {
          string name = GetTokenValue(yyv[yyTop-4]); 
          SourceRange nameLocation = ((Token)yyv[yyTop-4]).Range; 
          // The value expression at yyTop-2 is kept only as a detail node, and the range ends at
          // yyTop-1.
          EnumElement EnumElement_newParserNode = new EnumElement(name, nameLocation, GetRange(yyv[yyTop-4], yyv[yyTop-2], yyv[yyTop-1]));
          yyVal = EnumElement_newParserNode;
          AddDetailNode(yyVal, yyv[yyTop-2]); 
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-5]); 
      }
        break;
      case  713:
        {
          string name = GetTokenValue(yyv[yyTop-2]); 
          SourceRange nameLocation = ((Token)yyv[yyTop-2]).Range; 
          // With no value, the range spans from the name to yyTop.
          EnumElement EnumElement_newParserNode = new EnumElement(name, nameLocation, GetRange(yyv[yyTop-2], yyv[yyTop])); 
          yyVal = EnumElement_newParserNode;
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-3]); 
      }
        break;
      case  718:
          yyVal = CreateLanguageElementList(yyv[yyTop]);
        break;
      case  719:
          yyVal = AddToList(yyv[yyTop-2], yyv[yyTop]);
        break;
      case  725:
        {
            PushError("operator error", yyv[yyTop-1]);
        }
        break;
      case  726:
        {
          string identifier = GetTokenValue(yyv[yyTop-4]); 
          LanguageElementCollection attributes = (LanguageElementCollection)yyv[yyTop-7]; 
          LanguageElementCollection typeParameters = (LanguageElementCollection)yyv[yyTop-1]; 
          LanguageElementCollection parameters = (LanguageElementCollection)yyv[yyTop-3]; 
          Method80 method = new Method80(identifier, attributes, typeParameters, parameters, GetRange(yyv[yyTop-6], yyv[yyTop-5], yyv[yyTop]), (ExpressionCollection)null, MethodTypeEnum.Function, (GenericModifier)null, GetTokenValue(LastReturnType));
          yyVal = method;
          // The start range is the first non-null of yyTop-7, yyTop-6 and yyTop-5. No body
          // collection or generic modifier is passed.
          method.PatchIt(GetRange(yyv[yyTop-5]), GetRange(yyv[yyTop-7] != null ? yyv[yyTop-7] : yyv[yyTop-6] != null ? yyv[yyTop-6] : yyv[yyTop-5]), EndRange, GetRange(yyv[yyTop-5]), GetParenOpenRange(yyv[yyTop-3]), GetParenCloseRange(yyv[yyTop-3]), (Token)yyv[yyTop-6], GetVisibility((Token)yyv[yyTop-6]));
          SetMemberType(yyVal);
          method.IsClassOperator = true;
          method.IsStatic = true; 
          if (yyv[yyTop-6] != null)
          {
            string text = GetTokenValue(yyv[yyTop-6]).ToLower(); 
            if (text.IndexOf("widening") > 0)
            {
              method.IsImplicitCast = true; 
              method.IsExplicitCast = false; 
            }
            else if (text.IndexOf("narrowing") > 0)
            {
              method.IsImplicitCast = false; 
              method.IsExplicitCast = true; 
            }
          }
          yyVal = CreateNodeWithAttribute(yyVal, yyv[yyTop-7]);
          SetTypeRange(yyVal, LastReturnType, null);
        }
        break;
      case  780:
      case  781:
        {
          // The type name is the token's text, and the range is the token's range.
          yyVal = new TypeReferenceExpression(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
        }
        break;
      case  782:
        {
          // The type is at yyTop-2, and the range spans five symbols; rule 852 builds the same
          // node.
          yyVal = new TypeOfExpression((TypeReferenceExpression)yyv[yyTop-2]);
          SetRange(yyVal, yyv[yyTop-4], yyv[yyTop]);
        }
        break;
      case  783:
        {
          TypeReferenceExpression qualifiedType = new TypeReferenceExpression(GetTokenValue(yyv[yyTop-2]), GetRange(yyv[yyTop-2]));
          // The node is built from the left name, and then its name is overwritten with
          // "left.right"; for example, "System" and "Text" give "System.Text". The left part is
          // also kept as a child node.
          qualifiedType._Name = GetTokenValue(yyv[yyTop-2]) + "." + GetTokenValue(yyv[yyTop]);
          yyVal = qualifiedType;
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
          ((TypeReferenceExpression)yyVal).AddNode((Expression)yyv[yyTop-2]);
        }
        break;
      case  784:
        {
          TypeReferenceExpression genericType = new TypeReferenceExpression((TypeReferenceExpression)yyv[yyTop-1]);
          // No range is set on the new reference; only its name and TypeArguments are changed.
          genericType._Name = ((TypeReferenceExpression)yyv[yyTop-1]).Name + GenericString;
          genericType.TypeArguments = (TypeReferenceExpressionCollection)yyv[yyTop];
          yyVal = genericType;
        }
        break;
      case  785:
        {
          yyVal = new ParenthesizedExpression((Expression)yyv[yyTop-1]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  786:
        {
          Token primitiveToken = (Token)yyv[yyTop];
          PrimitiveExpression primitive = new PrimitiveExpression(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
          primitive.PrimitiveType = VBPrimitiveTypeUtils.ToPrimitiveType(primitiveToken);
          primitive.PrimitiveValue = primitive.PrimitiveType;
          yyVal = primitive;
        }
        break;
      case  787:
        {
          TypeReferenceExpressionCollection typeArguments = new TypeReferenceExpressionCollection();
          typeArguments.Add((TypeReferenceExpression)yyv[yyTop]);
          yyVal = typeArguments;
        }
        break;
      case  788:
        {
          TypeReferenceExpressionCollection typeArguments = (TypeReferenceExpressionCollection)yyv[yyTop-2];
          typeArguments.Add((TypeReferenceExpression)yyv[yyTop]);
          yyVal = typeArguments;
        }
        break;
      case  789:
        {
          // The value at yyTop is either a call expression or a bare token. In the token case, the
          // token is also attached as a detail node.
          MethodCallExpression methodCallExpression = yyv[yyTop] as MethodCallExpression;
          if (methodCallExpression == null)
          {
            methodCallExpression = new MethodCallExpression(GetTokenValue(yyv[yyTop]), yyv[yyTop], GetRange(yyv[yyTop]), new ExpressionCollection(), GetRange(yyv[yyTop], yyv[yyTop]));
            AddDetailNode(methodCallExpression, yyv[yyTop]);
          }
          yyVal = MethodCall.FromMethodCallExpression(methodCallExpression);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  794:
      case  797:
        {
          // The operator text and its range are kept in a SourceTextRange. Rules 795 to 799 build
          // the same node with the missing side null, after recording an error.
          yyVal = new Assignment((Expression)yyv[yyTop-2], new SourceTextRange(GetTokenValue(yyv[yyTop-1]), GetRange(yyv[yyTop-1])), (Expression)yyv[yyTop], GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  795:
      case  798:
        {
          PushError("assignment error", yyv[yyTop-1]);
          yyVal = new Assignment((Expression)null, new SourceTextRange(GetTokenValue(yyv[yyTop-1]), GetRange(yyv[yyTop-1])), (Expression)yyv[yyTop], GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  796:
      case  799:
        {
          PushError("assignment error", yyv[yyTop-2]);
          yyVal = new Assignment((Expression)yyv[yyTop-2], new SourceTextRange(GetTokenValue(yyv[yyTop-1]), GetRange(yyv[yyTop-1])), (Expression)null, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  809:
      case  811:
      case  817:
      case  820:
      case  828:
      case  839:
        {
          // These rules pass the last symbol up unchanged.
          yyVal = yyv[yyTop];
        }
        break;
      case  810:
        {
          yyVal = new LogicalInversion((Token)yyv[yyTop-1], (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  812:
        {
          // Rules 812 to 816 differ only in the LogicalOperator value. The operator token is kept
          // in the node.
          yyVal = new LogicalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], LogicalOperator.And, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  813:
        {
          yyVal = new LogicalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], LogicalOperator.Or, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  814:
        {
          yyVal = new LogicalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], LogicalOperator.ExclusiveOr, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  815:
        {
          yyVal = new LogicalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], LogicalOperator.ShortCircuitAnd, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  816:
        {
          yyVal = new LogicalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], LogicalOperator.ShortCircuitOr, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  818:
        {
          // Each relational rule fixes its RelationalOperator, and the range runs from the left
          // operand to the right one.
          yyVal = new RelationalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], RelationalOperator.Inequality, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  819:
        {
          yyVal = new RelationalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], RelationalOperator.Equality, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  821:
        {
          yyVal = new RelationalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], RelationalOperator.LessThan, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  822:
        {
          yyVal = new RelationalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], RelationalOperator.GreaterThan, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  823:
        {
          yyVal = new RelationalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], RelationalOperator.LessOrEqual, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  824:
        {
          yyVal = new RelationalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], RelationalOperator.GreaterOrEqual, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  825:
        {
          yyVal = new IsNot((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  826:
        {
          yyVal = new RelationalOperation((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop], RelationalOperator.None, GetRange(yyv[yyTop-2], yyv[yyTop]));
        }
        break;
      case  827:
        {
          yyVal = new Is((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  829:
      case  830:
      case  831:
      case  832:
      case  833:
      case  834:
      case  835:
      case  836:
      case  837:
      case  838:
        {
          // Ten rules share one node type. The operator token at yyTop-1 tells them apart.
          yyVal = new BinaryOperatorExpression((Expression)yyv[yyTop-2], (Token)yyv[yyTop-1], (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  840:
      case  841:
        {
          // Rules 840 and 841 keep the operator token and range it together with the operand.
          yyVal = new UnaryOperatorExpression((Token)yyv[yyTop-1], (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  842:
        {
          Token primitiveToken = (Token)yyv[yyTop];
          PrimitiveExpression primitive = new PrimitiveExpression(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
          primitive.PrimitiveType = VBPrimitiveTypeUtils.ToPrimitiveType(primitiveToken);
          // Unlike rule 786, the value is read from the literal token instead of being set to the
          // type.
          primitive.PrimitiveValue = VBPrimitiveTypeUtils.ToPrimitiveValue(primitiveToken);
          yyVal = primitive;
        }
        break;
      case  851:
        {
          yyVal = new AddressOfExpression((Token)yyv[yyTop-1], (Expression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  852:
        {
          yyVal = new TypeOfExpression((TypeReferenceExpression)yyv[yyTop-2]);
          SetRange(yyVal, yyv[yyTop-4], yyv[yyTop]);
        }
        break;
      case  853:
        {
          // A null type is passed, and the range starts at yyTop-3.
          yyVal = new TypeOfExpression((TypeReferenceExpression)null);
          SetRange(yyVal, yyv[yyTop-3], yyv[yyTop]);
        }
        break;
      case  854:
        {
          // An indexer with no target expression is ranged over two symbols.
          yyVal = new IndexerExpression((Expression)null);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  855:
        {
          yyVal = new IndexerExpression((Expression)yyv[yyTop-2]);
          ((LanguageElement)yyVal).AddDetailNode(new ElementReferenceExpression(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop])));
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  864:
        {
          yyVal = new ParenthesizedExpression((Expression)yyv[yyTop-1]);
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
        }
        break;
      case  865:
        {
            yyVal = new QualifiedElementReference((Expression)yyv[yyTop-2], GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
            ((QualifiedElementReference)yyVal).AddNode((Expression)yyv[yyTop-2]); 
            SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]); 
        }
        break;
      case  866:
        {
          // The callee's Name, the callee itself and the argument list at yyTop are passed. The
          // call runs from the callee to the arguments.
          yyVal = new MethodCallExpression(((Expression)yyv[yyTop-1]).Name, yyv[yyTop-1], GetRange(yyv[yyTop-1]), (ExpressionCollection)yyv[yyTop], GetRange(yyv[yyTop-1], yyv[yyTop]));
        }
        break;
      case  867:
        {
          yyVal = new ElementReferenceExpression(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
        }
        break;
      case  868:
        {
          MemberAccessExpression memberAccess = new MemberAccessExpression();
          // The placeholder qualifier takes only the range of yyTop-1.
          memberAccess.SetRange(GetRange(yyv[yyTop-1], yyv[yyTop-1]));
          yyVal = new QualifiedElementReference(memberAccess, GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop-1], yyv[yyTop]));
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  869:
      case  871:
        {
          // The token's text and range are kept. Rule 870 does the same for the base reference.
          yyVal = new ThisReferenceExpression(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  870:
        {
          yyVal = new BaseReferenceExpression(GetTokenValue(yyv[yyTop]), GetRange(yyv[yyTop]));
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  872:
        {
          // The expression is at yyTop-4 and the target type at yyTop-2, but the constructor takes
          // the type first. The range spans seven symbols; rule 873 has the same layout.
          yyVal = new CTypeExpression((TypeReferenceExpression)yyv[yyTop-2], (Expression)yyv[yyTop-4]);
          SetRange(yyVal, yyv[yyTop-6], yyv[yyTop]);
        }
        break;
      case  873:
        {
          yyVal = new DirectCastExpression((TypeReferenceExpression)yyv[yyTop-2], (Expression)yyv[yyTop-4]);
          SetRange(yyVal, yyv[yyTop-6], yyv[yyTop]);
        }
        break;
      case  874:
        {
          Is isExpression = yyv[yyTop] as Is;
          if (isExpression != null)
          {
            // When the right side is not a type reference, checkedType is null, but the right side
            // is still attached as a detail node.
            TypeReferenceExpression checkedType = isExpression.RightSide as TypeReferenceExpression;
            yyVal = new TypeOfIsExpression(isExpression.LeftSide, checkedType);
            AddDetailNode(yyVal, isExpression.RightSide);
            AddDetailNode(yyVal, isExpression.LeftSide);
          }
          else
            yyVal = new TypeOfIsExpression((Expression)null, (TypeReferenceExpression)null);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  875:
        {
          yyVal = new ConditionalTypeCast((Expression)yyv[yyTop-4], (Expression)yyv[yyTop-2]);
          SetRange(yyVal, yyv[yyTop-6], yyv[yyTop]);
        }
        break;
      case  876:
        {
          yyVal = new CastTargetExpression((Token)yyv[yyTop-3], (Expression)yyv[yyTop-1]);
          SetRange(yyVal, yyv[yyTop-3], yyv[yyTop]);
        }
        break;
      case  878:
        {
          // Arguments are kept only when yyTop is an expression list. LastRank is half the length
          // of the suffix text; for example, "()" gives 1.
          ObjectCreationExpression creation = new ObjectCreationExpression((TypeReferenceExpression)yyv[yyTop-1], yyv[yyTop] is ExpressionCollection ? (ExpressionCollection)yyv[yyTop] : null);
          yyVal = creation;
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop-1], yyv[yyTop]);
          TypeReferenceExpression createdType = yyv[yyTop-1] as TypeReferenceExpression;
          if (createdType != null)
            creation.AddNode(createdType);
          ExpressionCollection arguments = yyv[yyTop] as ExpressionCollection;
          if (arguments != null)
            creation.AddDetailNodes(arguments);
          LastTypeRef = (TypeReferenceExpression)yyv[yyTop-1];
          LastVariableArrayModifier = null;
          LastRank = GetTypeValue(yyv[yyTop]).Length / 2;
        }
        break;
      case  879:
        {
          // The type is at yyTop-2, the bounds at yyTop-1 and the initializer at yyTop.
          yyVal = new ArrayCreateExpression((TypeReferenceExpression)yyv[yyTop-2], (ExpressionCollection)yyv[yyTop-1], (ArrayInitializerExpression)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-3], yyv[yyTop]);
        }
        break;
      case  882:
        {
          yyVal = yyv[yyTop-1];
          ((NodeList)yyVal).Add((LanguageElement)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  883:
        {
          yyVal = CreateLanguageElementList(null);
          ((NodeList)yyVal).Add((LanguageElement)yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  885:
        {
          // The enclosed elements become child nodes. Rule 886 builds the same node with none.
          yyVal = new EmptyParens();
          SetRange(yyVal, yyv[yyTop-2], yyv[yyTop]);
          ((LanguageElement)yyVal).AddNodes((LanguageElementCollection)yyv[yyTop-1]);
        }
        break;
      case  886:
        {
          yyVal = new EmptyParens();
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  887:
        {
          yyVal = CreateLanguageElementList(yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
        }
        break;
      case  888:
        {
          yyVal = yyv[yyTop-1];
          AddToList(yyVal, yyv[yyTop]);
          SetRange(yyVal, yyv[yyTop-1], yyv[yyTop]);
        }
        break;
      case  890:
          // The single symbol becomes an EmptyCommaDelimiter ranged to itself.
          yyVal = new EmptyCommaDelimiter();
          SetRange(yyVal, yyv[yyTop], yyv[yyTop]);
          break;
      }
      // Pops the right-hand side. The goto then runs from the state that is now exposed.
      yyTop -= yyLen[yyN];
      yyState = yyStates[yyTop];
      // yyM is the nonterminal on the rule's left-hand side. It serves both for the accept test
      // and as the goto row.
      int yyM = yyLhs[yyN];
      // The goal symbol reduced at state 0 means input is accepted, but only once the lookahead is
      // end of file. Otherwise parsing continues from yyFinal.
      if (yyState == 0 && yyM == 0)
      {
        // yyFinal is the state after the goal symbol. If input remains, the loop pushes it with
        // the current yyVal and goes on.
        yyState = yyFinal;
        if (yyToken < 0)
          yyToken = yyLex.advance() ? yyLex.token() : 0;
        // Token 0 is end of input, so the value built by the last action is the parse result.
        if (yyToken == 0)
          return yyVal;		// reduce to goal -- success
        continue;
      }
        int yyJ;
        // Goto lookup with the same packed-table check. When the check fails, the default goto for
        // that nonterminal is used.
        if ((yyJ = yyGindex[yyM]) != 0 && (yyJ += yyState) >= 0 
          && yyJ < yyTable.Length && yyCheck[yyJ] == yyState) 
          yyState = yyTable[yyJ]; 
        else 
          yyState = yyDgoto[yyM];
    }
          }
  }
}
