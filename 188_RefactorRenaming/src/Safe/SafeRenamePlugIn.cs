/*
 * Implements a "Safe Rename" refactoring for public or protected methods and properties in C#,
 * Basic and C/C++ code. CheckAvailability runs TestAvailability, which requires a managed project,
 * a suitable member and a caret on that member's name, visibility or type. Apply parses, builds a
 * new name from the options prefix, and wraps every edit in one multi-file undo action. The old
 * member's name and override-related keywords are deleted, the new multi-linked name is typed
 * there, and the text from Renaming.GetSafeExpansion is inserted at the member's start or end.
 * Edit points and bound ranges kept in fields carry positions across these edits, so the steps in
 * ApplyRefactoring must run in their written order.
 */
using System;
using System.Collections;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using Constants = DevExpress.ZenmeRix.Constants;

namespace Refactor_Renaming.Safe {
    public partial class SafeRenamePlugIn : StandardPlugIn {
        #region Constants
        /// <summary>
        /// Cap applied to the cleaned name before the prefix is added, so a final name can be
        /// longer by the prefix's length plus any suffix from the uniqueness check.
        /// </summary>
        const int INT_MaxNameLength = 30;
        /// <summary>
        /// Shared name that StoreInsertionPoint registers and the GotoInsertionPoint text command
        /// jumps to, so the expansion can move from the name slot to the insertion point.
        /// </summary>
        const string STR_SafeRenameInsertionPoint = "$SafeRename$";
        #endregion
        /// <summary>
        /// Set at the start of each Apply and passed to Renaming.GetSafeExpansion.
        /// </summary>
        string _LanguageID;
        /// <summary>
        /// Start of the original member's name; the caret returns here before the expansion is
        /// inserted, and SelectName later selects the new name from it.
        /// </summary>
        EditPoint _NamePoint;
        /// <summary>
        /// Start and end of the member's full block range; the end is pushable and the start is
        /// not, and together they bound the formatting, the linked-identifier lookup and the
        /// blank-line check.
        /// </summary>
        EditPoint _FormatStartPoint;
        EditPoint _FormatEndPoint;
        /// <summary>
        /// Ranges of references to the method's implicit variable, bound to the document before
        /// editing and unbound in ApplyRefactoring's finally block.
        /// </summary>
        ArrayList _InternalReferences;
        /// <summary>
        /// Copied from SafeRenameOptions and prepended to every generated name.
        /// </summary>
        string _NamePrefix;
        DevExpress.Refactor.Core.RefactoringProvider rpSafeRename;
        System.ComponentModel.IContainer components;

