/*
 * Answers the plug-in's editor context queries. Each ctx..._ContextSatisfied handler receives a
 * ContextSatisfiedEventArgs, reads SolriNex state (active element, caret, clipboard, document
 * text, IDE mode or project), and may write the outcome into ea.Satisfied. Handlers that need
 * input read named parameters through ea.Parameters or ea.GetRequiredParameter. Private helpers do
 * the heavier work: IsCaretInParens and NextCharIs scan document text near the caret,
 * ConstructorHasParameter and HasStaticMember inspect type members, and IsNative decides native
 * versus managed. Many handlers return early without assigning Satisfied, so on those paths the
 * result is whatever value the event args already held.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Diagnostics.Core;

namespace MivoVo
{
    public partial class CoreContextsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// True only when an active element exists and is an Expression instance. With nothing
        /// active the result is false.
        /// </summary>
        void ctxInExpression_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            LanguageElement element = SolriNex.Source.Active;
            ea.Satisfied = (element != null && element is Expression);
        }

        /// <summary>
        /// The keyword text comes from the "keyword" parameter and is judged by SolriNex.Language,
        /// so the answer follows whichever language that object reports.
        /// </summary>
        void ctxIsKeyword_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            Parameter param = ea.Parameters["keyword"];
            ea.Satisfied = SolriNex.Language.IsKeyword(param.ValueAsStr);
        }

        void ctxWaitingForSecondKeyOfChord_ContextSatisfied(ContextSatisfiedEventArgs e)
        {
            e.Satisfied = SolriNex.Key.WaitingForSecondKeyOfChord;
        }

        /// <summary>
        /// The design and debug contexts each compare the IDE mode to a single value, so at most
        /// one of them is satisfied at a time. In any other mode both are false.
        /// </summary>
        void ctxDesignMode_ContextSatisfied(ContextSatisfiedEventArgs e)
        {
            e.Satisfied = SolriNex.IDE.Mode == IDEMode.Design;
        }

        void ctxDebugMode_ContextSatisfied(ContextSatisfiedEventArgs e)
        {
            e.Satisfied = SolriNex.IDE.Mode == IDEMode.Debug;
        }

        /// <summary>
        /// The string overload needs an exact, case-sensitive match against the settings' version
        /// text. The enum overload below compares VisualStudioVersion values.
        /// </summary>
        bool VSVersionMatches(string version)
        {
            return (SolriNex.VSSettings.Version == version);
        }

        bool VSVersionMatches(VisualStudioVersion version)
        {
            return SolriNex.VSSettings.VisualStudioVersion == version;
        }

        /// <summary>
        /// Each version context passes one enum value to the enum overload, so at most one of these
        /// four can be satisfied at once.
        /// </summary>
        void ctxVSVersion2002_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2002);
        }

        void ctxVSVersion2003_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2003);
        }

        void ctxVSVersion2005_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2005);
        }

        void ctxVSVersion2008_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = VSVersionMatches(VisualStudioVersion.VS2008);
        }

        /// <summary>
        /// This handler only ever sets Satisfied to true. With no active element or no delegate
        /// found by GetParent, it returns without touching ea, so the prior value stands.
        /// </summary>
        void ctxInDelegateDeclaration_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // test to see if we're touching any part of the delegate
            LanguageElement element = SolriNex.Source.Active;
            if(element == null)
                return;
            element = element.GetParent(LanguageElementType.Delegate);

            if(element == null)
                return;

            if (element.ElementType == LanguageElementType.Delegate)
            {
                ea.Satisfied = true;
            }
        }

        /// <summary>
        /// Checks the caret against the node's own text rather than its parsed parameter ranges, so
        /// it works for any node whose text holds a parenthesized list. A null node gives false.
        /// </summary>
        bool IsCaretInParens(LanguageElement node)
        {
            if (node == null)
                return false;

            string available = SolriNex.Documents.ActiveTextDocument.GetText(node.Range);
            int closingParen = available.LastIndexOf(')');
            // Searching backwards from just before the last ')' finds the '(' that opens the final
            // parenthesized group in the node's text.
            int openingParen = available.LastIndexOf('(', closingParen - 1);
            SourcePoint sp = SolriNex.Caret.SourcePoint;
            // The caret is made relative to node.Range.Start so that StrUtil.ToIndex can map it to
            // an index into available, which also begins at the node's start.
            sp = sp.ExtractFromDocument(node.Range.Start);
            int spIndex = SolriNex.StrUtil.ToIndex(available, sp);

            // For "delegate void D(int a);" the '(' is at index 15 and the ')' at 21, so caret
            // indexes 16 through 21 count: just after '(' up to just before ')'.
            return (spIndex > openingParen && spIndex <= closingParen);
        }

        /// <summary>
        /// Unlike ctxInDelegateDeclaration, this handler sets Satisfied to false explicitly on each
        /// early exit.
        /// </summary>
        void ctxInDelegateParameters_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
             // test to see if we're touching any part of the delegate
            LanguageElement element = SolriNex.Source.Active;
            if(element == null)
            {
                ea.Satisfied = false;
                return;
            }
            element = element.GetParent(LanguageElementType.Delegate);
            if(element == null || element.ElementType != LanguageElementType.Delegate)
            {
                ea.Satisfied = false;
                return;
            }

            // check if we're within the ( parens of the delegate
            ea.Satisfied = IsCaretInParens(element);
        }

        void ctxInParameterBlock_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // see if we're touching a method, property, or delegate
            LanguageElement element = SolriNex.Source.Active;
            if (element == null)
            {
                ea.Satisfied = false;
                return;
            }
            // The checks run in order: array index, reference directly inside an array index,
            // method, property, delegate. The first matching element kind decides the result.
            SourcePoint sp = SolriNex.Caret.SourcePoint;
            LanguageElement outer = element.GetParent(LanguageElementType.Delegate);
            
            // the caret is in the context of an array index
            if (element.ElementType == LanguageElementType.ArrayIndex)
            {
                ea.Satisfied = true;
                return;
            }
            // or is an element _inside_ the array index
            else if (element.ElementType == LanguageElementType.Reference &&
                element.Parent != null &&
                element.Parent.ElementType == LanguageElementType.ArrayIndex)
            {
                ea.Satisfied = true;
                return;
            }
            // check for a method
            else if (element.ElementType == LanguageElementType.Method)
            {
                Method method = (Method)element;

                // Both bounds are inclusive. A caret right after '(' or right before ')' is
                // inside, while a caret on the method name or after ')' gives false.
                if (sp >= method.ParamOpenRange.End &&
                    sp <= method.ParamCloseRange.Start)
                {
                    ea.Satisfied = true;
                    return;
                }
                else
                {
                    ea.Satisfied = false;
                    return;
                }
            }
            // check for a property access
            else if (element.ElementType == LanguageElementType.Property)
            {
                Property property = (Property)element;

                // Same inclusive test as for methods, but against the property's index brackets. A
                // property without an index list depends on what those ranges hold.
                if (sp >= property.IndexOpenRange.End &&
                    sp <= property.IndexCloseRange.Start)
                {
                    ea.Satisfied = true;
                    return;
                }
                else
                {
                    ea.Satisfied = false;
                    return;
                }
                
            }
            else if (element.ElementType == LanguageElementType.Delegate)
            {
                // Delegates reuse the text-based scan from IsCaretInParens instead of parsed
                // parameter ranges.
                DelegateDefinition del = (DelegateDefinition)element;
                ea.Satisfied = IsCaretInParens(del);
                return;
            }

            // don't know what this is
            ea.Satisfied = false;
        }

        /// <summary>
        /// Returns true when the text left of the insertion point holds any non-whitespace
        /// character.
        /// </summary>
        bool CheckAfterNonWhiteSpace()
        {
            string left;

            // During a text expansion or a template availability check, the template engine's
            // LeftText is used instead of the caret's, so the test sees the text the template is
            // working against.
            if (!SolriNex.TextExpansions.IsExpanding && !SolriNex.Templates.CheckingAvailability)
                left = SolriNex.Caret.LeftText;
            else
                left = SolriNex.Templates.LeftText;

            if (left == null)
                return false;

            // A left text of "    " trims to empty and gives false. A left text of "  x = " gives
            // true. A null left text gives false.
            return (left.Trim() != string.Empty);
        }

        void ctxAfterNonWhiteSpace_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = CheckAfterNonWhiteSpace();
        }

        void ctxAtRegionStart_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Satisfied only when the caret sits exactly on the active region's start point.
            // Otherwise ea is left unchanged.
            RegionDirective curRegion = SolriNex.Source.ActiveRegion;
            if (curRegion != null)
                if (curRegion.Range.Start == SolriNex.Caret.SourcePoint)
                    ea.Satisfied = true;
        }

        void ctxAtRegionEnd_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            RegionDirective curRegion = SolriNex.Source.ActiveRegion;
            if (curRegion == null) // we're not inside a region
                return;

            // Regions spanning a single line return without satisfying the context.
            if (curRegion.Range.Height == 1) // avoids bugs
                return;                

            SourcePoint caret = SolriNex.Caret.SourcePoint;
            SourcePoint regEnd = curRegion.Range.End;
            SourcePoint regEndTok = new SourcePoint(regEnd.Line, regEnd.Offset - curRegion.EndTokenLength);

            if (caret == regEnd || caret == regEndTok )
            {
                    ea.Satisfied = true;
            }
        }

        void ctxHasEnum_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Looks at the type last captured by the clipboard, not at the code around the caret.
            // Only an enumeration sets true, and any other case leaves ea unchanged.
            ITypeElement type = SolriNex.Clipboard.LastType;
            if (type is IEnumerationElement)
            {
                ea.Satisfied = true;
            }
        }

        void ctxInCodeSnippetField_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Caret.InCodeSnippetField();
        }

        void ctxIncrementalSearchActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Editor.IncrementalSearchActive;
        }

        void ctxOnFirstLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Lines are compared as numbered from 1: the first line is 1 and the last line equals
            // doc.LineCount.
            ea.Satisfied = (SolriNex.Caret.Line == 1);
        }

        void ctxOnLastLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            // With no active text document, ea is left unchanged.
            if (doc == null)
                return;

            ea.Satisfied = (SolriNex.Caret.Line == doc.LineCount);
        }

        // some helper functions for ctxClipboardImplements_ContextSatisfied
        private bool ClipboardTypeImplements(string interfaceName)
        {
            // Uses the clipboard's last captured type, which may be null, and leaves the
            // implementation test to SolriNex.Source.Implements.
            ITypeElement lastType = SolriNex.Clipboard.LastType;
            return SolriNex.Source.Implements(lastType, interfaceName);
        }

        /// <summary>
        /// Returns true for a type with more than one constructor, or with a single constructor
        /// taking at least one parameter. One parameterless constructor gives false. Two
        /// parameterless constructors give true. A null collection gives false.
        /// </summary>
        private bool ConstructorHasParameter(IMemberElementCollection members)
        {
            if (members == null)
                return false;
            
            int ctorCount = 0;
            foreach (IMemberElement member in members)
                if (DeclarationTester.IsConstructor(member))
                {
                    ctorCount++;
                    // The second constructor found returns true immediately, before its parameters
                    // are examined.
                    if (ctorCount > 1)
                        return true;

                    IMethodElement method = (IMethodElement)member;
                    IParameterElementCollection parameters = method.Parameters;

                    if (parameters != null && parameters.Count > 0)
                        return true;
                }

            return false;
        }

        /// <summary>
        /// Only the member returned by FindMember for that name is tested, so when several members
        /// share the name, the result depends on which one FindMember returns. A null type or an
        /// unknown name gives false.
        /// </summary>
        private bool HasStaticMember(ITypeElement type, string memberName)
        {
            if (type == null)
                return false;

            IMemberElement member = type.FindMember(memberName);

            if (member == null)
                return false;

            if (member.IsStatic)
                return true;

            return false;
        }

        void ctxHasIdentifierWithProperty_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The raw clipboard text is the identifier whose property is looked up below.
            string clipboardText = SolriNex.Clipboard.GetText();

            // check for a propertyName parameter
            string propertyName = ea.GetRequiredParameter("HasIdentifierWithProperty", "propertyName");

            // verify that there's valid content in the clipboard
            // OR is simple identifier (since LastEntry seems to get nuked sometimes)
            if (SolriNex.Clipboard.LastEntry == null ||
                SolriNex.StrUtil.IsNullOrEmpty(SolriNex.Clipboard.LastEntry.BestGuessType))
            {
                // test clipboard contents to see if simple identifier first
                if(!SolriNex.Language.IsSimpleIdentifier(clipboardText))
                    return; // no washy washy results
            }

            // This point is reached either when the last clipboard entry has a best-guess type or
            // when the text is a simple identifier. In both cases HasProperty uses the raw
            // clipboard text.
            ea.Satisfied = SolriNex.Source.HasProperty(clipboardText, propertyName);
        }

        void ctxDeclaresLocal_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // These one-line handlers each fetch one required parameter, passing the context's
            // name and the parameter name to GetRequiredParameter, and forward the value to a
            // single SolriNex.Source query.
            ea.Satisfied = SolriNex.Source.DeclaresLocal(ea.GetRequiredParameter("DeclaresLocal", "localName"));
        }

        void ctxDeclaresMember_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.DeclaresMember(ea.GetRequiredParameter("DeclaresMember", "memberName"));
        }

        void ctxHasMember_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.HasMember(ea.GetRequiredParameter("HasMember", "memberName"));
        }

        void ctxInheritsFrom_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.DescendsFrom(ea.GetRequiredParameter("InheritsFrom", "typeName"));
        }

        void ctxClipboardImplements_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Unlike ctxIsDisposable, this checks the clipboard's last type against the named
            // interface, not a type given by name.
            ea.Satisfied = ClipboardTypeImplements(ea.GetRequiredParameter("Implements", "interfaceName"));
        }

        void ctxEnumerableTypeIsObject_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // assume that we don't have the desired interface
            ea.Satisfied = false;

            // get the latest declaration
            ITypeElement decl = SolriNex.Clipboard.LastType;
            if (decl == null)
                return;

            // create an expression and get the text
            TypeReferenceExpression expr = SourceModelUtils.CreateTypeReference(decl);
            // The type is turned into source text in the active language, and that text is passed
            // to Strings.Get under "EnumerableType".
            string text = SolriNex.Language.GenerateExpressionCode(expr);

            // create a new param and get the type of the enumerable
            string eType = SolriNex.Strings.Get("EnumerableType", text);

            // check for the object/System.Object type 
            if (eType.ToLower() == "object" ||
                eType.ToLower() == "system.object")
            {
                // The ToLower comparison ignores case, so "Object", "object" and "System.Object"
                // all satisfy. Other names such as "obj" leave the preset false.
                ea.Satisfied = true;
            }
        }

        void ctxInStaticClass_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            Class activeClass = SolriNex.Source.ActiveClass;
            
            if (activeClass == null)
                return;

            // With no active class, ea is left unchanged. Otherwise the result mirrors the class's
            // static flag.
            ea.Satisfied = activeClass.IsStatic;
        }

        void ctxHasStaticInitializer_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeName = ea.GetRequiredParameter("HasStaticInitializer", "typeFullName");

            ea.Satisfied = SolriNex.Source.HasStaticInitializer(typeName); 
            // The outcome is also sent to the diagnostics log together with the type name.
            Log.SendBool(ImageType.Misc, "HasStaticInitializer -- " + typeName,  ea.Satisfied);
        }

        void ctxIsBuiltInType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeName = ea.GetRequiredParameter("IsBuiltInType", "typeFullName");

            ea.Satisfied = SolriNex.Language.IsBuiltInType(typeName);
        }

        void ctxConstructorHasParameter_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeName = ea.GetRequiredParameter("ConstructorHasParameter", "typeFullName");
            // A null member collection makes ConstructorHasParameter return false. The outcome is
            // logged like HasStaticInitializer.
            ITypeElement  type = SolriNex.Source.FindType(typeName);
            IMemberElementCollection mbrCol = SolriNex.Source.GetMemberElements(type);

            ea.Satisfied = ConstructorHasParameter(mbrCol);
            Log.SendBool(ImageType.Misc, "ConstructorHasParameter -- " + typeName, ea.Satisfied);
        }

        void ctxInMethodBlock_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            Method actMethod = SolriNex.Source.ActiveMethod;

            if (actMethod == null)
                return;

            SourcePoint caret = SolriNex.Caret.SourcePoint;
            // The range runs from the end of the block's opening token to the start of its closing
            // token, so a caret on a brace itself is outside.
            SourceRange activeRange = new SourceRange(actMethod.BlockStart.End, actMethod.BlockEnd.Start);

            // When those two points coincide and give an empty range, the method's BlockCodeRange
            // is used instead.
            if (activeRange.IsEmpty)
                activeRange = actMethod.BlockCodeRange;

            ea.Satisfied = activeRange.Contains(caret);
        }

        void ctxHasStaticMember_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeName = ea.GetRequiredParameter("HasStaticMember", "typeFullName");
            string memberName = ea.GetRequiredParameter("HasStaticMember", "memberName");

            ITypeElement type = SolriNex.Source.FindType(typeName);
            // A type name that FindType cannot resolve yields null, which HasStaticMember treats
            // as false.
            ea.Satisfied = HasStaticMember(type, memberName);
        }

        void ctxIsNamespaceReferenced_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string nameSp = ea.GetRequiredParameter("IsNamespaceReferenced", "namespace");
            LanguageElementCollection nsRefs = SolriNex.Refactoring.FindAllNamespaceReferences(SolriNex.Source.ActiveFileNode, false);
            
            if (nsRefs == null)
                return;

            // Matching is an exact, case-sensitive == on the namespace name, and the loop stops at
            // the first hit. With no match or null references, ea is left unchanged.
            foreach( NamespaceReference nsRef in nsRefs)
                if (nsRef.Name == nameSp)
                {
                    ea.Satisfied = true;
                    break;
                }
        }

        void ctxIsDisposable_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Disposability is decided by whether the named type implements System.IDisposable by
            // its full name.
            ea.Satisfied = SolriNex.Source.Implements(ea.GetRequiredParameter("IsDisposable", "fullTypeName"), "System.IDisposable");
        }

        void ctxIsValueType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string typeName = ea.GetRequiredParameter("IsValueType", "fullTypeName");
            // The value-type test is delegated to DefaultValueGenerator using the required full
            // type name.
            ea.Satisfied = DefaultValueGenerator.IsValueType(typeName);
        }

        void ctxInSwitch_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            LanguageElement active = SolriNex.Source.Active;
            if (active == null)
                return; // leave it as is

            // True when the active element is itself a switch or has a switch ancestor. Otherwise
            // ea is left unchanged. The case handler below follows the same pattern for case
            // labels.
            if (active.ElementType == LanguageElementType.Switch)
            {
                ea.Satisfied = true;
                return;
            }

            LanguageElement ele = active.GetParent(LanguageElementType.Switch);
            if (ele != null)
            {
                ea.Satisfied = true;
                return;
            }
        }
        
        void ctxInCase_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            LanguageElement active = SolriNex.Source.Active;
            if (active == null)
                return; // leave it as is

            if (active.ElementType == LanguageElementType.SwitchCase)
            {
                ea.Satisfied = true;
                return;
            }

            LanguageElement ele = active.GetParent(LanguageElementType.SwitchCase);
            if (ele != null)
            {
                ea.Satisfied = true;
                return;
            }
        }

        void ctxDeclaresLocalOfType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.DeclaresLocalOfType(ea.GetRequiredParameter("DeclaresLocalOfType", "fullName"));
        }

        // Search the parser source code model starting at startPos going
        // through each line one-by-one and search for the nextChar. 
        // Return "true" and nextCharPos if the nextChar has been found;
        // return false otherwise.  If the nextChar is non-whitespace and
        // not found, we terminate the search with false.

        bool NextCharIs(TextDocument document, SourcePoint startPos, char nextChar,
            out SourcePoint nextCharPos)
        {
            // The out value is set first so it is defined on every return path, including the null
            // document.
            nextCharPos = SourcePoint.Empty;

            if (document == null)
                return false;

            string prefix, suffix;
            SourcePoint pos = startPos;

            do
            {
                /// move through each line to read text
                document.GetSurroundingText(pos, out prefix, out suffix);
                // TrimStart drops leading whitespace, so suff[0] is the first non-whitespace
                // character after pos, and the difference in length counts the skipped whitespace.
                string suff = suffix.TrimStart();

                /// This line contained nothing but whitespace, check the next line
                if (suff.Length == 0)
                {
                    // A blank remainder moves the scan to column 1 of the next line. The continue
                    // jumps to the loop condition, which can end the search.
                    pos = new SourcePoint(pos.Line + 1, 1);
                    continue;
                }

                /// That wasn't the character that we wanted, so bail out
                else if (suff[0] != nextChar)
                    break;
                else
                {
                    /// We found the desired character
                    int charIndex = pos.Offset + (suffix.Length - suff.Length) + 1;
                    // With pos.Offset 5, suffix "  {" (length 3) and suff "{" (length 1),
                    // charIndex is 5 + 2 + 1 = 8.
                    nextCharPos = new SourcePoint(pos.Line, charIndex);
                    return true;
                }
            }
            while (pos.Line + 1 < document.LineCount);

            // Reached when the first non-whitespace character differs from nextChar, or when the
            // loop condition stops the scan before a match.
            return false;
        }

        void ctxBlockFollowsCaret_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            if(doc == null)
                return;

            // The scan starts at the caret, so only whitespace, possibly across lines, may stand
            // between the caret and the '{'.
            SourcePoint startPos = SolriNex.Caret.SourcePoint;
            SourcePoint nextCharPos;

            // We're not checking for a } because "{ }" is inserted by the parser when template
            // expansion occurs. Thus, the templares is technically complete and the "{"
            // should be sufficient.
            
            if (NextCharIs(doc, startPos, '{', out nextCharPos))
                ea.Satisfied = true;
         }

        void ctxImeCompositionActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.TextViews.ImeCompositionActive;
        }

        /// <summary>
        /// Native means the active project has native compile options. With no active project, a
        /// C++ language is treated as native and any other language as not native.
        /// </summary>
        bool IsNative()
        {
            ProjectElement project = SolriNex.Source.ActiveProject;

            if (project == null)
            {
                if (SolriNex.Language.IsCPlusPlus)
                    return true;

                return false;
            }

            return (project.HasNativeCompileOptions);
        }

        void ctxIsNativeCppApp_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = IsNative();
        }

        void ctxIsManagedApp_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Always the exact opposite of the native test, so with no project and a non-C++
            // language, this context is satisfied.
            ea.Satisfied = !IsNative();
        }

        void ctxHasArrayType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ClipboardEntry entry = SolriNex.Clipboard.LastEntry;
            // True only when a clipboard entry exists and reports holding an array type.
            ea.Satisfied = entry != null && entry.HoldsArrayType;
        }

        void ctxAssemblyReferenced_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.AssemblyReferenced(ea.GetRequiredParameter("AssemblyReferenced", "assemblyName"));
        }

        void ctxInStaticMember_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The "as" cast turns any active member that is not a Member into null, and ea is then
            // left unchanged.
            Member active = SolriNex.Source.ActiveMember as Member;
            if (active == null)
                return;

            // Note that DeclareOnlyMember inherits from the Member class,
            // so even if this is set to false on an interface, we'll get
            // a positive satisified.
            ea.Satisfied = active.IsStatic;
        }

        void ctxFirstCharacterIsUppercase_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string left, right;
            SolriNex.Caret.GetSurroundingText(out left, out right);

            // Candidate template names are taken from the text left of the caret. Nothing is
            // satisfied when there are no candidates.
            System.Collections.Specialized.StringCollection names = SolriNex.Templates.GetPossibleTemplateNames(left);
            if (names == null || names.Count < 1)
                return;

            // Only the last candidate name is tested.
            int last = names.Count - 1;
            string partialName = names[last];

            if (partialName == null || partialName.Length < 1)
                return;

            // A last candidate of "Foo" gives true and one of "foo" gives false. Empty or null
            // names return earlier.
            ea.Satisfied = char.IsUpper(partialName, 0);
        }
        /// <summary>
        /// Returns the range of the element's name, or SourceRange.Empty for a null element.
        /// </summary>
        SourceRange GetNameRange(LanguageElement element)
        {
            SourceRange nameRange = SourceRange.Empty;

            if (element == null)
                return nameRange;

            nameRange = element.NameRange;

            // For an HTML attribute the value's range replaces the name's range, so caret and
            // selection tests look at the attribute value.
            if(element is HtmlAttribute)
            {
                HtmlAttribute attr = (HtmlAttribute)element;
                nameRange = attr.ValueRange;
            }

            return nameRange;
        }

        /// <summary>
        /// With no active text view, SourcePoint.Empty is returned, which callers check with
        /// IsEmpty.
        /// </summary>
        SourcePoint GetActiveCaret()
        {
            TextView view = SolriNex.Documents.ActiveTextView;
            if(view == null)
                return SourcePoint.Empty;

            return view.Caret.SourcePoint;
        }

        SourceRange GetActiveSelection()
        {
            TextView view = SolriNex.Documents.ActiveTextView;
            if(view == null)
                return SourceRange.Empty;

            // With no active view, SourceRange.Empty is returned. Otherwise the result is the
            // selection's logical range.
            return view.Selection.LogicalRange;
        }

        /// <summary>
        /// False when there is no caret or no name range. Otherwise true when the caret lies in the
        /// name range from GetNameRange.
        /// </summary>
        bool CaretInNameRange(LanguageElement element)
        {
            SourcePoint caret = GetActiveCaret();
            if(caret.IsEmpty)
                return false;

            SourceRange nameRange = GetNameRange(element);
            if(nameRange.IsEmpty)
                return false;

            return nameRange.Contains(caret);
        }

        bool SelectionEqualsNameRange(LanguageElement element)
        {
            SourceRange selection = GetActiveSelection();
            // Point selections are rejected, so a bare caret never counts as selecting the name.
            if(selection.IsEmpty || selection.IsPoint)
                return false;

            SourceRange nameRange = GetNameRange(element);
            if(nameRange.IsEmpty)
                return false;

            // The whole selection must equal the name range exactly. Selecting part of the name
            // gives false.
            return selection == nameRange;
        }

        LanguageElement GetGenericParentIfNeeded(LanguageElement element)
        {
            if(element == null)
                return null;

            // A GenericModifier is replaced by its parent, so callers work with the element that
            // carries the generic list.
            if(element is GenericModifier)
                return element.Parent;
            
            return element;
        }

        IElement GetDeclaration(LanguageElement active)
        {
            // An HTML attribute is resolved through its value text rather than through the element
            // alone.
            if(active is HtmlAttribute)
                return SolriNex.Source.GetDeclaration(active, ((HtmlAttribute) active).Value);

            IElement decl = SolriNex.Source.GetDeclaration(active);
            // When the normal lookup finds no declaration, GetAliasDeclaration is tried next, and
            // its result is returned even if it is null.
            if(decl == null)
                decl = GetAliasDeclaration(active);

            return decl;
        }

        bool InDefineDirectiveOrMacroInfo()
        {
            MacroInfo macinfo = SolriNex.Source.ActiveMacroInfo;
            // Any active macro info is enough on its own to return true.
            if (macinfo != null)
                return true;

            DefineDirective def = SolriNex.Source.ActiveDefineDirective;
            // A define directive counts only while the caret is inside its name range.
            return (def != null && CaretInNameRange(def));
        }
    }
}
