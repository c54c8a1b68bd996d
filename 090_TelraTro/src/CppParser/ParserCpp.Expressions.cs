/*
 * Recursive-descent parsing of C++ expressions and simple type specifiers into structural-parser
 * nodes, working on the lookahead token la and the last consumed token t, which Get and Expect
 * advance. The binary rules form a precedence ladder: AssignmentExpression calls
 * ConditionalExpression, which descends through logical-or, logical-and, inclusive-or,
 * exclusive-or and bitwise-and levels down to EqualityExpression, each lower level binding
 * tighter. UnaryExpression and CastExpression recurse into each other for prefix operators, casts,
 * operand-of-type forms, object and array creation and deletion, and NewTypeId, NewPlacement,
 * NewInitializer and DirectNewDeclarator supply the parts of a creation. Many rules read a macro
 * number before consuming anything and hand it, with the finished node, to AddExpressionMacroName.
 * Token kinds are tested by number or by StartOf sets, and a mismatch is reported through SynErr
 * with a rule-specific code.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser {
    public partial class ParserCpp : CppParserBase {
        /// <summary>
        /// Parses a simple type specifier in one of two forms chosen by lookahead sets: a named
        /// type (set 26), built by GetTypeReference from an optional leading token, an optional
        /// nested-name qualifier and the type name; or a built-in keyword sequence (set 27), whose
        /// token texts are joined with single spaces into the name of a new
        /// TypeReferenceExpression. Any other lookahead reports error 266 and leaves result null.
        /// </summary>
        private void SimpleTypeSpecifier(out DevExpress.SolriNex.StructuralParser.TypeReferenceExpression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.TypeReferenceExpression) null;
          DevExpress.SolriNex.StructuralParser.Expression typeName = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Token token = (DevExpress.SolriNex.StructuralParser.Token) null;
          DevExpress.SolriNex.StructuralParser.Expression nestedName = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.TemplateExpression node = (DevExpress.SolriNex.StructuralParser.TemplateExpression) null;
          // Read before any token is consumed, so it reflects the state at the start of this
          // specifier.
          uint macroNumber = this.SetMacroNumber();
          if (this.StartOf(26))
          {
            // The optional leading token is kept and later passed to GetTypeReference together
            // with the qualifier and the name.
            if (this.la.Type == 170)
            {
              this.Get();
              token = this.t;
            }
            if (this.IsNestedNameSpecifier())
              this.NestedNameSpecifier(out nestedName, true);
            // A type 71 token marks the name as a template use: an empty TemplateExpression
            // carrying only that token's range is created here and joined with the parsed name by
            // SetTemplateExpressionSource; when the token is absent, node stays null.
            if (this.la.Type == 71)
            {
              this.Get();
              node = new DevExpress.SolriNex.StructuralParser.TemplateExpression();
              node.SetRange(this.t.Range);
            }
            this.TypeName(out typeName, true);
            typeName = this.SetTemplateExpressionSource(node, typeName);
            result = this.GetTypeReference(token, nestedName, typeName);
          }
          else if (this.StartOf(27))
          {
            // str collects each consumed token's text followed by a space, and where remembers the
            // first token of the sequence so the range can start there.
            string str = "";
            DevExpress.SolriNex.StructuralParser.Token where = (DevExpress.SolriNex.StructuralParser.Token) null;
            // An optional prefix token of type 113 or 127 starts the text; both alternatives
            // simply consume it.
            if (this.la.Type == 113 || this.la.Type == 127)
            {
              if (this.la.Type == 127)
                this.Get();
              else
                this.Get();
              str = this.t.Value + " ";
              where = this.t;
            }
            // A single keyword from set 28 follows; its text is not appended here but by the where
            // != t step after the branches.
            if (this.StartOf(28))
            {
              switch (this.la.Type)
              {
                case 80:
                  this.Get();
                  break;
                case 81:
                  this.Get();
                  break;
                case 99:
                  this.Get();
                  break;
                case 122:
                  this.Get();
                  break;
                case 131:
                  this.Get();
                  break;
                case 136:
                  this.Get();
                  break;
                case 169:
                  this.Get();
                  break;
                case 212:
                  this.Get();
                  break;
                case 213:
                  this.Get();
                  break;
              }
            }
            else if (this.la.Type == 123)
            {
              // For type 123, a following type 122 token makes a two-token name: the first token
              // is appended now and the second by the step after the branches. Without the type
              // 122 token, only the type 123 token's text ends up in the name.
              this.Get();
              if (this.la.Type == 122)
              {
                str = str + this.t.Value + " ";
                if (where == null)
                  where = this.t;
                this.Get();
              }
            }
            else if (this.la.Type == 137)
            {
              // For type 137, every further token in set 29 extends the name. Each pass appends
              // the previously consumed token before consuming the next, so the final one is left
              // for the step after the branches. With prefix A, then B of type 137 and C, D from
              // set 29, str grows "A ", "A B ", "A B C " and ends "A B C D".
              this.Get();
              while (this.StartOf(29))
              {
                str = str + this.t.Value + " ";
                if (where == null)
                  where = this.t;
                if (this.la.Type == 81)
                  this.Get();
                else if (this.la.Type == 122)
                  this.Get();
                else if (this.la.Type == 136)
                  this.Get();
                else
                  this.Get();
              }
            }
            else
              this.SynErr(265);
            // Appends the last consumed token unless it is the prefix itself, which is already in
            // str; with only prefix A followed by an error, the name stays "A" rather than "A A".
            if (where != this.t)
              str += this.t.Value;
            // Trim removes the trailing space left when the prefix was the last token appended.
            str = str.Trim();
            result = new DevExpress.SolriNex.StructuralParser.TypeReferenceExpression(str);
            // The range spans from the first recorded token of the sequence to the last consumed
            // one, or is only the last token when no earlier one was recorded.
            if (where != null)
              result.SetRange(this.GetRange((object) where, (object) this.t));
            else
              result.SetRange(this.t.Range);
            // NameRange is computed from the node after its range has been set above.
            result.NameRange = this.GetRange((object) result);
            this.AddExpressionMacroName((DevExpress.SolriNex.StructuralParser.Expression) result, macroNumber);
          }
          else
            this.SynErr(266);
        }
        /// <summary>
        /// Parses a parenthesized argument list and widens parensRange from the opening token,
        /// taken from the lookahead before Expect consumes it, to the closing token.
        /// methodCallParams stays null, not an empty collection, when nothing in set 30 follows the
        /// opening token, so callers must treat null as no arguments.
        /// </summary>
        private void MethodCallParams(out DevExpress.SolriNex.StructuralParser.SourceRange parensRange, out DevExpress.SolriNex.StructuralParser.ExpressionCollection methodCallParams)
        {
          methodCallParams = (DevExpress.SolriNex.StructuralParser.ExpressionCollection) null;
          parensRange = this.la.Range;
          this.Expect(12);
          if (this.StartOf(30))
            this.MethodCallParamList(out methodCallParams);
          this.Expect(13);
          parensRange = this.GetRange((object) parensRange, (object) this.t);
        }
        /// <summary>
        /// Parses one or more assignment expressions separated by type 7 tokens. The collection is
        /// always created, even if the first expression fails; null items are left out, so its
        /// count can be lower than the number of separated items.
        /// </summary>
        private void ExpressionList(out DevExpress.SolriNex.StructuralParser.ExpressionCollection result)
        {
          DevExpress.SolriNex.StructuralParser.Expression expression = (DevExpress.SolriNex.StructuralParser.Expression) null;
          result = new DevExpress.SolriNex.StructuralParser.ExpressionCollection();
          this.AssignmentExpression(out expression);
          if (expression != null)
            ((NodeList) result).Add(expression);
          while (this.la.Type == 7)
          {
            this.Get();
            this.AssignmentExpression(out expression);
            if (expression != null)
              ((NodeList) result).Add(expression);
          }
        }
        /// <summary>
        /// Parses an optionally qualified destructor name and builds an ElementReferenceExpression
        /// named with a "~" prefix, for example "~Foo" when the final type name is Foo. The range
        /// starts at the lookahead captured before the optional leading type 170 token, so it
        /// includes that token and any qualifier, and ends at the final type name. If the final
        /// TypeName yields null, result stays null and no macro name is recorded.
        /// </summary>
        private void PseudoDestructorName(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          DevExpress.SolriNex.StructuralParser.Expression expression1 = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression expression2 = (DevExpress.SolriNex.StructuralParser.Expression) null;
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          uint macroNumber = this.SetMacroNumber();
          DevExpress.SolriNex.StructuralParser.Token token = this.la;
          if (this.la.Type == 170)
            this.Get();
          DevExpress.SolriNex.StructuralParser.Expression outNestedNameSpecifier = (DevExpress.SolriNex.StructuralParser.Expression) null;
          if (this.StartOf(31))
            this.NestedNameSpecifier(out outNestedNameSpecifier, true);
          // A type name in front (set 32) must be followed by a type 170 token and may itself be
          // preceded by a type 71 token.
          if (this.StartOf(32))
          {
            if (this.la.Type == 71)
              this.Get();
            this.TypeName(out expression2, true);
            this.Expect(170);
          }
          // A type 25 token is required immediately before the final type name, which is read with
          // TypeName's flag set to false, unlike the call on the qualifier side.
          this.Expect(25);
          this.TypeName(out expression1, false);
          if (expression1 == null)
            return;
          result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.ElementReferenceExpression("~" + expression1.Name, this.GetRange((object) token, (object) expression1));
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Same separator loop as ExpressionList, but each item goes through MethodCallParam, so an
        /// argument may be a type as well as a value; null items are skipped.
        /// </summary>
        private void MethodCallParamList(out DevExpress.SolriNex.StructuralParser.ExpressionCollection parameters)
        {
          DevExpress.SolriNex.StructuralParser.Expression parameter = (DevExpress.SolriNex.StructuralParser.Expression) null;
          parameters = new DevExpress.SolriNex.StructuralParser.ExpressionCollection();
          this.MethodCallParam(out parameter);
          if (parameter != null)
            ((NodeList) parameters).Add(parameter);
          while (this.la.Type == 7)
          {
            this.Get();
            this.MethodCallParam(out parameter);
            if (parameter != null)
              ((NodeList) parameters).Add(parameter);
          }
        }
        /// <summary>
        /// Chooses between a type argument and a value argument by the first token: set 33 means
        /// one or more storage-style specifiers followed by a TypeId, returned as the type
        /// reference itself with ArrayStorageClass set from the specifiers; set 20 means an
        /// ordinary assignment expression; anything else reports 267 and returns null.
        /// </summary>
        private void MethodCallParam(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.TypeReferenceExpression outTypeReferenceExpression = (DevExpress.SolriNex.StructuralParser.TypeReferenceExpression) null;
          DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier storageClass = DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier.None;
          if (this.StartOf(33))
          {
            this.ParamStartSpecifier(ref storageClass);
            // Each ParamStartSpecifier call can overwrite storageClass, so for two specifiers in a
            // row the second one is what ends up on the type.
            while (this.StartOf(33))
              this.ParamStartSpecifier(ref storageClass);
            this.TypeId(out outTypeReferenceExpression);
            result = (DevExpress.SolriNex.StructuralParser.Expression) outTypeReferenceExpression;
            if (outTypeReferenceExpression != null)
              outTypeReferenceExpression.ArrayStorageClass = storageClass;
          }
          else if (this.StartOf(20))
            this.AssignmentExpression(out result);
          else
            this.SynErr(267);
        }
        /// <summary>
        /// Maps one specifier token to an ArrayStorageClassQualifier written through the ref
        /// parameter. A new CppDeclarator is used on each call, so flags from earlier specifiers do
        /// not carry over. Tokens 107, 135 and 65 are handled directly; any other token outside set
        /// 34 reports 268 and leaves the value unchanged.
        /// </summary>
        private void ParamStartSpecifier(ref DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier arrayStorageClass)
        {
          CppDeclarator cppDeclarator = new CppDeclarator();
          if (this.StartOf(34))
          {
            // The flags are tested in the order mutable, static, auto, register, each overwriting
            // the previous, so if more than one were set the later test wins; when none is set the
            // incoming value is kept.
            this.StorageClassSpecifier(ref cppDeclarator);
            if (cppDeclarator.IsMutable)
              arrayStorageClass = DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier.Mutable;
            if (cppDeclarator.IsStatic)
              arrayStorageClass = DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier.Static;
            if (cppDeclarator.IsAuto)
              arrayStorageClass = DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier.Auto;
            if (!cppDeclarator.IsRegister)
              return;
            arrayStorageClass = DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier.Register;
          }
          else
          {
            if (this.la.Type == 107)
            {
              this.Get();
              arrayStorageClass = DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier.Extern;
              return;
            }
            if (this.la.Type == 135)
            {
              this.Get();
              arrayStorageClass = DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier.Typedef;
              return;
            }
            if (this.la.Type == 65)
            {
              this.Get();
              arrayStorageClass = DevExpress.SolriNex.StructuralParser.ArrayStorageClassQualifier.Friend;
              return;
            }
            this.SynErr(268);
          }
        }
        /// <summary>
        /// Consumes one of four specifier tokens (72, 112, 142, 56) and stores that token in the
        /// matching property of the declarator. A null declarator still has its token consumed and
        /// simply records nothing. Other lookaheads report 269 without consuming.
        /// </summary>
        private void StorageClassSpecifier(ref CppDeclarator whichPrefix)
        {
          if (this.la.Type == 72)
          {
            this.Get();
            if (whichPrefix == null)
              return;
            whichPrefix.AutoToken = this.t;
          }
          else if (this.la.Type == 112)
          {
            this.Get();
            if (whichPrefix == null)
              return;
            whichPrefix.RegisterToken = this.t;
          }
          else if (this.la.Type == 142)
          {
            this.Get();
            if (whichPrefix == null)
              return;
            whichPrefix.StaticToken = this.t;
          }
          else if (this.la.Type == 56)
          {
            this.Get();
            if (whichPrefix == null)
              return;
            whichPrefix.MutableToken = this.t;
          }
          else
            this.SynErr(269);
        }
        /// <summary>
        /// Parses a conditional expression and, if an assignment operator from set 35 follows,
        /// recurses for the right side. The recursion makes assignment right-associative: a = b = c
        /// becomes a = (b = c), with the inner assignment built first and passed as right. Without
        /// an operator the conditional result is returned unchanged.
        /// </summary>
        private void AssignmentExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression right = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.AssignmentOperatorType operatorType = DevExpress.SolriNex.StructuralParser.AssignmentOperatorType.None;
          // Captured before ConditionalExpression consumes anything, so the macro number matches
          // the start of the whole assignment.
          uint macroNumber = this.SetMacroNumber();
          DevExpress.SolriNex.StructuralParser.Token operatorToken = (DevExpress.SolriNex.StructuralParser.Token) null;
          this.ConditionalExpression(out result);
          if (this.StartOf(35))
          {
            this.AssignmentOperator(out operatorType);
            // The operator token is taken right after AssignmentOperator consumes it, before
            // parsing the right side moves t further.
            operatorToken = this.t;
            this.AssignmentExpression(out right);
            result = this.GetAssignmentExpression(result, operatorToken, operatorType, right);
          }
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Dispatches on the lookahead to one of five forms: a prefix operator applied to a cast
        /// expression, a managed creation recognised by IsGcNewExpression, a postfix expression, a
        /// type 134 form with a type or expression operand, and creation or deletion forms starting
        /// with 66, 121 or an optional 170. Branches are tried in this order, so a sequence
        /// accepted by both IsGcNewExpression and set 38 takes the managed creation branch. Any
        /// other lookahead reports 274 and returns null.
        /// </summary>
        private void UnaryExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Token token = (DevExpress.SolriNex.StructuralParser.Token) null;
          bool flag = false;
          DevExpress.SolriNex.StructuralParser.Expression sizeOfOperand = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.TypeReferenceExpression outTypeReferenceExpression = (DevExpress.SolriNex.StructuralParser.TypeReferenceExpression) null;
          DevExpress.SolriNex.StructuralParser.ExpressionCollection expressionCollection = (DevExpress.SolriNex.StructuralParser.ExpressionCollection) null;
          DevExpress.SolriNex.StructuralParser.ExpressionCollection initializers = (DevExpress.SolriNex.StructuralParser.ExpressionCollection) null;
          DevExpress.SolriNex.StructuralParser.ExpressionCollection placement = (DevExpress.SolriNex.StructuralParser.ExpressionCollection) null;
          DevExpress.SolriNex.StructuralParser.Expression deletedExpression = (DevExpress.SolriNex.StructuralParser.Expression) null;
          string Name = string.Empty;
          DevExpress.SolriNex.StructuralParser.ArrayKindModifier arrayKind = DevExpress.SolriNex.StructuralParser.ArrayKindModifier.None;
          uint macroNumber = this.SetMacroNumber();
          if (this.StartOf(36))
          {
            this.UnaryOperator(out token);
            this.CastExpression(out result);
            // The operand is a cast expression, so a prefix operator can apply to a cast; the
            // operator is wrapped around the operand only when a token was obtained.
            if (token != null)
              result = this.GetExpressionForUnaryOperation(token, result);
          }
          else if (this.IsGcNewExpression())
          {
            // Managed creation: the type with its pointer operators and dimensions comes from
            // NewTypeId, then an optional argument list starting with type 12 and an optional
            // initializer list between types 10 and 11.
            this.Expect(175);
            DevExpress.SolriNex.StructuralParser.Token startToken = this.t;
            DevExpress.SolriNex.StructuralParser.Expression initializerList = (DevExpress.SolriNex.StructuralParser.Expression) null;
            DevExpress.SolriNex.StructuralParser.ExpressionCollection dimensions = (DevExpress.SolriNex.StructuralParser.ExpressionCollection) null;
            this.NewTypeId(out outTypeReferenceExpression, out dimensions, ref arrayKind);
            if (this.la.Type == 12)
              this.NewInitializer(out initializers);
            if (this.la.Type == 10)
            {
              this.Get();
              if (this.StartOf(37))
                this.InitializerList(ref initializerList);
              this.Expect(11);
            }
            // Every part parsed is also attached as a detail node: the type, each constructor
            // argument, each dimension and, further down, each element of the initializer list.
            DevExpress.SolriNex.StructuralParser.ManagedObjectCreationExpression node = new DevExpress.SolriNex.StructuralParser.ManagedObjectCreationExpression(outTypeReferenceExpression, initializers);
            result = (DevExpress.SolriNex.StructuralParser.Expression) node;
            node.ArrayKind = arrayKind;
            if (outTypeReferenceExpression != null)
              result.AddDetailNode((LanguageElement) outTypeReferenceExpression);
            if (initializers != null)
            {
              for (int i = 0; i < ((NodeList) initializers).Count; ++i)
                result.AddDetailNode((LanguageElement) ((NodeList) initializers)[i]);
            }
            if (dimensions != null)
            {
              ((DevExpress.SolriNex.StructuralParser.ManagedObjectCreationExpression) result).Dimensions = dimensions;
              for (int i = 0; i < ((NodeList) dimensions).Count; ++i)
                result.AddDetailNode((LanguageElement) ((NodeList) dimensions)[i]);
            }
            // The range is set after all optional parts have been consumed, so it ends at the last
            // of them, such as the token closing the initializer list.
            result.SetRange(this.GetRange((object) startToken, (object) this.t));
            if (initializerList != null)
            {
              // InitializerList always produces an ArrayInitializerExpression, so this cast holds
              // whenever initializerList is non-null.
              DevExpress.SolriNex.StructuralParser.ArrayInitializerExpression initializerExpression = (DevExpress.SolriNex.StructuralParser.ArrayInitializerExpression) initializerList;
              for (int i = 0; i < ((NodeList) initializerExpression.Initializers).Count; ++i)
                result.AddDetailNode((LanguageElement) initializerExpression.Initializers[i]);
              ((DevExpress.SolriNex.StructuralParser.ManagedObjectCreationExpression) result).ArrayInitializers = initializerExpression;
            }
          }
          else if (this.StartOf(38))
          {
            this.PostfixExpression(out result);
          }
          else if (this.la.Type == 134)
          {
            // Type 134 form: the operand is either a TypeId or a unary expression, and
            // IsParenthizedExpression records whether it was enclosed in types 12 and 13. The
            // range runs from the type 134 token to the last consumed token.
            this.Get();
            DevExpress.SolriNex.StructuralParser.Token resultRange1 = this.t;
            bool IsParenthizedExpression = false;
            if (this.la.Type == 12)
            {
              this.Get();
              IsParenthizedExpression = true;
              // Inside the parentheses, IsTypeId decides between a type and an expression; for an
              // expression the parentheses belong to this form and are not parsed again by the
              // operand.
              if (this.IsTypeId())
                this.TypeId(out outTypeReferenceExpression);
              else if (this.StartOf(20))
                this.UnaryExpression(out result);
              else
                this.SynErr(270);
              this.Expect(13);
            }
            else if (this.StartOf(20))
              this.UnaryExpression(out result);
            else
              this.SynErr(271);
            // Only one of the two can have been parsed here; whichever exists becomes the operand,
            // and if neither was parsed sizeOfOperand stays null.
            if (outTypeReferenceExpression != null)
              sizeOfOperand = (DevExpress.SolriNex.StructuralParser.Expression) outTypeReferenceExpression;
            else if (result != null)
              sizeOfOperand = result;
            result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.SizeOfExpression(sizeOfOperand);
            ((DevExpress.SolriNex.StructuralParser.SizeOfExpression) result).IsParenthizedExpression = IsParenthizedExpression;
            result.SetRange(this.GetRange((object) resultRange1, (object) this.t));
            result.AddDetailNode((LanguageElement) sizeOfOperand);
          }
          else if (this.la.Type == 66 || this.la.Type == 121 || this.la.Type == 170)
          {
            // The range of any creation or deletion starts at the lookahead captured here, so it
            // includes the optional leading type 170 token.
            DevExpress.SolriNex.StructuralParser.Token resultRange1 = this.la;
            if (this.la.Type == 170)
              this.Get();
            if (this.la.Type == 66)
            {
              // Name keeps the text of the creation token for the "__nogc new" comparison after
              // the branches.
              this.Get();
              Name = this.t.Value;
              // NewPlacement returns null without consuming anything when IsNewPlacement rejects
              // the parentheses; they can then be parsed by the parenthesized type form below.
              if (this.la.Type == 12)
                this.NewPlacement(out placement);
              if (this.StartOf(16))
              {
                this.NewTypeId(out outTypeReferenceExpression, out expressionCollection, ref arrayKind);
                if (this.la.Type == 12)
                  this.NewInitializer(out initializers);
                // The node class is chosen by two facts, dimensions null or not and placement null
                // or not. For example, placement with no dimensions gives
                // ParametrizedObjectCreationExpression, and dimensions with no placement give
                // ArrayCreateExpression. Placement items and argument or dimension expressions
                // become detail nodes, while the type is added with AddNode.
                if (expressionCollection == null)
                {
                  if (placement == null)
                  {
                    result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.ObjectCreationExpression(outTypeReferenceExpression, initializers);
                  }
                  else
                  {
                    result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.ParametrizedObjectCreationExpression(outTypeReferenceExpression, initializers, placement);
                    for (int i = 0; i < ((NodeList) placement).Count; ++i)
                      result.AddDetailNode((LanguageElement) ((NodeList) placement)[i]);
                  }
                  if (initializers != null)
                  {
                    for (int i = 0; i < ((NodeList) initializers).Count; ++i)
                      result.AddDetailNode((LanguageElement) ((NodeList) initializers)[i]);
                  }
                  result.AddNode((LanguageElement) outTypeReferenceExpression);
                  result.SetRange(this.GetRange((object) resultRange1, (object) this.t));
                }
                else
                {
                  if (placement == null)
                  {
                    result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.ArrayCreateExpression(outTypeReferenceExpression, expressionCollection);
                  }
                  else
                  {
                    result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.ParametrizedArrayCreateExpression(outTypeReferenceExpression, expressionCollection, placement);
                    for (int i = 0; i < ((NodeList) placement).Count; ++i)
                      result.AddDetailNode((LanguageElement) ((NodeList) placement)[i]);
                  }
                  if (expressionCollection != null)
                  {
                    for (int i = 0; i < ((NodeList) expressionCollection).Count; ++i)
                      result.AddDetailNode((LanguageElement) ((NodeList) expressionCollection)[i]);
                  }
                  // ArrayKind, filled in by NewTypeId, is stored only when the node passes the is
                  // test for ArrayCreateExpression.
                  if (result is DevExpress.SolriNex.StructuralParser.ArrayCreateExpression)
                    ((DevExpress.SolriNex.StructuralParser.ArrayCreateExpression) result).ArrayKind = arrayKind;
                  result.AddNode((LanguageElement) outTypeReferenceExpression);
                  result.SetRange(this.GetRange((object) resultRange1, (object) this.t));
                }
              }
              else if (this.la.Type == 12)
              {
                // Parenthesized type form: a full TypeId between types 12 and 13, optionally
                // followed by an argument list; no dimensions are read here, so only the object
                // creation classes are used.
                this.Get();
                this.TypeId(out outTypeReferenceExpression);
                this.Expect(13);
                if (this.la.Type == 12)
                  this.NewInitializer(out initializers);
                if (placement == null)
                {
                  result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.ObjectCreationExpression(outTypeReferenceExpression, initializers);
                }
                else
                {
                  result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.ParametrizedObjectCreationExpression(outTypeReferenceExpression, initializers, placement);
                  for (int i = 0; i < ((NodeList) placement).Count; ++i)
                    result.AddDetailNode((LanguageElement) ((NodeList) placement)[i]);
                }
                if (initializers != null)
                {
                  for (int i = 0; i < ((NodeList) initializers).Count; ++i)
                    result.AddDetailNode((LanguageElement) ((NodeList) initializers)[i]);
                }
                result.AddNode((LanguageElement) outTypeReferenceExpression);
                result.SetRange(this.GetRange((object) resultRange1, (object) this.t));
              }
              else
                this.SynErr(272);
              // HasNOGCModifier is set only when the creation token's text is exactly "__nogc
              // new", and only on results that pass the is test for one of the two creation
              // classes.
              if (result != null && Name == "__nogc new")
              {
                if (result is DevExpress.SolriNex.StructuralParser.ObjectCreationExpression)
                  ((DevExpress.SolriNex.StructuralParser.ObjectCreationExpression) result).HasNOGCModifier = true;
                if (result is DevExpress.SolriNex.StructuralParser.ArrayCreateExpression)
                  ((DevExpress.SolriNex.StructuralParser.ArrayCreateExpression) result).HasNOGCModifier = true;
              }
            }
            else if (this.la.Type == 121)
            {
              // Deletion: a type 8 token immediately followed by type 9 selects
              // DeleteArrayExpression; the operand is a cast expression and is attached as a
              // detail node.
              this.Get();
              if (this.la.Type == 8)
              {
                this.Get();
                this.Expect(9);
                flag = true;
              }
              this.CastExpression(out deletedExpression);
              if (flag)
                result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.DeleteArrayExpression(deletedExpression);
              else
                result = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.DeleteExpression(deletedExpression);
              result.AddDetailNode((LanguageElement) deletedExpression);
              result.SetRange(this.GetRange((object) resultRange1, (object) this.t));
            }
            else
              this.SynErr(273);
          }
          else
            this.SynErr(274);
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Consumes one of nine operator token types and hands back the consumed token through t;
        /// other lookaheads report 275.
        /// </summary>
        private void UnaryOperator(out DevExpress.SolriNex.StructuralParser.Token Operator)
        {
          Operator = (DevExpress.SolriNex.StructuralParser.Token) null;
          switch (this.la.Type)
          {
            case 17:
              this.Get();
              break;
            case 18:
              this.Get();
              break;
            case 19:
              this.Get();
              break;
            case 21:
              this.Get();
              break;
            case 22:
              this.Get();
              break;
            case 24:
              this.Get();
              break;
            case 25:
              this.Get();
              break;
            case 51:
              this.Get();
              break;
            case 52:
              this.Get();
              break;
            default:
              this.SynErr(275);
              break;
          }
          Operator = this.t;
        }
        /// <summary>
        /// When IsCastExpression rejects the lookahead, parses a unary expression. Otherwise it
        /// reads a TypeId between types 12 and 13 and recurses, so consecutive casts nest with the
        /// rightmost cast innermost; the TypeCastExpression range runs from the opening token to
        /// the end of the operand. If IsCastExpression accepts but the lookahead is not type 12,
        /// error 276 is reported and result is null.
        /// </summary>
        private void CastExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.TypeReferenceExpression outTypeReferenceExpression = (DevExpress.SolriNex.StructuralParser.TypeReferenceExpression) null;
          uint macroNumber = this.SetMacroNumber();
          if (!this.IsCastExpression())
          {
            this.UnaryExpression(out result);
          }
          else if (this.la.Type == 12)
          {
            this.Get();
            DevExpress.SolriNex.StructuralParser.Token resultRange = this.t;
            this.TypeId(out outTypeReferenceExpression);
            this.Expect(13);
            this.CastExpression(out result);
            DevExpress.SolriNex.StructuralParser.TypeCastExpression node = new DevExpress.SolriNex.StructuralParser.TypeCastExpression(outTypeReferenceExpression, result);
            node.SetRange(this.GetRange((object) resultRange, (object) result));
            result = (DevExpress.SolriNex.StructuralParser.Expression) node;
          }
          else
            this.SynErr(276);
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Parses the type of a creation expression: type specifiers, then each pointer operator
        /// appended to branchTree in source order, from which GetTypeFromPtrOperator builds the
        /// final type. arrayKind is passed by ref and changed only when type 187 or 188 follows, so
        /// the caller's value survives otherwise. arrayDimensions stays null unless a type 8 token
        /// follows, and callers use that null to pick object over array creation.
        /// </summary>
        private void NewTypeId(out DevExpress.SolriNex.StructuralParser.TypeReferenceExpression type, out DevExpress.SolriNex.StructuralParser.ExpressionCollection arrayDimensions, ref DevExpress.SolriNex.StructuralParser.ArrayKindModifier arrayKind)
        {
          type = (DevExpress.SolriNex.StructuralParser.TypeReferenceExpression) null;
          arrayDimensions = (DevExpress.SolriNex.StructuralParser.ExpressionCollection) null;
          ArrayList branchTree = new ArrayList();
          this.TypeSpecifierSeq(out type);
          while (this.IsPtrOperator())
            this.PtrOperator(ref branchTree);
          type = this.GetTypeFromPtrOperator(type, branchTree);
          if (this.la.Type == 187 || this.la.Type == 188)
          {
            if (this.la.Type == 187)
            {
              this.Get();
              arrayKind = DevExpress.SolriNex.StructuralParser.ArrayKindModifier.Modifier;
            }
            else
            {
              this.Get();
              arrayKind = DevExpress.SolriNex.StructuralParser.ArrayKindModifier.Platform;
            }
          }
          if (this.la.Type != 8)
            return;
          this.DirectNewDeclarator(out arrayDimensions);
        }
        /// <summary>
        /// Parses a parenthesized argument list for a creation. result starts as an empty
        /// collection, so empty parentheses give an empty collection rather than null. Tokens that
        /// cannot begin set 39 are reported as 277 and skipped one at a time until one can.
        /// </summary>
        private void NewInitializer(out DevExpress.SolriNex.StructuralParser.ExpressionCollection result)
        {
          result = new DevExpress.SolriNex.StructuralParser.ExpressionCollection();
          this.Expect(12);
          while (!this.StartOf(39))
          {
            this.SynErr(277);
            this.Get();
          }
          if (this.StartOf(20))
            this.ExpressionList(out result);
          this.Expect(13);
        }
        /// <summary>
        /// Collects initializer clauses separated by type 7 tokens into an
        /// ArrayInitializerExpression and attaches each clause as a detail node. After a separator,
        /// a clause is parsed only if set 37 can start one, so a trailing separator is accepted;
        /// clauses returned as null are dropped. The ref parameter is reset to null on entry.
        /// </summary>
        private void InitializerList(ref DevExpress.SolriNex.StructuralParser.Expression lResult)
        {
          lResult = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.ExpressionCollection expressionCollection1 = new DevExpress.SolriNex.StructuralParser.ExpressionCollection();
          DevExpress.SolriNex.StructuralParser.Expression clause = (DevExpress.SolriNex.StructuralParser.Expression) null;
          uint macroNumber = this.SetMacroNumber();
          this.InitializerClause(ref clause);
          if (clause != null)
            ((NodeList) expressionCollection1).Add(clause);
          while (this.la.Type == 7)
          {
            this.Get();
            if (this.StartOf(37))
            {
              this.InitializerClause(ref clause);
              if (clause != null)
                ((NodeList) expressionCollection1).Add(clause);
            }
          }
          DevExpress.SolriNex.StructuralParser.Expression arrayInitializer = (DevExpress.SolriNex.StructuralParser.Expression) new DevExpress.SolriNex.StructuralParser.ArrayInitializerExpression(expressionCollection1);
          for (int i = 0; i < ((NodeList) expressionCollection1).Count; ++i)
            arrayInitializer.AddDetailNode((LanguageElement) ((NodeList) expressionCollection1)[i]);
          lResult = arrayInitializer;
          this.AddExpressionMacroName(lResult, macroNumber);
        }
        /// <summary>
        /// Returns null and consumes nothing when IsNewPlacement says the parentheses are not a
        /// placement list; otherwise parses an ExpressionList between types 12 and 13.
        /// </summary>
        private void NewPlacement(out DevExpress.SolriNex.StructuralParser.ExpressionCollection result)
        {
          result = (DevExpress.SolriNex.StructuralParser.ExpressionCollection) null;
          if (!this.IsNewPlacement())
            return;
          this.Expect(12);
          this.ExpressionList(out result);
          this.Expect(13);
        }
        /// <summary>
        /// Delegates to TypeSpecifier with a fresh CppDeclarator; whatever the declarator collects
        /// is not returned to the caller.
        /// </summary>
        private void TypeSpecifierSeq(out DevExpress.SolriNex.StructuralParser.TypeReferenceExpression result)
        {
          CppDeclarator prefix = new CppDeclarator();
          this.TypeSpecifier(ref prefix, out result);
        }
        /// <summary>
        /// Parses one pointer-style operator into a new PostfixDeclarator and appends it to
        /// BranchTree, so each call adds exactly one entry, even when an error is reported. An
        /// optional leading marker from set 40 sets GCType: 187, 188 and 190 map to specific kinds
        /// and any other token in the set to Default.
        /// </summary>
        private void PtrOperator(ref ArrayList BranchTree)
        {
          DevExpress.SolriNex.StructuralParser.Token resultRange = (DevExpress.SolriNex.StructuralParser.Token) null;
          PostfixDeclarator Decl = new PostfixDeclarator();
          ConstVolatileQualifier PointerTypeQualifier = new ConstVolatileQualifier();
          if (this.StartOf(40))
          {
            if (this.la.Type == 187)
            {
              this.Get();
              Decl.GCType = DevExpress.SolriNex.StructuralParser.GCReferenceType.Modifier;
            }
            else if (this.la.Type == 188)
            {
              this.Get();
              Decl.GCType = DevExpress.SolriNex.StructuralParser.GCReferenceType.Platform;
            }
            else if (this.la.Type == 190)
            {
              this.Get();
              Decl.GCType = DevExpress.SolriNex.StructuralParser.GCReferenceType.Value;
            }
            else
            {
              this.Get();
              Decl.GCType = DevExpress.SolriNex.StructuralParser.GCReferenceType.Default;
            }
          }
          // The declarator range starts at the token after any marker, so the marker lies outside
          // RangeValue.
          resultRange = this.la;
          // With type 107 or 135 first, qualifiers are read before the core operator and applied
          // to it by SetConstVolatile; if no core operator set TypeValue, the qualifiers are
          // stored as MemberType through SetDeclarator.
          if (this.la.Type == 107 || this.la.Type == 135)
          {
            this.CvQualifier(ref PointerTypeQualifier);
            if (this.StartOf(41))
            {
              this.PtrOperatorCore(ref Decl);
              this.SetConstVolatile(Decl, PointerTypeQualifier);
            }
            if (Decl.TypeValue == DevExpress.SolriNex.StructuralParser.TypeReferenceType.None)
              Decl.MemberType = this.SetDeclarator(PointerTypeQualifier);
          }
          else if (this.StartOf(41))
            this.PtrOperatorCore(ref Decl);
          else
            this.SynErr(278);
          Decl.RangeValue = this.GetRange((object) resultRange, (object) this.t);
          BranchTree.Add((object) Decl);
        }
        /// <summary>
        /// Reads bracketed dimension groups between types 8 and 9. The first group takes a full
        /// Expression, later groups a ConstantExpression. An empty group adds nothing, so the
        /// collection can have fewer entries than groups, and with one empty group it is empty
        /// rather than null.
        /// </summary>
        private void DirectNewDeclarator(out DevExpress.SolriNex.StructuralParser.ExpressionCollection result)
        {
          DevExpress.SolriNex.StructuralParser.Expression expression = (DevExpress.SolriNex.StructuralParser.Expression) null;
          result = new DevExpress.SolriNex.StructuralParser.ExpressionCollection();
          this.Expect(8);
          if (this.StartOf(20))
          {
            this.Expression(out expression);
            ((NodeList) result).Add(expression);
          }
          this.Expect(9);
          while (this.la.Type == 8)
          {
            this.Get();
            if (this.StartOf(20))
            {
              this.ConstantExpression(out expression);
              ((NodeList) result).Add(expression);
            }
            this.Expect(9);
          }
        }
        /// <summary>
        /// Parses at the conditional level, so unlike AssignmentExpression no assignment operator
        /// is taken at the top.
        /// </summary>
        private void ConstantExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          this.ConditionalExpression(out result);
        }
        /// <summary>
        /// Parses a logical-or expression and, if type 28 follows, the two branches: the middle one
        /// is a full Expression, and after the required type 16 the last is an
        /// AssignmentExpression. The node's range runs from the condition to the last branch.
        /// Without type 28 the logical-or result passes through.
        /// </summary>
        private void ConditionalExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression expression1 = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression expression2 = (DevExpress.SolriNex.StructuralParser.Expression) null;
          uint macroNumber = this.SetMacroNumber();
          this.LogicalOrExpression(out result);
          if (this.la.Type == 28)
          {
            this.Get();
            this.Expression(out expression1);
            this.Expect(16);
            this.AssignmentExpression(out expression2);
            DevExpress.SolriNex.StructuralParser.ConditionalExpression expression3 = new DevExpress.SolriNex.StructuralParser.ConditionalExpression(result, expression1, expression2);
            expression3.SetRange(this.GetRange((object) result, (object) expression2));
            result = (DevExpress.SolriNex.StructuralParser.Expression) expression3;
          }
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Left-associative loop: each type 48 token combines the result so far with the next
        /// logical-and operand, so a, b and c joined by two operators become ((a op b) op c). The
        /// macro name is recorded on every intermediate node and again on the final one, including
        /// when the loop never runs.
        /// </summary>
        private void LogicalOrExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression right = (DevExpress.SolriNex.StructuralParser.Expression) null;
          uint macroNumber = this.SetMacroNumber();
          DevExpress.SolriNex.StructuralParser.Token operatorToken = (DevExpress.SolriNex.StructuralParser.Token) null;
          this.LogicalAndExpression(out result);
          while (this.la.Type == 48)
          {
            this.Get();
            operatorToken = this.t;
            this.LogicalAndExpression(out right);
            result = this.GetLogicalOperation(result, DevExpress.SolriNex.StructuralParser.LogicalOperator.ShortCircuitOr, right, operatorToken);
            this.AddExpressionMacroName(result, macroNumber);
          }
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Same loop shape as LogicalOrExpression one level down, using type 47 and ShortCircuitAnd
        /// over inclusive-or operands.
        /// </summary>
        private void LogicalAndExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression right = (DevExpress.SolriNex.StructuralParser.Expression) null;
          uint macroNumber = this.SetMacroNumber();
          DevExpress.SolriNex.StructuralParser.Token operatorToken = (DevExpress.SolriNex.StructuralParser.Token) null;
          this.InclusiveOrExpression(out result);
          while (this.la.Type == 47)
          {
            this.Get();
            operatorToken = this.t;
            this.InclusiveOrExpression(out right);
            result = this.GetLogicalOperation(result, DevExpress.SolriNex.StructuralParser.LogicalOperator.ShortCircuitAnd, right, operatorToken);
            this.AddExpressionMacroName(result, macroNumber);
          }
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Type 23 with LogicalOperator.Or over exclusive-or operands; sitting below both
        /// short-circuit levels, it binds tighter than either.
        /// </summary>
        private void InclusiveOrExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression right = (DevExpress.SolriNex.StructuralParser.Expression) null;
          uint macroNumber = this.SetMacroNumber();
          DevExpress.SolriNex.StructuralParser.Token operatorToken = (DevExpress.SolriNex.StructuralParser.Token) null;
          this.ExclusiveOrExpression(out result);
          while (this.la.Type == 23)
          {
            this.Get();
            operatorToken = this.t;
            this.ExclusiveOrExpression(out right);
            result = this.GetLogicalOperation(result, DevExpress.SolriNex.StructuralParser.LogicalOperator.Or, right, operatorToken);
            this.AddExpressionMacroName(result, macroNumber);
          }
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Type 26 with ExclusiveOr over bitwise-and operands, using the same left-associative
        /// loop.
        /// </summary>
        private void ExclusiveOrExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression right = (DevExpress.SolriNex.StructuralParser.Expression) null;
          uint macroNumber = this.SetMacroNumber();
          DevExpress.SolriNex.StructuralParser.Token operatorToken = (DevExpress.SolriNex.StructuralParser.Token) null;
          this.AndExpression(out result);
          while (this.la.Type == 26)
          {
            this.Get();
            operatorToken = this.t;
            this.AndExpression(out right);
            result = this.GetLogicalOperation(result, DevExpress.SolriNex.StructuralParser.LogicalOperator.ExclusiveOr, right, operatorToken);
            this.AddExpressionMacroName(result, macroNumber);
          }
          this.AddExpressionMacroName(result, macroNumber);
        }
        /// <summary>
        /// Type 22 with LogicalOperator.And over EqualityExpression operands. Type 22 is also in
        /// UnaryOperator's list, so the same token acts as a prefix operator at the start of an
        /// operand and as a binary operator between operands.
        /// </summary>
        private void AndExpression(out DevExpress.SolriNex.StructuralParser.Expression result)
        {
          result = (DevExpress.SolriNex.StructuralParser.Expression) null;
          DevExpress.SolriNex.StructuralParser.Expression right = (DevExpress.SolriNex.StructuralParser.Expression) null;
          uint macroNumber = this.SetMacroNumber();
          DevExpress.SolriNex.StructuralParser.Token operatorToken = (DevExpress.SolriNex.StructuralParser.Token) null;
          this.EqualityExpression(out result);
          while (this.la.Type == 22)
          {
            this.Get();
            operatorToken = this.t;
            this.EqualityExpression(out right);
            result = this.GetLogicalOperation(result, DevExpress.SolriNex.StructuralParser.LogicalOperator.And, right, operatorToken);
            this.AddExpressionMacroName(result, macroNumber);
          }
          this.AddExpressionMacroName(result, macroNumber);
        }
    }
}