        #region Life Cycle
        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to
        /// rpSafeRename.
        /// </summary>
        public SafeRenamePlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the placeholder description and display name set in InitializeComponent with
        /// the UI text.
        /// </summary>
        public void LoadUserInterfaceText() {
            // Refactoring Provider:
            rpSafeRename.Description = DevExpress.Refactor.Core.UI.SafeRename.Description; rpSafeRename.DisplayName = DevExpress.Refactor.Core.UI.SafeRename.Name;
        }
        /// <summary>
        /// Options are loaded only after the base initialization, so _NamePrefix is empty until
        /// then.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            LoadOptions();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        /// <summary>
        /// Builds the refactoring provider and wires its CheckAvailability, LanguageSupported and
        /// Apply handlers, plus the plug-in's OptionsChanged handler, inside matched
        /// BeginInit/EndInit calls.
        /// </summary>
        void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.rpSafeRename = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSafeRename)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // rpSafeRename
            // 
            this.rpSafeRename.ActionHintText = "";
            this.rpSafeRename.AutoActivate = true;
            this.rpSafeRename.AutoUndo = false;
            this.rpSafeRename.Description = "$Safe rename non-private methods and properties";
            this.rpSafeRename.ProviderName = "Safe Rename";
            this.rpSafeRename.Register = true;
            this.rpSafeRename.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSafeRename_CheckAvailability);
            this.rpSafeRename.LanguageSupported += new LanguageSupportedEventHandler(this.rpSafeRename_LanguageSupported);
            this.rpSafeRename.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSafeRename_Apply);
            this.OptionsChanged += new OptionsChangedEventHandler(this.SafeRenamePlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpSafeRename)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #region Utils
        /// <summary>
        /// Returns the active element when it is an HTML script definition, otherwise its enclosing
        /// script definition, or null when there is no active element or no enclosing script.
        /// </summary>
        HtmlScriptDefinition GetActiveScript() {
            LanguageElement active = SolriNex.Source.Active;
            if(active == null)
                return null;
            if(active is HtmlScriptDefinition)
                return (HtmlScriptDefinition)active;
            return active.GetParent(LanguageElementType.HtmlScript) as HtmlScriptDefinition;
        }
        /// <summary>
        /// Formats the inner range of an active embedded script before Apply reparses; outside a
        /// script it does nothing.
        /// </summary>
        void PrepareActiveSript() {
            HtmlScriptDefinition script = GetActiveScript();
            if(script == null)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            document.Format(script.InnerRange);
        }
        void TransferOptionsToFields(SafeRenameOptions options) {
            _NamePrefix = options.NamePrefix;
        }
        void LoadOptions() {
            SafeRenameOptions options = OptSafeRename.LoadOptions();
            TransferOptionsToFields(options);
        }
        #endregion
        #region Naming
        /// <summary>
        /// Builds the new name: a null member gives an empty string, an empty name becomes "Name",
        /// characters that are not valid identifier characters are stripped from the end and then
        /// from the start, and the result is cut to 30 characters before the prefix is added. For
        /// example, with prefix "p" and name "Value", the result is "pValue", unless NameCollision
        /// reports a clash in the parent scope.
        /// </summary>
        string CalcNewMemberName(Member member) {
            if(member == null)
                return string.Empty;
            string newMemberName = member.Name;
            if(SolriNex.StrUtil.IsNullOrEmpty(newMemberName))
                newMemberName = "Name";
            // Counts characters from the end until the first one accepted as a trailing identifier
            // character; that count is then removed.
            int index = 0;
            for(int i = newMemberName.Length - 1; i >= 0; i--) {
                if(SolriNex.Language.IsTrailingIdentifierChar(newMemberName[i]))
                    break;
                index++;
            }
            if(index > 0)
                newMemberName = newMemberName.Remove(newMemberName.Length - index, index);
            // Same count from the front, using the leading-identifier test, which can differ from
            // the trailing one.
            index = 0;
            for(int i = 0; i < newMemberName.Length; i++) {
                if(SolriNex.Language.IsLeadingIdentifierChar(newMemberName[i]))
                    break;
                index++;
            }
            if(index > 0)
                newMemberName = newMemberName.Remove(0, index);
            if(newMemberName.Length > INT_MaxNameLength)
                newMemberName = newMemberName.Substring(0, INT_MaxNameLength);
            newMemberName = _NamePrefix + newMemberName;
            // A member without a parent skips the collision check, so its name is returned
            // unchecked.
            if(member.Parent != null)
                newMemberName = NameCollision.GetUniqueNameInsideScope(member.Parent, newMemberName);
            return newMemberName;
        }
        #endregion
        /// <summary>
        /// Returns the element itself when it is a method or property, otherwise the nearest
        /// enclosing method or property, or null.
        /// </summary>
        Member GetParentMember(LanguageElement element) {
            if(element == null)
                return null;
            if(element is Method)
                return (Method)element;
            if(element is Property)
                return (Property)element;
            return element.GetParentMethodOrProperty() as Member;
        }
        /// <summary>
        /// Returns null for an empty point or when no text document is active; otherwise it creates
        /// an edit point with the requested pushable flag.
        /// </summary>
        EditPoint GetEditPointFromSourcePoint(SourcePoint point, bool pushable) {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(point == SourcePoint.Empty || document == null)
                return null;
            EditPoint editPoint = SolriNex.EditPoints.New(document, point);
            editPoint.IsPushable = pushable;
            return editPoint;
        }
        /// <summary>
        /// Returns false without storing anything when the point is empty or there is no active
        /// document. ExecuteChanges asks for a pushable point only in serial mode.
        /// </summary>
        bool StoreInsertionPoint(SourcePoint point, bool makePushable) {
            if(point.IsEmpty)
                return false;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null)
                return false;
            if(makePushable)
                document.StoreInsertionPoint(STR_SafeRenameInsertionPoint, point, InsertionPointOptions.Pushable);
            else
                document.StoreInsertionPoint(STR_SafeRenameInsertionPoint, point);
            return true;
        }
        void StoreNamePoint(Member member) {
            // Stored before any edit, because the name range comes from the parse tree and its
            // position becomes stale once text changes.
            _NamePoint = GetEditPointFromSourcePoint(member.NameRange.Start, false);
        }
        /// <summary>
        /// Both points are cleared first, so an empty range leaves them null rather than keeping
        /// points from an earlier run; the callers then skip formatting and linking.
        /// </summary>
        void StoreFormatRange(SourceRange formatRange) {
            this._FormatStartPoint = null;
            this._FormatEndPoint = null;
            if(formatRange.IsEmpty)
                return;
            this._FormatStartPoint = GetEditPointFromSourcePoint(formatRange.Start, false);
            this._FormatEndPoint = GetEditPointFromSourcePoint(formatRange.End, true);
        }
        /// <summary>
        /// Breaks existing linked identifiers in the member's range before new multi-links are
        /// created there.
        /// </summary>
        void RemoveLinksFromRange(SourceRange range) {
            if(range.IsEmpty)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null)
                return;
            SolriNex.LinkedIdentifiers.BreakAllLinksInRange(document, range);
        }
        /// <summary>
        /// Empty ranges are skipped, so later code never receives zero-length spans.
        /// </summary>
        void CollectRange(ArrayList list, SourceRange range) {
            if(range.IsEmpty)
                return;
            list.Add(range);
        }
        /// <summary>
        /// Collects the parts of the original member to delete: for an override, the
        /// virtual/override/abstract keyword range extended one column past its end; then the
        /// overloads, sealed and name ranges; and, for a property, each accessor's override and
        /// virtual ranges. A null member gives an empty list.
        /// </summary>
        ArrayList GetInitialMemberEditRanges(Member member) {
            ArrayList result = new ArrayList();
            if(member == null)
                return result;
            if(member.IsOverride) {
                SourceRange range = member.VirtualOverrideAbstractRange;
                if(!range.IsEmpty)
                    range.End = range.End.OffsetPoint(0, 1);
                CollectRange(result, range);
            }
            CollectRange(result, member.OverloadsRange);
            CollectRange(result, member.SealedRange);
            CollectRange(result, member.NameRange);
            if(member is Property) {
                Property prop = (Property)member;
                Set setter = prop.Setter;
                if(setter != null) {
                    CollectRange(result, setter.OverrideRange);
                    CollectRange(result, setter.VirtualRange);
                }
                DevExpress.SolriNex.StructuralParser.Get getter = prop.Getter;
                if(getter != null) {
                    CollectRange(result, getter.OverrideRange);
                    CollectRange(result, getter.VirtualRange);
                }
            }
            return result;
        }
        /// <summary>
        /// Binds each range to the document and writes the bound value back into the list, so the
        /// list holds the bound ranges.
        /// </summary>
        void BindRanges(TextDocument document, ArrayList ranges) {
            if(document == null)
                return;
            for(int i = 0; i < ranges.Count; i++) {
                SourceRange range = (SourceRange)ranges[i];
                range.BindToCode(document);
                ranges[i] = range;
            }
        }
        /// <summary>
        /// Removes the binding only from ranges that are currently bound.
        /// </summary>
        void UnboundRanges(ArrayList ranges) {
            for(int i = 0; i < ranges.Count; i++) {
                SourceRange range = (SourceRange)ranges[i];
                if(range.IsBoundToCode)
                    ((SourceRange)ranges[i]).RemoveBinding();
            }
        }
        /// <summary>
        /// All ranges are bound before the first deletion, and the bindings are removed in finally
        /// even if a deletion throws. A null or empty list returns before the document is read.
        /// </summary>
        void DeleteRanges(ArrayList ranges) {
            if(ranges == null || ranges.Count == 0)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            BindRanges(document, ranges);
            try {
                for(int i = 0; i < ranges.Count; i++)
                    document.DeleteText((SourceRange)ranges[i]);
            } finally {
                UnboundRanges(ranges);
            }
        }
        void EditInitialMember(Member member) {
            if(member == null)
                return;
            ArrayList ranges = GetInitialMemberEditRanges(member);
            DeleteRanges(ranges);
        }
        /// <summary>
        /// Looks for linked identifiers between the stored format points and returns the list of
        /// the first one found, or null when either point is missing, the range is empty or nothing
        /// is linked.
        /// </summary>
        ILinkedIdentifierList GetLinkedIdentifierList() {
            if(_FormatStartPoint == null || _FormatEndPoint == null)
                return null;
            SourceRange totalRange = new SourceRange(_FormatStartPoint.ToSourcePoint(), _FormatEndPoint.ToSourcePoint());
            if(totalRange.IsEmpty)
                return null;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            ILinkedIdentifier[] linkedIDs = SolriNex.LinkedIdentifiers.Find(document, totalRange);
            if(linkedIDs == null || linkedIDs.Length == 0)
                return null;
            return linkedIDs[0].List;
        }
        /// <summary>
        /// The list is replaced before the guard, so ApplyRefactoring's finally never passes null
        /// to UnboundRanges, which reads Count. Only regular methods with an implicit variable add
        /// ranges, and only element-reference expressions among that variable's references are
        /// kept.
        /// </summary>
        void BindInternalMethodReferences(Method method) {
            _InternalReferences = new ArrayList();
            if(method == null || method.MethodType != MethodTypeEnum.RegularMethod || !method.HasImplicitVariable)
                return;
            ArrayList refList = method.ImplicitVariable.References;
            if(refList == null || refList.Count == 0)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            for(int i = 0; i < refList.Count; ++i) {
                ElementReferenceExpression refExpr = refList[i] as ElementReferenceExpression;
                if(refExpr == null)
                    continue;
                SourceRange refRange = refExpr.Range;
                refRange.BindToCode(document);
                _InternalReferences.Add(refRange);
            }
        }
        /// <summary>
        /// Replaces each stored reference with the new name and adds the range returned by SetText
        /// to the linked list, so those references are edited together with the new name. It does
        /// nothing without a list or stored references.
        /// </summary>
        void LinkInternalMethodReferences(ILinkedIdentifierList list, string newName) {
            if(list == null || _InternalReferences == null || _InternalReferences.Count == 0)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            for(int i = 0; i < _InternalReferences.Count; ++i) {
                SourceRange range = (SourceRange)_InternalReferences[i];
                SourceRange boundRange = document.SetText(range, newName);
                list.Add(boundRange);
            }
        }
        void MoveCaretToNamePoint() {
            if(_NamePoint == null)
                return;
            SolriNex.Caret.MoveTo(_NamePoint.ToSourcePoint());
        }
        /// <summary>
        /// With an empty name the caret is only moved to the name point. Otherwise the range starts
        /// after the new name and ends at the name point, so it covers the name with its end at the
        /// first character.
        /// </summary>
        void SelectName(string newMemberName) {
            if(SolriNex.StrUtil.IsNullOrEmpty(newMemberName)) {
                MoveCaretToNamePoint();
                return;
            }
            if(_NamePoint == null)
                return;
            SourcePoint nameEnd = _NamePoint.ToSourcePoint();
            SourcePoint nameStart = nameEnd.OffsetPoint(0, newMemberName.Length);
            SourceRange nameRange = new SourceRange(nameStart, nameEnd);
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            document.ActiveView.Selection.Set(nameRange);
        }
        /// <summary>
        /// Reformats the whole area between the stored points once the expansion is in place; it
        /// does nothing if either point is missing.
        /// </summary>
        void FormatTotalRange() {
            if(_FormatStartPoint == null || _FormatEndPoint == null)
                return;
            SourceRange range = new SourceRange(_FormatStartPoint.ToSourcePoint(), _FormatEndPoint.ToSourcePoint());
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document != null)
                document.Format(range, false, true);
        }
        /// <summary>
        /// Basic only: if the first line of the stored range is blank after trimming, it is
        /// deleted. ExecuteChanges calls this right after inserting a line break and the expansion.
        /// </summary>
        void DeleteFirstEmptyLine() {
            if(!SolriNex.Language.IsBasic || _FormatStartPoint == null)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            string text = document.GetText(_FormatStartPoint.Line);
            if(text == null)
                return;
            text = text.Trim();
            if(text == string.Empty)
                document.DeleteLine(_FormatStartPoint.Line);
        }
        /// <summary>
        /// Produces a dotted member-access reference in the active language's syntax, for example
        /// System.ComponentModel.
        /// </summary>
        string GetUsingReference(string qualifier, string name) {
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            builder.AddMemberAccessReference(null, qualifier, name, MemberAccesOperatorType.SpotNotation);
            return builder.GenerateCode();
        }
        /// <summary>
        /// Builds one expansion that runs in order: an AddNamespace command for the generated
        /// reference, the multi-linked new name typed at the caret, a jump to the stored insertion
        /// point, a line break for Basic, and then the safe expansion with its last line terminator
        /// removed. The new name is passed to GetSafeExpansion in multi-link form as well, so its
        /// occurrences join the same link.
        /// </summary>
        string GetResultExpansion(Member member, string newMemberName) {
            string resultExpansion = Renaming.GetSafeExpansion(member, Constants.TextCommands.MultiLink(newMemberName), _LanguageID);

            string multiLinkedName = Constants.TextCommands.MultiLink(newMemberName);
            resultExpansion = SolriNex.StrUtil.RemoveLastLineTerminator(resultExpansion);
            StringBuilder builder = new StringBuilder();
            string utilityRef = GetUsingReference("System", "ComponentModel");
            builder.Append(SolriNex.TextCommands.Format("AddNamespace", new string[] { utilityRef }));
            builder.Append(multiLinkedName);
            builder.Append(GotoInsertionPoint);
            if(SolriNex.Language.IsBasic)
                builder.Append("\r\n");
            builder.Append(resultExpansion);
            return builder.ToString();
        }
        /// <summary>
        /// Deletes the old member's parts first and puts the caret on the old name's position,
        /// because the expansion types the new name at the caret before jumping to the insertion
        /// point. That point is the member's start, or its end in serial mode, and a line break is
        /// inserted there before the expansion.
        /// </summary>
        void ExecuteChanges(Member member, SourceRange memberRange, string newMemberExpasion) {
            EditInitialMember(member);
            MoveCaretToNamePoint();
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            SourcePoint vbStoredInsertionPoint = memberRange.Start;
            LanguageElement parentClassInterfaceStructOrModule = member.GetParentClassInterfaceStructOrModule();
            // Serial mode applies when the member has no enclosing class, interface, struct or
            // module and the language orders members serially.
            bool serailMode = parentClassInterfaceStructOrModule == null && SolriNex.Language.HasSerialMembersOrder();
            if(serailMode)
                vbStoredInsertionPoint = memberRange.End;
            StoreInsertionPoint(vbStoredInsertionPoint, serailMode);
            document.InsertText(vbStoredInsertionPoint, "\r\n");
            SolriNex.TextExpansions.Insert(newMemberExpasion);
            DeleteFirstEmptyLine();
            FormatTotalRange();
        }
        /// <summary>
        /// Searches the whole active solution for implementations of the prototype; it returns null
        /// when there is no prototype or no active solution.
        /// </summary>
        IElementCollection GetMethodImplementations(MethodPrototype method) {
            if(method == null)
                return null;
            LanguageElement activeSolution = SolriNex.Source.ActiveSolution;
            if(activeSolution == null)
                return null;
            SourceTreeResolver resolver = new SourceTreeResolver();
            MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);
            return searcher.Search(activeSolution, method);
        }
        /// <summary>
        /// Keeps only the Method elements; it returns null when the input or converted collection
        /// is empty, and an empty array when none of them are methods.
        /// </summary>
        Method[] GetMethods(IElementCollection implementations) {
            if(implementations == null || implementations.Count == 0)
                return null;
            LanguageElementCollection elements = LanguageElementRestorer.ConvertToLanguageElements(implementations);
            if(elements == null || elements.Count == 0)
                return null;
            LanguageElementCollection resultElements = new LanguageElementCollection();
            int count = elements.Count;
            for(int i = 0; i < count; i++) {
                Method el = elements[i] as Method;
                if(el != null)
                    resultElements.Add(el);
            }
            return (Method[])resultElements.ToArray(typeof(Method));
        }
        /// <summary>
        /// For a prototype, only the first implementation found is changed: its file buffer is used
        /// or opened, its name range is replaced with the multi-linked new name through ChangeFile,
        /// and each resulting range is registered as a multi-link in that buffer. Non-prototypes
        /// and prototypes without implementations are left alone.
        /// </summary>
        void ChangeImplementationIfNeeded(Method element, string newMemberName) {
            MethodPrototype prototype = element as MethodPrototype;
            if(prototype == null)
                return;
            IElementCollection methodImplementations = GetMethodImplementations(prototype);
            Method[] methods = GetMethods(methodImplementations);
            if(methods == null || methods.Length == 0)
                return;
            Method method = methods[0];
            string filePath = method.FileNode.Name;
            if(SolriNex.StrUtil.IsNullOrEmpty(filePath))
                return;
            ITextBuffer textBuffer = SolriNex.TextBuffers[filePath];
            if(textBuffer == null)
                textBuffer = SolriNex.TextBuffers.Open(filePath);
            if(textBuffer == null)
                return;
            string newText = Constants.TextCommands.MultiLink(newMemberName);
            SourceRange nameRange = methods[0].NameRange;
            FileSourceRangeCollection rangesInFile = SolriNex.File.ChangeFile(filePath, new SourceRange[] { nameRange }, newText);
            if(rangesInFile == null || rangesInFile.Count == 0)
                return;
            for(int i = 0; i < rangesInFile.Count; i++) {
                FileSourceRange fileSourceRange = rangesInFile[i];
                SourceRange[] reanges = fileSourceRange.Data as SourceRange[];
                if(reanges != null)
                    foreach(SourceRange range in reanges) {
                        string currentText = textBuffer.GetText(range);
                        SolriNex.LinkedIdentifiers.AddMultiLink(textBuffer, range, currentText);
                    }
            }
        }
        /// <summary>
        /// For a non-constructor method that has a name qualifier, generates a prototype carrying
        /// the multi-linked new name and hands the code to AddPrototype.
        /// </summary>
        void AddProtorypeIfNeeded(Method method, string newMemberName) {
            if(method == null || method.NameQualifier == null || method.ElementType == LanguageElementType.Constructor)
                return;
            MethodPrototype newPrototype = method.CreateMethodPrototype();
            newPrototype.Name = Constants.TextCommands.MultiLink(newMemberName);
            string code = SolriNex.Language.GenerateElement(newPrototype);
            SolriNex.Source.AddPrototype(method, code);
        }
        /// <summary>
        /// Both steps are always attempted; each one returns early when its own condition does not
        /// hold.
        /// </summary>
        void ChangeMethodOrPrototype(Method method, string newMemberName) {
            if(method == null)
                return;
            ChangeImplementationIfNeeded(method, newMemberName);
            AddProtorypeIfNeeded(method, newMemberName);
        }
        /// <summary>
        /// The cross-file prototype and implementation changes run before the local edits, inside
        /// the same multi-link group and source update. Both are closed in finally, so an exception
        /// cannot leave either one open.
        /// </summary>
        void ChangeMember(Member member, SourceRange memberRange, string expansion, string newMemberName) {
            SolriNex.Source.BeginUpdate();
            IMultiLidContainerGroup list = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try {
                ChangeMethodOrPrototype(member as Method, newMemberName);
                ExecuteChanges(member, memberRange, expansion);
            } finally {
                list.Close();
                SolriNex.Source.EndUpdate();
            }
        }
        /// <summary>
        /// The expansion is built and the points are stored while the parse tree still matches the
        /// text. References are bound before links are broken and the member is changed, and they
        /// are then linked into the list found in the formatted range. Unbinding runs in finally,
        /// and the name is selected last. An empty block range is logged and nothing is edited.
        /// </summary>
        void ApplyRefactoring(ApplyRefactoringEventArgs ea, Member member, string newMemberName) {
            if(member == null)
                return;
            SourceRange memberRange = member.GetFullBlockRange();
            if(memberRange.IsEmpty) {
                Log.SendErrorWithStackTrace("Safe Rename: Refactoring was not applied because member.GetFullBlockRange() returned an empty SourceRange.");
                return;
            }
            string resultText = GetResultExpansion(member, newMemberName);
            StoreFormatRange(memberRange);
            StoreNamePoint(member);
            BindInternalMethodReferences(member as Method);
            try {
                RemoveLinksFromRange(memberRange);
                ChangeMember(member, memberRange, resultText, newMemberName);
                LinkInternalMethodReferences(GetLinkedIdentifierList(), newMemberName);
            }
            finally {
                UnboundRanges(_InternalReferences);
            }
            SelectName(newMemberName);
        }
        /// <summary>
        /// Only public or protected elements qualify; null is rejected.
        /// </summary>
        bool VisibilityIsValid(AccessSpecifiedElement element) {
            return element != null && (element.Visibility == MemberVisibility.Public || element.Visibility == MemberVisibility.Protected);
        }
        /// <summary>
        /// True when any parameter is a param array; a null method or one with no parameters gives
        /// false.
        /// </summary>
        bool HasParamArrays(Method method) {
            if(method == null || method.ParameterCount == 0)
                return false;
            for(int i = 0; i < method.ParameterCount; i++) {
                Param param = method.Parameters[i] as Param;
                if(param != null && param.IsParamArray)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Rejects constructors, destructors, DllImport methods, methods with any virtual,
        /// abstract, sealed, new-slot or override characteristic, and C++ methods with param
        /// arrays.
        /// </summary>
        bool MethodIsValid(Method method) {
            if(method == null || method.MethodType == MethodTypeEnum.Constructor || method.MethodType == MethodTypeEnum.Destructor)
                return false;
            if(method.HasDllImportAttribute)
                return false;
            if(method.HasCharacteristics(MethodCharacteristics.VirtualStandard | MethodCharacteristics.VirtualAbstract | MethodCharacteristics.VirtualSealed | MethodCharacteristics.VirtualNewSlot | MethodCharacteristics.VirtualOverride))
                return false;
            if(SolriNex.Language.IsCPlusPlus && HasParamArrays(method))
                return false;
            return true;
        }
        /// <summary>
        /// Rejects abstract or extern properties, explicit interface members outside Basic,
        /// properties inside an interface, and properties with parameters.
        /// </summary>
        bool PropertyIsValid(Property property) {
            if(property == null)
                return false;
            if(property.HasAccessSpecifiers) {
                if(property.AccessSpecifiers.IsAbstract || property.AccessSpecifiers.IsExtern)
                    return false;
            }
            if((!SolriNex.Language.IsBasic && property.IsExplicitInterfaceMember) || property.InsideInterface)
                return false;
            if(property.Parameters.Count > 0)
                return false;
            return true;
        }
        /// <summary>
        /// Collects the non-empty name, visibility and type ranges, which are where the caret may
        /// sit for the refactoring to be offered.
        /// </summary>
        SourceRangeCollection GetAvailabilityRanges(Member member) {
            SourceRangeCollection list = new SourceRangeCollection(null);
            SourceRange nameRange = member.NameRange;
            if(!nameRange.IsEmpty)
                list.Add(member.NameRange);
            SourceRange visibilityRange = member.VisibilityRange;
            if(!visibilityRange.IsEmpty)
                list.Add(member.VisibilityRange);
            if(!member.TypeRange.IsEmpty)
                list.Add(member.TypeRange);
            return list;
        }
        /// <summary>
        /// Accepts a zero-width selection exactly at the member's start, or a selection wholly
        /// inside one of the availability ranges. With no view, an empty selection range or no
        /// ranges, it returns false.
        /// </summary>
        bool CaretPositionIsValid(Member member) {
            if(member == null)
                return false;
            TextView view = SolriNex.Documents.ActiveTextView;
            if(view == null)
                return false;
            SourceRange selRange = view.Selection.Range;
            if(selRange.IsEmpty)
                return false;
            if(selRange.Start == selRange.End && selRange.Start == member.Range.Start)
                return true;
            SourceRangeCollection list = GetAvailabilityRanges(member);
            if(list == null || list.Count == 0)
                return false;
            for(int i = 0; i < list.Count; i++) {
                if(list[i].Contains(selRange))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The type member that the element is or lies in.
        /// </summary>
        Member GetActiveMember(LanguageElement element) {
            // Walks up the parent chain and stops at the first member whose parent is a type
            // declaration, so a nested member is skipped in favour of its enclosing type member.
            for(LanguageElement current = element; current != null; current = current.Parent) {
                Member member = current as Member;
                if(member != null && member.Parent is TypeDeclaration)
                    return member;
            }
            return null;
        }
        /// <summary>
        /// The checks run from cheapest to most specific: a managed project, an active type member,
        /// the caret position, visibility and a non-empty name, the C++ struct version check, then
        /// the method or property rules.
        /// </summary>
        bool TestAvailability() {
            ProjectElement project = SolriNex.Source.ActiveProject;
            if(project == null || project.HasNativeCompileOptions)
                return false;
            Member member = GetActiveMember(SolriNex.Source.Active);
            if(member == null || !CaretPositionIsValid(member))
                return false;
            if(!VisibilityIsValid(member) || SolriNex.StrUtil.IsNullOrEmpty(member.Name))
                return false;
            TypeDeclaration parent = member.GetParentClassInterfaceOrStruct() as TypeDeclaration;
            if(parent is Struct && SolriNex.Language.IsCPlusPlus && SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2005))
                return false;

            if(member is Method && !MethodIsValid(member as Method))
                return false;
            if(member is Property && !PropertyIsValid(member as Property))
                return false;
            return true;
        }
        #region Events
        /// <summary>
        /// The language ID is captured and any active script is formatted before reparsing, so the
        /// member found comes from text that is up to date.
        /// </summary>
        void rpSafeRename_Apply(object sender, ApplyRefactoringEventArgs ea) {
            _LanguageID = SolriNex.Language.Active;
            PrepareActiveSript();
            SolriNex.Source.ParseIfTextChanged();
            Member member = GetParentMember(ea.CodeActive);
            if(member == null)
                return;

            // Create a new compound action so that we can undo or redo 
            // more than one action at once:
            ICompoundAction undoAction = SolriNex.TextBuffers.NewMultiFileCompoundAction("Apply Safe Rename refactoring", true);
            try {
                ApplyRefactoring(ea, member, CalcNewMemberName(member));
            }
            finally {
                // Close the current compound action (to avoid the
                // possibility of unmatched Open and Close calls):
                undoAction.Close();
            }
        }
        void rpSafeRename_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            // Defaults to not available, so any failed check leaves the refactoring hidden.
            ea.Availability = RefactoringAvailability.NotAvailable;
            if(TestAvailability())
                ea.Availability = RefactoringAvailability.Available;
        }
        void rpSafeRename_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Marks only the C#, Basic and C/C++ language IDs as supported.
            ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic" || ea.LanguageID == "C/C++";
        }
        void SafeRenamePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            // Reloads options only when the changed pages include this plug-in's options page.
            if(ea.OptionsPages.Contains(typeof(OptSafeRename)))
                LoadOptions();
        }
        #endregion
        #region TextCommands
        /// <summary>
        /// Wraps a non-empty identifier in the Link text command; an empty or null identifier gives
        /// an empty string.
        /// </summary>
        static string Link(string identifier) {
            if(SolriNex.StrUtil.IsNullOrEmpty(identifier))
                return string.Empty;
            return SolriNex.TextCommands.Format("Link", new string[] { identifier });
        }
        /// <summary>
        /// Text command that moves the expansion to the insertion point stored under
        /// STR_SafeRenameInsertionPoint.
        /// </summary>
        protected static string GotoInsertionPoint {
            get { return SolriNex.TextCommands.Format("GotoInsertionPoint", new string[] { STR_SafeRenameInsertionPoint }); }
        }
        #endregion
    }
}
