/*
 * Converts a C# anonymous method such as `delegate(int x) { return x * 2; }` into the equivalent
 * lambda expression through a refactoring provider. CheckAvailability offers the refactoring only
 * when the caret is on the delegate header and nothing is selected. Apply and PreparePreview then
 * follow the same path. They build a LambdaExpression (parameters first, then body) and render it
 * to text. That text is spliced into a clone of the anonymous method's parent element, and the
 * parent's code is regenerated. Apply swaps the parent's old text for the regenerated code, while
 * the preview strikes the old range through and shows the new code above it. The one piece of
 * shared state is the provider created in InitializeComponent.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Delegates {
    public partial class ConvertToLambdaExpressionPlugIn : StandardPlugIn {
        private RefactoringProvider rpConvertToLambda;
        private IContainer components;
        /// <summary>
        /// InitializeComponent must run before LoadUserInterfaceText, because the latter
        /// dereferences rpConvertToLambda, which is null until the designer code creates it.
        /// </summary>
        public ConvertToLambdaExpressionPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #region User Interface Load Method
        /// <summary>
        /// Overwrites the "$"-prefixed texts assigned in InitializeComponent with the UI resource
        /// strings; the code-issue message is set only here.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpConvertToLambda.DisplayName = DevExpress.Refactor.Core.UI.ConvertToLambdaExpression.Name;
            rpConvertToLambda.Description = DevExpress.Refactor.Core.UI.ConvertToLambdaExpression.Description;
            rpConvertToLambda.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToLambdaExpression.ActionHintText;
            rpConvertToLambda.CodeIssueMessage = "Delegate can be replaced with lambda expression";
        }
        #endregion
        #region PlugIn Methods
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Creates the provider, owned by the components container, and sets its texts and flags
        /// between BeginInit and EndInit. It also wires the four handlers in the Refactoring
        /// Actions region, which are the only entry points into the rest of the class.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            this.rpConvertToLambda = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpConvertToLambda)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.rpConvertToLambda.ActionHintText = "$Convert to Lambda";
            this.rpConvertToLambda.AutoActivate = true;
            this.rpConvertToLambda.AutoUndo = true;
            this.rpConvertToLambda.Description = "$Converts an anonymous method to an equivalent lambda expression.";
            this.rpConvertToLambda.ProviderName = "Compress to Lambda Expression";
            this.rpConvertToLambda.Register = true;
            this.rpConvertToLambda.CheckAvailability += new CheckAvailabilityEventHandler(this.rpConvertToLambda_CheckAvailability);
            this.rpConvertToLambda.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpConvertToLambda_PreparePreview);
            this.rpConvertToLambda.LanguageSupported += new LanguageSupportedEventHandler(this.rpConvertToLambda_LanguageSupported);
            this.rpConvertToLambda.Apply += new ApplyRefactoringEventHandler(this.rpConvertToLambda_Apply);
            ((ISupportInitialize)(this.rpConvertToLambda)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
        /// <summary>
        /// The caret counts when it is inside the name range, or anywhere from the name's start up
        /// to, but not including, the end of the parameter list's closing range. For `delegate(int
        /// x) {…}`, a caret just after `)` is rejected, and any selection disables the refactoring.
        /// </summary>
        private bool IsValidSelection(AnonymousMethodExpression method, SourcePoint caret, bool selectionExists) {
            if(method == null)
                return false;
            if (selectionExists)
                return false;
            SourceRange nameRange = method.NameRange;
            if (nameRange.Contains(caret))
                return true;
            SourcePoint endOfKeyword = method.ParamCloseRange.End;
            SourceRange delegateRange = new SourceRange(nameRange.Start, endOfKeyword);
            return delegateRange.Contains(caret)  && caret != endOfKeyword;
        }
        /// <summary>
        /// Every failed step yields None; even a valid caret position still needs
        /// SolriNex.Content.IsAvailable to agree before Available is returned.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return RefactoringAvailability.None;
            AnonymousMethodExpression anonymousMethodExpression = GetActiveAnonymousMethod(ea.Element);
            if (anonymousMethodExpression == null)
                return RefactoringAvailability.None;
            if (!IsValidSelection(anonymousMethodExpression, ea.Caret, ea.SelectionExists))
                return RefactoringAvailability.None;
            if (SolriNex.Content.IsAvailable(rpConvertToLambda, anonymousMethodExpression))
                return RefactoringAvailability.Available;
            return RefactoringAvailability.None;
        }
        /// <summary>
        /// A single-node body is simplified. `{ return x * 2; }` becomes the expression body `x *
        /// 2`, a lone expression node is added as-is, and any other statement goes in as a
        /// statement. Bodies with several nodes are copied node by node in order, and an empty body
        /// adds nothing. Nodes are cloned so the original tree stays untouched for the later code
        /// generation.
        /// </summary>
        private static void AddLambdaExprNodes(LambdaExpression lambdaExpr, AnonymousMethodExpression method) {
            if(method.NodeCount == 1) {
                LanguageElement node = ((LanguageElement)method.Nodes[0]).Clone() as LanguageElement;
                if(node is Return) {
                    lambdaExpr.AddNode(((Return)node).Expression);
                }
                else if(node is Expression) {
                    lambdaExpr.AddNode(node as Expression);
                }
                else if(node is Statement) {
                    lambdaExpr.AddStatement(node as Statement);
                }
            }
            else {
                for(int i=0; i<method.NodeCount; i++) {
                    lambdaExpr.AddNode(((LanguageElement)method.Nodes[i]).Clone() as LanguageElement);
                }
            }
        }
        /// <summary>
        /// With an explicit parameter list, parameters become implicitly typed names unless any of
        /// them is out or ref. In that case every typed Param is cloned, since implicitly typed
        /// lambda parameters cannot carry ref or out. The parameterless `delegate { }` form takes
        /// its parameters from the resolved delegate type instead. If that type cannot be resolved,
        /// the lambda gets no parameters.
        /// </summary>
        private void AddLambdaExprParams(LambdaExpression lambdaExpr, AnonymousMethodExpression method) {
            if(lambdaExpr == null || method == null)
                return;
            if(method.ParameterCount > 0) {
                bool hasOutOrRefParams = HasOutOrRefParams(method);
                foreach(Param param in method.Parameters) {
                    if(hasOutOrRefParams)
                        lambdaExpr.AddParameter((Param)param.Clone());
                    else
                        lambdaExpr.AddParameter(new LambdaImplicitlyTypedParam(param.Name));
                }
            }
            else {
                IDelegateElement delegateMember = GetDelegateDeclaration(method);
                if(delegateMember != null) {
                    bool hasOutOrRefParams = HasOutOrRefParams(delegateMember);
                    LanguageElement methodOrAccessor = method.GetParentMethodOrAccessor();
                    foreach(IParameterElement param in delegateMember.Parameters) {
                        // The name is run through NameCollision against the enclosing method or
                        // accessor, so the introduced parameter is checked for clashes with names
                        // already in that scope.
                        string uniqueName = NameCollision.GetUniqueNameInsideScope(methodOrAccessor, param.Name);
                        if(hasOutOrRefParams) {
                            Param param2 = param.ToLanguageElement() as Param;
                            if(param2 != null) {
                                param2.Name = uniqueName;
                                lambdaExpr.AddParameter((Param)param2.Clone());
                            }
                        }
                        else
                            lambdaExpr.AddParameter(new LambdaImplicitlyTypedParam(uniqueName));
                    }
                }
            }
        }
        /// <summary>
        /// Performs a depth-first search by source range: each node is compared and then searched
        /// recursively. A range match that is not an AnonymousMethodExpression turns into null
        /// through `as`, and the loop then moves on.
        /// </summary>
        private AnonymousMethodExpression FindMethodInParentInNodes(NodeList nodes, SourceRange methodRange) {
            if(nodes == null)
                return null;
            for(int i=0; i<nodes.Count; i++) {
                LanguageElement element = (LanguageElement)nodes[i];
                if(element != null) {
                    if(element.Range == methodRange) {
                        return element as AnonymousMethodExpression;
                    }
                    AnonymousMethodExpression method = FindMethodInParent(element, methodRange);
                    if(method != null)
                        return method;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches Nodes first and falls back to DetailNodes; this is how the copy of the method
        /// is located inside a cloned parent.
        /// </summary>
        private AnonymousMethodExpression FindMethodInParent(LanguageElement parent, SourceRange methodRange) {
            AnonymousMethodExpression method = null;
            if(parent == null)
                return method;
            method = FindMethodInParentInNodes(parent.Nodes, methodRange);
            if(method == null)
                return FindMethodInParentInNodes(parent.DetailNodes, methodRange);
            else
                return method;
        }
        /// <summary>
        /// Drops one trailing CRLF so the generated element can sit inline inside the surrounding
        /// code.
        /// </summary>
        private string GenerateElementCode(LanguageElement element) {
            string code = SolriNex.Language.GenerateElement(element);
            if(code.EndsWith("\r\n"))
                return SolriNex.StrUtil.RemoveLastLineTerminator(code);
            else
                return code;
        }
        /// <summary>
        /// Accepts the element under the caret or its nearest anonymous-method ancestor. A
        /// LambdaExpression match yields null, so code that is already a lambda is never offered.
        /// </summary>
        private AnonymousMethodExpression GetActiveAnonymousMethod(LanguageElement element) {
            if(element == null)
                return null;
            AnonymousMethodExpression anonymousMethodExpr = element as AnonymousMethodExpression;
            if(anonymousMethodExpr == null)
                anonymousMethodExpr = element.GetParent(LanguageElementType.AnonymousMethodExpression) as AnonymousMethodExpression;
            if(anonymousMethodExpr is LambdaExpression)
                return null;
            return anonymousMethodExpr;
        }
        /// <summary>
        /// The parent is cloned so the live tree is not modified. The method is looked up again
        /// inside the clone by its original range, and parentRange is taken from the modified
        /// clone. When the parent is a cast, only the cast's target is generated, so the cast
        /// itself is not part of the emitted code.
        /// </summary>
        private string GetLambdaExpressionCode(AnonymousMethodExpression method, string lambdaExpr, out SourceRange parentRange) {
            parentRange = SourceRange.Empty;
            if(method == null || method.Parent == null || lambdaExpr == null)
                return string.Empty;
            LanguageElement parent = method.Parent.Clone() as LanguageElement;
            method = FindMethodInParent(parent, method.Range);
            parent = ReplaceDelegateNode(method, lambdaExpr);
            if(parent != null)
                parentRange = parent.Range;
            TypeCastExpression typeCastExpr = parent as TypeCastExpression;
            if(typeCastExpr != null)
                parent = typeCastExpr.Target;
            return GenerateElementCode(parent);
        }
        /// <summary>
        /// Returns true as soon as any parameter is out or ref; a null argument or a null
        /// collection counts as false.
        /// </summary>
        private bool HasOutOrRefParams(IWithParameters hasParameters) {
            if(hasParameters == null)
                return false;
            IParameterElementCollection parameters = hasParameters.Parameters;
            if(parameters == null)
                return false;
            foreach(IParameterElement parameter in parameters) {
                ArgumentDirection direction = parameter.Direction;
                if(direction == ArgumentDirection.Out || direction == ArgumentDirection.Ref)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The caret text command is prefixed to the lambda text so that, once the code is inserted
        /// as an expansion, the caret lands where the lambda begins. Detail nodes and ordinary
        /// nodes need different replace calls. For an Event, the Initializer is also pointed at the
        /// snippet.
        /// </summary>
        private LanguageElement ReplaceDelegateNode(AnonymousMethodExpression method, string lambdaExpr) {
            if(method == null || string.IsNullOrEmpty(lambdaExpr))
                return null;
            LanguageElement root = method.Parent;
            if(root == null)
                return null;
            SnippetExpression snippetExpr = new SnippetExpression(Constants.TextCommands.Caret + lambdaExpr);
            if(method.IsDetailNode) {
                root.ReplaceDetailNode(method, snippetExpr);
                Event eventExpr = root as Event;
                if(eventExpr != null)
                    eventExpr.Initializer = snippetExpr;
            }
            else
                root.ReplaceNode(method, snippetExpr);
            return root;
        }
        /// <summary>
        /// The delegate type the anonymous method stands for: the parameter of the call it is passed
        /// to, else the type its context (initializer, assignment, return, cast) expects.
        /// </summary>
        private IDelegateElement GetDelegateDeclaration(AnonymousMethodExpression method) {
            // A method-call parent is resolved through the matching parameter; any other context
            // is left to MemberWithParametersSearcher.
            if(method.Parent is IHasArguments)
                return ResolveFromMethodCall(method.Parent, method);
            return MemberWithParametersSearcher.FindDelegateInContext(ParserServices.SourceTreeResolver, method);
        }
        /// <summary>
        /// The anonymous method's position among the call's arguments selects the parameter. For
        /// example, `Run(a, delegate { … })` gives index 1, so the second parameter's type is
        /// resolved. A missing declaration, an argument that is not found, or an index past the
        /// parameter count all yield null.
        /// </summary>
        private IDelegateElement ResolveFromMethodCall(LanguageElement methodCall, LanguageElement active) {
            if(methodCall == null)
                return null;
            IMethodElement method = methodCall.GetDeclaration() as IMethodElement;
            if(method == null)
                return null;
            int argumentIndex = (methodCall as IHasArguments).Arguments.IndexOf(active);
            if(argumentIndex < 0)
                return null;
            if(method.Parameters.Count <= argumentIndex)
                return null;
            IParameterElement parameter = method.Parameters[argumentIndex];
            return (parameter.Type).Resolve(ParserServices.SourceTreeResolver) as IDelegateElement;
        }
        /// <summary>
        /// Parameters are added before the body, and the finished lambda is rendered through
        /// GenerateElementCode.
        /// </summary>
        private string ConvertToLambdaExpression(AnonymousMethodExpression method) {
            if(method == null)
                return string.Empty;
            LambdaExpression lambdaExpr = new LambdaExpression();
            AddLambdaExprParams(lambdaExpr, method);
            AddLambdaExprNodes(lambdaExpr, method);
            return GenerateElementCode(lambdaExpr);
        }
        /// <summary>
        /// The whole parent range is replaced, not just the anonymous method. Deleting first and
        /// then inserting at the saved start keeps the new text exactly where the old parent began.
        /// </summary>
        private void ReplaceMethodWithLambdaExpr(TextDocument document, AnonymousMethodExpression method, string lambdaExpr) {
            if(document == null || method == null || SolriNex.StrUtil.IsNullOrEmpty(lambdaExpr))
                return;
            SourceRange parentRange;
            string parentCode = GetLambdaExpressionCode(method, lambdaExpr, out parentRange);
            document.DeleteText(parentRange);
            SolriNex.TextExpansions.Insert(document, parentRange.Start, parentCode, false, true);
        }
        /// <summary>
        /// Null inputs are logged with a stack trace and the document is left unchanged.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, AnonymousMethodExpression method) {
            if(document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if(method == null) {
                Log.SendErrorWithStackTrace("Active AnonymousMethodExpression is null.");
                return;
            }
            string lambdaExpr = ConvertToLambdaExpression(method);
            ReplaceMethodWithLambdaExpr(document, method, lambdaExpr);
        }
        #region Refactoring Actions
        /// <summary>
        /// Only the C# language ID is accepted.
        /// </summary>
        private void rpConvertToLambda_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "CSharp";
        }
        private void rpConvertToLambda_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }
        private void rpConvertToLambda_Apply(object sender, ApplyRefactoringEventArgs ea) {
            AnonymousMethodExpression method = GetActiveAnonymousMethod(ea.Element);
            ApplyRefactoring(ea.TextDocument, method);
        }
        /// <summary>
        /// Builds the same parent code as Apply. The caret marker is stripped because the preview
        /// shows the text literally. The new code is placed at the top of the old range, and the
        /// old range is struck through.
        /// </summary>
        private void rpConvertToLambda_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            AnonymousMethodExpression method = GetActiveAnonymousMethod(ea.Element);
            if(method == null)
                return;
            SourceRange parentRange;
            string lambdaExpr = ConvertToLambdaExpression(method);
            string parentCode = GetLambdaExpressionCode(method, lambdaExpr, out parentRange);
            parentCode = parentCode.Replace(Constants.TextCommands.Caret, string.Empty);
            SourceRange previewRange = parentRange;
            ea.AddCodePreview(previewRange.Top, parentCode);
            ea.AddStrikethrough(previewRange);
        }
        #endregion
    }
}
