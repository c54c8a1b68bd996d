/*
 * Builds the Basic method element for Sub, Function and Operator declarations. It is built either
 * from ready-made parts, through the constructors and PatchIt, or by reading tokens in Parse.
 * Parse walks the header in a fixed order: attributes, modifiers, charset, the method keyword,
 * name, generic modifier, parameters, return type, then the Implements and Handles clauses. A
 * function then gets an implicit variable named after it, which stands for its return value. The
 * body is not parsed here: unless the method belongs to an interface or is abstract or extern,
 * Parse hands the rest to postponed parsing.
 */
using System;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    public class Method : DevExpress.SolriNex.StructuralParser.Method {
        public Method() : base() {
        }
        public Method(string typeName, string name)
            : base(typeName, name) {
        }

        public Method(string name,
            LanguageElementCollection attributes,
            LanguageElementCollection statements,
            LanguageElementCollection parameters,
            SourceRange range,
            ExpressionCollection implements,
            MethodTypeEnum methodType,
            GenericModifier generic,
            string memberType)
            : this(name, attributes, statements, parameters, range, implements, methodType, generic) {
            // Stores the return type name, which the chained constructor does not set.
            _MemberType = memberType;
        }
        /// <summary>
        /// Fills in the source ranges of a method built from parts, and passes the start and end
        /// block ranges to the base PatchIt. Visibility, a new AccessSpecifiers object and its
        /// visibility range are set only when a visibility token is given. A null token leaves
        /// visibility untouched.
        /// </summary>
        public void PatchIt(
            SourceRange nameRange,
            SourceRange sRange,
            SourceRange eRange,
            SourceRange methodKeyWordRange,
            SourceRange parenOpen,
            SourceRange parenClose,
            Token visibilityToken, MemberVisibility visibility) {
            _NameRange = nameRange;
            _MethodKeyWordRange = methodKeyWordRange;
            base.PatchIt(sRange, eRange);
            _ParamCloseRange = parenClose;
            _ParamOpenRange = parenOpen;
            if (visibilityToken != null) {
                SetVisibility(visibility, visibilityToken);
                SetAccessSpecifiers(new AccessSpecifiers());
                AccessSpecifiers.SetVisibilityRange(visibilityToken.Range);
            }
        }

        /// <summary>
        /// Builds a method from parsed parts. Parameters are stored both as the parameter list and
        /// as detail nodes, and the statements become child nodes.
        /// </summary>
        public Method(string name,
            LanguageElementCollection attributes,
            LanguageElementCollection statements,
            LanguageElementCollection parameters,
            SourceRange range,
            ExpressionCollection implements,
            MethodTypeEnum methodType,
            GenericModifier generic) {
            SetRange(range);
            AddNodes(statements);
            SetParameters(parameters);
            AddDetailNodes(parameters);
            SetAttributes(attributes);

            if (generic != null)
                SetGenericModifier(generic);
            _Name = name;
            // Names are compared case-insensitively. "New" forces a constructor and "Dispose"
            // forces a destructor, whatever methodType says; for example, "DISPOSE" gives
            // MethodTypeEnum.Destructor.
            if (name.ToLower() == "new")
                MethodType = MethodTypeEnum.Constructor;
            else if (name.ToLower() == "dispose")
                MethodType = MethodTypeEnum.Destructor;
            else
                MethodType = methodType;
            // Any non-null collection, even an empty one, marks the method as an explicit
            // interface member.
            if (implements != null) {
                IsExplicitInterfaceMember = true;
                foreach (Expression ex in implements) {
                    string s = "";
                    Expression e = ex;
                    // In each expression the innermost qualifier sits under Nodes[0]. The first
                    // loop walks down to it, the second climbs back through Parent adding each
                    // name and a dot, and the outer name comes last. For example, Bar with child
                    // IFoo gives "IFoo.Bar".
                    while (e.Nodes.Count > 0) {
                        e = (Expression)(e.Nodes[0]);
                    }
                    while (e != ex) {
                        s += e.Name + ".";
                        e = (Expression)e.Parent;
                    }
                    s += e.Name;
                    Implements.Add(s);
                }
            }
        }
        //========================================================
        private void ReadHandles(ParseData data) {
            // Nothing is added when no expression list follows a Handles token. Otherwise each
            // expression is kept both as a node and as its string form in Handles.
            ExpressionCollection list = ExpressionParseHelper.ParseExpressionList(data, LanguageTokenType.Handles);
            if (list == null || list.Count == 0)
                return;
            int iCount = list.Count;
            for (int i = 0; i < iCount; i++) {
                Expression handlesExpression = list[i];
                AddHandlesExpression(handlesExpression);
                Handles.Add(handlesExpression.ToString());
            }

        }
        //========================================================
        private void ReadImplements(ParseData data) {
            // The flag is reset first and set back to true only when at least one Implements
            // expression is read.
            IsExplicitInterfaceMember = false;
            ExpressionCollection list = ExpressionParseHelper.ParseExpressionList(data, LanguageTokenType.Implements);
            if (list == null || list.Count == 0)
                return;
            IsExplicitInterfaceMember = true;
            int iCount = list.Count;
            for (int i = 0; i < iCount; i++) {
                AddImplementsExpression(list[i]);
            }
        }
        //========================================================
        private void AddImplicitVariable() {
            // Only functions get the implicit variable. It carries the method's name, return type
            // name and type reference, is marked as the returned value, and has this method as its
            // parent.
            if (MethodType != MethodTypeEnum.Function)
                return;
            string memberType = _MemberType;
            TypeReferenceExpression memberTypeReference = MemberTypeReference;
            Variable variable = new Variable(memberType, _Name);
            variable.IsImplicit = true;
            variable.IsReturnedValue = true;
            variable.MemberTypeReference = memberTypeReference;
            variable.SetParent(this);
            ImplicitVariable = variable;
        }
        //========================================================
        public override void Parse(ParseData data) {
            // Default visibility is set before any modifiers are read, so a method with no access
            // keyword keeps Default.
            base.Parse(data);
            SetVisibility(MemberVisibility.Default);
            this.IsDefaultVisibility = true;
            ReadAttributes(data);
            ReadAccessSpecifiers(data);
            // At most one of Extern, Narrowing or Widening is taken here. Narrowing and Widening
            // mark conversion operators as explicit or implicit casts.
            switch (data.CurrentTokenType) {
                case LanguageTokenType.Extern:
                    IsExtern = true;
                    data.Dequeue();
                    break;
                case LanguageTokenType.Narrowing:
                    IsExplicitCast = true;
                    data.Dequeue();
                    break;
                case LanguageTokenType.Widening:
                    IsImplicitCast = true;
                    data.Dequeue();
                    break;
            }
            // An optional charset keyword is stored as text. Dim, or any other token, is left in
            // the queue.
            switch (data.CurrentTokenType) {
                case LanguageTokenType.Ansi:
                    CharsetModifier = "Ansi";
                    data.Dequeue();
                    break;
                case LanguageTokenType.Unicode:
                    CharsetModifier = "Unicode";
                    data.Dequeue();
                    break;
                case LanguageTokenType.Auto:
                    CharsetModifier = "Auto";
                    data.Dequeue();
                    break;
                case LanguageTokenType.Dim:
                    break;
            }
            // Operator counts as a function, and the token right after the keyword gives its name
            // and range without being dequeued.
            switch (data.CurrentTokenType) {
                case LanguageTokenType.Function:
                    MethodType = MethodTypeEnum.Function;
                    _MethodKeyWordRange = data.TokenRange;
                    data.Dequeue();
                    break;
                case LanguageTokenType.Operator:
                    MethodType = MethodTypeEnum.Function;
                    IsClassOperator = true;
                    _MethodKeyWordRange = data.TokenRange;
                    data.Dequeue();
                    Token operatorToken = data.CurrentToken;
                    _Name = operatorToken.EscapedValue;
                    _NameRange = operatorToken.Range;
                    break;
                case LanguageTokenType.Sub:
                    MethodType = MethodTypeEnum.Sub;
                    _MethodKeyWordRange = data.TokenRange;
                    data.Dequeue();
                    break;
            }
            // The name read is skipped for operators, whose name is already set, and when a
            // parenthesis follows directly.
            if (!data.CurrentTokenMatches(LanguageTokenType.OpenParen) /* Special case: functions can be declared Function~(). */
                && !IsClassOperator) {
                // For name: At least one of these is the method name (could be both if no data type is present)
                ReadNameAndRange(data, out _Name, out _NameRange);
            }
            // If the token just consumed was New, as in "Sub New", the method becomes a
            // constructor.
            if (data.LastDequeuedToken.Type == LanguageTokenType.New)
                MethodType = MethodTypeEnum.Constructor;
            // Overloads, Shared and question-mark tokens at this point are consumed and not
            // recorded.
            if (data.CurrentTokenType == LanguageTokenType.Overloads)
                data.Dequeue();
            if (data.CurrentTokenType == LanguageTokenType.QuestionMark)
                data.Dequeue();
            if (data.CurrentTokenType == LanguageTokenType.Shared)
                data.Dequeue();
            if (data.CurrentTokenType == LanguageTokenType.QuestionMark)
                data.Dequeue();

            // Accomodate generic modifier "Of <...>" and non-generic static member "Of"
            if (data.Queue.ContainsToken(LanguageTokenType.OpenParen) && !data.Queue.ContainsToken(LanguageTokenType.CloseParen))
                data.SkipUpTo(LanguageTokenType.OpenParen);

            ParseGenericModifier(data);
            ReadParameters(data);

            // Operator names are replaced by CLR names. Widening gives op_Implicit and Narrowing
            // gives op_Explicit. Any other operator is mapped from its symbol and ParameterCount,
            // which is why parameters must be read first.
            if (IsClassOperator) {
                if (IsImplicitCast)
                    Name = "op_Implicit";
                else if (IsExplicitCast)
                    Name = "op_Explicit";
                else {
                    OverloadsOperator = VBOperatorHelper.GetOperatorType(Name, ParameterCount);
                    Name = VBOperatorHelper.GetOperatorName(OverloadsOperator, ParameterCount);
                }
            }
            // An As clause supplies the return type name, its range and a type reference. Without
            // it, _MemberType keeps any value it already had.
            if (data.CurrentTokenMatches(LanguageTokenType.As)) {
                _AsRange = data.TokenRange;
                data.Dequeue();
                string memberType;
                SourceRange typeRange;
                Token lastToken;
                ReadTypeName(data, out memberType, out typeRange, out lastToken);
                _MemberType = memberType;
                _TypeRange = typeRange;
                ParseMemberTypeReference(data, lastToken);
            }
            // AddImplicitVariable runs after the return type is read, so the variable sees the
            // final MethodType, _MemberType and MemberTypeReference.
            ReadImplements(data);
            ReadHandles(data);
            AddImplicitVariable();

            // Interface, abstract and extern members have no body: context goes back to the parent
            // and parsing stops at the header. A method with no parent always continues to
            // postponed parsing.
            if (Parent != null) {
                if ((Parent is Interface) || IsAbstract || IsExtern) {
                    data.Parser.SetContext(Parent);
                    MarkEndPosition(data);
                    return;
                }
            }
            // The body is set up for later parsing, starting from the last dequeued token.
            PrepareOnDemandParsing(data, data.LastDequeuedToken);
        }
        //===================================================
        public override string ToString() {
            // Produces text such as "Function Add(a As Integer,b As Integer) As Integer". Only Sub
            // and Function get a keyword prefix, and only functions get the As suffix.
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            if (MethodType == MethodTypeEnum.Sub)
                result.Append("Sub ");
            if (MethodType == MethodTypeEnum.Function)
                result.Append("Function ");
            result.Append(_Name + "(");
            if (Parameters != null) {
                for (int i = 0; i < Parameters.Count; i++) {
                    result.AppendFormat("{0} As {1}{2}", Parameters[i]._Name, ((Param)Parameters[i]).ParamType, (i == Parameters.Count - 1 ? "" : ","));
                }
            }
            result.Append(")");
            if (MethodType == MethodTypeEnum.Function)
                result.Append(" As " + _MemberType);
            return result.ToString();
        }

        //===========================================================
        public void PrepareDemandParsing(ParseData data, Token token) {
            // A public entry point so that callers can set up postponed body parsing from a token
            // they choose.
            PrepareOnDemandParsing(data, token);
        }
        //=================================================
        public override BaseElement Clone(ElementCloneOptions options) {
            Method clone;
            clone = new RalsaBex.Basic.Method();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        //========================================================
        public override bool UsePostponedParsing {
            get { return true; }
        }
        public override MemberVisibility[] ValidVisibilities {
            get { return BaseValidVisibilities; }
        }

        /// <summary>
        /// Visibility is fixed only for static constructors and for destructors.
        /// </summary>
        public override bool VisibilityIsFixed {
            get {
                return (IsStatic && IsConstructor) || IsDestructor;
            }
        }
    }
}
