/*
 * Prepares one method body for a change of which parameter serves as its return value, then makes
 * that change in the editor. When built, it captures the method's code range, its return
 * statements, references to the block start, block end and first non-comment statement, any single
 * variable that all returns share, top-level first assignments to parameters, and references to an
 * implicit result variable. SetReturnParameter first restores the code range to its saved text. It
 * then adds, removes or renames the return parameter by rewriting returns, inserting a declaration
 * and a trailing return, and swapping Basic end tags. Callers read ExpansionWasChanged and
 * ReturnParameter afterwards.
 */
using DevExpress.SolriNex.Core;
using System;
using System.Collections;

namespace Refactor_ReorderParams {
    public class MethodCode {
        /// <summary>
        /// Editable range from the block start to the end of the method; every later edit,
        /// reference and restore goes through it.
        /// </summary>
        private CodeRange _CodeRange;
        private CodeEditor _CodeEditor;
        private MethodDeclaration _MethodDeclaration;

        /// <summary>
        /// Return parameter as declared when this object was initialized; SetReturnParameter
        /// compares each requested parameter against it.
        /// </summary>
        private ParamDeclaration _OldReturnParameter;
        /// <summary>
        /// Return parameter most recently requested through SetReturnParameter; starts equal to the
        /// old one.
        /// </summary>
        private ParamDeclaration _NewReturnParameter;
        /// <summary>
        /// One ReturnRange per return statement found anywhere in the body, in tree order.
        /// </summary>
        private ArrayList        _ReturnRanges;

        /// <summary>
        /// True when the block start range is zero-width, as built for Basic, so declarations are
        /// inserted at its start rather than after a brace.
        /// </summary>
        private bool          _DoNotHaveBlockStart;
        private TextReference _BlockStartReference;
        private TextReference _BlockEndReference;
        /// <summary>
        /// Zero-width reference at the start of the first statement that is not a comment.
        /// </summary>
        private TextReference _FirstNodeReference;

        /// <summary>
        /// True only when every return statement returns the same unqualified name.
        /// </summary>
        private bool           _ReturnVariableIsDefined;
        private StatementRange _ReturnVariableRange;
        /// <summary>
        /// StatementRanges for top-level statements that first assign a value to a parameter name.
        /// </summary>
        private ArrayList      _ParamAssignmentRanges;
        /// <summary>
        /// Ranges of references to the method's implicit result variable, filled only for functions
        /// that have one.
        /// </summary>
        private ArrayList      _ResultReferenceRanges;

