/*
 * Builds the data for an "extract method" refactoring. Given a target member or anonymous method
 * and a selected range, it produces an ExtractMethodInfo holding the new Method, the invoke
 * arguments, and the calling-side statements that replace the selection. The constructor analyses
 * the code into two MethodRange objects, one for the whole member (_Method) and one for the
 * selection (_Selection). The build steps then edit the selection's text buffer in place and add
 * nodes to the new method. BuildExtractMethodInfo tries three paths in order: a selected
 * expression, a selected XML literal, then a plain statement range. An optional "extract to type"
 * mode makes the method a public member of another type and rewrites references to that type's
 * variable into "this".
 */
using DevExpress.Refactor.Core;

using System;
using System.Collections;
using System.ComponentModel;

using DevExpress.ZenmeRix.Constants;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Text;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_Extractions
{
    #region ExtractMethodRefactoring
    /// <summary>
    /// Each instance handles one target and selection. Its fields are filled once by SetupFields,
    /// after which BuildExtractMethodInfo reads and mutates them. Calling BuildExtractMethodInfo
    /// twice on one instance would run the buffer edits again on already edited text.
    /// </summary>
    public class ExtractMethodRefactoring
    {
        /// <summary>
        /// Snippet appended to the calling side by BuildInvokeEndTag when a single-line Basic If
        /// has its body replaced by the call.
        /// </summary>
        const string STR_EndIf = "End If";
        const string STR_Result = "result";
        /// <summary>
        /// Key of the string-table format that FormatParamName applies to a name.
        /// </summary>
        const string STR_FormatParamName = "FormatParamName";
        /// <summary>
        /// Key of the string-table format that FormatLocalName applies to a name.
        /// </summary>
        const string STR_FormatLocalName = "FormatLocalName";

        #region ExtractMethodRefactoring private fields
        /// <summary>
        /// May be null; the Options property creates default options on first read, so code reads
        /// Options rather than this field.
        /// </summary>
        ExtractMethodOptions _Options;
        /// <summary>
        /// Static, so one value is shared by every instance and overwritten by each construction.
        /// The static MakeUniqueName reads it, so unique names are checked against the most
        /// recently constructed target.
        /// </summary>
        static LanguageElement _Target;
        /// <summary>
        /// Holds the analysed text. This is either the code passed to the constructor or the
        /// target's text read from the active document.
        /// </summary>
        SmartTextBuffer _Buffer;
        /// <summary>
        /// The selection as passed by the caller. It is used with _Target for node lookups, flow
        /// analysis and naming heuristics.
        /// </summary>
        SourceRange _SelectionRange;
        /// <summary>
        /// Analysis of the whole target: its local declarations, references, used namespaces and
        /// variable declarations. Parameters are computed from it.
        /// </summary>
        MethodRange _Method;
        /// <summary>
        /// Analysis of the selected part only. Its Buffer is edited in place by declaration
        /// removal, flag insertion and return handling, and its final Text becomes the body of the
        /// extracted method.
        /// </summary>
        MethodRange _Selection;
        /// <summary>
        /// Set when statements follow the selection in the target. Without such code no return flag
        /// is built and a returned value is returned directly rather than stored.
        /// </summary>
        bool _TargetHasCodeAfterSelection;
        /// <summary>
        /// Set when the selection is just a return statement. In that case neither a return flag
        /// nor a trailing default return is needed.
        /// </summary>
        bool _SelectionContainsOnlyReturn;
        /// <summary>
        /// Non-null only in extract-to-type mode. Many steps test it to switch between making a
        /// private member of the current type and making a public member of the target type.
        /// </summary>
        ExtractMethodToTypeTargetElement _ExtractToTargetType;
        /// <summary>
        /// Created only when extracting to a type; it collects the ranges of field references that
        /// get rewritten. Steps that write to it run only in that mode.
        /// </summary>
        ExtractionToTypePreview _ExtractionToTypePreview;
        /// <summary>
        /// Created only when the target is an anonymous method or lambda. It covers the enclosing
        /// member, so variables captured from that member also become parameters.
        /// </summary>
        MethodRange _ScopeRange;
        #endregion ExtractMethodRefactoring private fields

        #region ExtractMethodRefactoring constructor
        /// <summary>
        /// Analyses explicitly supplied code with an extract-to-type target. This overload and the
        /// ones below only forward to SetupFields; all but the last check namespaces.
        /// </summary>
        public ExtractMethodRefactoring(
            ExtractMethodOptions options
            , string code
            , LanguageElement target
            , SourceRange range
            , ExtractMethodToTypeTargetElement extractToType
        )
        {
            SetupFields(options, target, range, code, extractToType, true);
        }
        public ExtractMethodRefactoring(
            ExtractMethodOptions options
            , string code
            , LanguageElement target
            , SourceRange range
        )
        {
            SetupFields(options, target, range, code, null, true);
        }
        /// <summary>
        /// An empty code string makes SetupFields read the target's text from the active document.
        /// </summary>
        public ExtractMethodRefactoring(ExtractMethodOptions options, LanguageElement target, SourceRange range, ExtractMethodToTypeTargetElement extractToType)
        {
            SetupFields(options, target, range, string.Empty, extractToType, true);
        }
        public ExtractMethodRefactoring(ExtractMethodOptions options, LanguageElement target, SourceRange range)
        {
            SetupFields(options, target, range, string.Empty, null, true);
        }
        /// <summary>
        /// The only overload that lets the caller turn namespace detection off.
        /// </summary>
        public ExtractMethodRefactoring(ExtractMethodOptions options, LanguageElement target, SourceRange range, bool checkNamespaces)
        {
            SetupFields(options, target, range, string.Empty, null, checkNamespaces);
        }

        /// <summary>
        /// Performs all analysis up front. Later steps read the cached ranges and flags instead of
        /// reparsing.
        /// </summary>
        private void SetupFields(ExtractMethodOptions options, LanguageElement target, SourceRange range, string code, ExtractMethodToTypeTargetElement extractToType, bool checkNamespaces)
        {
            SourceRange lRange = range;
            // With no code given, the buffer holds just the target's text, so the selection is
            // made relative to the target's start. This keeps it in the same coordinates as the
            // buffer.
            if (string.IsNullOrEmpty(code))
            {
                code = GetElementText(target);
                // lRange is the buffer-relative selection, while range and _SelectionRange stay in
                // the caller's coordinates.
                lRange = lRange.ExtractFromDocument(target.Range.Start);
            }
            _ExtractToTargetType = extractToType;
            if (extractToType != null)
                _ExtractionToTypePreview = new ExtractionToTypePreview();
            _Options = options;
            _Target = target;
            _Buffer = new SmartTextBuffer(code);
            _Method = new MethodRange(target, _Buffer, _Buffer.Range);
            // Detects locals, references and namespaces across the whole target. The last argument
            // tells detection whether extraction to another type is requested.
            _Method.DetectItems(range, checkNamespaces, _ExtractToTargetType != null);
            _SelectionRange = range;
            // The selection range shares the target and the buffer with _Method, but covers only
            // the relative selection.
            _Selection = new MethodRange(target, _Buffer, lRange);
            // Fills the selection's element lists from what _Method detected.
            _Selection.TakeElementsFrom(_Method);
            // The result is a fixed snapshot; buffer edits made later do not update it.
            _TargetHasCodeAfterSelection = _Method.HasCodeAfter(_Selection);
            _SelectionContainsOnlyReturn = SourceUtils.SelectionContainsOnlyReturn(target, _SelectionRange);
            // Only anonymous methods and lambdas have a scope. Their enclosing member is analysed
            // with an empty buffer, because only its declarations and references are needed.
            LanguageElement lScope = GetAnonymousMethodScope(target);
            if (lScope != null)
            {
                SmartTextBuffer lBuffer = new SmartTextBuffer(string.Empty);
                _ScopeRange = new MethodRange(lScope, lBuffer, lScope.Range);
                _ScopeRange.DetectItems(lScope.Range);
            }
        }
        #endregion ExtractMethodRefactoring constructor

        #region ExtractMethodRefactoring private methods
        /// <summary>
        /// Returns a copy of the return type of the member that encloses the selection, or null
        /// when that member returns no value at the selection start. Anonymous methods take their
        /// type from the delegate; accessors use the owning property.
        /// </summary>
        private TypeReferenceExpression GetTargetType()
        {
            if (_Target is AnonymousMethodExpression)
                return GetTypeForDelegate();
            Member lMember = _Target as Member;
            if (_Target is Accessor)
                lMember = _Target.Parent as Member;
            if (SourceUtils.HasReturnValue(lMember, _SelectionRange.Start))
            {
                TypeReferenceExpression lTypeRef = lMember.MemberTypeReference;
                // A Basic member with no declared type gets Object, written in the active
                // language's short form.
                if ((lTypeRef == null) && (SolriNex.Language.Active == "Basic"))
                {
                    string lTypeName = PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object);
                    string lSimpleName = SolriNex.Language.GetSimpleTypeName(lTypeName);
                    lTypeRef = new TypeReferenceExpression(lSimpleName, SourceRange.Empty);
                }
                else
                    lTypeRef = lTypeRef.Clone() as TypeReferenceExpression;
                return lTypeRef;
            }
            return null;
        }

        /// <summary>
        /// Null counts as not void. A type that cannot be resolved also counts as not void, because
        /// its declaration is null.
        /// </summary>
        private bool IsVoidType(ITypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return false;
            IElement lDeclaration = typeRef.GetDeclaration();
            return (lDeclaration != null) && (lDeclaration.FullName == "System.Void");
        }

        /// <summary>
        /// Resolves the anonymous method's parent, for example the member it is passed to or
        /// assigned to, and then that member's type. If the type is a delegate, the delegate's
        /// return type is used (void gives null). Otherwise the member's own type is returned.
        /// </summary>
        private ITypeReferenceExpression GetTypeRefForDelegate()
        {
            LanguageElement lParent = _Target.Parent;
            IMemberElement lMethod = lParent.GetDeclaration(true) as IMemberElement;
            if (lMethod == null)
                return null;

            IHasType lDelegateType = lMethod as IHasType;
            if ((lDelegateType == null) || (lDelegateType.Type == null))
                return null;

            IHasType lDelegate = lDelegateType.Type.GetDeclaration(true) as IHasType;
            if ((lDelegate == null) || (lDelegate.Type == null))
                return null;
            if (lDelegate is IDelegateElement)
            {
                if (IsVoidType(lDelegate.Type))
                    return null;
                else
                    return lDelegate.Type;
            }
            return lDelegateType.Type;
        }

        /// <summary>
        /// Asks lambda inference for the body's return type. A void result gives null, so the
        /// caller treats the method as not returning a value.
        /// </summary>
        private ITypeReferenceExpression InferLambdaReturnType()
        {
            IAnonymousMethodExpression lAnonymous = _Target as IAnonymousMethodExpression;
            if (lAnonymous == null)
                return null;

            LambdaExpressionInference lInference = new LambdaExpressionInference();
            LambdaInferenceResult lResult = lInference.Resolve(lAnonymous);
            ITypeReferenceExpression lLambdaReturnType = lResult.LambdaReturnType;
            if (IsVoidType(lLambdaReturnType))
                return null;
            return lLambdaReturnType;
        }

        /// <summary>
        /// Tries the declared delegate type first and falls back to inference. A result that is not
        /// already a concrete TypeReferenceExpression is rebuilt through ElementConverter, which
        /// may still yield null.
        /// </summary>
        private TypeReferenceExpression GetTypeForDelegate()
        {
            ITypeReferenceExpression lTypeRef = GetTypeRefForDelegate();
            if (lTypeRef == null)
                lTypeRef = InferLambdaReturnType();
            TypeReferenceExpression lTypeReferenceExpression = lTypeRef as TypeReferenceExpression;
            if (lTypeReferenceExpression != null)
                return lTypeReferenceExpression;
            return ElementConverter.Build(lTypeRef) as TypeReferenceExpression;
        }

        /// <summary>
        /// Turns each range that names the parameter into a link, so renaming the parameter in the
        /// expansion renames every use. A range matches by exact name or by a qualifier starting
        /// with the name; for parameter "item", a qualifier "item.Value" matches.
        /// </summary>
        private void SetupParameterLinks(CodeRangeCollection ranges, string name)
        {
            if (ranges == null)
                return;
            int lCount = ranges.Count;
            for (int i = 0; i < lCount; i++)
            {
                CodeRange lRange = ranges[i];
                if (lRange == null)
                    continue;
                if ((lRange.Name == name) || (lRange.QualifierName.StartsWith(name)))
                    lRange.ToLink();
            }
        }

        /// <summary>
        /// Field references are matched by their formatted name, the name the field parameter was
        /// given. The range is renamed to that formatted name before linking, so the linked text
        /// agrees with the parameter.
        /// </summary>
        private void SetupFieldsLinks(CodeRangeCollection fields, string paramName)
        {
            if (fields == null)
                return;
            foreach (CodeRange lRange in fields)
                if (lRange.FormatedName == paramName)
                {
                    lRange.Name = lRange.FormatedName;
                    lRange.ToLink();
                }
        }
        /// <summary>
        /// Copies ranges into another buffer, shifting each one to be relative to the selection
        /// start, because the new buffer holds only the selection's text. It returns a new
        /// collection, which is empty when the input is null or empty.
        /// </summary>
        private CodeRangeCollection TransferCodeRanges(SmartTextBuffer buffer, CodeRangeCollection ranges)
        {
            CodeRangeCollection lRanges = new CodeRangeCollection();
            if ((ranges == null) || (ranges.Count == 0))
                return lRanges;
            foreach (CodeRange lOriginalRange in ranges)
            {
                SourceRange lRange = lOriginalRange.Range;
                lRange = lRange.ExtractFromDocument(_Selection.Range.Start);
                CodeRange lCodeRange = new CodeRange(buffer, lRange);
                lCodeRange.Name = lOriginalRange.Name;
                lCodeRange.QualifierName = lOriginalRange.QualifierName;
                lRanges.Add(lCodeRange);
            }
            return lRanges;
        }

        /// <summary>
        /// Takes a snapshot of the current selection text as the extracted body and links every
        /// parameter occurrence in it. All edits to _Selection.Buffer must therefore happen before
        /// this call, or they will be missing from the body.
        /// </summary>
        private SmartTextBuffer SetupParameterLinks(LanguageElementCollection parameters)
        {

            SmartTextBuffer lBuffer = new SmartTextBuffer(_Selection.Text);
            CodeRangeCollection lDeclarations = TransferCodeRanges(lBuffer, _Selection.LocalDeclarations);
            CodeRangeCollection lReferences = TransferCodeRanges(lBuffer, _Selection.LocalReferences);
            CodeRangeCollection lFieldsReferences = TransferCodeRanges(lBuffer, _Selection.FieldReferences);
            CodeRangeCollection lQualifiedReferences = TransferCodeRanges(lBuffer, _Selection.QualifiedReferences);
            // With no parameters the ranges are still copied, but nothing is linked.
            if (parameters == null)
                return lBuffer;
            int lParameterCount = parameters.Count;
            for (int j = 0; j < lParameterCount; j++)
            {
                Param lParameter = parameters[j] as Param;
                if (lParameter == null)
                    continue;
                SetupParameterLinks(lDeclarations, lParameter.Name);
                SetupParameterLinks(lReferences, lParameter.Name);
                SetupParameterLinks(lQualifiedReferences, lParameter.Name);
                SetupFieldsLinks(lFieldsReferences, lParameter.Name);
            }
            return lBuffer;
        }

        /// <summary>
        /// Renames every range whose name equals the given name to its formatted parameter form.
        /// </summary>
        private void FormatParameterNames(CodeRangeCollection ranges, string name)
        {
            if (ranges == null)
                return;
            int lCount = ranges.Count;
            for (int i = 0; i < lCount; i++)
            {
                CodeRange lRange = ranges[i];
                if ((lRange != null) && (lRange.Name == name))
                    lRange.Name = FormatParamName(name);
            }
        }
        /// <summary>
        /// Formats each parameter's name and renames its local declarations and references to
        /// match. The ranges are renamed first because they are matched against the parameter's
        /// name before it is formatted.
        /// </summary>
        private void FormatParameterNames(LanguageElementCollection parameters)
        {
            if (parameters == null)
                return;
            int lParameterCount = parameters.Count;
            for (int j = 0; j < lParameterCount; j++)
            {
                Param lParameter = parameters[j] as Param;
                if (lParameter == null)
                    continue;
                FormatParameterNames(_Selection.LocalDeclarations, lParameter.Name);
                FormatParameterNames(_Selection.LocalReferences, lParameter.Name);
                parameters[j].Name = FormatParamName(lParameter.Name);
            }
        }

        /// <summary>
        /// Returns an empty string when there is no element or no active document; otherwise the
        /// element's source text.
        /// </summary>
        private string GetElementText(LanguageElement element)
        {
            if (element == null)
                return string.Empty;
            TextDocument lDoc = SolriNex.Documents.ActiveTextDocument;
            if (lDoc == null)
                return string.Empty;
            return lDoc.GetText(element.Range);
        }

        /// <summary>
        /// With a return parameter, the call either declares a new initialized variable or assigns
        /// to a variable already in scope; ShouldAddNewVariableForReturnParameter decides which.
        /// Without one, the call becomes a plain statement.
        /// </summary>
        private LanguageElement GetInvokeStatement(ExtractMethodInfo info, MethodCallExpression invoke)
        {
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            LanguageElement lStatement = null;
            if (info.ReturnParameter != null)
            {
                LocalDeclaration lVariable = (LocalDeclaration)_Method.LocalDeclarations.FindFirst(info.ReturnParameter.Name);
                if (ShouldAddNewVariableForReturnParameter(lVariable))
                {
                    Variable lNewVariable = lBuilder.BuildInitializedVariable(info.ReturnParameter.MemberTypeReference, info.ReturnParameter.Name, invoke);
                    lStatement = lNewVariable;
                }
                else
                {
                    Assignment lAssignment = new Assignment();
                    lAssignment.LeftSide = new ElementReferenceExpression(info.ReturnParameter.Name);
                    lAssignment.Expression = invoke;
                    lStatement = lAssignment;
                }
            }
            else
                lStatement = MethodCall.FromMethodCallExpression(invoke);
            return lStatement;
        }

        /// <summary>
        /// Scans the block's children from the last one backwards and returns the last code element
        /// that lies wholly inside the range, or null.
        /// </summary>
        private LanguageElement GetLastStatement(LanguageElement codeBlock, SourceRange range)
        {
            if (codeBlock == null)
                return null;
            for (int i = codeBlock.NodeCount - 1; i >= 0; i--)
            {
                LanguageElement element = codeBlock.Nodes[i] as LanguageElement;
                if (element == null)
                    continue;
                if (range.Contains(element.Range) && (element is CodeElement))
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Returns a reference to the type by its short name, XElement, with the namespace removed.
        /// </summary>
        private TypeReferenceExpression GetXElementTypeReference()
        {
            string lFullTypeName = "System.Xml.Linq.XElement";
            string lSimpleName = SolriNex.Source.StripNamespace(lFullTypeName);
            return new TypeReferenceExpression(lSimpleName);
        }

        /// <summary>
        /// Decides whether the extracted function needs a trailing default return. A selection that
        /// is only a return needs none. Otherwise flow-break analysis runs over the top-level
        /// selected nodes, and any break other than None means some path leaves early, so a return
        /// is added.
        /// </summary>
        private bool ExtractedMethodNeedsReturn()
        {
            if (_SelectionContainsOnlyReturn)
                return false;
            LanguageElementCollection lNodes = SourceModelUtils.GetSelectedNodes(_Target, _SelectionRange);
            LanguageElement[] lArray = (LanguageElement[])lNodes.ToArray(typeof(LanguageElement));
            lArray = SourceModelUtils.GetTopLevelNodes(lArray);
            ArrayList lList = new ArrayList(lArray);
            FlowBreakAnalysisResult lResult = FlowBreakAnalysis.Detect(lList);
            if (lResult == FlowBreakAnalysisResult.None)
                return false;
            return true;
        }

        private string GenerateDefaultValueForType(string targetType)
        {
            return DefaultValueGenerator.GenerateDefaultValueForType(_Target, targetType);
        }

        /// <summary>
        /// For a by-reference type the default value is generated for the underlying type, and type
        /// tags are removed from its text before generation.
        /// </summary>
        private string GenerateDefaultValueForType(TypeReferenceExpression typeRef)
        {
            if (typeRef.TypeReferenceType == TypeReferenceType.Reference)
                typeRef = typeRef.BaseType;
            string lTargetType = SourceUtils.GetMemberType(typeRef);
            SolriNex.StrUtil.RemoveTypeTags(ref lTargetType);
            return GenerateDefaultValueForType(lTargetType);
        }

        /// <summary>
        /// Wraps only the last name segment in a multi-link command so the qualifier stays plain
        /// text. For "Outer::name", "::" is found at index 5, so the start is 7 and the result is
        /// "Outer::" plus the linked "name". A name without "::" is linked whole.
        /// </summary>
        private string LinkName(string name)
        {
            int lIndex = name.LastIndexOf("::");
            if (lIndex < 0)
                return TextCommands.MultiLink(name);
            int lStartPos = lIndex + "::".Length;
            string lQualifier = name.Substring(0, lStartPos);
            string lSimpleName = name.Substring(lStartPos);
            return lQualifier + TextCommands.MultiLink(lSimpleName);
        }

        /// <summary>
        /// Turns the method into a function when it must return something. With a return parameter,
        /// the method returns that variable and takes its type. Otherwise, if the selection
        /// contains return statements, it takes the target's return type and records a unique
        /// result variable in ReturnedValue for the calling side.
        /// </summary>
        private void AddReturnStatement(ExtractMethodInfo info)
        {
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            Method lMethod = info.ExtractedMethod;
            Param lParameter = info.ReturnParameter;
            if (lParameter != null)
            {
                string lParamName = lParameter.Name;
                // The returned name is linked only when it is also one of the method's parameters,
                // so it is renamed together with them.
                if (SourceModelUtils.FindElement(lMethod.Parameters, lParamName) != null)
                    lParamName = LinkName(lParamName);
                Statement lStatement = lBuilder.BuildReturn(lParamName);
                lMethod.AddNode(lStatement);
                TypeReferenceExpression lTypeRef = null;
                if (lParameter.MemberTypeReference != null)
                    lTypeRef = lParameter.MemberTypeReference.Clone() as TypeReferenceExpression;
                lMethod.MemberTypeReference = lTypeRef;
                lMethod.MethodType = MethodTypeEnum.Function;
            }
            else if (_Selection.HasReturnStatemens)
            {
                TypeReferenceExpression lTyperef = GetTargetType();
                // The target returns no value, so the method stays void and no result variable is
                // created.
                if (lTyperef == null)
                    return;
                lMethod.MemberTypeReference = lTyperef;
                lMethod.MethodType = MethodTypeEnum.Function;

                string lResult = FormatLocalName(STR_Result);
                lResult = MakeUniqueName(lResult);
                Variable lVariable = lBuilder.BuildVariable(string.Empty, lResult);
                lVariable.MemberTypeReference = lTyperef;
                info.ReturnedValue = lVariable;
                // When flow analysis finds early exits, a return of the type's default value is
                // appended so every path through the function returns.
                if (ExtractedMethodNeedsReturn())
                {
                    string lDefaultValue = GenerateDefaultValueForType(lTyperef);
                    Statement lStatement = lBuilder.BuildReturn(lDefaultValue);
                    lMethod.AddNode(lStatement);
                }
            }
        }

        /// <summary>
        /// Collects declarations in the selection that become obsolete. These are locals that are
        /// now parameters, except the return parameter, which must still be declared in the body.
        /// In instance extract-to-type mode, the declaration of the target variable is also
        /// collected unless that variable belongs to an anonymous method.
        /// </summary>
        private ArrayList GetDeclarationsToRemove(Method method, Param returnParam)
        {
            ArrayList lDeclarations = new ArrayList();
            // The walk runs from the end, so the resulting list is in reverse order of the
            // selection's declarations.
            for (int j = _Selection.LocalDeclarations.Count - 1; j >= 0; j--)
            {
                LocalDeclaration lDeclaration = _Selection.LocalDeclarations[j] as LocalDeclaration;
                if (lDeclaration == null)
                    continue;
                Param lParam = SourceModelUtils.FindElement(method.Parameters, lDeclaration.Name) as Param;
                if (returnParam != null)
                    if (lDeclaration.Name == returnParam.Name)
                        continue;
                if ((lParam != null) || ((_ExtractToTargetType != null) && (_ExtractToTargetType.Name == lDeclaration.Name) && (!_ExtractToTargetType.NeedCreateStaticMethod) && (!(_ExtractToTargetType.Element.Parent is AnonymousMethodExpression))))
                    lDeclarations.Add(lDeclaration);
            }
            return lDeclarations;
        }


        /// <summary>
        /// For a declaration inside a list such as "int a, b, c;", walks left to the first
        /// declarator and then right to the last, collecting all of them. Given b, it collects a, b
        /// and c. A declaration that is not in such a list gives an empty list.
        /// </summary>
        private ArrayList GetListOfDeclarations(LocalDeclaration declaration)
        {
            ArrayList lList = new ArrayList();
            if ((declaration != null) && (declaration.IsInDeclarationList))
            {
                LocalDeclaration lDeclaration = declaration;
                while ((lDeclaration != null) && (!lDeclaration.IsStart))
                    lDeclaration = _Selection.GetLeftDeclaration(lDeclaration);
                if (lDeclaration != null)
                {
                    lList.Add(lDeclaration);
                    while ((lDeclaration != null) && (!lDeclaration.IsEnd))
                    {
                        lDeclaration = _Selection.GetRightDeclaration(lDeclaration);
                        lList.Add(lDeclaration);
                    }
                }
            }
            return lList;
        }

        /// <summary>
        /// Strips parentheses and brackets from a type name: "int[]" gives "int" and "Integer()"
        /// gives "Integer". Null and empty input are returned unchanged.
        /// </summary>
        private string RemoveArrayTypeModifier(string type)
        {
            if ((type == null) || (type.Length == 0))
                return type;
            type = type.Replace("(", string.Empty);
            type = type.Replace(")", string.Empty);
            type = type.Replace("[", string.Empty);
            type = type.Replace("]", string.Empty);
            return type;
        }

        /// <summary>
        /// Turns an array-initializer declaration into an explicit array creation. Each initializer
        /// element's source text is reused as a snippet, and the element type has its brackets
        /// removed. This matters because a bare initializer such as "{1, 2}" is valid in C# only
        /// inside a declaration, not on the right of an assignment.
        /// </summary>
        private Expression GetArrayCreateExpression(LocalDeclaration declaration)
        {
            if (declaration == null)
                return null;
            TextDocument lDoc = declaration.TextDocument;
            if (lDoc == null)
                return null;
            ExpressionCollection lExpressions = new ExpressionCollection();
            // The initializer is read without a null check; callers reach this only for
            // declarations that report an array initializer.
            Expression lInitializer = declaration.InitializerExpression;
            for (int i = 0; i < lInitializer.DetailNodeCount; i++)
            {
                LanguageElement lElement = lInitializer.DetailNodes[i] as LanguageElement;
                if (lElement == null)
                    continue;
                string lText = lDoc.GetText(lElement.Range);
                lExpressions.Add(new SnippetExpression(lText));
            }
            string lTypeString = RemoveArrayTypeModifier(declaration.Type);
            TypeReferenceExpression lType = new TypeReferenceExpression(lTypeString);
            ExpressionCollection lArguments = new ExpressionCollection();
            ArrayInitializerExpression lArrayInitializer = new ArrayInitializerExpression(lExpressions);
            return new ArrayCreateExpression(lType, lArguments, lArrayInitializer);
        }

        /// <summary>
        /// Plain initializers are used as written; array initializers are rewritten as array
        /// creations so they can stand in an assignment.
        /// </summary>
        private string GetInitializerCode(LocalDeclaration declaration)
        {
            if (!declaration.IsArrayInitializer)
                return declaration.Initializer;
            Expression lExpression = GetArrayCreateExpression(declaration);
            return SolriNex.Language.GenerateElement(lExpression);
        }

        /// <summary>
        /// Builds the assignment "name = initializer" that replaces a removed declaration. The
        /// initializer is wrapped in expression tags, so the caller can find where it sits in the
        /// generated line.
        /// </summary>
        private string GetAssignmentCode(Method method, LocalDeclaration declaration)
        {
            string lName = declaration.Name;
            // A name that is now a parameter is linked so it renames with that parameter.
            if (SourceModelUtils.FindElement(method.Parameters, declaration.Name) != null)
                lName = LinkName(lName);
            Assignment lAssignment = new Assignment();
            ElementReferenceExpression lElementReference = new ElementReferenceExpression(lName);
            string lInitializer = GetInitializerCode(declaration);
            string lInitializerExpression = SolriNex.StrUtil.AddExpressionTagsToText(lInitializer);

            Expression lExpression = new SnippetExpression(lInitializerExpression);
            lAssignment.LeftSide = lElementReference;
            lAssignment.Expression = lExpression;
            string lResult = SolriNex.Language.GenerateElement(lAssignment);
            // The terminator is removed because InsertLine adds the line itself.
            lResult = SolriNex.StrUtil.RemoveLastLineTerminator(lResult);
            return lResult;
        }

        /// <summary>
        /// Removes what is left of a declaration that is being dropped from the extracted body. In
        /// extract-to-type mode it only drops references inside the declaration. Otherwise an
        /// initialized declaration is replaced by an assignment line, so the initial value is still
        /// stored into the parameter.
        /// </summary>
        private void RemoveInitializedDeclaration(Method method, LocalDeclaration declaration)
        {
            if ((_ExtractToTargetType != null) && (_ExtractToTargetType.Name == declaration.Name))
            {
                bool lFind = false;
                // Each removal restarts the scan, because changing a collection during foreach
                // ends the enumeration. The loop stops once a full pass removes nothing.
                while (!lFind)
                {
                    lFind = true;
                    foreach (LocalReference lLocalReference in _Selection.LocalReferences)
                    {
                        SourceRange lSourceRange = declaration.Range;
                        if (lSourceRange.Contains(lLocalReference.Range))
                        {
                            lFind = false;
                            _Selection.LocalReferences.Remove(lLocalReference);
                            break;
                        }
                    }
                }
                return;
            }
            if (declaration.IsInitialized)
            {
                string lInsertString = GetAssignmentCode(method, declaration);
                int lLine = declaration.StartLine;
                // Removing the tags leaves plain code and returns their positions. The first tag
                // marks where the initializer sits inside the inserted line.
                ArrayList lTagIndexes = SolriNex.StrUtil.RemoveExpressionTags(ref lInsertString);
                TagText[] lIntervals = (TagText[])lTagIndexes.ToArray(typeof(TagText));
                TagText lTag = lIntervals[0];
                SourcePoint lStart = SolriNex.StrUtil.ToSourcePoint(lInsertString, lTag.StartIndex);
                SourcePoint lEnd = SolriNex.StrUtil.ToSourcePoint(lInsertString, lTag.EndIndex);
                SourceRange lTagRange = new SourceRange(lStart, lEnd);
                lTagRange = lTagRange.OffsetRange(lLine - 1, 0);
                SmartTextBuffer lBuffer = _Selection.Buffer;
                lBuffer.InsertLine(lLine, lInsertString);
                string lText = _Selection.Text;
                string lReference = _Selection.Reference.Text;
                SourceRange lRange = _Selection.Reference.Range;
                // Text inserted at or above the selection's first line must be covered by the
                // selection, so the reference is widened to begin at column 1 of the inserted
                // line.
                if (lLine <= _Selection.StartLine)
                {
                    lRange = new SourceRange(new SourcePoint(lLine, 1), _Selection.Reference.Range.End);
                    _Selection.Reference.Range = lRange;
                }
                SourceRange lInitRange = declaration.InitReference.Range;
                SourceRange lInitRangeOld = lInitRange;
                // Text references inside the old initializer are moved by the difference between
                // the tag position and the old initializer position. A tag at (3,5) and an
                // initializer at (3,13) shift them by 0 lines and -8 columns.
                int lOffsetLine = lTagRange.Start.Line - lInitRange.Start.Line;
                int lOffsetPos = lTagRange.Start.Offset - lInitRange.Start.Offset;
                ArrayList lArray = lBuffer.GetReferencesInRange(ref lInitRange);
                for (int i = 0; i < lArray.Count; i++)
                {
                    TextReference lRef = lArray[i] as TextReference;
                    if (lRef == null)
                        continue;
                    if (lInitRangeOld.Contains(lRef.Range))
                        lRef.Range = 
                            lRef.Range.OffsetRange(lOffsetLine, lOffsetPos);
                }
                declaration.InitReference.Range = lTagRange;
            }
        }

        /// <summary>
        /// Applies the rewrite to field, local and qualified references alike. Nothing happens for
        /// an empty name or when the selection has no local references.
        /// </summary>
        private void ChangeReferencesToThis(string elementName, LanguageElementCollection parameters)
        {
            if ((string.IsNullOrEmpty(elementName)) || (_Selection.LocalReferences == null))
                return;
            ChangeReferencesToThis(elementName, parameters, _Selection.FieldReferences);
            ChangeReferencesToThis(elementName, parameters, _Selection.LocalReferences);
            ChangeReferencesToThis(elementName, parameters, _Selection.QualifiedReferences);
        }
        
        /// <summary>
        /// Rewrites uses of the extract-to-type variable so the new instance method reaches them
        /// through itself. References already chained after a base-reference expression keep their
        /// name. Parameters of an enclosing anonymous method are left alone unless the target
        /// itself is an anonymous method. Every rewrite is recorded in the preview.
        /// </summary>
        private void ChangeReferencesToThis(string elementName, LanguageElementCollection parameters, CodeRangeCollection references)
        {
            if ((string.IsNullOrEmpty(elementName)) || (_Selection.LocalReferences == null) || (references == null))
                return;
            foreach (LocalReference lReference in references)
            {
                bool lChainship = (lReference.Element.FirstChild != null) && (lReference.Element.FirstChild is BaseReferenceExpression);
                if (!lChainship)
                    lChainship = (lReference.Element.FirstDetail != null) && (lReference.Element.FirstDetail is BaseReferenceExpression);
                if ((lReference.Name == elementName) && (!lChainship))
                {
                    if ((lReference.Declaration == null) || (lReference.Declaration.Element == null) || !(lReference.Declaration.Element is Param) || (lReference.Declaration.Element.Parent == null) || !(lReference.Declaration.Element.Parent is AnonymousMethodExpression) || (_Target is AnonymousMethodExpression))
                    {
                        // A detail-node reference becomes the language's "this". Any other
                        // reference becomes empty, so "target.Run()" turns into "Run()".
                        string lNewName = lReference.Element.IsDetailNode ? SolriNex.Language.GenerateElement(new ThisReferenceExpression()) : string.Empty ;
                        SourceRange lOriginalRange = lReference.OriginalRange;
                        SourcePoint lEnd = SourcePoint.Empty;
                        if (lReference.Element.Parent != null)
                        {
                            // For a non-detail reference, the range to replace runs from the
                            // reference to the start of the member name it qualifies.
                            lEnd = lReference.Element.Parent.NameRange.Start;
                            if (!lReference.Element.IsDetailNode)
                            {
                                lOriginalRange = new SourceRange(lReference.OriginalRange.Start, lEnd);
                                foreach (LanguageElement element in parameters)
                                {
                                    // If the qualified member shares its name with one of the new
                                    // parameters, dropping the qualifier would bind to the
                                    // parameter instead. So "this" is kept in front of it and the
                                    // original range is used.
                                    if (lReference.Element.Parent.Name == element.Name)
                                    {
                                        lNewName = SolriNex.Language.GenerateElement(new ThisReferenceExpression());
                                        lOriginalRange = lReference.OriginalRange;
                                        break;
                                    }
                                }
                            }
                        }
                        _ExtractionToTypePreview.AddFieldRange(lNewName, lOriginalRange);
                        // For an emptied reference, the separator text between the reference and
                        // the member name is deleted from the buffer, such as the "." in
                        // "target.Run()".
                        if (string.IsNullOrEmpty(lNewName) && (lReference.Element.Parent != null))
                        {
                            SourceRange lRange = new SourceRange(lReference.Range.End, lEnd.ExtractFromDocument(_Target.Range.Start));
                            _Selection.Buffer.SetText(lRange, string.Empty);
                            
                        }
                        lReference.Name = lNewName;
                        lReference.Text = lNewName;
                    }
                }
                else
                    if (lChainship)
                    {
                        _ExtractionToTypePreview.AddFieldRange(lReference.Name, lReference.OriginalRange);
                        lReference.Text = lReference.Name;
                    }
            }
        }

        /// <summary>
        /// Deletes the declaration's text from the selection buffer, extending the reference to the
        /// end of the line first when needed so no empty remnant is left.
        /// </summary>
        private void DestroyReference(LocalDeclaration declaration)
        {
            SmartTextBuffer lBuffer = _Selection.Buffer;
            TextReference lRef = declaration.Reference;
            lBuffer.ExtendToEndOfLineIfNeeded(lRef);
            lBuffer.DestroyReference(lRef);
        }

        /// <summary>
        /// Generates a declaration without an initializer, in the active language's syntax.
        /// </summary>
        private string GenerateVariableDeclarationString(string name, string type)
        {
            Variable lVariable = new Variable(type, name);
            return SolriNex.Language.GenerateElement(lVariable);
        }

        /// <summary>
        /// Generates a declaration whose initializer is the given source text, used as written.
        /// </summary>
        private string GenerateVariableDeclarationString(string name, string type, string init)
        {
            InitializedVariable lVariable = new InitializedVariable(type, name, new SnippetExpression(init));
            return SolriNex.Language.GenerateElement(lVariable);
        }

        /// <summary>
        /// Deletes declarations in the selection that are no longer needed, and keeps initial
        /// values as assignments. A declarator in a list such as "int a, b = 2;" cannot be deleted
        /// alone. So the siblings that stay are re-emitted as separate declaration lines, and then
        /// the whole list statement is deleted.
        /// </summary>
        private void RemoveUnneededDeclarations(Method method, Param returnParam)
        {
            ArrayList lDeclarations = GetDeclarationsToRemove(method, returnParam);
            // Each pass removes at least the first pending declaration, because it belongs to its
            // own list or is removed directly, so the loop ends.
            while (lDeclarations.Count > 0)
            {
                LocalDeclaration lDeclaration = lDeclarations[0] as LocalDeclaration;
                if (lDeclaration.IsInDeclarationList)
                {
                    ArrayList lList = GetListOfDeclarations(lDeclaration);
                    for (int j = 0; j < lList.Count; j++)
                    {
                        lDeclaration = lList[j] as LocalDeclaration;
                        if (lDeclarations.Contains(lDeclaration))
                        {
                            lDeclarations.Remove(lDeclaration);
                            _Selection.LocalDeclarations.Remove(lDeclaration);
                            if (lDeclaration.IsInitialized)
                                RemoveInitializedDeclaration(method, lDeclaration);
                        }
                        else
                        {
                            // A sibling that stays is re-emitted at its own line. If only a is
                            // removed from "int a, b = 2;", a line declaring "b = 2" of the same
                            // type is inserted and the original line is deleted.
                            string lResult = string.Empty;
                            if (lDeclaration.IsInitialized)
                                lResult = GenerateVariableDeclarationString(lDeclaration.Name, lDeclaration.Type, lDeclaration.Initializer);
                            else
                                lResult = GenerateVariableDeclarationString(lDeclaration.Name, lDeclaration.Type);
                            int lLine = lDeclaration.StartLine;
                            SmartTextBuffer lBuffer = _Selection.Buffer;
                            lBuffer.InsertLine(lLine, lResult);
                            // A line inserted above the selection start would fall outside the
                            // selection, so the selection reference is recreated to start at that
                            // line.
                            if (lLine < _Selection.StartLine)
                                _Selection.Reference = lBuffer.CreateReference(new SourceRange(new SourcePoint(lLine, 1), _Selection.End));
                        }
                    }
                    LocalDeclaration lStartDeclaration = lList[0] as LocalDeclaration;
                    LocalDeclaration lEndDeclaration = lList[lList.Count - 1] as LocalDeclaration;
                    // The range spans the first to the last declarator and is extended to the end
                    // of the line, so the whole declaration statement is removed.
                    SourceRange lRange = new SourceRange(lStartDeclaration.Start, lEndDeclaration.End);
                    TextReference lTextRef = _Selection.Buffer.CreateReference(lRange);
                    _Selection.Buffer.ExtendToEndOfLine(lTextRef);
                    _Selection.Buffer.DestroyReference(lTextRef);
                }
                else
                {
                    lDeclarations.RemoveAt(0);
                    _Selection.LocalDeclarations.Remove(lDeclaration);
                    if (lDeclaration.IsInitialized)
                        RemoveInitializedDeclaration(method, lDeclaration);
                    DestroyReference(lDeclaration);
                }
            }
        }

        /// <summary>
        /// Removes the return parameter from the parameter list when it is an out parameter
        /// declared inside the selection, because the method now returns that value instead. The
        /// parameter and its invoke argument are removed at the same index, since the two lists are
        /// kept in step.
        /// </summary>
        private void CorrectOutParameterDeclarations(ExtractMethodInfo info)
        {
            if (info == null)
                return;
            if (info.ReturnParameter == null)
                return;
            LanguageElementCollection lParams = info.ExtractedMethod.Parameters;
            if (lParams == null)
                return;
            Param lParam = SourceModelUtils.FindElement(lParams, info.ReturnParameter.Name) as Param;
            if (lParam == null)
                return;
            if (lParam.Direction != ArgumentDirection.Out)
                return;
            LocalDeclaration lDeclaration = (LocalDeclaration)_Selection.LocalDeclarations.FindFirst(lParam.Name);
            if (lDeclaration == null)
                return;
            int lIndex = lParams.IndexOf(lParam);
            if (lIndex >= 0)
            {
                lParams.RemoveAt(lIndex);
                info.InvokeArguments.RemoveAt(lIndex);
            }
        }

        /// <summary>
        /// Returns the source text from the first to the last array modifier on a variable name,
        /// such as "[5]" in "int a[5]". It returns an empty string when there are none.
        /// </summary>
        private string GetArrayNameModifier(LocalDeclaration declaration)
        {
            if (declaration == null)
                return string.Empty;
            string lResult = string.Empty;
            Variable lVariable = declaration.AsVariable;
            if (lVariable == null)
                return lResult;
            if (lVariable.HasArrayNameModifiers)
            {
                TextDocument lDocument = declaration.TextDocument;
                if (lDocument == null)
                    return lResult;
                int lCount = lVariable.ArrayNameModifiers.Count;
                if (lCount == 0)
                    return lResult;
                LanguageElement lStart = lVariable.ArrayNameModifiers[0];
                LanguageElement lEnd = lVariable.ArrayNameModifiers[lCount - 1];
                if (lStart == null || lEnd == null)
                    return lResult;

                lResult += lDocument.GetText(lStart.Range.Start, lEnd.Range.End);
            }
            return lResult;
        }

        /// <summary>
        /// Returns the declaration's type as it is written in the document.
        /// </summary>
        private string GetDeclarationType(LocalDeclaration declaration)
        {
            if (declaration == null)
                return string.Empty;
            TextDocument lDoc = declaration.TextDocument;
            return lDoc.GetText(declaration.TypeRange);
        }

        /// <summary>
        /// A declaration stays unless it is the return parameter, which the invoke statement
        /// declares itself. Null gives false; a missing return parameter keeps everything.
        /// </summary>
        private bool DeclarationShouldStay(Param returnParam, LocalDeclaration declaration)
        {
            if (declaration == null)
                return false;

            if (returnParam == null)
                return true;

            if (returnParam.Name != declaration.Name)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the first of the declaration's references, in collection order, that lies inside
        /// the range, or null.
        /// </summary>
        private LocalReference GetFirstReference(MethodRange range, LocalDeclaration declaration)
        {
            if (declaration == null)
                return null;
            CodeRangeCollection lCollection = declaration.LocalReferences;
            if (lCollection == null)
                return null;
            int lCount = lCollection.Count;
            for (int i = 0; i < lCount; i++)
            {
                LocalReference lReference = lCollection[i] as LocalReference;
                if (lReference == null)
                    continue;
                if (range.Contains(lReference.Range))
                    return lReference;
            }
            return null;
        }

        /// <summary>
        /// Copies declarations into the extracted code for variables that are declared before the
        /// selection without an initializer and used in it, but not passed in. Without the copy,
        /// the moved code would use an undeclared variable. Variables that are parameters, the
        /// return parameter, or the extract-to-type variable are skipped.
        /// </summary>
        private void AddDeclarationsForUninitializedVariables(ExtractMethodInfo info)
        {
            CodeRangeCollection lDeclarations = _Method.LocalDeclarations;
            if (lDeclarations == null)
                return;
            for (int i = lDeclarations.Count - 1; i >= 0; i--)
            {
                LocalDeclaration lDeclaration = lDeclarations[i] as LocalDeclaration;
                if (lDeclaration == null)
                    continue;
                if ((_ExtractToTargetType != null) && (_ExtractToTargetType.Name == lDeclaration.Name))
                    continue;
                if (lDeclaration.IsInitialized)
                    continue;
                // Only declarations before the selection qualify; later ones are handled
                // elsewhere.
                if (!lDeclaration.IsBefore(_Selection))
                    continue;
                if (lDeclaration.LocalReferences == null)
                    continue;
                if (lDeclaration.LocalReferences.Count == 0)
                    continue;
                LocalReference lReference = GetFirstReference(_Selection, lDeclaration);
                if (lReference == null)
                    continue;
                // A variable already passed in as a parameter needs no local declaration.
                if (SourceModelUtils.FindElement(info.ExtractedMethod.Parameters, SourceModelUtils.GetSignaturePart(lDeclaration.Element)) != null)
                    continue;
                if ((info.ReturnParameter != null) && (info.ReturnParameter.Name == lDeclaration.Name))
                    continue;
                if (lReference.Element == null)
                    continue;
                LanguageElement lRefernceElement = lReference.Element;
                LanguageElement lStatement = lRefernceElement.GetParentStatementOrVariable();
                ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
                string lDeclarationName = lDeclaration.Name;
                TypeReferenceExpression lTypeRef = null;
                if (lDeclaration.TypeReference != null)
                    lTypeRef = lDeclaration.TypeReference.Clone() as TypeReferenceExpression;

                Variable lVariable = lDeclaration.AsVariable;
                // For names carrying array modifiers, the modifiers are kept on the name and the
                // written type text is reused, for example "a[5]" with "int".
                if ((lVariable != null) && lVariable.HasArrayNameModifiers)
                {
                    lDeclarationName += GetArrayNameModifier(lDeclaration);
                    string lType = GetDeclarationType(lDeclaration);
                    lTypeRef = new TypeReferenceExpression(lType);
                }
                Variable lNewVariable = lBuilder.BuildVariable(lTypeRef, lDeclarationName);
                string lNewVariableString = SolriNex.Language.GenerateElement(lNewVariable);
                SourceRange lRange = lStatement.Range;
                lRange = lRange.ExtractFromDocument(_Target.Range.Start);
                // The declaration is pasted at the selection start, and StartPos is restored so
                // the selection's start offset is not changed by the paste.
                int lPos = _Selection.Reference.StartPos;
                _Selection.Buffer.PasteText(lNewVariableString, _Selection.Start, true);
                _Selection.Reference.StartPos = lPos;
            }
        }

        /// <summary>
        /// Builds calling-side declarations for variables declared in the selection and still used
        /// after it. Their declarations move into the extracted method, so the caller must declare
        /// them again. Each is added without an initializer, and the return parameter is skipped
        /// because the invoke statement declares it.
        /// </summary>
        private LanguageElementCollection CorrectElements(Param returnParam)
        {
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            LanguageElementCollection lResult = new LanguageElementCollection();
            for (int i = _Selection.LocalDeclarations.Count - 1; i >= 0; i--)
            {
                LocalDeclaration declaration = _Selection.LocalDeclarations[i] as LocalDeclaration;
                if ((declaration != null) && (declaration.IsUsedIn(_Method)) && (declaration.IsUsedAfter(_Selection)) && DeclarationShouldStay(returnParam, declaration))
                {
                    string lDeclarationName = declaration.Name;
                    TypeReferenceExpression lTypeRef = null;
                    if (declaration.TypeReference != null)
                        lTypeRef = declaration.TypeReference.Clone() as TypeReferenceExpression;
                    if (lTypeRef != null)
                    {
                        Variable lVariable = declaration.AsVariable;
                        if ((lVariable != null) && lVariable.HasArrayNameModifiers)
                        {
                            lDeclarationName += GetArrayNameModifier(declaration);
                            string lType = GetDeclarationType(declaration);
                            lTypeRef = new TypeReferenceExpression(lType);
                        }
                        // In extract-to-type mode the target variable of the target type is not
                        // declared again.
                        if ((_ExtractToTargetType == null) || ((_ExtractToTargetType.TargetTypeName != lTypeRef.Name) || (_ExtractToTargetType.Name != lDeclarationName)))
                        {
                            Variable lNewVariable = lBuilder.BuildVariable(lTypeRef, lDeclarationName);
                            lResult.Add(lNewVariable);
                        }
                    }
                }
            }
            // When the selection contains the declaration of the target variable and the method is
            // an instance method, that declaration is moved to the calling side as is.
            if ((_ExtractToTargetType != null) && _SelectionRange.Contains(_ExtractToTargetType.Element.Range) && !_ExtractToTargetType.NeedCreateStaticMethod)
            {
                lResult.Add(_ExtractToTargetType.Element);
            }
            return lResult;
        }

        /// <summary>
        /// Returns the first out parameter, in list order, whose first use in the selection is an
        /// assignment, or null.
        /// </summary>
        private Param FindFirstAssignedOutParam(LanguageElementCollection outParams)
        {
            for (int i = 0; i < outParams.Count; i++)
            {
                Param lParam = outParams[i] as Param;
                if (lParam == null)
                    continue;
                LocalDeclaration lDeclaration = (LocalDeclaration)_Method.LocalDeclarations.FindFirst(lParam.Name);
                if (lDeclaration == null)
                    continue;
                if (!lDeclaration.FirstIsAssignment(_Selection))
                    continue;
                return lParam;
            }
            return null;
        }

        /// <summary>
        /// Same test as FindFirstAssignedOutParam, scanning from the end, so it returns the last
        /// qualifying out parameter.
        /// </summary>
        private Param FindLastAssignedOutParam(LanguageElementCollection outParams)
        {
            for (int i = outParams.Count - 1; i >= 0; i--)
            {
                Param lParam = outParams[i] as Param;
                if (lParam == null)
                    continue;
                LocalDeclaration lDeclaration = (LocalDeclaration)_Method.LocalDeclarations.FindFirst(lParam.Name);
                if (lDeclaration == null)
                    continue;
                if (!lDeclaration.FirstIsAssignment(_Selection))
                    continue;
                return lParam;
            }
            return null;
        }

        /// <summary>
        /// Picks the out parameter that becomes the return value, according to the options. With
        /// one out parameter, it is used if ReturnIfOneOutParam is set. With several, ReturnParam
        /// selects first, last, first-assigned or last-assigned; with out parameters a and b and
        /// LastOut, b is chosen. With no match the result is null.
        /// </summary>
        private Param ObtainBestOutParam(LanguageElementCollection outParams)
        {
            if (outParams == null)
                return null;
            Param lParam = null;
            bool lReturnSingle = Options.ReturnIfOneOutParam;
            if (outParams.Count == 1)
                if (lReturnSingle)
                    lParam = outParams[0] as Param;
            bool lReturnMultiple = Options.ReturnIfMoreThanOneOutParam;
            if (outParams.Count > 1)
                if (lReturnMultiple)
                {
                    if (Options.ReturnParam == ReturnParam.FirstOut)
                        lParam = outParams[0] as Param;
                    else
                        if (Options.ReturnParam == ReturnParam.LastOut)
                            lParam = outParams[outParams.Count - 1] as Param;
                    else
                        if (Options.ReturnParam == ReturnParam.FirstAssignOut)
                            lParam = FindFirstAssignedOutParam(outParams);
                    else
                            if (Options.ReturnParam == ReturnParam.LastAssignOut)
                                lParam = FindLastAssignedOutParam(outParams);
                }
            return lParam;
        }

        /// <summary>
        /// Adds editor commands to the method: a caret before the name, a block anchor after it,
        /// and links on the method and parameter names. It runs after the prototype and parameter
        /// names are recorded, since those need the plain names.
        /// </summary>
        private void AddTextCommands(Method method)
        {
            if (method == null)
                return;
            string lCaretString = TextCommands.Caret;
            string lAnchorString = TextCommands.BlockAnchor;
            method.Name = lCaretString + LinkName(method.Name) + lAnchorString;
            for (int i = 0; i < method.Parameters.Count; i++)
                method.Parameters[i].Name = LinkName(method.Parameters[i].Name);
        }

        /// <summary>
        /// Uses the node's name as a starting point, or an empty string when there is no node.
        /// </summary>
        private void SuggestMethodName(ExtractMethodInfo emInfo, LanguageElement node)
        {
            string lName = node == null ? string.Empty : node.Name;
            SuggestMethodName(emInfo, lName);
        }

        /// <summary>
        /// An override name from the options is used as given. Otherwise naming heuristics propose
        /// a name, which is made unique within the target's type and also within the target type
        /// when extracting to another type.
        /// </summary>
        private void SuggestMethodName(ExtractMethodInfo emInfo, string name)
        {
            string lMethodName = string.Empty;
            if (Options.OverrideExtractedMethodName)
                lMethodName = Options.ExtractedMethodName;
            else
            {
                lMethodName = name;
                lMethodName = NamingHeuristics.SuggestMethodName(_Target, _SelectionRange, lMethodName, Options.MaxNameLength);
                lMethodName = NameCollision.GetUniqueNameInsideScope(_Target.GetParentTypeDeclaration(), lMethodName);
                if (_ExtractToTargetType != null)
                    lMethodName = NameCollision.GetUniqueNameInsideScope(_ExtractToTargetType.TargetType, lMethodName);
            }
            emInfo.ExtractedMethod.Name = lMethodName;
        }

        /// <summary>
        /// Trims the body text, stores it on the info, and adds it to the method as a single
        /// snippet block.
        /// </summary>
        private void SetCodeBody(ExtractMethodInfo info, string text)
        {
            string code = text.Trim();
            info.ExtractedCodeBody = code;
            Method method = info.ExtractedMethod;
            SnippetCodeStatementBlock lBody = new SnippetCodeStatementBlock(code);
            method.AddNode(lBody);
        }

        /// <summary>
        /// Languages whose blocks are wrapped in braces.
        /// </summary>
        private bool LanguageSupportsBraces()
        {
            return SolriNex.Language.IsCSharp || SolriNex.Language.IsCPlusPlus || SolriNex.Language.IsVisualJSharp;
        }

        /// <summary>
        /// Basic is the only language treated as able to join statements on one line.
        /// </summary>
        private bool LanguageSupportsEndLineStatementTerminators()
        {
            return SolriNex.Language.IsBasic;
        }

        /// <summary>
        /// Inserts the flag assignment in front of a return so the caller can tell that the
        /// extracted code returned. Nothing happens for empty or null input or a missing flow
        /// break. Languages matched by neither check get no assignment.
        /// </summary>
        private void PlaceAssignBeforeReturn(string assign, FlowBreak flow)
        {
            if ((assign == string.Empty) || (assign == null) || (flow == null))
                return;
            LanguageElement lReturn = flow.Element;
            LanguageElement lParent = lReturn.Parent;
            if (LanguageSupportsEndLineStatementTerminators())
            {
                // Handles Visual Basic one-line if statements.
                string lReplace = SolriNex.StrUtil.RemoveLastLineTerminator(assign) + " : ";
                flow.Buffer.PasteText(lReplace, flow.Range.Start, false);
            }
            else
                if (LanguageSupportsBraces())
                {
                    // Handles C# one-line if statements
                    if (lParent is ParentToSingleStatement)
                    {
                        ParentToSingleStatement lIf = lParent as ParentToSingleStatement;

                        // A single-statement parent without a block is given braces around the
                        // assignment and the return, so both stay under its condition.
                        if (!lIf.HasBlock)
                        {
                            string lOpenBrace = "{\r\n";
                            string lCloseBrace = "\r\n}";
                            // If the selection starts at the return, its start is moved back by
                            // the 3 characters of "{\r\n" so the brace is included. If it ends
                            // there, its end is moved forward by 2 to cover "\r\n}".
                            if (_Selection.Range.Start == flow.Range.Start)
                                _Selection.Reference.StartPos -= lOpenBrace.Length;
                            flow.Buffer.PasteText(lOpenBrace + assign, flow.Range.Start, true);
                            if (_Selection.Range.End == flow.Range.End)
                                _Selection.Reference.EndPos += lCloseBrace.Length - 1;
                            flow.Buffer.PasteText(lCloseBrace, flow.Range.End, true);
                        }
                        else
                            flow.Buffer.PasteText(assign, flow.Range.Start, false);
                    }
                    else
                        flow.Buffer.PasteText(assign, flow.Range.Start, false);
                }
        }

        /// <summary>
        /// When the selection returns and a flag exists, sets the flag to false at the start of the
        /// extracted code and to true before each return. BuildReturnCondition then tests the flag
        /// on the calling side. In C#, "if (x) return;" becomes a braced block that sets the flag
        /// and then returns.
        /// </summary>
        private void ProcessReturnStatements(ExtractMethodInfo info)
        {
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            if (_Selection.HasReturnStatemens && Options.AllowReturns && (info.ReturnFlag != null))
            {
                PrimitiveExpression lValue = lBuilder.BuildPrimitiveFromObject(false);
                string lParamName = LinkName(info.ReturnFlag.Name);
                Assignment lParamAssignment = lBuilder.BuildAssignment(lParamName, lValue);
                string lResult = SolriNex.Language.GenerateElement(lParamAssignment);
                // StartPos is saved and restored around the paste so the selection's start offset
                // is unchanged by it.
                int lPos = _Selection.Reference.StartPos;
                _Selection.Buffer.PasteText(lResult, _Selection.Range.Start, true);
                _Selection.Reference.StartPos = lPos;

                lValue = lBuilder.BuildPrimitiveFromObject(true);
                lParamAssignment = lBuilder.BuildAssignment(lParamName, lValue);
                string lParamReturn = SolriNex.Language.GenerateElement(lParamAssignment);

                for (int i = 0; i < _Selection.ReturnStatements.Count; i++)
                {
                    FlowBreak lReturn = _Selection.ReturnStatements[i] as FlowBreak;
                    PlaceAssignBeforeReturn(lParamReturn, lReturn);
                }
            }
        }

        /// <summary>
        /// Sets the new method's visibility and modifiers from the member that encloses the
        /// selection. That member is the target itself, the property of an accessor, or the member
        /// enclosing an anonymous method. In extract-to-type mode the method is public, and it is
        /// static only if the target type requests it. Otherwise it is private and static exactly
        /// when the source member is.
        /// </summary>
        private void AdjustMethodAttributes(Method method, LanguageElement element)
        {
            AccessSpecifiedElement lTarget = null;
            if (element is AccessSpecifiedElement)
                lTarget = (AccessSpecifiedElement)element;
            else
                if (element is Accessor)
                lTarget = element.Parent as AccessSpecifiedElement;
            if (lTarget == null)
                if (element is IAnonymousMethodExpression)
                    lTarget = element.GetParentMethodOrPropertyOrEvent() as AccessSpecifiedElement;
            AccessSpecifiers lSpecifiers = new AccessSpecifiers();
            // These settings are applied before the null check below, so extract-to-type methods
            // get them even when no enclosing member is found.
            if (_ExtractToTargetType != null)
            {
                method.Visibility = MemberVisibility.Public;
                lSpecifiers.IsStatic = _ExtractToTargetType.NeedCreateStaticMethod;
                method.AccessSpecifiers = lSpecifiers;
            }
            if (lTarget == null)
                return;
            if (method == null)
                return;
            method.MethodType = MethodTypeEnum.Void;
            if (_ExtractToTargetType == null)
            {
                method.Visibility = MemberVisibility.Private;
                lSpecifiers.IsStatic = lTarget.IsStatic;
            }
            lSpecifiers.IsUnsafe = lTarget.IsUnsafe;
            lSpecifiers.IsConst = lTarget.IsConst;
            lSpecifiers.IsConstVolatile = lTarget.IsConstVolatile;
            // A selection inside an unsafe block makes the method unsafe even when the member is
            // not.
            bool lIsInsideUnsafe = SourceModelUtils.IsInsideUnsafe(_Selection.Target, _SelectionRange.Start);
            if (lIsInsideUnsafe)
                lSpecifiers.IsUnsafe = true;
            method.AccessSpecifiers = lSpecifiers;
            Method lMethod = lTarget as Method;
            if (lMethod != null)
                method.IsMemberFunctionConst = lMethod.IsMemberFunctionConst;
        }

        private Expression GetSelectedExpression()
        {
            return SourceUtils.GetSelectedExpression(_Target, _SelectionRange);
        }

        /// <summary>
        /// Removes a parameter and its invoke argument at the same index, keeping both lists
        /// aligned. A parameter that is not in the list is ignored.
        /// </summary>
        private void RemoveParameter(ExtractMethodInfo info, Param parameter)
        {
            if ((info == null) || (parameter == null))
                return;
            LanguageElementCollection lParameters = info.ExtractedMethod.Parameters;
            int lIndex = lParameters.IndexOf(parameter);
            if (lIndex < 0)
                return;
            lParameters.RemoveAt(lIndex);
            info.InvokeArguments.RemoveAt(lIndex);
        }

        /// <summary>
        /// Copies an explicit name qualifier from the target, for example an interface or class
        /// qualifier, so the new method is declared in the same scope.
        /// </summary>
        private void AddNameQualifierIfNedded(AccessSpecifiedElement target, Method method)
        {
            if ((target == null) || (target.NameQualifier == null))
                return;
            method.NameQualifier = target.NameQualifier.Clone() as Expression;
        }

        /// <summary>
        /// Turns out and ref parameters into reference types, except arrays. Only ProcessParameters
        /// calls this, and only for C++.
        /// </summary>
        private void ProcessParam(Param param)
        {
            if (param == null)
                return;
            if (param.IsOutParam || param.IsReferenceParam)
            {
                TypeReferenceExpression lTypeRef = param.MemberTypeReference;
                if ((lTypeRef != null) && (!lTypeRef.IsArrayType))
                    param.MemberTypeReference = SourceModelUtils.CreateReferenceType(lTypeRef);
            }
        }

        /// <summary>
        /// Applies C++ by-reference typing to every parameter and to the return flag. Other
        /// languages return unchanged.
        /// </summary>
        private void ProcessParameters(ExtractMethodInfo info)
        {
            LanguageElementCollection lCollection = info.ExtractedMethod.Parameters;
            if (lCollection == null || lCollection.Count == 0)
                return;
            if (!SolriNex.Language.IsCPlusPlus)
                return;
            int lCount = lCollection.Count;
            for (int j = 0; j < lCount; j++)
            {
                Param lParam = lCollection[j] as Param;
                if (lParam != null)
                    ProcessParam(lParam);
            }
            if (info.ReturnFlag != null)
                ProcessParam(info.ReturnFlag);
        }

        /// <summary>
        /// Matches parameters by name only.
        /// </summary>
        bool IsContainsParam(LanguageElementCollection parameters, Param parameter)
        {
            foreach (LanguageElement element in parameters)
                if (element.Name == parameter.Name)
                    return true;
            return false;
        }

        /// <summary>
        /// In extract-to-type mode, non-public fields read in the selection cannot be reached from
        /// the target type. Fields of the target type or its base types just lose their qualifier.
        /// Any other field becomes a ref parameter under its formatted name, which is added once
        /// and recorded in the preview.
        /// </summary>
        private void AddFieldsParams(MethodRange selection, LanguageElementCollection parameters)
        {
            TypeDeclaration lCurType = _ExtractToTargetType.TargetType;
            foreach (LocalReference lLocalReference in selection.FieldReferences)
            {
                if ((lLocalReference == null) || (lLocalReference.Declaration == null))
                    continue;
                BaseVariable lField = lLocalReference.Declaration.Element as BaseVariable;
                TypeDeclaration lParentType = lLocalReference.DeclarationParentType;
                if ((lField != null) && (lParentType != null) && (lField.Visibility != MemberVisibility.Public) && (lField.MemberTypeReference != null))
                {
                    TypeDeclaration lDeclaration = lField.MemberTypeReference.GetDeclaration() as TypeDeclaration;
                    // References to the target variable itself are skipped, because they become
                    // "this".
                    if ((lDeclaration == null) || (lDeclaration.FullName != _ExtractToTargetType.TargetTypeFullName) || (lField.Name != _ExtractToTargetType.Name))
                    {
                        Param lParam = new Param(lField.MemberType, lLocalReference.FormatedName);
                        lParam.Direction = ArgumentDirection.Ref;
                        TypeDeclaration lTargetParent = _Target.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
                        if (lTargetParent == null || !lTargetParent.DescendsFrom(lParentType) || lField.Visibility != MemberVisibility.Public)
                        {
                            if (lParentType.FullName == lCurType.FullName || lCurType.DescendsFrom(lParentType.FullName))
                                lLocalReference.QualifierName = string.Empty;
                            else
                            {
                                if ((lLocalReference.Declaration != null) && (lLocalReference.Declaration.Element != null))
                                    lParam.DefaultValue = lLocalReference.Declaration.Element.FullName;
                                if (!IsContainsParam(parameters, lParam))
                                {
                                    _ExtractionToTypePreview.AddFieldRange(lLocalReference.FormatedName, lLocalReference.OriginalRange);
                                    parameters.Add(lParam);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Qualified references declared in the target type, or in a type it derives from, or whose
        /// field type is the target type, just lose their qualifier. Otherwise an instance of the
        /// declaring type is needed, so an In parameter of that type is added under a unique
        /// formatted name, unless one with that name is already present.
        /// </summary>
        private void AddQualifiedReferenceParams(MethodRange selection, LanguageElementCollection parameters)
        {
            TypeDeclaration lCurType = _ExtractToTargetType.TargetType;
            foreach (LocalReference lLocalReference in selection.QualifiedReferences)
            {
                if ((lLocalReference == null) || (lLocalReference.Declaration == null))
                    continue;
                TypeDeclaration lParentType = lLocalReference.DeclarationParentType;
                if (lParentType != null)
                {
                    BaseVariable lField = lLocalReference.Declaration.AsBaseVariable;
                    TypeDeclaration lDeclaration = (lField != null) && (lField.MemberTypeReference != null) ? lField.MemberTypeReference.GetDeclaration() as TypeDeclaration : null;
                    if ((lParentType.FullName == _ExtractToTargetType.TargetTypeFullName) || ((lCurType != null) && (lCurType.DescendsFrom(lParentType.FullName)) || ((lDeclaration != null) && (lDeclaration.FullName == lCurType.FullName))))
                        lLocalReference.QualifierName = string.Empty;
                    else
                    {
                        string lParamName = FormatParamName(lParentType.Name);
                        lParamName = MakeUniqueName(lParamName);
                        Param lParam = new Param(lParentType.Name, lParamName);
                        lParam.Direction = ArgumentDirection.In;
                        if (!IsContainsParam(parameters, lParam))
                            parameters.Add(lParam);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the parameter that carries the target variable itself, matched by name and type,
        /// since the instance method reaches it as "this". It stops after the first removal,
        /// because foreach cannot continue over a changed collection.
        /// </summary>
        private void RemoveUnneededParam(LanguageElementCollection parameters)
        {
            foreach (Param lParam in parameters)
            {
                if (lParam == null)
                    continue;
                string lMemberType = lParam.MemberType;
                if (lParam.MemberTypeReference != null)
                    lMemberType = lParam.MemberTypeReference.FullSignature;
                if (!string.IsNullOrEmpty(lMemberType))
                    if ((lParam.Name == _ExtractToTargetType.Name) && (lMemberType == _ExtractToTargetType.TargetTypeName))
                    {
                        parameters.Remove(lParam);
                        return;
                    }
            }
        }

        /// <summary>
        /// For anonymous methods and lambdas, returns the enclosing method, property or event;
        /// returns null for any other target.
        /// </summary>
        private LanguageElement GetAnonymousMethodScope(LanguageElement target)
        {
            if (target == null)
                return null;
            if ((target is IAnonymousMethodExpression) || (target is ILambdaExpression))
                return target.GetParentMethodOrPropertyOrEvent();
            return null;
        }

        /// <summary>
        /// Appends parameters of the enclosing scope whose names are not already present, so
        /// captured variables are passed in.
        /// </summary>
        private void AddParameters(LanguageElementCollection parameters, LanguageElementCollection scopeParameters)
        {
            if ((parameters == null) || (scopeParameters == null))
                return;
            foreach (LanguageElement element in scopeParameters)
            {
                Param lFindElement = SourceModelUtils.FindElement(parameters, element.Name) as Param;
                if (lFindElement == null)
                    parameters.Add(element);
            }
        }

        /// <summary>
        /// Creates the void method and computes its parameters from the declarations and references
        /// of the whole target. Anonymous-method targets add variables captured from the enclosing
        /// member. Extract-to-type mode then adds field and qualifier parameters, drops the
        /// target-variable parameter, and rewrites its uses to "this".
        /// </summary>
        private Method BuildExtractedMethod(LanguageElement target, SourceRange range)
        {
            if (target == null)
                return null;
            string lMethodName = target.Name;
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            if (lBuilder == null)
                return null;
            Method lMethod = lBuilder.BuildMethod("void", lMethodName);
            AdjustMethodAttributes(lMethod, target);
            LanguageElementCollection lDeclarations = _Method.GetVariableDeclarations();
            Hashtable lReferences = _Method.GetReferencesHash();
            // For an instance method on the target type, the variable holding that type must not
            // become a parameter. Its declaration and one reference inside its range are removed
            // from the candidate data. If that was its only reference, its local declaration is
            // also dropped from _Method.
            if ((_ExtractToTargetType != null) && !_ExtractToTargetType.NeedCreateStaticMethod)
            {
                lDeclarations.Remove(_ExtractToTargetType.Element);
                IDictionaryEnumerator ide = lReferences.GetEnumerator();
                while (ide.MoveNext())
                {
                    LanguageElementCollection lElements = ide.Value as LanguageElementCollection;
                    if (lElements != null)
                    {
                        foreach (LanguageElement lElement in lElements)
                            if (_ExtractToTargetType.Element.Range.Contains(lElement.Range))
                            {
                                if (lElements.Count == 1)
                                    foreach (LocalDeclaration localDeclaration in _Method.LocalDeclarations)
                                        if (localDeclaration.Element.Name == lElement.Name)
                                        {
                                            _Method.LocalDeclarations.Remove(localDeclaration);
                                            break;
                                        }
                                // After a removal the inner foreach is left at once, because the
                                // collection has changed.
                                lElements.Remove(lElement);
                                break;
                            }
                    }
                }
            }
            // Parameters are computed from the target and the selection; their order also fixes
            // the order of the invoke arguments.
            LanguageElementCollection lParameters = ParametersHelper.CalculateRequiredParameters(target, range, lDeclarations, lReferences);
            if (_ScopeRange != null)
            {
                LanguageElement lScope = GetAnonymousMethodScope(target);
                LanguageElementCollection lScopeDeclarations = _ScopeRange.GetVariableDeclarations();
                Hashtable lScopeReferences = _ScopeRange.GetReferencesHash();
                LanguageElementCollection lScopeParameters = ParametersHelper.CalculateRequiredParameters(lScope, range, lScopeDeclarations, lScopeReferences);
                AddParameters(lParameters, lScopeParameters);
            }
            if (_ExtractToTargetType != null)
            {
                AddFieldsParams(_Selection, lParameters);
                AddQualifiedReferenceParams(_Selection, lParameters);
                if (!_ExtractToTargetType.NeedCreateStaticMethod)
                {
                    RemoveUnneededParam(lParameters);
                    ChangeReferencesToThis(_ExtractToTargetType.Name, lParameters);
                }
            }
            lMethod.Parameters.AddRange(lParameters);
            // Parameters whose type cannot be found get the language's object type, so the
            // generated signature is complete.
            SetParameterTypesIfEmpty(lMethod.Parameters);
            return lMethod;
        }
        /// <summary>
        /// A parameter counts as untyped when its type text is empty and its type reference is
        /// missing, or has no name and no qualifier. Such a parameter gets the object type name, in
        /// both its reference and its type text.
        /// </summary>
        private void SetParameterTypesIfEmpty(LanguageElementCollection parameters)
        {
            if (parameters == null)
                return;
            foreach (Param lParam in parameters)
            {
                if (SolriNex.StrUtil.IsNullOrEmpty(lParam.MemberType))
                    if (((lParam.MemberTypeReference == null) || ((string.IsNullOrEmpty(lParam.MemberTypeReference.Name) && (lParam.MemberTypeReference.Qualifier == null)))))
                    {
                        TypeReferenceExpression lTypeRef = SolriNex.Language.GetObjectTypeReferenceExpression();
                        string lFullName = SourceUtils.GetMemberType(lTypeRef);
                        if (lParam.MemberTypeReference != null)
                            lParam.MemberTypeReference.Name = lFullName;
                        lParam.MemberType = lFullName;
                    }
            }
        }

        private ExpressionCollection BuildInvokeArguments(LanguageElementCollection parameters)
        {
            return BuildInvokeArguments(parameters, null);
        }

        /// <summary>
        /// Builds one argument per Param, in parameter order and with the same direction, so index
        /// i of the arguments matches index i of the parameters. With a target, a parameter typed
        /// as the target's own type, or a type it derives from, is passed as "this".
        /// </summary>
        private ExpressionCollection BuildInvokeArguments(LanguageElementCollection parameters, LanguageElement target)
        {
            ExpressionCollection lArguments = new ExpressionCollection();
            if (parameters == null)
                return lArguments;
            TypeDeclaration lTargetExtractedType = null;
            if (target != null)
                lTargetExtractedType = target.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            for (int i = 0; i < parameters.Count; i++)
            {
                Param lParameter = parameters[i] as Param;
                if (lParameter == null)
                    continue;
                string lParameterName = lParameter.Name;
                if (lTargetExtractedType != null)
                    if ((lParameter.MemberType == lTargetExtractedType.Name) || (lTargetExtractedType.DescendsFrom(lParameter.MemberType)))
                        lParameterName = SolriNex.Language.GenerateElement(new ThisReferenceExpression());

                // In extract-to-type mode, a field parameter is named by its formatted name, but
                // the caller passes the field itself, so the original field name is used.
                if ((_Selection.FieldReferences != null) && (_ExtractToTargetType != null))
                    foreach (LocalReference localReference in _Selection.FieldReferences)
                        if (localReference.FormatedName == lParameterName)
                        {
                            lParameterName = localReference.Name;
                            break;
                        }
                lParameterName = SolriNex.StrUtil.AddNameTagsToText(lParameterName);
                Expression lParameterExpression = new ElementReferenceExpression(lParameterName);
                lParameterExpression = new ArgumentDirectionExpression(lParameter.Direction, lParameterExpression);
                lArguments.Add(lParameterExpression);
            }
            return lArguments;
        }
        /// <summary>
        /// Returns the Params with the given direction, in order; null input gives the shared empty
        /// collection.
        /// </summary>
        private LanguageElementCollection GetParameters(LanguageElementCollection parameters, ArgumentDirection direction)
        {
            if (parameters == null)
                return LanguageElementCollection.Empty;
            LanguageElementCollection lParameters = new LanguageElementCollection();
            for (int i = 0; i < parameters.Count; i++)
            {
                Param lParameter = parameters[i] as Param;
                if (lParameter == null)
                    continue;
                if (lParameter.Direction == direction)
                    lParameters.Add(lParameter);
            }
            return lParameters;
        }

        /// <summary>
        /// Decides how the call stores the returned value. A variable that is not found, or is
        /// declared after the selection, needs a new declaration. If it is declared in the
        /// selection's parent block or in a block that encloses it, it is in scope and is assigned.
        /// Otherwise a new declaration is made.
        /// </summary>
        private bool ShouldAddNewVariableForReturnParameter(LocalDeclaration localDeclaration)
        {
            if ((localDeclaration == null) || (localDeclaration.Element == null))
                return true;

            if (localDeclaration.IsAfter(_Selection))
                return true;

            // Local variable initialization error only when
            // extracted method has one return flag.
            LanguageElement lSelectionParent = GetSelectionParent(_Target, _SelectionRange);
            // Without a parent statement, the existing variable is assigned.
            if (lSelectionParent == null)
                return false;

            LanguageElement declarationElement = localDeclaration.Element;
            LanguageElement declarationParent = declarationElement.Parent;
            if ((declarationParent == lSelectionParent) || lSelectionParent.IsParentedBy(declarationParent))
                return false;

            return true;
        }

        /// <summary>
        /// True for type-character references, which are passed to the builder as they are instead
        /// of being converted to type text.
        /// </summary>
        private bool UseTypeRefAsType(TypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return false;

            return (typeRef.ElementType == LanguageElementType.TypeCharacter) || (typeRef.IsTypeCharacter);
        }
        /// <summary>
        /// Chooses the out parameter that becomes the return value. When no declaration of it lies
        /// inside the selection, a declaration is pasted at the selection start, so the extracted
        /// code has a local it can return.
        /// </summary>
        private Param BuildReturnParameter(LanguageElementCollection parameters)
        {
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            Param lParam = null;
            LanguageElementCollection lOutParams = GetParameters(parameters, ArgumentDirection.Out);
            lParam = ObtainBestOutParam(lOutParams);
            if (lParam == null)
                return null;

            if (lParam.Direction != ArgumentDirection.Out)
                return lParam;

            LocalDeclaration lVariable = (LocalDeclaration)_Selection.LocalDeclarations.FindFirst(lParam.Name);
            if ((lVariable == null) || (lVariable.Element == null))
            {
                string lVariableName = lParam.Name;
                Variable lNewParam = null;
                TypeReferenceExpression lTypeRef = lParam.MemberTypeReference;
                if (lTypeRef != null)
                {
                    if (UseTypeRefAsType(lTypeRef))
                        lNewParam = lBuilder.BuildVariable(lTypeRef, lVariableName);
                    else
                        lNewParam = lBuilder.BuildVariable(SourceUtils.GetMemberType(lTypeRef), lVariableName);
                    string lNewParamString = SolriNex.Language.GenerateElement(lNewParam);
                    _Selection.Buffer.PasteText(lNewParamString, _Selection.Start, false);
                }
            }
            return lParam;
        }

        /// <summary>
        /// Adds an out Boolean flag only when the selection has returns, returns are allowed, code
        /// follows the selection, and the selection is not just a return. The parameter and its
        /// invoke argument are appended together to keep the lists aligned. The flag's local
        /// variable is declared first on the calling side.
        /// </summary>
        private void BuildReturnFlag(ExtractMethodInfo info)
        {
            if (!_TargetHasCodeAfterSelection)
                return;
            if (_SelectionContainsOnlyReturn)
                return;
            if (_Selection.HasReturnStatemens && Options.AllowReturns)
            {
                // The parameter and the caller's variable are formatted separately from the same
                // option name. The local name is made unique in the target.
                string lParamName = FormatParamName(Options.ReturnFlagName);
                string lVariableName = FormatLocalName(Options.ReturnFlagName);
                string lType = "System.Boolean";
                lVariableName = MakeUniqueName(lVariableName);
                ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
                Param lParam = lBuilder.BuildParameter(lType, lParamName, ArgumentDirection.Out);
                string lSimpleName = SolriNex.Language.GetSimpleTypeName(lType);
                TypeReferenceExpression lTypeRef = new TypeReferenceExpression(lSimpleName, SourceRange.Empty);
                lParam.MemberTypeReference = lTypeRef;
                Expression lParameterExpression = (Expression)new ElementReferenceExpression(lVariableName);
                lParameterExpression = new ArgumentDirectionExpression(lParam.Direction, lParameterExpression);

                info.ReturnFlag = lParam;
                info.ExtractedMethod.Parameters.Add(lParam);
                info.InvokeArguments.Add(lParameterExpression);

                // ok, lets build return flag variable
                Variable lVariable = lBuilder.BuildVariable(lType, lVariableName);
                info.ReturnFlagVariable = lVariable;
                info.CallingSide.Add(lVariable);
                info.CallingSideBuilder.Append(SolriNex.Language.GenerateElement(lVariable));
            }
        }

        /// <summary>
        /// Builds the statements that replace the selection. Any qualifier needed in
        /// extract-to-type mode is added, and the call or its qualifier is linked.
        /// </summary>
        private void BuildInvoke(ExtractMethodInfo info)
        {
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            LanguageElement lInvoke = null;
            MethodCallExpression lInvokeExpression = ExpressionHelper.GenerateInvokeExpression(info.ExtractedMethod, info.InvokeArguments);
            if ((lInvokeExpression != null) && (_ExtractToTargetType != null))
            {
                if (_ExtractToTargetType.NeedCreateStaticMethod)
                    SetQualifierForType(lInvokeExpression, _ExtractToTargetType.TargetTypeName);
                else
                    SetQualifierForType(lInvokeExpression, _ExtractToTargetType.Name);
            }
            if ((lInvokeExpression != null) && (lInvokeExpression.Qualifier != null))
                lInvokeExpression.Qualifier.Name = LinkName(lInvokeExpression.Qualifier.Name);
            else
                lInvokeExpression.Name = LinkName(lInvokeExpression.Name);
            LanguageElement lReturnStatement = null;
            // The selection contains returns, and the target returns a value. If code follows the
            // selection, the result is stored in a variable and returned when there is no flag. If
            // nothing follows, the call is returned directly. A void target or a flag gives a
            // plain call.
            if (_Selection.HasReturnStatemens)
            {
                TypeReferenceExpression lTyperef = GetTargetType();
                string lType = SourceUtils.GetMemberType(lTyperef);
                if ((lType != null) && (lType != string.Empty) && (lType.ToLower() != "void"))
                {
                    lType = SolriNex.Language.GetSimpleTypeName(lType);

                    // The result name comes from the type name. When formatting leaves it
                    // unchanged, for example "int", it becomes "intResult", which is then made
                    // unique.
                    string lResult = FormatLocalName(lType);
                    if (lResult == lType)
                        lResult = string.Format("{0}{1}", lResult, "Result");
                    lResult = MakeUniqueName(lResult);
                    if (_TargetHasCodeAfterSelection && (!_SelectionContainsOnlyReturn))
                    {
                        Variable lReturnVariable = null;
                        // The variable prepared by AddReturnStatement is reused when present;
                        // otherwise a new one of the target type is created.
                        if (info.ReturnedValue == null)
                        {
                            lReturnVariable = lBuilder.BuildVariable(string.Empty, lResult);
                            lReturnVariable.MemberTypeReference = lTyperef;
                            info.ReturnedValue = lReturnVariable;
                        }
                        else
                            lReturnVariable = info.ReturnedValue;
                        TypeReferenceExpression lTypeRef = lReturnVariable.MemberTypeReference;
                        if (lTypeRef == null)
                            lTypeRef = new TypeReferenceExpression(lReturnVariable.MemberType);
                        InitializedVariable lInitializeVariable = lBuilder.BuildInitializedVariable(lTypeRef, lReturnVariable.Name, lInvokeExpression);
                        lInvoke = lInitializeVariable;
                        if (info.ReturnFlag == null)
                            lReturnStatement = lBuilder.BuildReturn(lResult);
                    }
                    else
                        if (info.ReturnFlag == null)
                        lReturnStatement = lBuilder.BuildReturn(lInvokeExpression);
                    else
                        lInvoke = MethodCall.FromMethodCallExpression(lInvokeExpression);
                }
                else
                    lInvoke = MethodCall.FromMethodCallExpression(lInvokeExpression);
            }
            else
                lInvoke = GetInvokeStatement(info, lInvokeExpression);

            // Every calling-side element is kept both as a node and as generated text.
            if (lInvoke != null)
            {
                info.CallingSide.Add(lInvoke);
                info.CallingSideBuilder.Append(SolriNex.Language.GenerateElement(lInvoke));
            }
            if (lReturnStatement != null)
            {
                info.CallingSide.Add(lReturnStatement);
                info.CallingSideBuilder.Append(SolriNex.Language.GenerateElement(lReturnStatement));
            }
        }

        /// <summary>
        /// After the call, adds "if (flag) return" to the calling side, returning the stored value
        /// when there is one. The flag's local name is used, or a unique form of the parameter name
        /// when no local exists.
        /// </summary>
        private void BuildReturnCondition(ExtractMethodInfo info)
        {
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            if (info.ReturnFlag != null)
            {
                string lReturnFlagVariableName = string.Empty;
                if (info.ReturnFlagVariable != null)
                    lReturnFlagVariableName = info.ReturnFlagVariable.Name;
                else
                    lReturnFlagVariableName = MakeUniqueName(info.ReturnFlag.Name);
                ElementReferenceExpression lCondition = new ElementReferenceExpression(lReturnFlagVariableName);
                ElementList lIfNodes = new ElementList();
                If lIfReturn = lBuilder.BuildIf(lCondition);
                if (info.ReturnedValue != null)
                    lBuilder.AddReturn(lIfReturn, info.ReturnedValue.Name);
                else
                    lBuilder.AddReturn(lIfReturn);
                info.CallingSide.Add(lIfReturn);
                info.CallingSideBuilder.Append(SolriNex.Language.GenerateElement(lIfReturn));
            }
        }

        /// <summary>
        /// Assignment, Anywhere and AssignmentAndReference mean the out parameter is already
        /// assigned. None, Reference and any other result need a default assignment.
        /// </summary>
        private bool NeedsToBeAssignment(AssignmentAnalysisResult result)
        {
            switch (result)
            {
                case AssignmentAnalysisResult.Assignment:
                case AssignmentAnalysisResult.Anywhere:
                case AssignmentAnalysisResult.AssignmentAndReference:
                    return false;
                case AssignmentAnalysisResult.None:
                case AssignmentAnalysisResult.Reference:
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Out parameters must be assigned before the method returns. Each one the selection does
        /// not assign gets its generated default value at the top of the method, in parameter order
        /// through lIndex. The return flag is skipped because ProcessReturnStatements assigns it,
        /// and Basic is skipped entirely.
        /// </summary>
        private void BuildDefaultValuesForOutParams(ExtractMethodInfo info)
        {
            if (SolriNex.Language.Active == "Basic")
                return;
            LanguageElementCollection lParams = info.ExtractedMethod.Parameters;
            int lIndex = 0;
            for (int i = 0; i < lParams.Count; i++)
            {
                Param lParam = lParams[i] as Param;
                if (lParam == null)
                    continue;
                if (lParam.Direction != ArgumentDirection.Out)
                    continue;
                if (lParam == info.ReturnFlag)
                    continue;
                LanguageElement[] lNodes = SourceModelUtils.GetNodesAffectedByRange(_Target, _SelectionRange);
                LanguageElement[] lArray = SourceModelUtils.GetRootNodesInsideRange(lNodes, _SelectionRange);
                ArrayList lList = new ArrayList(lArray);
                AssignmentAnalysisResult lAssignResult = AssignmentAnalysis.Detect(lList, lParam.Name);
                if (NeedsToBeAssignment(lAssignResult))
                {
                    string lDefaultValue = GenerateDefaultValueForType(lParam.MemberTypeReference);
                    SnippetExpression lValue = new SnippetExpression(lDefaultValue);
                    ElementReferenceExpression lParamReference = new ElementReferenceExpression(LinkName(lParam.Name));
                    Assignment lParamAssignment = new Assignment();
                    lParamAssignment.LeftSide = lParamReference;
                    lParamAssignment.Expression = lValue;
                    info.ExtractedMethod.InsertNode(lIndex++, lParamAssignment);
                }
            }
        }

        /// <summary>
        /// In Basic, when the selection is one statement that has its line to itself inside a
        /// single-line If, "End If" is appended to the calling-side nodes. It is not added to the
        /// builder text.
        /// </summary>
        private void BuildInvokeEndTag(ExtractMethodInfo info)
        {
            LanguageElement[] lNodes = SourceModelUtils.GetNodesAffectedByRange(_Target, _SelectionRange);
            LanguageElement[] lArray = SourceModelUtils.GetRootNodesInsideRange(lNodes, _SelectionRange);
            if ((lArray.Length == 1) && (SolriNex.Language.Active == "Basic"))
            {
                LanguageElement lRootNode = lArray[0];
                LanguageElement lPreNode = lRootNode.PreviousCodeSibling;
                if (lPreNode != null)
                    if (lPreNode.StartLine == lRootNode.StartLine)
                        return;
                LanguageElement lNextNode = lRootNode.NextCodeSibling;
                if (lNextNode != null)
                    if (lNextNode.StartLine == lRootNode.StartLine)
                        return;
                If lIf = lRootNode.Parent as If;
                if (lIf == null)
                    return;
                if (!lIf.IsOneLine)
                    return;
                SnippetCodeElement lEndIfSnippet = new SnippetCodeElement(STR_EndIf);
                info.CallingSide.Add(lEndIfSnippet);
            }
        }

        /// <summary>
        /// Records the final parameter names, before AddTextCommands links them.
        /// </summary>
        private void BuildParameterNames(ExtractMethodInfo info)
        {
            if (info == null)
                return;
            LanguageElementCollection lParams = info.ExtractedMethod.Parameters;
            for (int i = 0; i < lParams.Count; i++)
            {
                Param lParam = lParams[i] as Param;
                if (lParam == null)
                    continue;
                info.Parameters.Add(lParam.Name);
            }
        }

        private void BuildMethodPrototype(ExtractMethodInfo info)
        {
            info.ExtractedMethodPrototype = SourceUtils.BuildPrototype(info.ExtractedMethod);
        }

        /// <summary>
        /// A C++ method returning a native array is given a pointer to the element type instead,
        /// because C++ cannot return arrays by value. The return parameter's type is changed to
        /// match.
        /// </summary>
        private void CorrectArrayType(ExtractMethodInfo info)
        {
            if (info == null)
                return;
            if (!SolriNex.Language.IsCPlusPlus)
                return;
            Method lMethod = info.ExtractedMethod;
            if (lMethod == null)
                return;
            TypeReferenceExpression lTypeRef = lMethod.MemberTypeReference;
            if (lTypeRef == null)
                return;
            if (!lTypeRef.IsArrayType)
                return;
            if (lTypeRef.GCType != GCReferenceType.CPlusPlus)
                return;
            TypeReferenceExpression lBaseType = lTypeRef.BaseType;
            TypeReferenceExpression lRefType = new TypeReferenceExpression(lBaseType, TypeReferenceType.Pointer);
            lMethod.MemberTypeReference = lRefType;
            if (info.ReturnParameter != null)
                info.ReturnParameter.MemberTypeReference = lRefType;
        }

        /// <summary>
        /// Returns the block that holds the statement at the selection start, or null when there is
        /// no node or statement there.
        /// </summary>
        private LanguageElement GetSelectionParent(LanguageElement scope, SourceRange range)
        {
            if (scope == null)
                return null;
            LanguageElement lElement = scope.GetNodeAt(range.Start);
            if (lElement == null)
                return null;
            LanguageElement lStatement = lElement.GetParentStatementOrVariable();
            if (lStatement == null)
                return null;
            return lStatement.Parent;
        }

        /// <summary>
        /// Looks for a flow-break statement in the case section that starts at or after the
        /// selection start and lies outside the selection. Statements before the selection or
        /// inside it are ignored.
        /// </summary>
        private bool HasCaseStatementFlowBreak(Case caseStmt, SourceRange range)
        {
            if (caseStmt == null)
                return false;
            NodeList lNodeList = caseStmt.Nodes;
            if (lNodeList == null)
                return false;
            int lCount = lNodeList.Count;
            for (int i = 0; i < lCount; i++)
            {
                Statement lStmt = lNodeList[i] as Statement;
                if (lStmt == null)
                    continue;
                if (lStmt.StartsBefore(range.Start))
                    continue;
                if (range.Contains(lStmt.Range))
                    continue;
                if (lStmt is DevExpress.SolriNex.StructuralParser.FlowBreak)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// When the selection sits in a case section and nothing after it breaks out of the case, a
        /// break is appended to the calling side. This keeps the case section ending in a jump once
        /// the selected code moves out. It is not added when the calling side already begins with a
        /// flow break.
        /// </summary>
        private void AddCallingSideBreakIfNeeded(ExtractMethodInfo info)
        {
            if (info == null)
                return;
            LanguageElement lSelectionParent = GetSelectionParent(_Target, _SelectionRange);
            if (lSelectionParent == null)
                return;
            Case lCaseStmt = lSelectionParent as Case;
            if (lCaseStmt == null)
                return;
            bool lStatementHasFlowBreak = HasCaseStatementFlowBreak(lCaseStmt, _SelectionRange);
            if (lStatementHasFlowBreak)
                return;
            LanguageElementCollection lCallingSide = info.CallingSide;
            if (lCallingSide != null)
                if (lCallingSide.Count > 0)
                    if (lCallingSide[0] is DevExpress.SolriNex.StructuralParser.FlowBreak)
                        return;
            Break lBreak = new Break();
            info.CallingSide.Add(lBreak);
            info.CallingSideBuilder.Append(SolriNex.Language.GenerateElement(lBreak));
        }

        /// <summary>
        /// For calling sides with two or more statements directly under a parenting statement such
        /// as a loop, the language's block start and end tags are stored, so the statements can be
        /// wrapped in a block.
        /// </summary>
        private void AddCallingSideBlockIfNeeded(ExtractMethodInfo info)
        {
            if (info == null)
                return;
            LanguageElementCollection lCallingSide = info.CallingSide;
            if (lCallingSide.Count <= 1)
                return;
            LanguageElement lElement = _Target.GetNodeAt(_SelectionRange.Start);
            if (lElement == null)
                return;
            ParentingStatement lLoop = lElement.Parent as ParentingStatement;
            if (lLoop == null)
                return;
            BlockInformationArgs lBlock = SolriNex.Language.GetBlockNecessityInformation(lLoop);
            if (lBlock == null)
                return;
            if (!SolriNex.StrUtil.IsNullOrEmpty(lBlock.BlockStartTag))
                info.BlockStartTag = lBlock.BlockStartTag;
            if (!SolriNex.StrUtil.IsNullOrEmpty(lBlock.BlockEndTag))
                info.BlockEndTag = lBlock.BlockEndTag;
        }

        /// <summary>
        /// For an expression selection, the body is a single return of the expression text with
        /// parameters linked, and the return type is the expression's type. The builder gets the
        /// call text before its qualifier is linked; InvokeExpression gets the text after.
        /// </summary>
        private ExtractMethodInfo BuildExtractMethodInfoForExpression(Expression expression)
        {
            ExtractMethodInfo lInfo = new ExtractMethodInfo();
            lInfo.IsExpressionExtract = true;
            lInfo.Expression = expression;
            lInfo.Options = Options;
            lInfo.ExtractedMethod = BuildExtractedMethod(_Target, _SelectionRange);
            lInfo.InvokeArguments = BuildInvokeArguments(lInfo.ExtractedMethod.Parameters);
            Method lMethod = lInfo.ExtractedMethod;
            Param lReturnParameter = lInfo.ReturnParameter;
            CorrectOutParameterDeclarations(lInfo);
            AddDeclarationsForUninitializedVariables(lInfo);
            SmartTextBuffer lBuffer = SetupParameterLinks(lMethod.Parameters);

            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();
            Statement lReturnStatement = lBuilder.BuildReturn(lBuffer.Text);
            lMethod.AddNode(lReturnStatement);
            TypeReferenceExpression lTypeRef = SourceUtils.GetExpressionTypeReference(expression);
            lMethod.MemberTypeReference = lTypeRef;
            lMethod.MethodType = MethodTypeEnum.Function;
            SuggestMethodName(lInfo, lReturnParameter);
            CorrectArrayType(lInfo);
            ExpressionHelper.AddGenericModifierIfNeeded(_Target as AccessSpecifiedElement, lMethod, _SelectionRange);
            AddNameQualifierIfNedded(_Target as AccessSpecifiedElement, lMethod);
            MethodCallExpression lInvokeExpression = ExpressionHelper.GenerateInvokeExpression(lInfo.ExtractedMethod, lInfo.InvokeArguments);

            if ((lInvokeExpression != null) && (_ExtractToTargetType != null))
            {
                if (_ExtractToTargetType.NeedCreateStaticMethod)
                    SetQualifierForType(lInvokeExpression, _ExtractToTargetType.TargetTypeName);
                else
                    SetQualifierForType(lInvokeExpression, _ExtractToTargetType.Name);
            }
            lInfo.CallingSideBuilder.Append(SolriNex.Language.GenerateElement(lInvokeExpression));
            if ((lInvokeExpression != null) && (lInvokeExpression.Qualifier != null))
                lInvokeExpression.Qualifier.Name = LinkName(lInvokeExpression.Qualifier.Name);
            lInfo.InvokeExpression = SolriNex.Language.GenerateElement(lInvokeExpression);
            BuildDefaultValuesForOutParams(lInfo);
            BuildParameterNames(lInfo);
            ProcessParameters(lInfo);
            BuildMethodPrototype(lInfo);
            SetStaticIdNeed(lInfo);
            AddTextCommands(lInfo.ExtractedMethod);
            return lInfo;
        }

        /// <summary>
        /// C++ uses a pointer member reference on the type or variable name; other languages use a
        /// method reference expression.
        /// </summary>
        private void SetQualifierForType(MethodCallExpression lInvokeExpression, string type)
        {
            if (SolriNex.Language.IsCPlusPlus)
                lInvokeExpression.Qualifier = new PointerMethodReference(new ElementReferenceExpression(type), lInvokeExpression.Name, SourceRange.Empty);
            else
                lInvokeExpression.Qualifier = new MethodReferenceExpression(new ElementReferenceExpression(type), lInvokeExpression.Name, SourceRange.Empty);
        }

        /// <summary>
        /// Same steps as the expression path. The returned text is quoted by the literal and the
        /// return type comes from the literal's expression type. The call text is embedded as XML
        /// both for the builder and for InvokeExpression.
        /// </summary>
        private ExtractMethodInfo BuildExtractMethodInfoForXmlLiteral(XmlLiteralExtraction literal)
        {
            ExtractMethodInfo lInfo = new ExtractMethodInfo();
            lInfo.Options = Options;
            Method lMethod = BuildExtractedMethod(_Target, _SelectionRange);
            lInfo.ExtractedMethod = lMethod;
            lInfo.InvokeArguments = BuildInvokeArguments(lMethod.Parameters);
            Param lReturnParameter = lInfo.ReturnParameter;
            CorrectOutParameterDeclarations(lInfo);
            AddDeclarationsForUninitializedVariables(lInfo);
            SmartTextBuffer lBuffer = SetupParameterLinks(lMethod.Parameters);
            ElementBuilder lBuilder = SolriNex.Language.GetActiveElementBuilder();

            string lResultString = lBuffer.Text;
            lResultString = literal.QuoteValue(lResultString);
            Statement lReturnStatement = lBuilder.BuildReturn(lResultString);
            lMethod.AddNode(lReturnStatement);
            string lType = SourceUtils.GetExpressionTypeName(literal);
            lMethod.MemberType = lType;
            lMethod.MemberTypeReference = new TypeReferenceExpression(lType);
            lMethod.MethodType = MethodTypeEnum.Function;
            SuggestMethodName(lInfo, literal);
            ExpressionHelper.AddGenericModifierIfNeeded(_Target as AccessSpecifiedElement, lMethod, _SelectionRange);
            AddNameQualifierIfNedded(_Target as AccessSpecifiedElement, lMethod);
            MethodCallExpression lInvokeExpression = ExpressionHelper.GenerateInvokeExpression(lMethod, lInfo.InvokeArguments);
            string lInvokeMessage = SolriNex.Language.GenerateElement(lInvokeExpression);
            lInvokeMessage = DevExpress.Refactor.Core.ExtractionUtils.AddXmlEmbedding(lInvokeMessage);
            lInfo.CallingSideBuilder.Append(lInvokeMessage);
            if ((lInvokeExpression != null) && (lInvokeExpression.Qualifier != null))
                lInvokeExpression.Qualifier.Name = LinkName(lInvokeExpression.Qualifier.Name);
            lInvokeMessage = SolriNex.Language.GenerateElement(lInvokeExpression);
            lInvokeMessage =  DevExpress.Refactor.Core.ExtractionUtils.AddXmlEmbedding(lInvokeMessage);
            lInfo.InvokeExpression = lInvokeMessage;
            BuildDefaultValuesForOutParams(lInfo);
            BuildParameterNames(lInfo);
            ProcessParameters(lInfo);
            BuildMethodPrototype(lInfo);
            SetStaticIdNeed(lInfo);
            AddTextCommands(lMethod);
            return lInfo;
        }

        /// <summary>
        /// Pipeline for a statement range, and the order matters. Parameters and invoke arguments
        /// are built together, then the return parameter is taken out of both. Buffer edits
        /// (declarations, flag assignments) are completed before SetupParameterLinks snapshots the
        /// body. Names and prototype are recorded before AddTextCommands adds markup.
        /// </summary>
        private ExtractMethodInfo BuildExtracMethodInfoForRange()
        {
            ExtractMethodInfo lInfo = new ExtractMethodInfo();
            lInfo.Options = Options;
            lInfo.ExtractedMethod = BuildExtractedMethod(_Target, _SelectionRange);
            lInfo.InvokeArguments = BuildInvokeArguments(lInfo.ExtractedMethod.Parameters, _Target);
            Param lReturnParameter = null;
            //We should avoid out-params if extracted method has return statement
            if ((Options.AllowFunctions && !_Selection.HasReturnStatemens)
              || (_ExtractToTargetType != null))
            {
                lReturnParameter = BuildReturnParameter(lInfo.ExtractedMethod.Parameters);
                if (lReturnParameter != null)
                {
                    lInfo.ReturnParameter = lReturnParameter;
                    RemoveParameter(lInfo, lReturnParameter);
                }
            }
            BuildReturnFlag(lInfo);
            LanguageElementCollection lCoorectElements = CorrectElements(lInfo.ReturnParameter);
            lInfo.CallingSide.AddRange(lCoorectElements);
            for (int i = 0; i < lCoorectElements.Count; i++)
                lInfo.CallingSideBuilder.Append(SolriNex.Language.GenerateElement(lCoorectElements[i]));

            Method lMethod = lInfo.ExtractedMethod;
            Param lParameter = lInfo.ReturnParameter;
            CorrectOutParameterDeclarations(lInfo);
            RemoveUnneededDeclarations(lMethod, lParameter);
            AddDeclarationsForUninitializedVariables(lInfo);
            ProcessReturnStatements(lInfo);
            AddNameQualifierIfNedded(_Target as AccessSpecifiedElement, lMethod);
            SmartTextBuffer lBuffer = SetupParameterLinks(lMethod.Parameters);
            SetCodeBody(lInfo, lBuffer.Text);
            AddReturnStatement(lInfo);
            SuggestMethodName(lInfo, lParameter);
            CorrectArrayType(lInfo);
            ExpressionHelper.AddGenericModifierIfNeeded(_Target as AccessSpecifiedElement, lMethod, _SelectionRange);

            BuildInvoke(lInfo);
            BuildReturnCondition(lInfo);
            BuildDefaultValuesForOutParams(lInfo);
            BuildInvokeEndTag(lInfo);
            BuildParameterNames(lInfo);
            ProcessParameters(lInfo);
            BuildMethodPrototype(lInfo);
            SetStaticIdNeed(lInfo);
            AddCallingSideBreakIfNeeded(lInfo);
            AddTextCommands(lInfo.ExtractedMethod);
            return lInfo;
        }

        /// <summary>
        /// Marks the method static only when the options ask for it and the target is not directly
        /// in a Module. The selection must also allow a static method. In extract-to-type mode the
        /// target type must ask for a static method as well.
        /// </summary>
        private void SetStaticIdNeed(ExtractMethodInfo info)
        {
            if (!Options.IsStaticMethod)
                return;

            if (_Target.Parent is Module)
                return;

            if (!SourceModelUtils.CheckCanBeStatic(_Target, _SelectionRange))
                return;
            if ((_ExtractToTargetType != null) && (!_ExtractToTargetType.NeedCreateStaticMethod))
                return;
            info.ExtractedMethod.IsStatic = true;
        }
        /// <summary>
        /// Returns null when no expression is selected. The expression is attached to the source
        /// tree only while the info is built, and detached in finally even if building throws.
        /// </summary>
        private ExtractMethodInfo BuildExpressionEmInfo()
        {
            Expression lExpression = GetSelectedExpression();
            if (lExpression == null)
                return null;
            SourceUtils.AttachToSourceTree(lExpression);
            try
            {
                return BuildExtractMethodInfoForExpression(lExpression);
            }
            finally
            {
                SourceUtils.DetachFromSourceTree(lExpression);
            }
        }
        /// <summary>
        /// Returns null when the selection is not an XML literal.
        /// </summary>
        private ExtractMethodInfo BuildXmlLiteralEmInfo()
        {
            LanguageElement lXmlLiteral = DevExpress.Refactor.Core.ExtractionUtils.GetSelectedXmlLiteral(_Target, _SelectionRange);
            if (lXmlLiteral == null)
                return null;
            return BuildExtractMethodInfoForXmlLiteral(lXmlLiteral as XmlLiteralExtraction);
        }

        private void SetInfoTargetSelection(ExtractMethodInfo info)
        {
            if (info == null)
                return;
            info.Target = _Target;
            info.SelectionRange = _SelectionRange;
        }

        /// <summary>
        /// The smart-paste target is the code block that contains the element.
        /// </summary>
        private static LanguageElement GetEmSmartPasteTarget(LanguageElement element)
        {
            if (element == null)
                return null;
            return element.GetParentCodeBlock();
        }

        /// <summary>
        /// Copies the method type from the original method to the reparsed one, because the
        /// reparsed text alone may not set it the same way.
        /// </summary>
        private static void PatchParsedTarget(LanguageElement parsed, LanguageElement link)
        {
            if ((parsed == null) || (link == null))
                return;
            if ((parsed is Method) && (link is Method))
            {
                Method lParsed = (Method)parsed;
                Method lLink = (Method)link;
                lParsed.MethodType = lLink.MethodType;
            }
        }

        /// <summary>
        /// Parses text in the given language and succeeds only when the result is exactly one
        /// top-level method, property or accessor. The region and directive roots are returned only
        /// on success; otherwise both outputs are null and the result is null.
        /// </summary>
        private static LanguageElement ParseTargetCode(
            string languageID
            , string targetCode
            , out RegionDirective rootRegions
            , out CompilerDirective rootDirectives)
        {
            rootRegions = null;
            rootDirectives = null;
            LanguageElement lParsedCode = null;
            LanguageElement lSourceFile = new SourceFile();
            RegionDirective lRegionDirective = new RegionDirective();
            TextStringCollection lTextStrings = new TextStringCollection();
            CompilerDirective lCompilerDirective = new CompilerDirective();
            SourceStringReader lStringReader = new SourceStringReader(targetCode, 1, 1);
            ParserBase lParser = SolriNex.Language.GetParserFromLanguageID(languageID);
            lSourceFile = lParser.Parse(lSourceFile, lRegionDirective, lTextStrings, lCompilerDirective, lStringReader);
            if (lSourceFile == null || lSourceFile.NodeCount == 0)
                return null;
            if (lSourceFile.NodeCount > 1)
                return null;
            lParsedCode = (LanguageElement)lSourceFile.Nodes[0];
            if ((!(lParsedCode is Method)) && (!(lParsedCode is Property)) && (!(lParsedCode is Accessor)))
                return null;
            rootRegions = lRegionDirective;
            rootDirectives = lCompilerDirective;
            return lParsedCode;
        }
        #endregion ExtractMethodRefactoring private methods

        #region ExtractMethodRefactoring public methods
        /// <summary>
        /// Tries the expression, XML literal and statement-range paths in that order. The first
        /// non-null result is given the target and selection and returned.
        /// </summary>
        public ExtractMethodInfo BuildExtractMethodInfo()
        {
            ExtractMethodInfo info = BuildExpressionEmInfo();
            if (info != null)
            {
                SetInfoTargetSelection(info);
                return info;
            }

            info = BuildXmlLiteralEmInfo();
            if (info != null)
            {
                SetInfoTargetSelection(info);
                return info;
            }

            info = BuildExtracMethodInfoForRange();
            if (info != null)
            {
                SetInfoTargetSelection(info);
                return info;
            }

            return null;
        }

        /// <summary>
        /// Applies the parameter-name format from the string table to the name.
        /// </summary>
        public static string FormatParamName(string name)
        {
            return SolriNex.Strings.Get(STR_FormatParamName, name);
        }

        /// <summary>
        /// Applies the local-name format from the string table to the name.
        /// </summary>
        public static string FormatLocalName(string name)
        {
            return SolriNex.Strings.Get(STR_FormatLocalName, name);
        }

        /// <summary>
        /// Makes the name unique against the static _Target, which is the target of the most
        /// recently constructed instance.
        /// </summary>
        public static string MakeUniqueName(string name)
        {
            return NamingHeuristics.MakeUniqueName(_Target, name);
        }

        /// <summary>
        /// Whether the selection can be extracted is decided entirely by
        /// ExtractionUtils.SelectionCanBeExtracted.
        /// </summary>
        public static bool IsAvailable(LanguageElement target, SourceRange range, string code)
        {

            if (!DevExpress.Refactor.Core.ExtractionUtils.SelectionCanBeExtracted(target, range, code))
                return false;
            return true;
        }

        /// <summary>
        /// Same check as the overload above, with the region and directive roots of separately
        /// parsed code.
        /// </summary>
        public static bool IsAvailable(LanguageElement target, SourceRange range, string code, RegionDirective rootRegion, CompilerDirective rootDirectives)
        {
            if (!DevExpress.Refactor.Core.ExtractionUtils.SelectionCanBeExtracted(target, range, code, rootRegion, rootDirectives))
                return false;
            return true;
        }

        /// <summary>
        /// After a cut in the IDE, proposes pasting the cut code back as a call to an extracted
        /// method. It applies only when the cut came from the active document and the caret is not
        /// inside a method or accessor. The member's text with the cut code restored is reparsed,
        /// and an expansion is built from the extraction. Any failed check returns an empty string.
        /// </summary>
        public static string GetSmartPasteSuggestion(ExtractMethodOptions options)
        {
            string suggestion = string.Empty;
            ClipboardEntry lClipboard = SolriNex.Clipboard.LastEntry;
            if (!lClipboard.FromIDE || lClipboard.Operation != ClipboardOperation.Cut)
                return string.Empty;
            SourcePoint lAnchorPoint = lClipboard.AnchorPoint;
            TextDocument lDoc = SolriNex.Documents.ActiveTextDocument;
            if (lDoc != lClipboard.Document)
                return string.Empty;
            if (SolriNex.Source.InsideMethodOrPropertyAccessor)
                return string.Empty;
            LanguageElement lElement = SolriNex.Source.GetNodeAt(lClipboard.Anchor);
            if (lElement == null)
                return string.Empty;
            lElement = GetEmSmartPasteTarget(lElement);
            if (lElement == null)
                return string.Empty;
            LanguageElement lParent = lElement.Parent;
            if (lParent == null)
                return string.Empty;
            // A block directly inside a type declaration is accepted only when the caret is inside
            // a class, interface, struct or module.
            if (SourceModelUtils.IsTypeDeclaration(lParent))
                if (!SolriNex.Source.InsideClassInterfaceStructOrModule)
                    return string.Empty;
            string lOldName = lElement.Name;
            LanguageElement lOldElement = lElement;
            string lOldText = SolriNex.Documents.ActiveTextDocument.GetText(lElement.Range);
            string lText = lClipboard.Text;
            // The cut text is pasted back at the anchor, relative to the member's start, and its
            // end point gives the range to extract.
            SourcePoint lStart = lClipboard.AnchorPoint.ExtractFromDocument(lElement.Range.Start);
            SourcePoint lEnd = DevExpress.Refactor.Core.ExtractionUtils.GetTextEndPoint(lText, lStart);
            SourceRange lRange = new SourceRange(lStart, lEnd);
            SmartTextBuffer lBuffer = new SmartTextBuffer(lOldText);
            lBuffer.PasteText(lText, lStart);
            string lCurrentText = lBuffer.Text;
            RegionDirective lRootRegions;
            CompilerDirective lRootDirectives;
            lElement = ParseTargetCode(lClipboard.LanguageID, lCurrentText, out lRootRegions, out lRootDirectives);
            if (lElement == null)
                return suggestion;
            PatchParsedTarget(lElement, lOldElement);
            // A reparsed accessor, or a member without a name, takes the old member's name.
            if ((lElement.Name == null) || (lElement is Accessor))
                lElement._Name = lOldName;
            try
            {
                // The reparsed member is parented for the availability check, unparented while the
                // refactoring is constructed, parented again while the info is built, and always
                // unparented in finally.
                lElement.SetParent(lParent);
                string lTextToExtract = SolriNex.StrUtil.GetText(lCurrentText, lRange);
                if (!IsAvailable(lElement, lRange, lTextToExtract, lRootRegions, lRootDirectives))
                    return suggestion;
                lElement.SetParent(null);
                ExtractMethodRefactoring lRefactoring = new ExtractMethodRefactoring(options, lCurrentText, lElement, lRange);
                lElement.SetParent(lParent);
                ExtractMethodInfo lInfo = lRefactoring.BuildExtractMethodInfo();
                // No suggestion is made when the extracted method uses an anonymous type.
                if (SolriNex.Source.ContainsAnonymousType(lInfo.ExtractedMethod))
                    return suggestion;
                suggestion = Refactor_Extractions.EmExpansionBuilder.BuildSmartPasteExpansion(lDoc, lInfo, lAnchorPoint);
            }
            finally
            {
                lElement.SetParent(null);
            }
            return suggestion;
        }
        #endregion ExtractMethodRefactoring public methods

        #region ExtractMethodRefactoring public properties

        /// <summary>
        /// Null unless extraction to a type was requested.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExtractionToTypePreview ExtractionToTypePreview
        {
            get { return _ExtractionToTypePreview; }
        }

        /// <summary>
        /// Falls back to new default options when none were given, and keeps them.
        /// </summary>
        public ExtractMethodOptions Options
        {
            get
            {
                if (_Options == null)
                    _Options = new ExtractMethodOptions();
                return _Options;
            }
        }

        /// <summary>
        /// Namespaces detected in the target, or null before analysis.
        /// </summary>
        public string[] UsedNamespaces
        {
            get
            {
                if (_Method == null)
                    return null;
                return _Method.UsedNamespaces;
            }
        }
        #endregion ExtractMethodRefactoring public properties
    }
    #endregion ExtractMethodRefactoring
}
