/*
 * Offers an editor refactoring that deletes parameters nobody reads from a method-like member's
 * declaration and rewrites every call to match. An availability check finds the member at the
 * caret, rejects members whose signature can't change, collects the unused parameters and labels
 * the menu, with a submenu when the caret is on one of several of them. A preview strikes through
 * the doomed parameters and their doc-comment entries. Apply rebuilds the call sites from the
 * untouched code, then rewrites the declaration, its doc comment and any prototypes, and finally
 * writes the call edits, all as one undo step. Both steps share the caret location, extension flag
 * and removal indexes kept in fields.
 */
using System;
using System.Drawing;
using System.Collections;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_Parameters
{
    public partial class RemoveUnusedParameterPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Container that owns the designer-created providers and change representor.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Main provider; its events drive availability, preview and apply.
        /// </summary>
        private RefactoringProvider rpRemoveParameter;
        /// <summary>
        /// Change representor whose start hands over the pending call-site edits from
        /// _CodeReplacer.
        /// </summary>
        private ChangeRepresentor crRemoveParameter;
        /// <summary>
        /// Where the caret sat at the last availability check; set by IsValidSelection and read by
        /// SetupDisplayName to pick menu captions.
        /// </summary>
        private CaretAvailabilityLocation _CaretLocation;
        /// <summary>
        /// Positions in the declaration's full parameter list (the extension "this" parameter
        /// counts as 0) that are to be removed; both preview and apply rebuild it.
        /// </summary>
        private ArrayList _RemoveParameterIndexes;
        /// <summary>
        /// Holds one document change per call site, built before the declaration is edited.
        /// </summary>
        private CodeReplacer _CodeReplacer;
        /// <summary>
        /// Set at the last successful availability check; shifts index scanning past the "this"
        /// parameter and maps call arguments to parameters.
        /// </summary>
        private bool _IsExtensionMethod;
        /// <summary>
        /// Guards the paint-event subscription so repeated previews never add a second handler.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Second provider that delegates the removal to the VSRefactorRemoveParameters helper
        /// while sharing the same availability rules.
        /// </summary>
        private RefactoringProvider rpVSRemoveParameter;
        /// <summary>
        /// Ranges struck through while the preview is shown; null when no preview is active.
        /// </summary>
        private SourceRangeCollection _ParameterRanges;

        public RemoveUnusedParameterPlugIn()
        {
            // Component setup must come first, because the text loading below overwrites the
            // designer's placeholder captions on the providers it creates.
            InitializeComponent();
            LoadUserInterfaceText();
            rpRemoveParameter.CodeIssueMessage = "Unused parameter";
        }

        public void LoadUserInterfaceText()
        {
            rpRemoveParameter.DisplayName = RemoveUnusedParameter.Name;
            rpRemoveParameter.Description = RemoveUnusedParameter.Description;
            rpRemoveParameter.ActionHintText = RemoveUnusedParameter.ActionHintText;

            this.rpVSRemoveParameter.Image = SolriNex.Resources.VisualStudioIcon;
            this.rpVSRemoveParameter.Description = RemoveUnusedParameter.Description + " " + VisualStudioCSRefactoring.Description;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer code that creates both providers and the change representor, sets their
        /// captions and flags, and wires their events to the handlers below; BeginInit and EndInit
        /// bracket the property setting.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(RemoveUnusedParameterPlugIn));
            this.rpRemoveParameter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.crRemoveParameter = new DevExpress.SolriNex.PlugInCore.ChangeRepresentor(this.components);
            this.rpVSRemoveParameter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crRemoveParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpVSRemoveParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveParameter
            // 
            this.rpRemoveParameter.ActionHintText = "$Remove Parameter(s)";
            this.rpRemoveParameter.AutoActivate = true;
            this.rpRemoveParameter.AutoUndo = false;
            this.rpRemoveParameter.Description = "$Removes unused parameters.";
            this.rpRemoveParameter.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpRemoveParameter.Image")));
            this.rpRemoveParameter.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));

            this.rpRemoveParameter.NeedsSelection = false;
            this.rpRemoveParameter.ProviderName = "Remove Parameter";
            this.rpRemoveParameter.Register = true;

            this.rpRemoveParameter.SupportsAsyncMode = false;
            this.rpRemoveParameter.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpRemoveParameter_LanguageSupported);
            this.rpRemoveParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveParameter_Apply);
            this.rpRemoveParameter.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveParameter_HidePreview);
            this.rpRemoveParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveParameter_CheckAvailability);
            this.rpRemoveParameter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveParameter_PreparePreview);
            // 
            // crRemoveParameter
            // 
            this.crRemoveParameter.IsPaused = false;
            this.crRemoveParameter.LeaveMarkers = false;
            this.crRemoveParameter.PrepareForStart += new DevExpress.SolriNex.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crRemoveParameter_PrepareForStart);
            this.crRemoveParameter.Stopped += new EventHandler(crRemoveParameter_Stopped);
            // 
            // rpVSRemoveParameter
            // 
            this.rpVSRemoveParameter.ActionHintText = "";
            this.rpVSRemoveParameter.AutoActivate = true;
            this.rpVSRemoveParameter.AutoUndo = false;
            this.rpVSRemoveParameter.Description = "Removes unused parameters from a method declaration and updates all calls accordi" +
                "ngly. This C# refactoring is part of Visual Studio.";
            this.rpVSRemoveParameter.DisplayName = "Remove Parameters";
            this.rpVSRemoveParameter.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpVSRemoveParameter.Image")));
            this.rpVSRemoveParameter.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));

            this.rpVSRemoveParameter.NeedsSelection = false;
            this.rpVSRemoveParameter.ProviderName = "Remove Parameters (VS)";
            this.rpVSRemoveParameter.Register = true;

            this.rpVSRemoveParameter.SupportsAsyncMode = false;
            this.rpVSRemoveParameter.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpVSRemoveParameter_LanguageSupported);
            this.rpVSRemoveParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpVSRemoveParameter_Apply);
            this.rpVSRemoveParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpVSRemoveParameter_CheckAvailability);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crRemoveParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpVSRemoveParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
       
        /// <summary>
        /// Reports whether the type already holds a same-named method whose signature equals the
        /// one left after removal, e.g. Foo(int a, int b) with b unused clashes with an existing
        /// Foo(int a). Missing method, parameters, parent type or member list all count as no
        /// conflict.
        /// </summary>
        private bool ConflictMethodExist(Method method, LanguageElementCollection unusedParameters)
        {
            if(method == null || unusedParameters == null)
                return false;
            ITypeElement parentClass = method.GetParentClassInterfaceStructOrModule() as ITypeElement;
            if(parentClass == null)
                return false;
            IMemberElementCollection members = parentClass.FindMembers(method.Name, ElementFilters.Method, false);
            if(members == null)
                return false;
            // The clone carries the shortened parameter list, so the original method itself does
            // not match it.
            Method clone = GetResultMethodClone(method, unusedParameters);
            foreach(IMemberElement member in members)
            {
                if(SignatureHelper.SignaturesMatch(ParserServices.SourceTreeResolver, clone, member as IWithParameters))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets menu and hint captions from the unused-parameter count and caret location; the
        /// second provider keeps its own fixed name. With the caret on a parameter and three unused
        /// parameters, one submenu item per name is added so the user can remove just one.
        /// </summary>
        private void SetupDisplayName(CheckAvailabilityEventArgs ea, LanguageElementCollection unusedParameters, bool isVSRefactoring)
        {
            if(isVSRefactoring)
                return;
            int count = unusedParameters.Count;
            string displayName = rpRemoveParameter.DisplayName;
            // Any other caret location leaves the captions untouched.
            switch(_CaretLocation)
            {
                case CaretAvailabilityLocation.FirstKeyword:
                case CaretAvailabilityLocation.ReturnType:
                case CaretAvailabilityLocation.MemberName:
                    if(count == 1)
                        displayName = string.Format("Remove Unused Parameter: {0}", ((Param)unusedParameters[0]).Name);
                    else                        
                        displayName = "Remove Unused Parameters";
                    ea.MenuCaption = displayName;
                    ea.HintCaption = displayName;
                    break;
                case CaretAvailabilityLocation.Parameter:
                    if(count > 1)
                    {
                        displayName = "Remove Unused Parameters";
                        foreach(Param unusedParameter in unusedParameters)
                            ea.AddSubMenuItem(unusedParameter.Name);
                    }
                    else
                        displayName = string.Format("Remove Unused Parameter: {0}", ((Param)unusedParameters[0]).Name);
                    ea.MenuCaption = displayName;
                    ea.HintCaption = displayName;
                    break;
            }
        }

        /// <summary>
        /// Rejects members whose parameter list has no body of its own to check or that the
        /// refactoring must not touch: interface members, prototypes, imported native methods,
        /// property and event accessors, and extension methods whose only parameter is the "this"
        /// one, which can never be removed.
        /// </summary>
        private bool IsValidMember(Member member)
        {
            if(member == null)
                return false;
            if(member.Parent is Interface)
                return false;
            if(member is MethodPrototype)
                return false;
            Method method = member as Method;
            if(method != null)
            {
                if(method.HasDllImportAttribute)
                    return false;
                if(method.HasCharacteristics(MethodCharacteristics.Property | MethodCharacteristics.Event))
                    return false;
                if(method.ParameterCount == 1 && method.IsExtensionMethod())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts the caret only with no text selected and only on the member name, its type, its
        /// first keyword or one of its parameters, tested in that order; the first hit decides
        /// _CaretLocation. The location is reset first so a failed check never leaves the previous
        /// one behind.
        /// </summary>
        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, LanguageElement active, Member member)
        {
            _CaretLocation = CaretAvailabilityLocation.Undefined;
            if(selection == null || active == null || member == null)
                return false;
            if(selection.Exists)
                return false;
            SourceRange memberNameRange = member.NameRange;
            if(memberNameRange.Contains(caretPos))
            {
                _CaretLocation = CaretAvailabilityLocation.MemberName;
                return true;
            }
            if(member.TypeRange.Contains(caretPos))
            {
                _CaretLocation = CaretAvailabilityLocation.ReturnType;
                return true;
            }
            SourceRange firstKeywordRange = SolriNex.Source.GetStartWordRange(member);
            if(firstKeywordRange.Contains(caretPos))
            {
                _CaretLocation = CaretAvailabilityLocation.FirstKeyword;
                return true;
            }
            Param activeParameter = GetActiveParameter(active);
            if(activeParameter != null)
            {
                // Parameters of an anonymous method inside the member belong to that expression,
                // not to the member's signature, so they are refused.
                AnonymousMethodExpression anonExp = activeParameter.Parent as AnonymousMethodExpression;
                if(anonExp != null)
                    return false;
                _CaretLocation = CaretAvailabilityLocation.Parameter;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rejects members declared explicit-interface, extern, abstract, virtual or override, and
        /// class operators.
        /// </summary>
        private bool ValidMemberAttributes(Member member)
        {
            if(member == null)
                return false;
            if(member.IsExplicitInterfaceMember)
                return false;
            if(member.IsExtern)
                return false;
            if(member.IsAbstract)
                return false;
            if(member.IsVirtual)
                return false;
            if(member.IsOverride)
                return false;
            if(member is Method && ((Method)member).IsClassOperator)
                return false;
            return true;
        }

        /// <summary>
        /// Runs the checks cheapest and most local first: member, caret position, modifiers, member
        /// kind, then the parameter scan and the conflict search over the type. Only when all pass
        /// are _IsExtensionMethod and the captions set and the refactoring exposed.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool isVSRefactoring)
        {
            Member member = GetActiveMember(ea.Element);
            if(member == null)
                return RefactoringAvailability.None;
            if(!IsValidSelection(ea.TextView.Selection, ea.Caret, ea.Element, member))
                return RefactoringAvailability.None;
            if(!ValidMemberAttributes(member))
                return RefactoringAvailability.None;
            if(!IsValidMember(member))
                return RefactoringAvailability.None;
            LanguageElementCollection unusedParameters = GetUnusedParameters(member);
			if(unusedParameters == null || unusedParameters.Count < 1)
				return RefactoringAvailability.None;
            // A non-method member passes here because ConflictMethodExist returns false for null.
            if(ConflictMethodExist(member as Method, unusedParameters))
                return RefactoringAvailability.None;
            _IsExtensionMethod = IsExtensionMethod(member);
            SetupDisplayName(ea, unusedParameters, isVSRefactoring);
            return RefactoringAvailability.Expose;
        }

        private IMethodPrototypeElement[] FindMethodPrototypes(Method method)
        {
            // A fresh resolver is made for each call; the result lists the method's declared
            // prototypes.
            SourceTreeResolver resolver = new SourceTreeResolver();
            return resolver.FindPrototypes(method);
        }

        private Param GetActiveParameter(LanguageElement active)
        {
            if(active == null)
                return null;
            if(active is Param)
                return (Param)active;
            return active.GetParent(LanguageElementType.Parameter) as Param;
        }

        /// <summary>
        /// Joins the code of every parameter whose position is absent from _RemoveParameterIndexes,
        /// which must already be set. Worked example: (int a, string b, bool c) with indexes {1}
        /// gives "int a, bool c"; removing all positions gives an empty string.
        /// </summary>
        private string GetNewParametersSignature(Member member, LanguageElementCollection allParameters)
        {
            string newSignature = string.Empty;

            if(allParameters == null)
                return newSignature;

            bool anyParam = false;
            for(int i = 0; i < allParameters.Count; i++)
            {
                Param param = allParameters[i] as Param;
                if(!_RemoveParameterIndexes.Contains(i))
                {
                    if(anyParam)
                        newSignature += ", ";
                    newSignature += GetParameterCode(param);
                    anyParam = true;
                }
            }
            return newSignature;
        }

        private string GetParameterCode(Param param)
        {
            if(param == null)
                return string.Empty;
            // The language generator may end the text with a line break, which would split the
            // signature, so it is stripped.
            string code = SolriNex.Language.GenerateElement(param);
            return SolriNex.StrUtil.RemoveLastLineTerminator(code);
        }

        /// <summary>
        /// Spans from the first parameter's start to the last one's end, so replacing it rewrites
        /// the whole list while leaving the parentheses around it. An empty or null collection
        /// yields an empty range, which callers treat as nothing to do.
        /// </summary>
        private SourceRange GetParametersRange(LanguageElementCollection parameters)
        {
            if(parameters == null)
                return SourceRange.Empty;

            if(parameters.Count < 1)
                return SourceRange.Empty;

            LanguageElement firstParameter = parameters[0];
            LanguageElement lastParameter = parameters[parameters.Count - 1];

            if(firstParameter == null || lastParameter == null)
                return SourceRange.Empty;

            // The start and end points are cloned rather than taken as the parameters' own point
            // objects.
            SourcePoint point = firstParameter.Range.Start;
            SourcePoint startPoint = point.Clone();
            point = lastParameter.Range.End;
            SourcePoint endPoint = point.Clone();
            return new SourceRange(startPoint, endPoint);
        }

        private LanguageElementCollection GetUnusedParameters(LanguageElementCollection allParameters)
        {
            LanguageElementCollection unusedParameters = new LanguageElementCollection();
            if(allParameters == null)
                return unusedParameters;

            foreach(Param parameter in allParameters)
            {
                // Unused means no references; params arrays, nameless parameters and the extension
                // "this" parameter are never offered even when unread.
                if(parameter.References.Count == 0 &&
                    !parameter.IsParamArray &&
                    !SolriNex.StrUtil.IsNullOrEmpty(parameter.Name) &&
                    !(parameter is ExtensionMethodParam))
                {
                    unusedParameters.Add(parameter);
                }
            }
            return unusedParameters;
        }

        /// <summary>
        /// The member with a parameter list that the element is or lies in (its parameters
        /// included).
        /// </summary>
        private Member GetActiveMember(LanguageElement element)
        {
            // Walks up the parent chain, so a caret inside a parameter or on the name still finds
            // the enclosing member.
            for (LanguageElement current = element; current != null; current = current.Parent)
                if (current is MemberWithParameters)
                    return (Member)current;
            return null;
        }

        private LanguageElementCollection GetAllParameters(Member member)
        {
            MemberWithParameters withParameters = member as MemberWithParameters;
            // Non-parameterised members yield an empty collection rather than null, keeping
            // callers' loops safe.
            return withParameters == null ? new LanguageElementCollection() : withParameters.Parameters;
        }

        /// <summary>
        /// The call that a reference to the member makes: the call that holds the reference, or
        /// the reference itself when it is the call.
        /// </summary>
        private LanguageElement GetMethodCallFromReference(LanguageElement reference)
        {
            // For a reference like the Foo in Foo(1, 2), the parent invocation holds the
            // arguments; if neither holds arguments the reference is returned as is.
            if (reference is IHasArguments)
                return reference;
            return reference.Parent is IHasArguments ? reference.Parent : reference;
        }

        private LanguageElementCollection GetUnusedParameters(Member member)
        {
            return GetUnusedParameters(GetAllParameters(member));
        }

        /// <summary>
        /// A submenu choice that names an unused parameter yields just that one index; otherwise,
        /// including when the name matches nothing, every unused position is returned. Scanning
        /// starts at 1 for extension methods so index 0 stays reserved for "this". Example: (int a,
        /// int b, int c) with a and c unused and submenu "c" gives [2]; no submenu gives [0, 2].
        /// </summary>
        private ArrayList GetUnusedParameterIndexes(Member member, LanguageElement active, LanguageElementCollection allParameters, LanguageElementCollection unusedParameters, SubMenuItem selectedItem)
        {
			ArrayList removableIndexes = new ArrayList();
			if(member == null || active == null || allParameters == null || unusedParameters == null)
				return removableIndexes;
            if(selectedItem != null && !SolriNex.StrUtil.IsNullOrEmpty(selectedItem.Name))
            {
                string parameterName = selectedItem.Name;
                for(int i = _IsExtensionMethod ? 1 : 0; i < allParameters.Count; i++)
                {
                    Param parameter = allParameters[i] as Param;
                    if(unusedParameters.Contains(parameter))
                    {
                        if(parameter.Name == parameterName)
                        {
                            removableIndexes.Add(i);
                            return removableIndexes;
                        }
                    }
                }
            }

            for(int i = _IsExtensionMethod ? 1 : 0; i < allParameters.Count; i++)
            {
                Param parameter = allParameters[i] as Param;
                if(unusedParameters.Contains(parameter))
                    removableIndexes.Add(i);
            }
            return removableIndexes;
        }

        /// <summary>
        /// Collects the whole range of every top-level XML element in the member's doc comment
        /// whose attribute value names a removed parameter, such as a param element for b.
        /// commentStart returns the comment's start so the caller can tidy lines down to it; it
        /// stays empty when there is no doc comment.
        /// </summary>
        private SourceRangeCollection GetUnusedXmlCommentsRanges(TextDocument document, Member member, LanguageElementCollection unusedParameters, out SourcePoint commentStart)
        {
            commentStart = SourcePoint.Empty;
            SourceRangeCollection ranges = new SourceRangeCollection();
            if(document == null || member == null || unusedParameters == null)
                return ranges;
            XmlDocComment docComment = member.DocComment;
            if(docComment  == null)
                return ranges;
            commentStart = docComment.Range.Start;
            for(int i = 0; i < docComment.NodeCount; i++)
            {
                XmlElement xmlElement = docComment.Nodes[i] as XmlElement;
                if(xmlElement != null)
                {
                    foreach(XmlAttribute attribute in xmlElement.XmlAttributes)
                    {
                        if(IsUnusedXmlDocComment(unusedParameters, attribute.Value))
                            ranges.Add(xmlElement.Range);
                    }
                }
            }
            return ranges;
        }

        /// <summary>
        /// Generates a doc comment holding only a line break and trims it, leaving the language's
        /// bare doc-comment line marker; lines reduced to just that marker are recognised with it.
        /// </summary>
        private string GetXmlCommentPrefix()
        {
            XmlDocComment xmlDocComment = new XmlDocComment();
            XmlText xmlText = new XmlText();
            xmlText.Text = "\r\n";
            xmlDocComment.AddNode(xmlText);
            string str = SolriNex.Language.GenerateElement(xmlDocComment);
            return str.Trim();
        }

        private bool IsExtensionMethod(Member member)
        {
            return member is IMethodElement && (member as IMethodElement).IsExtensionMethod();
        }

        /// <summary>
        /// Compares by exact name, so an attribute value differing in case does not match.
        /// </summary>
        private bool IsUnusedXmlDocComment(LanguageElementCollection unusedParameters, string commentName)
        {
            if(unusedParameters == null || SolriNex.StrUtil.IsNullOrEmpty(commentName))
                return false;
            foreach(LanguageElement unusedParameter in unusedParameters)
            {
                if(unusedParameter.Name == commentName)
                    return true;
            }
            return false;
        }

        private void AddArgumentToMethodCall(LanguageElement newMethodCall, Expression newArgument)
        {
            if(newMethodCall == null || newArgument == null)
                return;
            if (newMethodCall is IHasArguments)
                ((IHasArguments)newMethodCall).AddArgument(newArgument);
        }

        /// <summary>
        /// Clones the call and empties its argument list so only the kept arguments are added back.
        /// </summary>
        private LanguageElement BuildNewMethodCall(LanguageElement methodCall)
        {
            if(methodCall == null)
                return null;
            LanguageElement newMethodCall = (LanguageElement)methodCall.Clone();
			if (newMethodCall is IHasArguments)
				((IHasArguments)newMethodCall).Arguments.Clear();
            return newMethodCall;
        }

        /// <summary>
        /// Adds one document change per reference; the edit text is computed now from the unchanged
        /// source tree.
        /// </summary>
        private void FillReplacerWithDocChanges(LanguageElementCollection references)
        {
            if(references == null)
                return;
            for(int i = 0; i < references.Count; ++i)
            {
                LanguageElement reference = references[i];
                DocChangeElement docChange = GetDocChangeElement(reference);
                if(docChange != null)
                    _CodeReplacer.AddChangeElement(docChange);
            }
        }

        private DocChangeElement GetDocChangeElement(LanguageElement reference)
        {
            DocChangeElement docChange = null;
            if(reference == null)
                return docChange;
            // References outside open editors have no document, so a file proxy is used for them
            // instead.
            if(reference.Document == null)
                docChange = new DocChangeElement(SourceModelUtils.GetSourceFileProxy(reference));
            else
                docChange = new DocChangeElement((TextDocument)reference.Document);
            SetTextChange setTextChange = GetTextChangeForReference(docChange, reference);
            if(setTextChange != null)
                docChange.AddChange(setTextChange);
            return docChange;
        }

        private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
        {
            if (methodCall is IHasArguments)
                return ((IHasArguments)methodCall).Arguments;
            return new ExpressionCollection();
        }

        /// <summary>
        /// Private members can only be called from their own type, so the search stays there; any
        /// other visibility searches the whole solution.
        /// </summary>
        private LanguageElement GetMethodReferencesScope(Member member)
        {
            if(member == null)
                return null;
            if(member.Visibility == MemberVisibility.Private)
                return member.GetParentClassInterfaceStructOrModule();
            return member.Solution;
        }

        /// <summary>
        /// Builds the replacement text for one call and returns through referenceRange the span it
        /// replaces. The text is generated in the reference's own language so calls in other
        /// languages stay valid.
        /// </summary>
        private string GetNewMethodCallCode(LanguageElement reference, out SourceRange referenceRange)
        {
            referenceRange = SourceRange.Empty;
            if(reference == null)
                return string.Empty;
            string currentLanguageID = SolriNex.Language.GetLanguageID(reference);

            LanguageElement methodCall = GetMethodCallFromReference(reference);
            if(methodCall == null)
                return string.Empty;
            LanguageElement newMethodCall = GetNewMethodCallElement(methodCall);
            if(methodCall is ConstructorInitializer)
            {
                // For a constructor initializer such as base(a, b), the range starts at its name,
                // so text before the name stays in place; without a name range the whole element
                // is used.
                if(!((ConstructorInitializer)methodCall).NameRange.IsEmpty)
                    referenceRange = new SourceRange(((ConstructorInitializer)methodCall).NameRange.Start, methodCall.Range.End);
                else
                    referenceRange = methodCall.Range;
            }
            else
                referenceRange = methodCall.Range;
            string newMethodCallCode = SolriNex.Language.GenerateElement(newMethodCall, currentLanguageID);
            return SolriNex.StrUtil.RemoveLastLineTerminator(newMethodCallCode);
        }

        /// <summary>
        /// Copies each argument whose parameter is not marked for removal. Example: Foo(1, 2, 3)
        /// with indexes {1} becomes Foo(1, 3).
        /// </summary>
        private LanguageElement GetNewMethodCallElement(LanguageElement methodCall)
        {
            if(methodCall == null)
                return null;
            LanguageElement newMethodCall = BuildNewMethodCall(methodCall);
            ExpressionCollection arguments = GetMethodCallArguments(methodCall);
            for(int i = 0; i < arguments.Count; i++)
            {
                Expression argument = arguments[i];
                if(!ShouldRemoveParameter(i))
                    AddArgumentToMethodCall(newMethodCall, argument);
            }
            return newMethodCall;
        }

        /// <summary>
        /// Copies the method and drops parameters whose names appear in the unused list, giving the
        /// signature used for the conflict check.
        /// </summary>
        private Method GetResultMethodClone(Method method, LanguageElementCollection unusedParameters)
        {
            if(method == null || unusedParameters == null)
                return null;
            Method result = (Method)method.Clone();
            for(int i = 0; i < result.ParameterCount; i++)
            {
                Param param = result.Parameters[i] as Param;
                if(param != null)
                {
                    foreach(Param unusedParameter in unusedParameters)
                    {
                        if(param.Name == unusedParameter.Name)
                        {
                            result.Parameters.RemoveAt(i);
                            // RemoveAt shifts later parameters down one place, so the index is
                            // stepped back to look at the one that moved into slot i.
                            i--;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when no replacement code is produced, so that reference gets no change
        /// added.
        /// </summary>
        private SetTextChange GetTextChangeForReference(DocChangeElement docChange, LanguageElement reference)
        {
            if(docChange == null || reference == null)
                return null;
            SourceRange referenceRange;
            string newMethodCallCode = GetNewMethodCallCode(reference, out referenceRange);
            if(SolriNex.StrUtil.IsNullOrEmpty(newMethodCallCode))
                return null;
            return new SetTextChange(docChange, referenceRange, newMethodCallCode);
        }

        /// <summary>
        /// Maps an argument index to a parameter index. Call arguments of an extension method omit
        /// the "this" receiver, so argument i is parameter i + 1: for Foo(this string s, int a, int
        /// b) with indexes {2}, the call s.Foo(1, 2) drops argument 1 and becomes s.Foo(1).
        /// </summary>
        private bool ShouldRemoveParameter(int i)
        {
            if(_RemoveParameterIndexes != null)
                return _RemoveParameterIndexes.Contains(i + (_IsExtensionMethod ? 1 : 0));
            return false;
        }

        private void SetupReferencesCodeReplacer(Member member)
        {
            // A new replacer is always created, so edits from an earlier run are never applied
            // again.
            _CodeReplacer = new CodeReplacer();
            if(member == null)
                return;
            LanguageElement referencesScope = GetMethodReferencesScope(member);
            if(referencesScope == null)
                return;
            ReferenceSearcher searcher = new ReferenceSearcher();
            LanguageElementCollection references = searcher.FindReferences(referencesScope, member);
            if(references == null || references.Count == 0)
                return;
			FillReplacerWithDocChanges(references);
        }
        
        private void ReplaceMethodReferences()
        {
            if(_CodeReplacer != null)
                _CodeReplacer.ExecuteAllChanges();
        }

        /// <summary>
        /// Deletes the doc-comment elements of removed parameters, then deletes lines left blank or
        /// holding only the marker, scanning from the line above the member up to the comment's
        /// first line.
        /// </summary>
        private void RemoveUnusedXmlComments(TextDocument document, Member member, LanguageElementCollection unusedParameters)
        {
            if(document == null || member == null || unusedParameters == null)
                return;
            SourcePoint commentStart;
            SourceRangeCollection unusedXmlCommentRanges = GetUnusedXmlCommentsRanges(document, member, unusedParameters, out commentStart);
            if(unusedXmlCommentRanges == null || unusedXmlCommentRanges.Count == 0)
                return;
            // Deleting from last to first keeps the positions of the ranges still to delete valid.
            for(int i = unusedXmlCommentRanges.Count - 1; i >= 0; i--)
            {
                document.DeleteText(unusedXmlCommentRanges[i]);
            }
            SourcePoint point = member.Range.Start;
            int startLine = point.Line - 1;
            int endLine = commentStart.Line;
            string xmlCommentEmptyPrefix = GetXmlCommentPrefix();
            // Going bottom-up means deleting a line never shifts the lines still to be visited.
            for(int j = startLine; j >= endLine; j--)
            {
                string line = document.GetLine(j).Trim();
                if(line == string.Empty || line == xmlCommentEmptyPrefix)
                    document.DeleteLine(j);
            }
        }

        /// <summary>
        /// Rewrites the parameter list of each prototype found for the method with the same removal
        /// indexes, collecting the edits per file and applying them together.
        /// </summary>
        private void RemovePrototypeParameters(Member member, LanguageElementCollection unusedParameters)
        {
            if(member == null || unusedParameters == null)
                return;
            IMethodPrototypeElement[] prototypes = FindMethodPrototypes(member as Method);
            if(prototypes == null || prototypes.Length == 0)
                return;
            FileChangeCollection changes = new FileChangeCollection();
            foreach(IMethodPrototypeElement prototype in prototypes)
            {
                MethodPrototype languagePrototype = prototype.ToLanguageElement() as MethodPrototype;
                if(languagePrototype != null)
                {
                    LanguageElementCollection prototypeParameters = languagePrototype.Parameters;
                    SourceRange prototypeParametersRange = GetParametersRange(prototypeParameters);
                    if(prototypeParametersRange.IsEmpty)
                        return;
                    string newSignature = GetNewParametersSignature(member, prototypeParameters);
                    string fileName = prototype.FirstFile.Name;
                    changes.Add(new FileChange(fileName, prototypeParametersRange, newSignature));
                }
            }
            SolriNex.File.ApplyChanges(changes);
        }

        /// <summary>
        /// Replaces the declaration's parameter text with the rebuilt list, then removes
        /// doc-comment entries and prototype parameters for the removed positions.
        /// </summary>
        private void RemoveUnusedParameters(TextDocument document, Member member, LanguageElementCollection allParameters)
        {
            if(document == null || member == null || allParameters == null)
                return;
            SourceRange parametersRange = GetParametersRange(allParameters);
            if(parametersRange.IsEmpty)
                return;
            string newParameters = GetNewParametersSignature(member, allParameters);
            if(newParameters == null)
                return;
            LanguageElementCollection unusedParameters = new LanguageElementCollection();
            // Here the removed set comes from the indexes, not from reference counts, so a submenu
            // choice removes exactly one parameter.
            for(int i = 0; i < allParameters.Count; i++)
            {
                Param param = allParameters[i] as Param;
                if(_RemoveParameterIndexes.Contains(i))
                    unusedParameters.Add(param);
            }
            document.DeleteText(parametersRange);
            document.InsertText(parametersRange.Start, newParameters);
            RemoveUnusedXmlComments(document, member, unusedParameters);
            RemovePrototypeParameters(member, unusedParameters);
        }

        /// <summary>
        /// Groups every edit across files into one compound action so a single undo reverses it,
        /// closed in finally even if a step throws. Order matters: indexes must exist before the
        /// call-site text is built, and call sites are read before the declaration text changes,
        /// then written last.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active, SubMenuItem selectedItem)
        {
            if(document == null || active == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpRemoveParameter.DisplayName, true);
            try
            {
                Member member = GetActiveMember(active);
                LanguageElementCollection allParameters = GetAllParameters(member);
                LanguageElementCollection unusedParameters = GetUnusedParameters(allParameters);
                // ShouldRemoveParameter and GetNewParametersSignature both read this field, so it
                // must be set before the next two calls.
                _RemoveParameterIndexes = GetUnusedParameterIndexes(member, active, allParameters, unusedParameters, selectedItem);
                SetupReferencesCodeReplacer(member);
                RemoveUnusedParameters(document, member, allParameters);
                ReplaceMethodReferences();
            }
            finally
            {
                action.Close();
            }
        }

        private void InitializeFields()
        {
            // Clears the indexes left from an earlier preview or apply before each availability
            // check.
            _RemoveParameterIndexes = null;
        }

        private void rpRemoveParameter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            InitializeFields();
			ea.Availability = GetAvailability(ea, false);
        }

        private void rpRemoveParameter_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, ea.SelectedSubMenuItem);
        }

        private void crRemoveParameter_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
            // Hands the call-site changes that are still valid to the change representor.
            docChanges = _CodeReplacer.ValidDocChangeElements;
        }

        private void crRemoveParameter_Stopped(object sender, EventArgs e)
        {
            _CodeReplacer = null;
        }

        /// <summary>
        /// Gathers the ranges to strike through: each parameter whose position is marked for
        /// removal, plus the doc-comment elements that name them.
        /// </summary>
        private SourceRangeCollection GetPreviewRanges(TextDocument document, Member member, LanguageElementCollection allParameters)
        {
            SourceRangeCollection ranges = new SourceRangeCollection();
            if(document == null || member == null || allParameters == null)
                return ranges;
            LanguageElementCollection unusedParameters = new LanguageElementCollection();
            for (int i = _IsExtensionMethod ? 1 : 0; i < allParameters.Count; i++)
            {
                Param param = allParameters[i] as Param;
                if(_RemoveParameterIndexes != null && _RemoveParameterIndexes.Contains(i))
                {
                    ranges.Add(param.Range);
                    unusedParameters.Add(param);
                }
            }
            SourcePoint commentStart;
            SourceRangeCollection unusedXmlCommentRanges = GetUnusedXmlCommentsRanges(document, member, unusedParameters, out commentStart);
            if(unusedXmlCommentRanges == null)
                return ranges;
            foreach(SourceRange unusedXmlCommentRange in unusedXmlCommentRanges)
            {
                ranges.Add(unusedXmlCommentRange);
            }
            return ranges;
        }

        /// <summary>
        /// Recomputes the same removal state that apply uses, so the preview shows exactly what
        /// apply will delete, then subscribes the paint handler once and forces a repaint.
        /// </summary>
        private void rpRemoveParameter_PreparePreview(object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea)
        {
            Member member = GetActiveMember(ea.Element);
            LanguageElementCollection allParameters = GetAllParameters(member);
            LanguageElementCollection unusedParameters = GetUnusedParameters(allParameters);
            _RemoveParameterIndexes = GetUnusedParameterIndexes(member, ea.Element, allParameters, unusedParameters, ea.SelectedSubMenuItem);
            _ParameterRanges = GetPreviewRanges(ea.TextDocument, member, allParameters);
            if(!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Invalidation must run before _ParameterRanges is cleared, because InvalidatePreviews
        /// does nothing when the ranges are null and the strike-through would stay on screen.
        /// </summary>
        private void rpRemoveParameter_HidePreview(object sender, DevExpress.SolriNex.Core.HideContentPreviewEventArgs ea)
        {
            if(_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new DevExpress.SolriNex.Core.EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            _ParameterRanges = null;
            _RemoveParameterIndexes = null;

        }

        /// <summary>
        /// Repaints an area around each range, grown by two space widths on each side and one line
        /// height above and below, so the strike-through's edges are fully redrawn. Example: with a
        /// space width of 7 pixels, each side grows by 14.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if(_ParameterRanges == null)
                return;
            int width = ea.TextView.SpaceWidth * 2;
            int height = ea.TextView.LineHeight;
            foreach(SourceRange range in _ParameterRanges)
            {
                Rectangle rect = ea.TextView.GetRectangleFromRange(range);
                rect.Inflate(width, height);
                ea.TextView.Invalidate(rect);
            }
        }

        /// <summary>
        /// Draws a strike-through over every stored range on each editor paint, disposing the
        /// painter afterwards.
        /// </summary>
        private void EventNexus_EditorPaintForeground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
        {
            if(_ParameterRanges == null)
                return;
            using(StrikeThrough strikeThrough = new StrikeThrough())
            {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                foreach(SourceRange range in _ParameterRanges)
                {
                    strikeThrough.Range = range;
                    strikeThrough.Paint(ea.Graphics);
                }
            }
        }

        /// <summary>
        /// When the helper reports it unavailable, Availability is left as it was; otherwise the
        /// shared checks run without setting captions.
        /// </summary>
        private void rpVSRemoveParameter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            VSRefactorRemoveParameters vsRemoveParameters = new VSRefactorRemoveParameters();
            if(!vsRemoveParameters.IsAvailable())
                return;
            ea.Availability = GetAvailability(ea, true);
        }

        private void rpVSRemoveParameter_Apply(object sender, DevExpress.SolriNex.Core.ApplyContentEventArgs ea)
        {
            // The helper performs the removal itself; none of this class's edit code runs.
            VSRefactorRemoveParameters vsRemoveParameters = new VSRefactorRemoveParameters();
            vsRemoveParameters.Execute();
        }

        private void rpRemoveParameter_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea)
        {
            // Availability per language is delegated to the product manager, keyed by the
            // provider's name.
            ea.Handled = ProductManager.IsLanguageSupported(this.rpRemoveParameter.ProviderName, ea.LanguageID);
        }

        private void rpVSRemoveParameter_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea)
        {
            ea.Handled = ProductManager.IsLanguageSupported(this.rpVSRemoveParameter.ProviderName, ea.LanguageID);
        }
    }
}
