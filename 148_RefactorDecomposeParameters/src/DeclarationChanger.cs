/*
 * Builds and applies the edits that replace a method parameter with new parameters. There are two
 * cases: the whole parameter, or a member reached through it, such as p.Name.
 * PrepareDeclarationReplacements clears the shared state. It then fills _Changes with edits to the
 * in-body references, the parameter lists and the doc comments, and fills _ParamWrappers with one
 * wrapper per distinct member. PrepareReferenceReplacements passes the same collections to
 * ReferencesChanger so that call sites get matching edits, which means it must run after the
 * declaration step. Execute turns _FormatRanges into formatting jobs and applies every change in
 * one multi-file compound action. It then sets up linked identifiers, reformats, selects the first
 * link and clears the state.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using FileNode = DevExpress.SolriNex.StructuralParser.SourceFile;

namespace Refactor_DecomposeParameters {
    public partial class DeclarationChanger {
        /// <summary>
        /// Every text edit that Execute applies in a single ApplyChanges call. It is filled by the
        /// Add*Changes methods here and by ReferencesChanger.
        /// </summary>
        private FileChangeCollection _Changes;
        /// <summary>
        /// Its FileChange entries only carry a file name and a range; their text is empty.
        /// SaveFormattingRanges turns them into formatting jobs.
        /// </summary>
        private FileChangeCollection _FormatRanges;
        /// <summary>
        /// The new parameters, kept unique by property or field name. Declaration, doc comment and
        /// call-site code are all built from this one list, so they come out in the same order.
        /// </summary>
        private ArrayList _ParamWrappers;

        public DeclarationChanger() {
            _Changes = new FileChangeCollection();
            _FormatRanges = new FileChangeCollection();
            _ParamWrappers = new ArrayList();
        }

        /// <summary>
        /// Follows the Qualifier chain of an array type down to the first element type that is not
        /// an array. A null or non-array type comes back unchanged with rank 0, as does a chain
        /// that never reaches a non-array qualifier.
        /// </summary>
        private TypeReferenceExpression GetFirstNotArray(TypeReferenceExpression type, out int rank) {
            rank = 0;
            if ((type == null) || !type.IsArrayType)
                return type;
            TypeReferenceExpression item = type;
            TypeReferenceExpression qualifier;
            while (item != null) {
                qualifier = item.Qualifier as TypeReferenceExpression;
                if (qualifier == null)
                    break;
                else if (!qualifier.IsArrayType) {
                    // The rank comes from the innermost array level, the one whose qualifier is
                    // the element type itself.
                    rank = item.Rank;
                    return qualifier;
                }
                item = qualifier;
            }
            return type;
        }

        /// <summary>
        /// Only in C++, an array whose element type resolves to a type parameter becomes the
        /// managed generic array&lt;T, rank&gt;. For example, T[,] gives element T and rank 2, so
        /// the result is array&lt;T, 2&gt;. Every other case returns the input unchanged.
        /// </summary>
        private TypeReferenceExpression TransformToTemplateIfNecessery(TypeReferenceExpression type) {
            if ((type == null) || !type.IsArrayType)
                return type;
            if (!SolriNex.Language.IsCPlusPlus)
                return type;

            int rank;
            TypeReferenceExpression canonType = GetFirstNotArray(type, out rank);
            ITypeParameter typeParameter = SolriNex.Source.GetDeclaration(canonType) as ITypeParameter;
            if (typeParameter == null)
                return type;

            // The rank number is written as the text of a type reference so that it can be the
            // second template argument.
            TypeReferenceExpression refExpressionRank = new TypeReferenceExpression(rank.ToString(), SourceRange.Empty);
            TypeReferenceExpression refExpressionArray = new TypeReferenceExpression("array", SourceRange.Empty);
            refExpressionArray.TypeArguments.Add(canonType);
            refExpressionArray.TypeArguments.Add(refExpressionRank);

            // Only the wrapping copy is marked generic and managed; refExpressionArray keeps its
            // defaults.
            TypeReferenceExpression cloneArray = new TypeReferenceExpression(refExpressionArray);
            cloneArray.TypeReferenceType = TypeReferenceType.Generic;
            cloneArray.IsManaged = true;
            return cloneArray;
        }

        /// <summary>
        /// The parent is set to resolvePoint before the transform and the simplification, so that
        /// declaration lookup and name shortening work in the scope where the new parameter will
        /// live. A null type yields null.
        /// </summary>
        private TypeReferenceExpression GetTypeReference(LanguageElement resolvePoint, IElement type) {
            if (type == null)
                return null;

            TypeReferenceExpression typeReference;
            typeReference = SourceModelUtils.CreateTypeReferenceExpression(type);
            typeReference.SetParent(resolvePoint);

            typeReference = TransformToTemplateIfNecessery(typeReference);
            typeReference = SourceModelUtils.SimplifyTypeReference(resolvePoint.FileNode, typeReference);

            return typeReference;
        }

        /// <summary>
        /// Looks for a wrapper whose PropertyOrField matches name, using a case-sensitive compare.
        /// If one exists it is reused, so two uses of p.Name give a single new parameter, and the
        /// first occurrence's type and location are the ones kept.
        /// </summary>
        private ParamWrapper AddNewParameter(LanguageElement scope, ArrayList newParams, TypeReferenceExpression type,
            string typeName, string name, string fullName) {
            ParamWrapper item = null;
            int iFind = -1;
            for (int i = 0, n = newParams.Count; i < n; i++) {
                ParamWrapper pw = newParams[i] as ParamWrapper;
                if (pw != null &&
                    (String.Compare(pw.PropertyOrField, name, false) == 0)) {
                    iFind = i;
                    break;
                }
            }
            if (iFind < 0) {
                item = new ParamWrapper(scope, type, typeName, name, fullName);
                newParams.Add(item);
            } else
                item = newParams[iFind] as ParamWrapper;

            return item;
        }

        /// <summary>
        /// Joins each non-empty parameter code with ", ". Whether a separator is added depends on
        /// the item's index in the list, not on the items that follow it.
        /// </summary>
        private string FormParamsExpansion(ArrayList paramWrappers) {
            string result = String.Empty;
            for (int i = 0, n = paramWrappers.Count; i < n; i++) {
                ParamWrapper pw = (ParamWrapper)paramWrappers[i];
                if (pw == null)
                    continue;
                string code = pw.GetParamCode(true);
                if (!SolriNex.StrUtil.IsNullOrEmpty(code)) {
                    result += code;
                    if (i != n - 1)
                        result += ", ";
                }
            }
            return result;
        }

        /// <summary>
        /// Same as the parameter join, but it uses line breaks, and it adds none when the code
        /// already ends with a line terminator, so no blank lines appear between entries.
        /// </summary>
        private string FormParamsDescriptionExpansion(ArrayList paramWrappers) {
            string result = String.Empty;
            for (int i = 0, n = paramWrappers.Count; i < n; i++) {
                ParamWrapper pw = (ParamWrapper)paramWrappers[i];
                if (pw == null)
                    continue;
                string code = pw.GetDescriptionCode(true);
                if (!SolriNex.StrUtil.IsNullOrEmpty(code)) {
                    result += code;
                    if ((i != n - 1) &&
                        !SolriNex.StrUtil.EndsWithLineTerminator(code))
                        result += "\r\n";
                }
            }
            return result;
        }

        /// <summary>
        /// Matches an attribute called "name" whose value equals the parameter name. Case
        /// sensitivity for both follows the active language. An element with no attributes yields
        /// null.
        /// </summary>
        private XmlAttribute FindAttribute(XmlElement xmlEl, string name) {
            if (xmlEl == null || xmlEl.XmlAttributes == null || xmlEl.XmlAttributes.Count == 0)
                return null;
            for (int i = 0, n = xmlEl.XmlAttributes.Count; i < n; i++) {
                XmlAttribute xmlAttr = xmlEl.XmlAttributes[i] as XmlAttribute;
                if (xmlAttr != null &&
                    String.Compare(xmlAttr.Name, "name", !SolriNex.Language.IsCaseSensitive) == 0 &&
                    String.Compare(xmlAttr.Value, name, !SolriNex.Language.IsCaseSensitive) == 0)
                    return xmlAttr;
            }
            return null;
        }

        private XmlElement FindDescription(XmlDocComment docComment, string name) {
            // The true argument makes the search go into nested elements of the doc comment; only
            // param elements are tested.
            foreach (XmlElement xmlEl in new ElementEnumerable(docComment, typeof(XmlElement), true)) {
                if (xmlEl.XmlElementType == XmlElementType.CSharpParam) {
                    XmlAttribute xmlAttr = FindAttribute(xmlEl, name);
                    if (xmlAttr != null)
                        return xmlEl;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first non-blank column of a line in the active document. Columns are
        /// 1-based, so "    int x" gives column 5.
        /// </summary>
        private SourcePoint GetLineStart(int line) {
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            string sLine = doc.GetLine(line);
            int iSpaces = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(sLine);
            return new SourcePoint(line, iSpaces + 1);
        }

        /// <summary>
        /// Same as the other overload, but the line is read from the file's text. Line is 1-based,
        /// hence line - 1. Splitting on '\n' leaves '\r' at the end of each line, which does not
        /// change the leading whitespace count.
        /// </summary>
        private SourcePoint GetLineStart(string fileName, int line) {
            string[] lines = Utils.GetText(fileName).Split('\n');
            string sLine = lines[line - 1];
            int iSpaces = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(sLine);
            return new SourcePoint(line, iSpaces + 1);
        }

        /// <summary>
        /// Finds the range of the &lt;param&gt; doc entry for param. When removing, the start is
        /// pulled back so the entry goes away with the text in front of it. It moves to the
        /// previous sibling's end when that sibling ends on the same line, otherwise to the first
        /// non-blank column of the entry's line, or to the doc comment's start for a first child.
        /// The result is empty when there is no method, doc comment or matching entry.
        /// </summary>
        private SourceRange GetParamDescriptionRange(Param param, bool removeParameter) {
            if (param == null)
                return SourceRange.Empty;

            Method method = param.GetParentMethod();
            if (method == null || method.DocComment == null)
                return SourceRange.Empty;

            XmlElement forParam = FindDescription(method.DocComment, param.Name);
            if (forParam == null)
                return SourceRange.Empty;

            SourceRange oldRange = forParam.Range;
            if (forParam.PreviousSibling != null) {
                LanguageElement prev = forParam.PreviousSibling;
                SourcePoint end = prev.Range.End;
                if (end.Line == oldRange.Start.Line)
                    oldRange.Start = prev.Range.End;
                else
                    oldRange.Start = GetLineStart(param.FileNode.FilePath, oldRange.Start.Line);
            }
            else if (forParam.Parent is XmlDocComment)
                oldRange.Start = forParam.Parent.Range.Start;

            // When keeping the parameter, an empty range at the entry's end makes the new
            // descriptions an insertion after the existing one.
            if (!removeParameter)
                oldRange = new SourceRange(forParam.Range.End, forParam.Range.End);

            return oldRange;
        }

        /// <summary>
        /// Removing replaces the parameter's own range with the new parameter code. Keeping it
        /// inserts instead: before the next parameter with a trailing ", ", or after the last
        /// parameter with a leading ", ". For example, in (int a, Person p, int b) with p kept,
        /// "string name, " goes in front of "int b".
        /// </summary>
        private void AddParamChanges(FileChangeCollection changes, Param param, ArrayList paramWrappers, bool removeParameter) {
            if (param == null || param.FileNode == null)
                return;

            string fileName = param.FileNode.FilePath;
            string newParamsCode = FormParamsExpansion(paramWrappers);
            SourceRange oldParamRange = param.Range;
            Method method = param.GetParentMethod();
            if (!removeParameter && method != null) {
                // The close parenthesis is only the default; it is replaced whenever the method
                // has parameters.
                SourcePoint insertionPoint = method.ParamCloseRange.Start;
                if (method.ParameterCount > 0)
                    insertionPoint = method.Parameters[method.ParameterCount - 1].Range.End;
                int i = method.Parameters.IndexOf(param);
                if (i < method.ParameterCount - 1) {
                    insertionPoint = method.Parameters[i + 1].Range.Start;
                    newParamsCode += ", ";
                }
                else
                    newParamsCode = ", " + newParamsCode;

                oldParamRange = new SourceRange(insertionPoint, insertionPoint);
            }
            FileChange chg = new FileChange(fileName, oldParamRange, newParamsCode);
            changes.Add(chg);
        }

        /// <summary>
        /// Skipped when the method has no doc comment. Removing replaces the old &lt;param&gt;
        /// entry with the new descriptions. Keeping adds a leading line break and inserts them
        /// after the entry.
        /// </summary>
        private void AddDocCommentChanges(
            FileChangeCollection changes, Param param, ArrayList paramWrappers, bool removeParameter) {
            if (param == null || param.FileNode == null)
                return;
            Method method = param.GetParentMethod();
            if (method == null || method.DocComment == null)
                return;
            string fileName = param.FileNode.FilePath;
            string newParamDescr = FormParamsDescriptionExpansion(paramWrappers);
            SourceRange oldParamDescrRange = GetParamDescriptionRange(param, removeParameter);
            if (!removeParameter)
                newParamDescr = "\r\n" + newParamDescr;

            FileChange chg = new FileChange(fileName, oldParamDescrRange, newParamDescr);
            changes.Add(chg);
        }

        /// <summary>
        /// Records the method's full block range so that the method can be reformatted after the
        /// edits. The empty text shows that only the range is used.
        /// </summary>
        private void AddFormatting(Method method) {
            if (method == null || method.FileNode == null)
                return;
            string fileName = method.FileNode.FilePath;
            SourceRange fullRange = method.GetFullBlockRange(BlockElements.All);
            FileChange chg = new FileChange(fileName, fullRange, string.Empty);
            _FormatRanges.Add(chg);
        }

        /// <summary>
        /// Spans from the reference to the end of its parent, stepping over a method reference so
        /// that the whole call is covered. For p in p.Name this is "p.Name"; for p in p.GetName()
        /// it is "p.GetName()".
        /// </summary>
        private SourceRange GetReplaceRange(LanguageElement e) {
            if (e == null)
                return SourceRange.Empty;
            SourcePoint start = e.Range.Start;
            LanguageElement tail = e.Parent;
            if (tail is MethodReferenceExpression)
                tail = tail.Parent;
            SourcePoint end = tail.Range.End;
            return new SourceRange(start, end);
        }

        /// <summary>
        /// Generates the member access text with its leading qualifier dropped. For p.Name, the
        /// start element p's parent Name loses its qualifier, which gives "Name". This text is
        /// passed to ParamWrapper as fullName.
        /// </summary>
        private string GetPropertyOrFieldLocation(LanguageElement expr) {
            if (expr == null || expr.Parent == null)
                return string.Empty;
            LanguageElement propOrFieldElement = expr.Parent.Clone() as LanguageElement;
            LanguageElement head = QualifiedExpressionHelper.GetStartElement(propOrFieldElement);
            LanguageElement parent = head.Parent;
            ((IHasQualifier)parent).Qualifier = null;
            return SolriNex.Language.GenerateElement(propOrFieldElement);
        }

        /// <summary>
        /// Each entry is a qualifier such as p in p.Name. The type of the whole member access
        /// becomes the new parameter's type, and a wrapper keyed by the member name is added or
        /// reused. The full member access text is then replaced by the wrapper's parameter name.
        /// </summary>
        private void AddReferencesReplaceChanges(FileChangeCollection changes, LanguageElement scope,
            ArrayList references) {
            if (scope == null || references == null || references.Count == 0)
                return;

            for (int i = 0, n = references.Count; i < n; i++) {
                Expression reference = references[i] as Expression;
                Expression referenceParent = reference.Parent as Expression;
                if (reference != null && reference.FileNode != null && referenceParent != null) {
                    string memberVarTypeName = SolriNex.Refactoring.GetExpressionTypeName(referenceParent);
                    IElement type = SolriNex.Refactoring.GetExpressionType(referenceParent);
                    TypeReferenceExpression typeReference = GetTypeReference(scope, type);
                    string location = GetPropertyOrFieldLocation(reference);
                    ParamWrapper pw = AddNewParameter(scope, _ParamWrappers,
                        typeReference, memberVarTypeName, referenceParent.Name, location);
                    string fileName = reference.FileNode.Name;
                    SourceRange oldRange = GetReplaceRange(reference);
                    // The name is wrapped as a multi-link text command. SetupLinks later links
                    // each occurrence using the ranges that ApplyChanges returns.
                    string newRange = TextCommands.MultiLink(pw.ParamName);

                    FileChange chg = new FileChange(fileName, oldRange, newRange);
                    changes.Add(chg);
                }
            }
        }

        /// <summary>
        /// Whole-parameter case: every reference to the parameter within its parent scope is
        /// replaced.
        /// </summary>
        private void AddReferencesReplaceChanges(
            FileChangeCollection changes, Param param) {
            if (param == null)
                return;
            AddReferencesReplaceChanges(changes, param.Parent, param.References);
        }

        /// <summary>
        /// Resolves the member's declaration, finds its references in scope and keeps the qualified
        /// ones whose signature matches expr's; case sensitivity follows the language. Their
        /// qualifiers are then replaced. It returns the number matched, which is 0 when nothing
        /// resolves or matches, and the caller compares that count with the parameter's total
        /// references.
        /// </summary>
        private int AddReferencesReplaceChanges(FileChangeCollection changes,
            LanguageElement scope, Expression expr) {
            IElement declaration = SolriNex.Source.GetDeclaration(expr);
            if (declaration == null)
                return 0;

            ReferenceSearcher refSearcher = new ReferenceSearcher();
            IElementCollection col = refSearcher.FindLiteReferences(scope, declaration);
            if (col == null || col.Count == 0)
                return 0;

            LanguageElementCollection refList = LanguageElementRestorer.ConvertToLanguageElements(col);
            if (refList == null || refList.Count == 0)
                return 0;

            string mainSign = SignatureBuilder.GetSignature(expr);
            ArrayList references = new ArrayList();
            int foundCnt = 0;
            for (int i = 0; i < refList.Count; i++) {
                IHasQualifier hasQualifier = refList[i] as IHasQualifier;
                Expression refExpr = refList[i] as Expression;
                if (refExpr != null && hasQualifier != null &&
                    hasQualifier.Qualifier != null) {
                    string refSign = SignatureBuilder.GetSignature(refExpr);
                    Boolean match;
                    match = (String.Compare(mainSign, refSign, !SolriNex.Language.IsCaseSensitive) == 0);
                    if (match) {
                        references.Add(hasQualifier.Qualifier);
                        foundCnt++;
                    }
                }
            }

            AddReferencesReplaceChanges(changes, scope, references);
            return foundCnt;
        }

        private void AddReplaceChanges(FileChangeCollection changes,
            Param param, Method prototype, Method implementation) {
            Param declaredPrototypeParam = Utils.FindParamInMethod(prototype, param);
            Param declaredImplementationParam = Utils.FindParamInMethod(implementation, param);
            // to fix ambigouse params references after using multilids
            AddReferencesReplaceChanges(changes, declaredImplementationParam);
            // References are handled before the parameter and doc edits because those edits build
            // their code from _ParamWrappers, which this step fills.
            AddParamChanges(changes, declaredPrototypeParam, _ParamWrappers, true);
            AddParamChanges(changes, declaredImplementationParam, _ParamWrappers, true);
            AddDocCommentChanges(changes, declaredPrototypeParam, _ParamWrappers, true);
            AddDocCommentChanges(changes, declaredImplementationParam, _ParamWrappers, true);
            // Both methods are queued for formatting because each one's parameter list is edited.
            AddFormatting(prototype);
            AddFormatting(implementation);
        }

        /// <summary>
        /// Resolves the first element of a qualified expression (p in p.Address.City) and returns
        /// its declaration only if that declaration is a parameter.
        /// </summary>
        private Param GetParameter(Expression expr) {
            Expression refExprStart = QualifiedExpressionHelper.GetStartElement(expr) as Expression;
            if (refExprStart == null)
                return null;

            IElement decl = SolriNex.Source.GetDeclaration(refExprStart);
            if (decl == null)
                return null;

            return decl.ToLanguageElement() as Param;
        }

        /// <summary>
        /// Member case. If every reference of the parameter is one of the matched accesses, the
        /// parameter has no other use, so replaceParameter becomes true and it is removed.
        /// Otherwise the new parameters are inserted beside it. For example, p used three times,
        /// two of them as p.Name, gives 2 ≠ 3, so p stays. Nothing is added when the parameter is
        /// unresolved or nothing matches.
        /// </summary>
        private void AddReplaceChanges(FileChangeCollection changes,
            Expression expr, Method prototype, Method implementation, out bool replaceParameter) {
            replaceParameter = false;
            if (expr == null || implementation == null)
                return;

            Param param = GetParameter(expr);
            if (param == null)
                return;

            Param prototypeParam = Utils.FindParamInMethod(prototype, param);
            Param implementationParam = Utils.FindParamInMethod(implementation, param);
            int refCount = AddReferencesReplaceChanges(changes, implementation, expr);
            if (refCount == 0)
                return;

            ArrayList referencesList = param.References;
            replaceParameter = refCount == referencesList.Count;
            AddParamChanges(changes, prototypeParam, _ParamWrappers, replaceParameter);
            AddParamChanges(changes, implementationParam, _ParamWrappers, replaceParameter);
            AddDocCommentChanges(changes, prototypeParam, _ParamWrappers, replaceParameter);
            AddDocCommentChanges(changes, implementationParam, _ParamWrappers, replaceParameter);
            AddFormatting(prototype);
            AddFormatting(implementation);
        }

        /// <summary>
        /// Only changes whose Data is FormatArgs and whose text is non-empty are reworked. The text
        /// is trimmed, a line break plus indent is added in front if the start point needs one, and
        /// a line break is added after if the end point needs one.
        /// </summary>
        private void ProcessChanges(FileChangeCollection changes) {
            if (changes == null || changes.Count == 0) {
                return;
            }
            for (int i = 0; i < changes.Count; i++) {
                FileChange chg = changes[i];
                if (chg == null || SolriNex.StrUtil.IsNullOrEmpty(chg.Text) ||
                    !(chg.Data is FormatArgs)) {
                    continue;
                }
                string newText = chg.Text;
                FormatArgs formatArgs = (FormatArgs)chg.Data;
                // Clearing Data means a change that has been reworked is skipped if this runs
                // again.
                chg.Data = null;

                newText = newText.Trim();

                string fileText = Utils.GetText(chg.Path);
                if (SolriNex.StrUtil.IsStartLineTerminatorNeeded(fileText, chg.Range.Start)) {
                    newText = "\r\n" + formatArgs.Indent + newText;
                }
                if (SolriNex.StrUtil.IsEndLineTerminatorNeeded(fileText, chg.Range.End)) {
                    // An end at column 1 means the inserted text will begin a line, so the indent
                    // goes in front. Past column 1, the indent goes after the line break to
                    // realign the text that follows.
                    if (chg.Range.End.Offset == 1) {
                        newText = formatArgs.Indent + newText;
                    }
                    newText += "\r\n";

                    if (chg.Range.End.Offset > 1) {
                        newText += formatArgs.Indent;
                    }
                }
                chg.Text = newText;
            }
        }

        /// <summary>
        /// Marks the start of the active parameter so the caret can be put back after the edits.
        /// Returns null when e is not in a parameter.
        /// </summary>
        private EditPoint SaveCaretPos(LanguageElement element) {
            Param param = Utils.GetActiveParameter(element);
            if (param == null)
                return null;
            return SolriNex.EditPoints.New(
                SolriNex.Documents.ActiveTextDocument,
                param.Range.Start);
        }

        private void PlaceCaret(EditPoint point) {
            if (point == (EditPoint)null)
                return;
            TextView view = SolriNex.TextViews.Active;
            // The caret moves to the line and offset the edit point holds when this runs, which is
            // after the changes.
            if (view != null)
                view.Caret.MoveTo(new SourcePoint(point.Line, point.Offset));
        }

        /// <summary>
        /// Returns the ranges produced by ApplyChanges, which SetupLinks uses, or null when there
        /// is nothing to apply. The caret position is taken before the changes and restored after
        /// them.
        /// </summary>
        private FileSourceRangeCollection ExecuteChanges(LanguageElement e) {
            if (_Changes == null || _Changes.Count == 0)
                return null;

            EditPoint caretPos = SaveCaretPos(e);
            FileSourceRangeCollection result = SolriNex.File.ApplyChanges(_Changes, false);
            PlaceCaret(caretPos);
            return result;
        }

        /// <summary>
        /// Opens the file's buffer if it is not loaded. Every SourceRange carried in the range's
        /// Data becomes a multi-link with its current text; entries without such data are skipped.
        /// </summary>
        private void SetupLink(FileSourceRange linkRange) {
            string fileName = linkRange.File.Name;
            ITextBuffer buffer = SolriNex.TextBuffers[fileName];
            if (buffer == null)
                buffer = SolriNex.TextBuffers.Open(fileName);
            if (buffer == null)
                return;
            SourceRange[] ranges = linkRange.Data as SourceRange[];
            if (ranges == null)
                return;
            foreach (SourceRange range in ranges) {
                string text = buffer.GetText(range);
                SolriNex.LinkedIdentifiers.AddMultiLink(buffer, range, text);
            }
        }

        private void SetupLinks(FileSourceRangeCollection linkRanges) {
            if (linkRanges == null)
                return;
            // All links are created inside one container group. The finally block closes the group
            // even if setting up a link throws.
            IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try {
                for (int i = 0; i < linkRanges.Count; i++)
                    SetupLink(linkRanges[i]);
            }
            finally {
                group.Close();
            }
        }

        /// <summary>
        /// Reparses first because the edits changed the text. It then selects the first linked
        /// identifier inside the active method, so typing renames every linked occurrence.
        /// </summary>
        private void SelectActiveLink() {
            SolriNex.Source.ParseIfTextChanged();
            LanguageElement scope = Utils.GetActiveMethod(SolriNex.Source.Active);
            if (scope == null)
                return;
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            ILinkedIdentifier[] links = SolriNex.LinkedIdentifiers.Find(doc, scope.Range);
            if (links != null && links.Length > 0) {
                TextView view = SolriNex.Documents.ActiveTextView;
                view.Selection.Set(links[0].Range);
                links[0].Invalidate();
            }
        }

        private void FormatFiles(FileFormattingCollection formatRanges) {
            if (formatRanges == null || formatRanges.Count == 0)
                return;
            formatRanges.Execute();
        }

        /// <summary>
        /// Groups the recorded ranges by file, one FileFormatting per file holding all of that
        /// file's ranges. Returns null when nothing was recorded.
        /// </summary>
        private FileFormattingCollection SaveFormattingRanges(FileChangeCollection formatRanges) {
            if (formatRanges == null || formatRanges.Count == 0)
                return null;
            FileFormattingCollection formattings = new FileFormattingCollection();

            GroupedFileChanges groupedFormatRangess = new GroupedFileChanges();
            groupedFormatRangess.AddRange(formatRanges);
            foreach (DictionaryEntry item in groupedFormatRangess.Groups) {
                string fileName = (string)item.Key;
                FileFormatting formatting = new FileFormatting(fileName);
                FileChangeCollection fileRanges = (FileChangeCollection)item.Value;
                for (int i = 0; i < fileRanges.Count; i++)
                    formatting.AddFormatRange(fileRanges[i].Range);
                formattings.Add(formatting);
            }
            return formattings;
        }

        private void ClearSelectionIfNeeded() {
            TextView view = SolriNex.Documents.ActiveTextView;
            if (view != null && view.Selection != null && view.Selection.Exists)
                view.Selection.Clear();
        }

        /// <summary>
        /// First step. It clears all state, finds the method at e and its prototype, and uses the
        /// method itself when no separate implementation exists. A parameter at e takes the
        /// whole-parameter path. A reference expression takes the member path, and a method name
        /// inside a call is widened to the call. Returns false when there is no method or e is
        /// neither; replaceParameter stays true unless the member path sets it.
        /// </summary>
        public bool PrepareDeclarationReplacements(LanguageElement e, out bool replaceParameter) {
            Clear();
            replaceParameter = true;
            Method method = Utils.GetActiveMethod(e);
            if (method == null)
                return false;
            Method prototype = Utils.GetPrototype(method);
            Method implementation = (Utils.GetImplementation(method as MethodPrototype));
            if (implementation == null)
                implementation = method;
            Param param = Utils.GetActiveParameter(e);
            if (param != null) {
                AddReplaceChanges(_Changes, param, prototype, implementation);
                return true;
            }
            ReferenceExpressionBase refExpr = e as ReferenceExpressionBase;
            if (refExpr != null) {
                Expression expr = refExpr;
                if (refExpr is MethodReferenceExpression &&
                    refExpr.Parent is MethodCallExpression) {
                    expr = refExpr.Parent as Expression;
                }
                AddReplaceChanges(_Changes, expr, prototype, implementation, out replaceParameter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Second step. It locates the parameter, either at e or through the reference's leading
        /// qualifier, and its position. It then lets ReferencesChanger add call-site edits to the
        /// shared collections, using the wrappers gathered by the first step. The prototype falls
        /// back to the method itself.
        /// </summary>
        public void PrepareReferenceReplacements(LanguageElement e, bool replaceParameter) {
            if (e == null)
                return;
            Method method = Utils.GetActiveMethod(e);
            if (method == null)
                return;
            Method prototype = Utils.GetPrototype(method);
            if (prototype == null)
                prototype = method;
            LanguageElement param = Utils.GetActiveParameter(e);
            if (param == null && e is ReferenceExpressionBase)
                param = GetParameter(e as ReferenceExpressionBase);
            if (param == null)
                return;
            int paramPos = Utils.GetActiveParameterPos(param);
            ReferencesChanger changer = new ReferencesChanger();
            changer.CollectReplacements(_Changes, prototype, paramPos, _ParamWrappers, replaceParameter, _FormatRanges);
        }

        /// <summary>
        /// Returns true as soon as a change's path differs, case-insensitively, from the first
        /// non-empty path seen.
        /// </summary>
        private bool HasChangesInMultiFiles() {
            if (_Changes == null)
                return false;

            string file = null;
            for (int i = 0; i < _Changes.Count; i++) {
                string chgFile = _Changes[i].Path;
                if (string.IsNullOrEmpty(file))
                    file = chgFile;
                else if (String.Compare(file, chgFile, true) != 0)
                    return true;
            }
            return false;
        }

        public void Execute(LanguageElement e) {
            if (e == null)
                return;

            // The active parameter, when there is one, decides where the caret is restored.
            LanguageElement scope = Utils.GetActiveParameter(e);
            if (scope == null)
                scope = e;

            // Formatting ranges are captured before any edit is applied.
            FileFormattingCollection formatRanges = SaveFormattingRanges(_FormatRanges);
            // Edits, links and formatting happen inside one compound action, so they can be undone
            // as one step. The finally block closes the action even on failure.
            ICompoundAction ca = SolriNex.TextBuffers.NewMultiFileCompoundAction("Decompose Parameter", true);
            try {
                FileSourceRangeCollection linkRanges = ExecuteChanges(scope);
                SetupLinks(linkRanges);
                ClearSelectionIfNeeded();
                FormatFiles(formatRanges);
            }
            finally {
                ca.Close();
            }
            // The link is selected after the action closes. State is then cleared so the same
            // instance can run another decomposition.
            SelectActiveLink();
            Clear();
        }

        /// <summary>
        /// Resets all three collections. PrepareDeclarationReplacements and Execute both call it.
        /// </summary>
        public void Clear() {
            _Changes.Clear();
            _FormatRanges.Clear();
            _ParamWrappers.Clear();
        }

        /// <summary>
        /// Exposes the live change collection that Execute will apply.
        /// </summary>
        public FileChangeCollection Changes {
            get {
                return _Changes;
            }
        }

        /// <summary>
        /// Exposes the live wrapper list shared with the call-site edits.
        /// </summary>
        public ArrayList ParamWrappers {
            get {
                return _ParamWrappers;
            }
        }
    }
}