        /// <summary>
        /// Set by SetReturnParameter when the trimmed text differs after the edit.
        /// </summary>
        private bool _ExpansionWasChanged;
        /// <summary>
        /// False when the last non-comment statement is already a return or throw, so no trailing
        /// return is appended.
        /// </summary>
        private bool _NeedToPasteReturn;
        /// <summary>
        /// Allocates _ReturnRanges before Initialize because ClearFlags calls Clear on it; the
        /// method itself comes from the active caret position.
        /// </summary>
        private MethodCode(MethodDeclaration methodDeclaration) {
            _MethodDeclaration = methodDeclaration;
            _CodeEditor = methodDeclaration.CodeEditor;
            _ReturnRanges = new ArrayList();
            Initialize();
        }
        /// <summary>
        /// Same as the caret-based constructor, but analyses the given parsed method instead of the
        /// active one.
        /// </summary>
        private MethodCode(MethodDeclaration methodDeclaration, DevExpress.SolriNex.StructuralParser.Method method) {
            _MethodDeclaration = methodDeclaration;
            _CodeEditor = methodDeclaration.CodeEditor;
            _ReturnRanges = new ArrayList();
            Initialize(method);
        }
        /// <summary>
        /// Returns null when there is no declaration, no active method, or the active method has no
        /// body; the active method is looked up again inside the constructor.
        /// </summary>
        public static MethodCode FromCaret(MethodDeclaration methodDeclaration) {
            if (methodDeclaration == null)
                return null;

            DevExpress.SolriNex.StructuralParser.Method method = RefactorUtils.GetActiveMethod();
            if (method == null || ! HasBody(method))
                return null;

            return new MethodCode(methodDeclaration);
        }
        /// <summary>
        /// Returns null for a missing declaration or a method without a body; otherwise analyses
        /// that specific method.
        /// </summary>
        public static MethodCode FromMethod(MethodDeclaration methodDeclaration, DevExpress.SolriNex.StructuralParser.Method method) {
            if (methodDeclaration == null)
                return null;

            if (method == null || !HasBody(method))
                return null;

            return new MethodCode(methodDeclaration, method);
        }
        /// <summary>
        /// A body exists unless the method is null, abstract, a prototype, or a partial method with
        /// an empty block code range.
        /// </summary>
        private static bool HasBody(DevExpress.SolriNex.StructuralParser.Method method) {
            if (method == null || method.IsAbstract || method is DevExpress.SolriNex.StructuralParser.MethodPrototype)
                return false;

            if (method.IsPartial) {
                if (method.BlockCodeRange.IsEmpty)
                    return false;
            }
            return true;
        }
        private void Initialize() {
            Initialize(RefactorUtils.GetActiveMethod());
        }
        /// <summary>
        /// Does nothing if there is no source, no active text view or no method, leaving _CodeRange
        /// null. The order matters: the code range must exist before ReturnRange, references,
        /// StatementRange and ResultReferenceRange objects are built on it, and ClearFlags must run
        /// first.
        /// </summary>
        private void Initialize(DevExpress.SolriNex.StructuralParser.Method method) {
            if (SolriNex.Source == null || SolriNex.TextViews.Active == null || method == null)
                return;

            ClearFlags();
            
            DefineCodeRange(method);
            DefineReturnRanges(method);
            DefineReturnNecessity(method); 
            DefineReferences(method);
            DefineReturnVariable(method);
            DefineResultReferences(method);
            DefineParamAssignmentRanges(method, _MethodDeclaration.ParamDeclarations);
        }
        /// <summary>
        /// Resets the old and new return parameters to the declaration's current one and drops any
        /// collected return ranges.
        /// </summary>
        private void ClearFlags() {
            _OldReturnParameter = _MethodDeclaration.ReturnParameter;
            _NewReturnParameter = _OldReturnParameter;
            _ReturnRanges.Clear();
            _ExpansionWasChanged = false;
        }
        /// <summary>
        /// Skips leading Comment nodes; returns null when the method has no nodes or only comments.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.LanguageElement GetMethodFirstChild(DevExpress.SolriNex.StructuralParser.Method method) {
            if (method == null || method.NodeCount == 0)
                return null;

            for (int i = 0; i < method.NodeCount; i++) {
                if (! (method.Nodes[i] is DevExpress.SolriNex.StructuralParser.Comment))
                    return method.Nodes[i] as DevExpress.SolriNex.StructuralParser.LanguageElement;
            }
            return null;
        }
        /// <summary>
        /// Mirror of GetMethodFirstChild, scanning from the last node backwards past trailing
        /// comments.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.LanguageElement GetMethodLastChild(DevExpress.SolriNex.StructuralParser.Method method) {
            if (method == null || method.NodeCount == 0)
                return null;

