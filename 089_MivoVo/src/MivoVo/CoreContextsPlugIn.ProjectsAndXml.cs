/*
 * Implements the plug-in's context tests. Each ...ContextSatisfied handler reads current editor
 * state through SolriNex (the active language element, caret, document text, clipboard, project
 * references) and sets ea.Satisfied. Early exits leave that flag untouched. The helpers fall into
 * three groups: WPF detection (IsWpfFile falls back to IsWpfProject), XML navigation
 * (GetActiveElement, NamesMatch, GetElementName), and NAnt build-file checks. For NAnt,
 * IsNAntActiveFile gates every handler before ParentIsXmlNode climbs the tree. A few handlers
 * reparse first so the tree matches the latest text; no fields are declared here.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Core;

namespace MivoVo
{
    public partial class CoreContextsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Satisfied when the caret sits on the name of an element that resolves to a declaration.
        /// Class operator methods are excluded. Inside a define directive or macro info the test
        /// passes without any name check.
        /// </summary>
        private void ctxInIdentifier_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            // The optional ParseIfTextChanged parameter lets callers refresh the tree before
            // CodeActive is read; without it a stale tree may be inspected.
            if (ea.Parameters.Count > 0)
            {
                bool parseIfTextChanged = ea.Parameters.GetBool("ParseIfTextChanged");
                if (parseIfTextChanged)
                    SolriNex.Source.ParseIfTextChanged();
            }
            LanguageElement active = SolriNex.Source.CodeActive;
            if (active == null) return;
            Method validMethod = active as Method;
            if (validMethod != null && validMethod.IsClassOperator)
                return;

            // This shortcut must come before the name-range test, because directive text is not
            // expected to have a declaration to resolve.
            if (InDefineDirectiveOrMacroInfo())
            {
                ea.Satisfied = true;
                return;
            }
            // GetGenericParentIfNeeded may substitute an enclosing element. Both the caret test
            // and the declaration lookup use that substitute, not the raw active element.
            LanguageElement parent = GetGenericParentIfNeeded(active);
            if (parent == null || !CaretInNameRange(parent))
                return;
            ea.Satisfied = GetDeclaration(parent) != null;
        }

        private void ctxSelectionName_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            // Passes only when the selection covers exactly the name range of CodeActive, as
            // judged by SelectionEqualsNameRange.
            ea.Satisfied = SelectionEqualsNameRange(SolriNex.Source.CodeActive);
        }

        private void ctxBeforeFirstChar_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            // True while the caret has no non-whitespace text before it on the line, i.e. it is in
            // leading indentation or on a blank line.
            ea.Satisfied = !CheckAfterNonWhiteSpace();
        }

        private void ctxAtCompilerDirectiveLine_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            ea.Satisfied = SolriNex.Caret.AtCompilerDirective;
        }

        /// <summary>
        /// Satisfied when the active element starts at the same offset as its enclosing
        /// ParentingStatement. An element whose parent is some other kind of node never satisfies
        /// this.
        /// </summary>
        private void ctxNeedsIndenting_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            LanguageElement element = SolriNex.Source.Active;
            if (element == null) return;

            ParentingStatement parent = element.Parent as ParentingStatement;
            if (parent == null) return;

            ea.Satisfied = element.StartOffset == parent.StartOffset;
        }

        private void ctxInEvent_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            ea.Satisfied = SolriNex.Source.ActiveEvent != null;
        }

        private void ctxInEventAccessor_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            ea.Satisfied = SolriNex.Source.ActiveEventAccessor != null;
        }

        /// <summary>
        /// The using statement is either the active element itself or its nearest UsingStatement
        /// ancestor, so the caret may be deep inside the parenthesized expression.
        /// </summary>
        private void ctxInUsingExpression_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            LanguageElement element = SolriNex.Source.Active;
            if (element == null) return;
            UsingStatement usingStatement = element as UsingStatement;
            if (usingStatement == null)
                usingStatement = element.GetParent(LanguageElementType.UsingStatement) as UsingStatement;
            if (usingStatement == null) return;
            SourcePoint caretPosition = SolriNex.Caret.SourcePoint;
            SourceRange parensRange = usingStatement.ParensRange;
            // The caret must lie strictly inside the parentheses. Sitting exactly on
            // ParensRange.Start or End fails, even though Contains would accept those points.
            ea.Satisfied = parensRange.Contains(caretPosition) 
                && parensRange.Start != caretPosition 
                && parensRange.End != caretPosition;
        }

        private void ctxInXPOPersistentClass_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            ea.Satisfied = SolriNex.XPO.IsPersistent(SolriNex.Source.ActiveClass);
        }

        /// <summary>
        /// Satisfied when the caret lies between the first "=" of the active declaration and its
        /// statement terminator, i.e. within the initializer value.
        /// </summary>
        private void ctxInFieldInitializer_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            BaseVariable declaration = SolriNex.Source.ActiveDeclaration;
            if (declaration == null) return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (document == null) return;
            SourceRange range = declaration.Range;
            string text = document.GetText(range);
            if (SolriNex.StrUtil.IsNullOrEmpty(text))
                return;
            // Only the first "=" counts. A declaration without one has no initializer, so the test
            // fails.
            int index = text.IndexOf("=");
            if (index < 0)
                return;
            SourcePoint caretPosition = SolriNex.Caret.SourcePoint;
            // Example: the declaration "int x = 5;" starts at offset 4 and "=" is at index 6.
            // Start becomes offset 4+6+1 = 11, just past "=". End is the declaration's end offset
            // minus the terminator length (1 for ";").
            SourcePoint start = new SourcePoint(range.Start.Line, range.Start.Offset + index + 1);
            SourcePoint end = new SourcePoint(range.End.Line, range.End.Offset - SolriNex.Language.StatementTerminator.Length);
            // When the terminator adjustment puts end before start, the range would be inverted,
            // so the test fails.
            if (end < start) return;
            SourceRange fieldDeclarationRange = new SourceRange(start, end);
            ea.Satisfied = fieldDeclarationRange.Contains(caretPosition);
        }

        /// <summary>
        /// A project counts as WPF if it references any one of the three core WPF assemblies; the
        /// first hit returns true. A null project is treated as not WPF.
        /// </summary>
        private bool IsWpfProject(ProjectElement project)
        {
            if (project == null) return false;
            string[] wpfAssemblies = {"PresentationCore", "PresentationFramework", "WindowsBase" };
            foreach (string wpfAssembly in wpfAssemblies)
                if (project.FindAssembly(wpfAssembly, "31bf3856ad364e35", null, true) != null)
                    return true;
            return false;
        }

        /// <summary>
        /// Decides in a fixed order. First, if the file imports any WPF namespace, it is WPF.
        /// Otherwise, if it imports a WinForms or drawing namespace, it is not, even when the
        /// project references WPF. Only when it imports neither does the project's references
        /// decide.
        /// </summary>
        private bool IsWpfFile(SourceFile fileNode)
        {
            if (fileNode == null) return false;
            ProjectElement project = fileNode.Project;
            if (project == null) return false;
            // Namespace comparisons follow the active language's case rules, so a case-insensitive
            // language also matches "system.windows".
            bool ignoreCase = !SolriNex.Language.IsCaseSensitive;
            string[] wpfNamespaces = 
            {
                "System.Windows",
                "System.Windows.Controls",
                "System.Windows.Input",
                "System.Windows.Media",
                "System.Windows.Documents"
            };
            string[] winFormNamespaces =
            {
                "System.Windows.Forms",
                "System.Drawing"
            };
            // Uses the namespaces the project reports as imported by this file, not just the using
            // lines visible in the file text.
            StringCollection fileNamespaces = project.GetFileImportedNamespaces(fileNode);
            if (ContainsNamespace(fileNamespaces, wpfNamespaces, ignoreCase)) return true;
            if (ContainsNamespace(fileNamespaces, winFormNamespaces, ignoreCase)) return false;
            return IsWpfProject(project);
        }
        /// <summary>
        /// Compares whole names, never prefixes. Importing "System.Windows.Forms" therefore does
        /// not match the "System.Windows" entry. An empty test list or namespace collection returns
        /// false.
        /// </summary>
        private bool ContainsNamespace(StringCollection namespaces, string[] testNames, bool ignoreCase)
        {
            foreach (string testName in testNames)
                foreach (string namespaceName in namespaces)
                    if (string.Compare(namespaceName, testName, ignoreCase) == 0) return true;
            return false;
        }
        private void ctxProjectIsWPF_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            ea.Satisfied = IsWpfProject(SolriNex.Source.ActiveProject);
        }

        private void ctxFileIsWPF_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            ea.Satisfied = IsWpfFile(SolriNex.Source.ActiveSourceFile);
        }

        /// <summary>
        /// Checks whether the caret line looks like a variable declaration ending in varName. Query
        /// identifiers count immediately. Otherwise the caret must be at the end of the line, and
        /// the line must read either "type name" or, in the Delphi-style case, begin with an
        /// accessibility keyword.
        /// </summary>
        private void ctxAppearsToDeclare_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            TextDocument activeDocument = SolriNex.Documents.ActiveTextDocument;
            if (activeDocument == null)
                return;
            // Reparsing first ensures the QueryIdent check sees the current text rather than an
            // older tree.
            SolriNex.Source.ParseIfTextChanged();
            LanguageElement current = SolriNex.Source.Active;
            if (current != null && (current is QueryIdent || current.Parent is QueryIdent))
            {
                ea.Satisfied = true;
                return;
            }
            // Any non-blank text to the right of the caret means the declaration is not yet
            // complete, so the test fails.
            if (SolriNex.Caret.RightText.Trim() != String.Empty)
                return;
            string varName = ea.GetRequiredParameter("AppearsToDeclare", "varName");
            int line = SolriNex.Caret.Line;
            string lineText = activeDocument.GetLine(line).Trim();
            // Splits on single spaces and tabs. Consecutive separators yield empty tokens, so "int
            // foo" (two spaces) produces three tokens and falls outside the two-token rule.
            string[] Tokens = lineText.Split(new char[] { ' ', '\t' });
            int length = Tokens.Length;
            if (length > 2)
            {
                string lastToken = Tokens[length-1];
                if (lastToken == varName) // for Delphi
                {
                    // A trailing space is appended so the Accessibility regex from the active
                    // language's aliases sees the keyword as a separate word. Lines without that
                    // alias cannot pass this branch.
                    string firstToken = Tokens[0] + ' ';
                    string language = SolriNex.Language.Active;
                    AliasCollection aliases = SolriNex.RegEx.GetAliases(language);
                    if (aliases != null && aliases.Count > 0)
                    {
                        Alias accessibility = aliases["Accessibility"];
                        if (accessibility != null)
                        {
                            string match = accessibility.Value;
                            if (SolriNex.RegEx.IsMatch(firstToken, match))
                            {
                                ea.Satisfied = true;
                                return;
                            }
                        }
                    }
                }
            }
            // e.g. int foo - two tokens
            // verify we have two tokens (last token - varName)
            ea.Satisfied = length == 2 && Tokens[0].ToLower()!="return"
                && (SolriNex.StrUtil.IsNullOrEmpty(varName) || Tokens[1] == varName);
        }

        private void ctxSelectionEquals_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            TextView textView = SolriNex.TextViews.Active;
            // Exact, case-sensitive comparison of the selected text with the "text" parameter. A
            // missing text view fails.
            ea.Satisfied = textView != null
                && textView.Selection.Text == ea.Parameters.GetString("text");
        }

        private void ctxReferences_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            ea.Satisfied = SolriNex.Source.AssemblyReferenced(ea.GetRequiredParameter("References", "namespace"));
        }

        /// <summary>
        /// Returns the active node when it is an XmlElement, otherwise its direct parent if that is
        /// one. No further ancestors are searched.
        /// </summary>
        private static XmlElement GetActiveElement()
        {
            LanguageElement active = SolriNex.Source.Active;
            if (active == null)
                return null;
            XmlElement element = active as XmlElement;
            if (element != null)
                return element;
            return active.Parent as XmlElement;
        }

        /// <summary>
        /// Case-insensitive, so "Section" and "section" are treated as the same element name.
        /// </summary>
        private static bool NamesMatch(string name1, string name2)
        {
            return String.Compare(name1, name2, true) == 0;
        }

        private static string GetElementName(ContextSatisfiedEventArgs ea)
        {
            return ea.Parameters.GetString("elementName");
        }

        /// <summary>
        /// Compares the elementName parameter with the element returned by GetActiveElement. When
        /// the caret is inside a child node, that element is the child's direct parent.
        /// </summary>
        private void ctxParentIs_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            XmlElement activeEl = GetActiveElement();
            if (activeEl == null)
                return;
            if (NamesMatch(GetElementName(ea), activeEl.Name))
                ea.Satisfied = true;
        }

        /// <summary>
        /// Walks up the XmlElement parents from the active element and passes if any of them
        /// matches elementName. The walk stops at the first ancestor that is not an XmlElement.
        /// </summary>
        private void ctxXmlInSection_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            string elementName = GetElementName(ea);
            int infLoopCounter = 0;
            XmlElement activeEl = GetActiveElement();
            while (activeEl != null)
            {
                if (NamesMatch(elementName, activeEl.Name))
                {
                    ea.Satisfied = true;
                    return;
                }
                activeEl = activeEl.Parent as XmlElement;
                infLoopCounter++;
                // Guards against a cyclic parent chain. Up to 1001 elements (the start plus 1000
                // parents) are checked before the walk logs an error and gives up unsatisfied.
                if (infLoopCounter > 1000)
                {
                    Log.SendError(String.Format("infLoopCounter exceeded reasonable threshold for parents (in the InSection context). XML file ({0}) may have corrupt (cyclic) data.", SolriNex.Documents.ActiveFileName));
                    return;
                }
            }
        }

        private void ctxInBreakableLoop_ContextSatisfied(ContextSatisfiedEventArgs ea) 
        {
            LanguageElement currentNode = SolriNex.Source.Active;
            // Unlike most handlers here, this sets Satisfied to false explicitly when neither the
            // node nor ParentIsBreakableLoop qualifies.
            if (IsBreakableLoop(currentNode) || ParentIsBreakableLoop(currentNode))
                ea.Satisfied = true;
            else
                ea.Satisfied = false;
        }

        /// <summary>
        /// Only for, while, do and foreach count. A null element returns false, so callers need not
        /// check for null.
        /// </summary>
        private bool IsBreakableLoop(LanguageElement element)
        {
            if (element == null)
                return false;
            return element.ElementType == LanguageElementType.For
                || element.ElementType == LanguageElementType.While
                || element.ElementType == LanguageElementType.DoStatement
                || element.ElementType == LanguageElementType.ForEach;
        }

        private void ctxHasMultipleLines_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string text = SolriNex.Clipboard.GetText();
            if (SolriNex.StrUtil.IsNullOrEmpty(text))
                return;
            // Looks for Environment.NewLine, the full platform line-break sequence. Clipboard text
            // that uses a different line break is not counted as multi-line, and empty text fails
            // early.
            ea.Satisfied = text.IndexOf(Environment.NewLine) != -1;
        }

        private void ctxHasMethodName_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ClipboardEntry lastEntry = SolriNex.Clipboard.LastEntry;
            ea.Satisfied = lastEntry != null && lastEntry.HoldsMethodName;
        }

        private void ctxHasImplicitVariableName_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ClipboardEntry lastEntry = SolriNex.Clipboard.LastEntry;
            ea.Satisfied = lastEntry != null && lastEntry.HoldsImplicitVariableName;

        }

        private void ctxInStaticType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            TypeDeclaration type = SolriNex.Source.ActiveType as TypeDeclaration;
            ea.Satisfied = type != null && type.IsStatic;
        }

        private void ctxAnalysisTypeImplements_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.Implements(ea.GetRequiredParameter("Implements", "typeName"), ea.GetRequiredParameter("Implements", "interfaceName"));
        }

        private void ctxInsideMember_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Plain string equality with the active member name, so the comparison is
            // case-sensitive and must match the whole name.
            ea.Satisfied = ea.Parameters.GetString("memberName") == SolriNex.Source.ActiveMemberName;
        }

        private void ctxInsideType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = ea.Parameters.GetString("typeName") == SolriNex.Source.ActiveTypeName;
        }

        private void ctxInsideNamespace_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = ea.Parameters.GetString("namespaceName") == SolriNex.Source.ActiveNamespaceName;
        }

        /// <summary>
        /// The method lookup runs only when the clipboard's last entry has a best-guess type, or
        /// when the clipboard text is a simple identifier. Otherwise the test fails.
        /// </summary>
        private void ctxHasIdentifierWithMethod_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string clipboardText = SolriNex.Clipboard.GetText();
            string methodName = ea.GetRequiredParameter("HasIdentifierWithMethod", "methodName");
            if (SolriNex.Clipboard.LastEntry == null
                || SolriNex.StrUtil.IsNullOrEmpty(SolriNex.Clipboard.LastEntry.BestGuessType))
                if (!SolriNex.Language.IsSimpleIdentifier(clipboardText))
                    return;
            ea.Satisfied = SolriNex.Source.HasMethod(methodName);
        }

        private void ctxIsSealedType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string fullTypeName = ea.GetRequiredParameter("IsSealedType", "fullTypeName");
            ea.Satisfied = DefaultValueGenerator.IsSealedType(fullTypeName);
        }

        /// <summary>
        /// Prefers the active node. If that is not an assignment, falls back to the node just
        /// before the caret, so a caret right after an assignment still finds it.
        /// </summary>
        private Assignment GetActiveAssignment()
        {
            Assignment assignment = SolriNex.Source.Active as Assignment;
            if (assignment != null)
                return assignment;
            return SolriNex.Source.GetNodeBefore(SolriNex.Caret.SourcePoint) as Assignment;
        }

        private void ctxAnalysisAssignmentExist_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string targetTypeName = ea.GetRequiredParameter("AssignmentExist", "TypeName");
            if (String.IsNullOrEmpty(targetTypeName))
                return;
            Assignment assignment = GetActiveAssignment();
            if (assignment == null)
                return;
            Expression leftSide = assignment.LeftSide;
            if (leftSide == null)
                return;
            // The left side is resolved to its type, and that type's FullName must match TypeName
            // exactly. A side that does not resolve to a type fails.
            ITypeElement resultType = leftSide.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            ea.Satisfied = resultType != null && resultType.FullName == targetTypeName;
        }

        private void ctxCodeFixUIIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Issues.CodeFixHintIsActive;
        }

        private void ctxInPreprocessorDirective_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Caret.Location == CaretLocation.InPreprocessorDirective;
        }

        private void ctxInStyleCss_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            LanguageElement active = SolriNex.Source.Active;
            if (active == null)
                return;

            // The style definition is the active node or its nearest HtmlStyle ancestor, so the
            // caret may be anywhere inside the block.
            HtmlStyleDefinition styleDefinition = active as HtmlStyleDefinition;
            if (styleDefinition == null)
                styleDefinition = active.GetParent(LanguageElementType.HtmlStyle) as HtmlStyleDefinition;
            if (styleDefinition == null)
                return;

            HtmlAttributeCollection attributes = styleDefinition.Attributes;
            if (attributes == null || attributes.Count == 0)
                return;
            // Requires an attribute named exactly "type" with value exactly "text/css", both
            // case-sensitive. A style block with no attributes fails.
            foreach (HtmlAttribute htmlAttribute in attributes)
                if (htmlAttribute != null && htmlAttribute.Name == "type" && htmlAttribute.Value == "text/css")
                {
                    ea.Satisfied = true;
                    return;
                }
        }

        private void ctxCodeIssuesZoomWindowIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Issues != null && SolriNex.Issues.ZoomWindowHintIsActive;
        }

        /// <summary>
        /// Three conditions must all hold: the active file name is non-empty, its extension is
        /// exactly ".build" or ".nant" (case-sensitive), and the active language is XML or XAML.
        /// </summary>
        private bool IsNAntActiveFile()
        {
            string activeFileName = SolriNex.File.Active;
            if (string.IsNullOrEmpty(activeFileName))
                return false;

            string ext = Path.GetExtension(activeFileName);
            if (ext != ".build" && ext != ".nant")
                return false;

            if (!SolriNex.Language.IsXML && !SolriNex.Language.IsXAML)
                return false;
            return true;
        }

        /// <summary>
        /// Passes when the nearest enclosing HTML element of element is named "target", and the
        /// nearest one enclosing element.Parent is named "project".
        /// </summary>
        private bool ParentIsNantTarget(LanguageElement element)
        {
            if (element == null)
                return false;
            return ParentIsXmlNode(element, "target")
                && ParentIsNantProject(element.Parent);
        }

        private bool ParentIsNantProject(LanguageElement element)
        {
            return ParentIsXmlNode(element, "project");
        }

        /// <summary>
        /// Finds the nearest HtmlElement ancestor and compares its lower-cased name with nodeName.
        /// nodeName must therefore be given in lower case to ever match.
        /// </summary>
        private bool ParentIsXmlNode(LanguageElement element, string nodeName)
        {
            if (element == null || string.IsNullOrEmpty(nodeName))
                return false;
            HtmlElement parent = element.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
            if (parent == null)
                return false;
            string name = parent.Name;
            return name != null && name.ToLower() == nodeName;
        }

        private void ctxIsNAntProjectFile_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = IsNAntActiveFile();
        }

        private void ctxInNAntProject_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            if (!IsNAntActiveFile())
                return;

            LanguageElement active = SolriNex.Source.Active;
            if (active == null)
                return;
            // When the caret is in element text, the enclosing element is the text's parent;
            // otherwise the active node must itself be an element.
            HtmlElement htmlElement = active is HtmlText 
                ? active.Parent as HtmlElement 
                : SolriNex.Source.Active as HtmlElement;
            if (htmlElement == null 
                || htmlElement.Name != "project")
                return;
            // Only an element with a close tag has an inner range. The caret must fall inside it,
            // not on the opening or closing tag.
            if (!htmlElement.HasCloseTag)
                return;
            ea.Satisfied = htmlElement.InnerRange.Contains(SolriNex.Caret.SourcePoint);
        }
        private void ctxInNAntTarget_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            if (!IsNAntActiveFile())
                return;

            LanguageElement active = SolriNex.Source.Active;
            if (active == null)
                return;

            HtmlElement htmlElement = active is HtmlText 
                ? active.Parent as HtmlElement 
                : SolriNex.Source.Active as HtmlElement;
            if (htmlElement == null 
                || htmlElement.Name != "target")
                return;
            if (!htmlElement.HasCloseTag)
                return;
            if (!htmlElement.InnerRange.Contains(SolriNex.Caret.SourcePoint))
                return;

            // Reaching here means the caret is inside a "target" element's body. The target must
            // also sit within a "project" element.
            ea.Satisfied = ParentIsNantProject(htmlElement);
        }
        private void ctxInNAntTask_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            if (!IsNAntActiveFile())
                return;

            Parameter taskNameParam = ea.Parameters["TaskName"];
            if (taskNameParam == null)
                return;
            // An empty taskName matches any element directly under a target in a project; a
            // non-empty one must match the element name exactly, case-sensitively.
            string taskName = taskNameParam.Value as string;

            LanguageElement active = SolriNex.Source.Active;
            HtmlElement htmlElement = null;
            // Text or attribute nodes are mapped to their enclosing element, so the caret may be
            // inside a task's attribute or body.
            if (active is HtmlText || active is HtmlAttribute)
                htmlElement = active.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
            else
                htmlElement = SolriNex.Source.Active as HtmlElement;
            if (htmlElement == null)
                return;
            // A missing TaskName parameter fails earlier; an empty value reaches here and skips
            // the name check.
            if (!string.IsNullOrEmpty(taskName) && htmlElement.Name != taskName)
                return;
            ea.Satisfied = ParentIsNantTarget(htmlElement);
        }

        /// <summary>
        /// The active node must be an attribute whose element sits under a target in a project.
        /// Empty TaskName or AttributeName values act as wildcards, but both parameters must be
        /// present.
        /// </summary>
        private void ctxInNAntTaskAttribute_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            if (!IsNAntActiveFile())
                return;

            Parameter taskNameParam = ea.Parameters["TaskName"];
            Parameter attributeNameParam = ea.Parameters["AttributeName"];

            if (taskNameParam == null || attributeNameParam == null)
                return;
            string taskName = taskNameParam.Value as string;
            string attributeName = attributeNameParam.Value as string;

            HtmlAttribute htmlAttribute = SolriNex.Source.Active as HtmlAttribute;
            if (htmlAttribute == null)
                return;
            HtmlElement htmlElement = htmlAttribute.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
            if (htmlElement == null)
                return;
            if (!string.IsNullOrEmpty(taskName) && htmlElement.Name != taskName)
                return;
            if (!string.IsNullOrEmpty(attributeName) && htmlAttribute.Name != attributeName)
                return;
            ea.Satisfied = ParentIsNantTarget(htmlElement);
        }

    }

}