            for (int i = method.NodeCount - 1; i >= 0; i--) {
                if (! (method.Nodes[i] is DevExpress.SolriNex.StructuralParser.Comment))
                    return method.Nodes[i] as DevExpress.SolriNex.StructuralParser.LanguageElement;
            }
            return null;
        }
        /// <summary>
        /// Brace languages use the parsed block start token. Basic has none, so a zero-width range
        /// at the start of the block code is used. Any other language yields Empty, which makes
        /// DefineCodeRange throw.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourceRange GetBlockStartRange(DevExpress.SolriNex.StructuralParser.Method method) {
            DevExpress.SolriNex.StructuralParser.SourceRange result = DevExpress.SolriNex.StructuralParser.SourceRange.Empty;
            if (method == null)
                return result;

            switch (_CodeEditor.ActiveLanguage) {
                case "CSharp":
                case "C/C++":
                case "JavaScript":
                    result = method.BlockStart;
                    break;
                case "Basic":
                    DevExpress.SolriNex.StructuralParser.SourcePoint start = method.BlockCodeRange.Start;
                    result = new DevExpress.SolriNex.StructuralParser.SourceRange(start, start);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Spans from the start of the closing token to the end of the whole method, so a Basic end
        /// tag line is fully covered.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourceRange GetBlockEndRange(DevExpress.SolriNex.StructuralParser.Method method) {
            return new DevExpress.SolriNex.StructuralParser.SourceRange(method.BlockEnd.Start, method.Range.End);
        }
        /// <summary>
        /// Empty if either side is empty; otherwise runs from the block start through the method's
        /// end.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourceRange GetAppropriateCodeRange(DevExpress.SolriNex.StructuralParser.Method method) {
            DevExpress.SolriNex.StructuralParser.SourceRange methodStart = GetBlockStartRange(method);
            DevExpress.SolriNex.StructuralParser.SourceRange methodEnd = GetBlockEndRange(method);
            if (methodStart.IsEmpty || methodEnd.IsEmpty)
                return DevExpress.SolriNex.StructuralParser.SourceRange.Empty;

            return new DevExpress.SolriNex.StructuralParser.SourceRange(methodStart.Start, methodEnd.End);
        }
        /// <summary>
        /// Throws when no range can be formed, for example in an unsupported language. NeedToFormat
        /// marks the range for formatting.
        /// </summary>
        private void DefineCodeRange(DevExpress.SolriNex.StructuralParser.Method method) {
            if (method == null)
                return;

            DevExpress.SolriNex.StructuralParser.SourceRange lRange = GetAppropriateCodeRange(method);
            if (lRange.IsEmpty)
                throw new Exception(string.Format("ParamReordering : can not define range for the method code : {0}", method.ToString()));

            _CodeRange = _CodeEditor.CreateCodeRange(lRange);
            _CodeRange.NeedToFormat = true;
        }
        /// <summary>
        /// Depth-first search that adds each Return node and does not descend into it; all other
        /// nodes are searched recursively. Null list or element is ignored.
        /// </summary>
        public void CollectReturnStatements(ArrayList list, DevExpress.SolriNex.StructuralParser.LanguageElement element) {
            if (list == null || element == null)
                return;

            for (int i = 0; i < element.Nodes.Count; i++) {
                DevExpress.SolriNex.StructuralParser.Return returnStatement = element.Nodes[i] as DevExpress.SolriNex.StructuralParser.Return;
                if (returnStatement != null) {
                    list.Add(returnStatement);
                }
                else
                    CollectReturnStatements(list, element.Nodes[i] as DevExpress.SolriNex.StructuralParser.LanguageElement);
            }
        }
        private ArrayList GetReturnStatements(DevExpress.SolriNex.StructuralParser.Method method) {
            ArrayList result = new ArrayList();
            if (method == null)
                return result;

            CollectReturnStatements(result, method);

            return result;
        }
        /// <summary>
        /// Rebuilds the list, so any earlier contents are discarded; each return is wrapped in a
        /// ReturnRange tied to the code range.
        /// </summary>
        private void DefineReturnRanges(DevExpress.SolriNex.StructuralParser.Method method) {
            _ReturnRanges = new ArrayList();
            ArrayList returns = GetReturnStatements(method);
            if (returns == null || returns.Count == 0)
                return;

            for (int i = 0; i < returns.Count; i++) {
                DevExpress.SolriNex.StructuralParser.Return returnStmnt = returns[i] as DevExpress.SolriNex.StructuralParser.Return;
                if (returnStmnt != null) {
                    ReturnRange rRange = new ReturnRange(returnStmnt, _CodeRange);
                    _ReturnRanges.Add(rRange);
                }
            }
        }
        /// <summary>
        /// Example: a body ending in a throw statement gets no appended return, and neither does
        /// one ending in return x; trailing comments are ignored.
        /// </summary>
        private void DefineReturnNecessity(DevExpress.SolriNex.StructuralParser.Method method) {
            _NeedToPasteReturn = true;
            
            DevExpress.SolriNex.StructuralParser.LanguageElement lastChild = GetMethodLastChild(method);
            if (lastChild is DevExpress.SolriNex.StructuralParser.Return ||
                   lastChild is DevExpress.SolriNex.StructuralParser.Throw ) {
                _NeedToPasteReturn = false;
            }
        }
        /// <summary>
        /// Both ranges are converted with ExtractFromDocument using the saved text start of the
        /// code range as the reference point; both stay Empty when there is no code range.
        /// </summary>
        private void GetBlockRanges(DevExpress.SolriNex.StructuralParser.Method method, out DevExpress.SolriNex.StructuralParser.SourceRange blockStart, out DevExpress.SolriNex.StructuralParser.SourceRange blockEnd) {
            blockStart = DevExpress.SolriNex.StructuralParser.SourceRange.Empty;
            blockEnd = DevExpress.SolriNex.StructuralParser.SourceRange.Empty;
            if (_CodeRange == null)
                return;
            DevExpress.SolriNex.StructuralParser.SourcePoint relativePoint = _CodeRange.SaveTextRange.Start;
            blockStart = GetBlockStartRange(method);
            if (! blockStart.IsEmpty)
                blockStart = blockStart.ExtractFromDocument(relativePoint);
            blockEnd = GetBlockEndRange(method);
            if (! blockEnd.IsEmpty)
                blockEnd = blockEnd.ExtractFromDocument(relativePoint);
        }
        /// <summary>
        /// A zero-width block start, as built for Basic, sets _DoNotHaveBlockStart. The first
        /// statement's start becomes a zero-width reference in the same relative coordinates.
        /// </summary>
        private void DefineReferences(DevExpress.SolriNex.StructuralParser.Method method) {
            if (method == null || _CodeRange == null)
                return;

            DevExpress.SolriNex.StructuralParser.SourceRange blockStart, blockEnd;
            GetBlockRanges(method, out blockStart, out blockEnd);

            _DoNotHaveBlockStart = blockStart.IsPoint;
            if (! blockStart.IsEmpty)
                _BlockStartReference = _CodeRange.CreateReference(blockStart);

            if (! blockEnd.IsEmpty)
                _BlockEndReference = _CodeRange.CreateReference(blockEnd);

            DevExpress.SolriNex.StructuralParser.LanguageElement firstChild = GetMethodFirstChild(method);
            if (firstChild != null) {
                DevExpress.SolriNex.StructuralParser.SourcePoint relativePoint = _CodeRange.SaveTextRange.Start;
                DevExpress.SolriNex.StructuralParser.SourcePoint saShiftedPoint = firstChild.Range.Start.ExtractFromDocument(relativePoint);
                _FirstNodeReference = _CodeRange.CreateReference(new DevExpress.SolriNex.StructuralParser.SourceRange(saShiftedPoint, saShiftedPoint));
            }
        }
        /// <summary>
        /// Succeeds only for an unqualified name: return total; yields total, while return
        /// this.total;, return a + b; and a bare return; all fail.
        /// </summary>
        private bool HasOnlyVariableInExpression(DevExpress.SolriNex.StructuralParser.Return returnStatement, out string lReturnVariable) {
            lReturnVariable = string.Empty;
            if (returnStatement == null || returnStatement.Expression == null)
                return false;

            if (returnStatement.Expression is DevExpress.SolriNex.StructuralParser.ElementReferenceExpression) {
                DevExpress.SolriNex.StructuralParser.ElementReferenceExpression refExpression = (DevExpress.SolriNex.StructuralParser.ElementReferenceExpression)returnStatement.Expression;
                if (refExpression.Qualifier != null)
                    return false;

                lReturnVariable = returnStatement.Expression.Name;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Every return must yield the same unqualified name. Example: two returns of x give x;
        /// return x and return y give false, as does any return with another expression. With no
        /// returns the result is false.
        /// </summary>
        private bool GetReturnVariablePresence(DevExpress.SolriNex.StructuralParser.Method method, out string lVariableName) {
            lVariableName = string.Empty;
            ArrayList returns = GetReturnStatements(method);
            if (returns == null || returns.Count == 0)
                return false;

            string lVariable = string.Empty;
            for (int i = 0; i < returns.Count; i++) {
                DevExpress.SolriNex.StructuralParser.Return returnStatement = returns[i] as DevExpress.SolriNex.StructuralParser.Return;
                if (returnStatement != null) {
                    string curVariableName = string.Empty;
                    bool hasOnlyVariable = HasOnlyVariableInExpression(returnStatement, out curVariableName);
                    if (hasOnlyVariable && curVariableName.Length > 0) {
                        if (i == 0) {
                            lVariable = curVariableName;
                        }
                        else if (lVariable != curVariableName) {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
            }
            if (lVariable == null || lVariable == string.Empty)
                return false;

            lVariableName = lVariable;
            return true;
        }
        /// <summary>
        /// When a shared variable exists, StatementRange.FromMethod builds the range for it;
        /// otherwise the range is null.
        /// </summary>
        private void DefineReturnVariable(DevExpress.SolriNex.StructuralParser.Method method) {
            string returnVariable;
            _ReturnVariableIsDefined = GetReturnVariablePresence(method, out returnVariable);

            _ReturnVariableRange = null;
            if (_ReturnVariableIsDefined) {
                _ReturnVariableRange = StatementRange.FromMethod(_CodeRange, method, returnVariable);
            }
        }
        /// <summary>
        /// Pre-order walk that stops at each Assignment without entering it, comparing the left
        /// side's source text to the name; returns the first match in tree order, or null.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.Assignment GetFirstAssignment(DevExpress.SolriNex.StructuralParser.LanguageElement element, string name) {
            if (element == null)
                return null;

            if (element is DevExpress.SolriNex.StructuralParser.Assignment) {
                DevExpress.SolriNex.StructuralParser.Assignment assignment = (element as DevExpress.SolriNex.StructuralParser.Assignment);
                if (assignment.LeftSide == null)
                    return null;

                string variableName = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, assignment.LeftSide.Range);
                if (variableName == name)
                    return assignment;

                return null;
            }

            for (int i = 0; i < element.NodeCount; i++) {
                DevExpress.SolriNex.StructuralParser.Assignment fAssignment = GetFirstAssignment(element.Nodes[i] as DevExpress.SolriNex.StructuralParser.LanguageElement, name);
                if (fAssignment != null)
                    return fAssignment;
            }
            return null;
        }
        /// <summary>
        /// True only when this exact assignment object is the first one found in the method for the
        /// same left-side text.
        /// </summary>
        private bool IsFirstAssignment(DevExpress.SolriNex.StructuralParser.Method method, DevExpress.SolriNex.StructuralParser.Assignment assignment) {
            if (method == null || assignment == null || assignment.LeftSide == null)
                return false;

            string variableName = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, assignment.LeftSide.Range);
            DevExpress.SolriNex.StructuralParser.Assignment firstAssignment = GetFirstAssignment(method, variableName);
            if (firstAssignment == null || assignment != firstAssignment)
                return false;

            return true;
        }
        /// <summary>
        /// Only direct children of the method count, not nested statements. Each must be an
        /// assignment that is the first for its name, with an unqualified reference on the left
        /// that has no child nodes, naming a declared parameter. Example: a = 5; at the top of the
        /// body, where a is a parameter, is recorded.
        /// </summary>
        private void DefineParamAssignmentRanges(DevExpress.SolriNex.StructuralParser.Method method, ParamCollection paramDeclarations) {
            if (_ParamAssignmentRanges != null)
                _ParamAssignmentRanges.Clear();

            _ParamAssignmentRanges = new ArrayList();

            if (method == null || paramDeclarations == null || paramDeclarations.Count == 0)
                return;

            for (int i = 0; i < method.NodeCount; i++) {
                DevExpress.SolriNex.StructuralParser.Assignment assignment = method.Nodes[i] as DevExpress.SolriNex.StructuralParser.Assignment;
                if (assignment != null) {
                    if (IsFirstAssignment(method, assignment) &&
                        assignment.LeftSide is DevExpress.SolriNex.StructuralParser.ElementReferenceExpression &&
                        assignment.LeftSide.NodeCount <= 0) {

                        DevExpress.SolriNex.StructuralParser.ElementReferenceExpression referenceExpression = assignment.LeftSide as DevExpress.SolriNex.StructuralParser.ElementReferenceExpression;
                        string lName = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, referenceExpression.Range);
                        if (paramDeclarations.Find(lName) > -1) {
                            StatementRange pRange = StatementRange.FromAssignment(_CodeRange, assignment);
                            _ParamAssignmentRanges.Add(pRange);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies only to functions with an implicit variable; each of its element references
        /// becomes a ResultReferenceRange.
        /// </summary>
        private void DefineResultReferences(DevExpress.SolriNex.StructuralParser.Method method) {
            _ResultReferenceRanges = new ArrayList();
            if (method == null || method.MethodType != DevExpress.SolriNex.StructuralParser.MethodTypeEnum.Function || ! method.HasImplicitVariable)
                return;

            ArrayList references = method.ImplicitVariable.References;
            if (references == null || references.Count == 0)
                return;

            for (int i = 0; i < references.Count; i++) {
                DevExpress.SolriNex.StructuralParser.ElementReferenceExpression elementReference = references[i] as DevExpress.SolriNex.StructuralParser.ElementReferenceExpression;
                if (elementReference != null) {
                    ResultReferenceRange rrRange = new ResultReferenceRange(_CodeRange, elementReference);
                    _ResultReferenceRanges.Add(rrRange);
                }
            }
        }
        /// <summary>
        /// Matches by exact name against the recorded parameter assignments; null when there is
        /// none.
        /// </summary>
        private StatementRange FindParamAssignment(ParamDeclaration declaration) {
            if (declaration == null || _ParamAssignmentRanges == null || _ParamAssignmentRanges.Count == 0)
                return null;

            for (int i = 0; i < _ParamAssignmentRanges.Count; i++) {
                StatementRange statementRange = _ParamAssignmentRanges[i] as StatementRange;
                if (statementRange != null) {
                    if (declaration.Name == statementRange.Name) {
                        return statementRange;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Only linked declarations get a link. The point is turned into a text index and the link
        /// covers the name inclusively. Example: name count at index 40 links indexes 40 to 44.
        /// </summary>
        private void MoveDeclarationLinksToPoint(ParamDeclaration declaration, DevExpress.SolriNex.StructuralParser.SourcePoint target) {
            if (declaration.IsLink) {
                int index = SolriNex.StrUtil.ToIndex(_CodeRange.Text, target);
                _CodeRange.CreateLink(index, index + declaration.Name.Length - 1, declaration.LinkList);
            }
        }
        /// <summary>
        /// If the parameter already has a top-level first assignment, that statement becomes an
        /// initialized variable declaration and nothing is inserted.
        /// </summary>
        private void AddDeclaration(ParamDeclaration declaration) {
            DevExpress.SolriNex.StructuralParser.TypeReferenceExpression variableType = declaration.BaseParamTypeReference;
            StatementRange assignmentRange = FindParamAssignment(declaration);
            if (assignmentRange != null) {
                assignmentRange.TransformToInitializedVariable(variableType);
                return;
            }

            // Initial position.
            DevExpress.SolriNex.StructuralParser.SourcePoint lInsertPos = _BlockStartReference.Range.End;
            // With a zero-width block start the start point is used; otherwise the declaration
            // goes right after the block start token.
            if (_DoNotHaveBlockStart)
                lInsertPos = _BlockStartReference.Range.Start;

            // Insert line break.
            string lPadString = string.Empty;
            // Offsets here behave as one-based: offset 9 gives a pad of 8 spaces, and offset 1
            // gives none.
            if (lInsertPos.Offset - 1 > 0)
                lPadString = " ".PadRight(lInsertPos.Offset - 1);

            bool needLineBreakBeforeInsert = SolriNex.StrUtil.IsStartLineTerminatorNeeded(_CodeRange.Text, lInsertPos);
            bool needLineBreakAfterInsert = SolriNex.StrUtil.IsEndLineTerminatorNeeded (_CodeRange.Text, lInsertPos);

            // Generate inserted string.
            int linkIndex = -1;
            string lInsertStr = RefactorUtils.GenerateVariableCode(declaration.Name, variableType, out linkIndex);
            if (needLineBreakAfterInsert)
                lInsertStr += "\r\n" + lPadString;

            // Actual string insert.
            _CodeRange.PasteText(lInsertStr, lInsertPos);
            // The link position is computed while the declaration still begins at lInsertPos on
            // its line, before any leading break is pasted.
            if (linkIndex > -1) {
                DevExpress.SolriNex.StructuralParser.SourcePoint linkPosition = new DevExpress.SolriNex.StructuralParser.SourcePoint(lInsertPos.Line, lInsertPos.Offset + linkIndex);
                MoveDeclarationLinksToPoint(declaration, linkPosition);
            }

            // Insert line break.
            if (needLineBreakBeforeInsert)
                _CodeRange.PasteText("\r\n" + lPadString, lInsertPos);
        }
        /// <summary>
        /// Same insertion pattern as AddDeclaration, but the return statement is pasted at the
        /// start of the block end token, so it lands just before the closing brace or end tag.
        /// </summary>
        private void AddReturnStatement(ParamDeclaration declaration) {
            DevExpress.SolriNex.StructuralParser.SourcePoint lInsertPos = _BlockEndReference.Range.Start;

            // Insert line break.
            string lPadString = string.Empty;
            if (lInsertPos.Offset - 1 > 0)
                lPadString = " ".PadRight(lInsertPos.Offset - 1);

            bool needLineBreakBeforeInsert = SolriNex.StrUtil.IsStartLineTerminatorNeeded(_CodeRange.Text, lInsertPos);
            bool needLineBreakAfterInsert = SolriNex.StrUtil.IsEndLineTerminatorNeeded(_CodeRange.Text, lInsertPos);

            // Generate inserted string.
            int linkIndex = -1;
            string lInsertStr = RefactorUtils.GenerateReturnStatement(declaration.Name, out linkIndex);
            if (needLineBreakAfterInsert)
                lInsertStr += "\r\n" + lPadString;

            // Actual string insert.
            _CodeRange.PasteText(lInsertStr, lInsertPos);
            if (linkIndex >= 0) {
                DevExpress.SolriNex.StructuralParser.SourcePoint linkPosition = new DevExpress.SolriNex.StructuralParser.SourcePoint(lInsertPos.Line, lInsertPos.Offset + linkIndex);
                MoveDeclarationLinksToPoint(declaration, linkPosition);
            }

            // Insert line break.
            if (needLineBreakBeforeInsert)
                _CodeRange.PasteText("\r\n" + lPadString, lInsertPos);
        }
        /// <summary>
        /// Runs only when a shared return variable was found; its statement is then rewritten as an
        /// assignment by StatementRange.
        /// </summary>
        private void ChangeReturnVariableRange() {
            if (! _ReturnVariableIsDefined || _ReturnVariableRange == null)
                return;

            _ReturnVariableRange.TransformToAssignment();
        }
        /// <summary>
        /// Points every reference to the implicit result at the given name.
        /// </summary>
        private void ChangeResultAssignments(ParamDeclaration declaration) {
            if (declaration == null || _ResultReferenceRanges == null || _ResultReferenceRanges.Count == 0)
                return;

            for (int i = 0; i < _ResultReferenceRanges.Count; i++) {
                ResultReferenceRange referenceRange = _ResultReferenceRanges[i] as ResultReferenceRange;
                if (referenceRange != null )
                    referenceRange.ChangeReference(declaration.Name);
            }
        }
        /// <summary>
        /// Only for Basic with a block end reference. The whole end text is replaced by the
        /// function or procedure end tag, keeping the original indentation.
        /// </summary>
        private void ChangeMethodTags(DevExpress.SolriNex.StructuralParser.MethodTypeEnum methodType) {
            if (_CodeEditor.ActiveLanguage != "Basic" || _BlockEndReference == null)
                return;

            string blockEndStr = _BlockEndReference.Text;
            string leadingWStr = SolriNex.StrUtil.GetLeadingWhiteSpace(blockEndStr);
            string replacementStr = string.Empty;

            if (methodType == DevExpress.SolriNex.StructuralParser.MethodTypeEnum.Function)
                replacementStr = RefactorUtils.GenerateFunctionEndTag(_CodeEditor.ActiveLanguage);
            else
                replacementStr = RefactorUtils.GenerateProcedureEndTag(_CodeEditor.ActiveLanguage);

            if (leadingWStr != null && leadingWStr.Length > 0)
                replacementStr = leadingWStr + replacementStr;

            _BlockEndReference.Text = replacementStr;
        }
        /// <summary>
        /// Walks from the last return to the first, so text pasted at one return lies after every
        /// return still to be handled. Where a return keeps a non-empty expression, a comment
        /// quoting it plus the line's indentation is pasted before the return.
        /// </summary>
        private void AddExpressionToReturnRanges(ParamDeclaration declaration) {
            for (int i = _ReturnRanges.Count - 1; i >= 0; i--) {
                ReturnRange returnRange = (ReturnRange)_ReturnRanges[i];
                returnRange.ChangeExpressionFromDeclaratiom(declaration);

                if (returnRange.Expression.Length > 0) {
                    string s = SolriNex.StrUtil.GetLeadingWhiteSpace(_CodeRange.Text, returnRange.Range.Start.Line);
                    string sComment = string.Format("Incorrect old return statement: {0}", returnRange.Expression);
                    string sInsert = SolriNex.CodeDom.GenerateComment(sComment);
                    _CodeRange.PasteText(sInsert + s, returnRange.StartPos);
                }
            }
        }
        /// <summary>
        /// Used when the method stops returning a value. Without a shared return variable, each
        /// return's value is first turned into an assignment to the old parameter; then every
        /// expression is removed.
        /// </summary>
        private void DesignateReturnExpressions(ParamDeclaration declaration) {
            for (int i = _ReturnRanges.Count - 1; i >= 0; i--) {
                ReturnRange returnRange = (ReturnRange)_ReturnRanges[i];
                if (!_ReturnVariableIsDefined || _ReturnVariableRange == null) {
                    returnRange.NewAssignmentFromDeclaration(declaration, true);
                    }
                returnRange.RemoveExpression();
            }
        }
        /// <summary>
        /// Used when another parameter takes over the return. Without a shared variable, each old
        /// value is assigned to the old parameter, then each return is changed to return the new
        /// one.
        /// </summary>
        private void DesignateReturnExpressions(ParamDeclaration oldDeclaration, ParamDeclaration newDeclaration) {
            for (int i = _ReturnRanges.Count - 1; i >= 0; i--) {
                ReturnRange returnRange = (ReturnRange)_ReturnRanges[i];
                if (! _ReturnVariableIsDefined)
                    returnRange.NewAssignmentFromDeclaration(oldDeclaration);
                returnRange.ChangeExpressionFromDeclaratiom(newDeclaration);
            }
        }
        /// <summary>
        /// Turns a procedure into a function. The end tag and returns change first, then a trailing
        /// return is added if needed, then the declaration goes in at the block start.
        /// </summary>
        private void PutReturnParameter(ParamDeclaration declaration) {
            ChangeMethodTags(DevExpress.SolriNex.StructuralParser.MethodTypeEnum.Function);
            AddExpressionToReturnRanges(declaration);
            if (_NeedToPasteReturn)
                AddReturnStatement(declaration);

            AddDeclaration(declaration);
        }
        /// <summary>
        /// Turns a function into a procedure; the end tag, returns, implicit result references and
        /// shared variable are rewritten against the old parameter.
        /// </summary>
        private void TakeReturnParameter() {
            ChangeMethodTags(DevExpress.SolriNex.StructuralParser.MethodTypeEnum.Procedure);
            DesignateReturnExpressions(_OldReturnParameter);
            ChangeResultAssignments(_OldReturnParameter);
            ChangeReturnVariableRange();
        }
        /// <summary>
        /// Moves the return to a different parameter. Returns and result references are rewritten
        /// first, then a trailing return and the declaration are added, and finally the shared
        /// variable statement is converted.
        /// </summary>
        private void ChangeReturnParameter(ParamDeclaration declaration) {
            DesignateReturnExpressions(_OldReturnParameter, declaration);
            ChangeResultAssignments(_OldReturnParameter);
            if (_NeedToPasteReturn)
                AddReturnStatement(declaration);

            AddDeclaration(declaration);
            ChangeReturnVariableRange();
        }
        private void RestoreState() {
            _CodeRange.RestoreState();
        }
        /// <summary>
        /// Restoring first makes each call start from the saved text, so repeated calls do not
        /// stack edits. Nothing is edited when both parameters are null or share a name. If an edit
        /// throws, newCode still equals oldCode, so the flag ends false before the exception
        /// propagates.
        /// </summary>
        public void SetReturnParameter(ParamDeclaration declaration) {
            RestoreState();
            _NewReturnParameter = declaration;

            string oldCode = _CodeRange.Text.Trim();
            string newCode = oldCode;
            try {
                if (_OldReturnParameter == null && declaration != null) {
                    PutReturnParameter(declaration);
                }
                else if (_OldReturnParameter != null && declaration == null) {
                    TakeReturnParameter();
                }
                else if (_OldReturnParameter != null && declaration != null && declaration.Name != _OldReturnParameter.Name) {
                    ChangeReturnParameter(declaration);
                }
                newCode = _CodeRange.Text.Trim();
            }
            finally {
                _ExpansionWasChanged = (newCode != oldCode);
            }
        }
        public void ClearFields() {
        }
        public ParamDeclaration ReturnParameter {
            get { return _NewReturnParameter; }
        }
        public bool ReturnVariableIsDefined {
            get { return _ReturnVariableIsDefined; }
        }
        public StatementRange ReturnVariableRange {
            get { return _ReturnVariableRange; }
        }
        /// <summary>
        /// Prefers the shared return variable's name, then the current return parameter's name,
        /// else an empty string.
        /// </summary>
        public string ReturnVariableName {
            get {
                if (_ReturnVariableRange != null)
                    return _ReturnVariableRange.Name;
                if (ReturnParameter != null)
                    return ReturnParameter.Name;
                return string.Empty;
            }
        }
        public CodeRange CodeRange {
            get { return _CodeRange; }
        }
        public bool ExpansionWasChanged {
            get { return _ExpansionWasChanged; }
        }
    }
}
