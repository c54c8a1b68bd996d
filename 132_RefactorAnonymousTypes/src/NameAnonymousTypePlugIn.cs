/*
 * Offers two editor refactorings that replace an anonymous object creation with a newly declared
 * named class. One acts on the initializer; the other also turns the implicitly typed local that
 * holds it into an explicitly typed declaration. Availability checks find the initializer at the
 * caret, reject named creations and ones with nested initializers, and require the caret or
 * selection to sit on the creation. Applying gathers every initializer in the active project whose
 * argument names, values and order match, turns each into a file change in _ChangeCollection,
 * applies them, links the new name across the replaced sites, and inserts the class inside one
 * compound undo action. Preview handlers show the replacement in a floating window and strike
 * through the replaced range while it is open.
 */
namespace Refactor_AnonymousTypes
{
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Core.Replacement;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.ZenmeRix.Constants;
    using DevExpress.ZenmeRix.TextBuffers;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.UI;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;

    public partial class NameAnonymousTypePlugIn : StandardPlugIn
    {
        #region Constructor

        /// <summary>
        /// The providers are created first, so the resource texts loaded next have objects to land
        /// on.
        /// </summary>
        public NameAnonymousTypePlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Overwrites the literal display texts assigned in InitializeComponent with the values
        /// held by NameAnonymousType and MakeExplicitAndNameAnonymousType. It must run after
        /// InitializeComponent, which creates rpNameType and rpNameTypeExplicit.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpNameType.DisplayName = DevExpress.Refactor.Core.UI.NameAnonymousType.Name;
            this.rpNameType.Description = DevExpress.Refactor.Core.UI.NameAnonymousType.Description;
            this.rpNameType.ActionHintText = DevExpress.Refactor.Core.UI.NameAnonymousType.ActionHintText;

            this.rpNameTypeExplicit.DisplayName = MakeExplicitAndNameAnonymousType.Name;
            this.rpNameTypeExplicit.Description = MakeExplicitAndNameAnonymousType.Description;
            this.rpNameTypeExplicit.ActionHintText = MakeExplicitAndNameAnonymousType.ActionHintText;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Creates both refactoring providers inside the components container, sets their texts and
        /// flags, and wires each one's availability, preview, hide and apply events to the handlers
        /// below. AutoUndo is false on both, and ApplyNameAnonymousType opens its own multi-file
        /// compound action around the edits.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.rpNameType = new RefactoringProvider(this.components);
            this.rpNameTypeExplicit = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpNameType)).BeginInit();
            ((ISupportInitialize)(this.rpNameTypeExplicit)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpNameType
            // 
            this.rpNameType.ActionHintText = "$Name Anonymous Type";
            this.rpNameType.AutoActivate = true;
            this.rpNameType.AutoUndo = false;
            this.rpNameType.Description = "$Replaces the anonymous type with a newly-declared type. Other anonymous types in" +
                " the current project having the same shape will also be replaced by the new type" +
                ".";
            this.rpNameType.ProviderName = "Name Anonymous Type";
            this.rpNameType.Register = true;
            this.rpNameType.CheckAvailability += new CheckAvailabilityEventHandler(this.rpNameType_CheckAvailability);
            this.rpNameType.HidePreview += new HideRefactoringPreviewEventHandler(this.rpNameType_HidePreview);
            this.rpNameType.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpNameType_PreparePreview);
            this.rpNameType.Apply += new ApplyRefactoringEventHandler(this.rpNameType_Apply);
            // 
            // rpNameTypeExplicit
            // 
            this.rpNameTypeExplicit.ActionHintText = "$Make Explicit";
            this.rpNameTypeExplicit.AutoActivate = true;
            this.rpNameTypeExplicit.AutoUndo = false;
            this.rpNameTypeExplicit.Description = "$Converts the implicitly-typed local variable to a variable with an explicit type" +
                ", creates a named type to represent the expression on the right, and replaces th" +
                "e anonymous type with a newly-declared type. Other anonymous types in the curren" +
                "t project having the same shape will also be replaced by the new type.";
            this.rpNameTypeExplicit.ProviderName = "Make Explicit (and Name Anonymous Type)";
            this.rpNameTypeExplicit.Register = true;
            this.rpNameTypeExplicit.CheckAvailability += new CheckAvailabilityEventHandler(this.rpNameTypeExplicit_CheckAvailability);
            this.rpNameTypeExplicit.HidePreview += new HideRefactoringPreviewEventHandler(this.rpNameTypeExplicit_HidePreview);
            this.rpNameTypeExplicit.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpNameTypeExplicit_PreparePreview);
            this.rpNameTypeExplicit.Apply += new ApplyRefactoringEventHandler(this.rpNameTypeExplicit_Apply);
            ((ISupportInitialize)(this.rpNameType)).EndInit();
            ((ISupportInitialize)(this.rpNameTypeExplicit)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Base name passed to NameCollision.GetUniqueNameInsideScope, which makes it unique in the
        /// target scope.
        /// </summary>
        const string STR_DefaultTypeName = "AnonymousType";
        RefactoringProvider rpNameType;
        RefactoringProvider rpNameTypeExplicit;
        private IContainer components;
        /// <summary>
        /// Filled by SetupChangeCollection and read by ReplaceInitializers, so the two calls must
        /// run in that order within one apply.
        /// </summary>
        private FileChangeCollection _ChangeCollection;
        /// <summary>
        /// Set by GetNamedTypePoint when the class goes inside the containing type, then read by
        /// DeclareNewType to make the class private. InitializeFields clears it on each name-type
        /// availability check.
        /// </summary>
        private bool _IsNested;
        /// <summary>
        /// Records whether EventNexus_EditorPaintForeground is subscribed, so a prepare subscribes
        /// once and a hide unsubscribes only what was added.
        /// </summary>
        bool _HandlingEditorForegroundPaint;
        CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Range struck through and invalidated while a preview is shown; empty means no preview is
        /// active, and both paint and invalidation then do nothing.
        /// </summary>
        SourceRange _PreviewRange;

        /// <summary>
        /// An initializer qualifies only when its parent is an ObjectCreationExpression with no
        /// type name and no object initializer appears anywhere beneath it. For example, new { A =
        /// new { B = 1 } } is rejected because of the inner initializer.
        /// </summary>
        private bool IsValidInitializer(ObjectInitializerExpression initializer)
        {
            ObjectCreationExpression oce;

            if (initializer == null)
                return false;

            oce = initializer.Parent as ObjectCreationExpression;

            if (oce == null)
                return false;

            // If it has a name it can't be anonymous
            if (!SolriNex.StrUtil.IsNullOrEmpty(oce.Name))
                return false;

            // If the initializer contains nested object initializers,
            // skip it.
            LanguageElementCollection nested = SolriNex.Refactoring.FindAllLanguageElements(initializer, LanguageElementType.ObjectInitializerExpression, true);

            if (nested != null && nested.Count > 0)
                return false;

            return true;
        }

        /// <summary>
        /// With a selection, the selection must exactly equal the initializer's range or the whole
        /// creation's range. Without one, the caret must be on the creation but outside the
        /// initializer's shrunken inner range, or on the name of the variable the creation
        /// initializes.
        /// </summary>
        private bool IsValidInitializerSelection(ObjectInitializerExpression initializer, TextViewSelection selection, SourcePoint caret)
        {
            if (initializer == null || selection == null)
                return false;

            SourceRange objCreationRange = initializer.Parent.Range;
            SourcePoint where;

            if (selection.Exists)
            {
                SourceRange initRange = initializer.Range;
                SourceRange selectionRange = selection.LogicalRange;

                return (initRange == selectionRange
                    || objCreationRange == selectionRange);
            }

            // The inner range is narrowed by 7 columns at the start in Visual Basic and 2
            // otherwise, and by 2 at the end. For a C# initializer spanning columns 10 to 30 on
            // one line, the inner range runs from 12 to 28, so a caret at column 11 is outside it
            // and returns true.
            int offset = SolriNex.Language.IsBasic ? 7 : 2;
            SourceRange initializerRange = new SourceRange(
                initializer.StartLine,
                initializer.StartOffset + offset,
                initializer.EndLine,
                initializer.EndOffset - 2);

            where = caret;

            if (objCreationRange.Contains(where) && !initializerRange.Contains(where))
                return true;

            // Fallback for a caret on the declared name, as in a local whose value is the
            // anonymous creation.
            Variable v = initializer.GetParentStatementOrVariable() as Variable;

            if (v != null)
                return v.NameRange.Contains(where);

            return false;
        }

        /// <summary>
        /// Each check returns None as soon as it fails; only an initializer that is found,
        /// qualifies and is properly selected yields Enabled.
        /// </summary>
        private RefactoringAvailability GetAvailabilityNameType(CheckAvailabilityEventArgs ea)
        {
            ObjectInitializerExpression initializer = GetActiveInitializer(ea.Element);

            if (initializer == null)
                return RefactoringAvailability.None;

            if (!IsValidInitializer(initializer))
                return RefactoringAvailability.None;

            if (!IsValidInitializerSelection(initializer, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Enabled;
        }

        /// <summary>
        /// Works from the implicitly typed local rather than the initializer: the local must hold
        /// an ObjectCreationExpression whose initializer passes IsValidInitializer. VariableHelper
        /// judges the selection against the local.
        /// </summary>
        private RefactoringAvailability GetAvailabilityMakeExplicitAndNameType(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            ImplicitVariable local = VariableHelper.GetImplicitVariable(ea.Element);

            if (local == null)
                return RefactoringAvailability.None;

            ObjectCreationExpression oce = local.Expression as ObjectCreationExpression;

            if (oce == null)
                return RefactoringAvailability.None;

            if (!IsValidInitializer(oce.ObjectInitializer))
                return RefactoringAvailability.None;

            if (!VariableHelper.IsValidSelection(local, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Enabled;
        }

        /// <summary>
        /// Both refactorings return None for null arguments or when the host reports a version
        /// below VisualStudioVersion.VS2010, then dispatch on makeExplicit.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool makeExplicit)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
                return RefactoringAvailability.None;

            if (makeExplicit == false) 
            {
                return this.GetAvailabilityNameType(ea);
            }

            return GetAvailabilityMakeExplicitAndNameType(ea);
        }

        /// <summary>
        /// Adds to result each initializer under scope that sits directly in an
        /// ObjectCreationExpression and matches the active one. The active initializer's type
        /// arguments are computed once and reused for every comparison.
        /// </summary>
        void AddInitializerFromScope(LanguageElementCollection result, TypeDeclaration scope, ObjectInitializerExpression initializer)
        {
            if (result == null || scope == null || initializer == null)
                return;

            // The active initializer is itself among those found, and it matches itself, so it
            // ends up in result as well.
            LanguageElementCollection initializers = SolriNex.Refactoring.FindAllLanguageElements(scope, LanguageElementType.ObjectInitializerExpression, true);

            if (initializers == null || initializers.Count == 0)
                return;

            NameValueCollection activeArguments = AnonymousHelper.GetTypeArguments(initializer);

            foreach (ObjectInitializerExpression node in initializers)
            {
                if (node.Parent is ObjectCreationExpression)
                {
                    if (InitializersMatch(node, initializer, activeArguments))
                        result.Add(node);
                }
            }
        }

        /// <summary>
        /// The new type's name: the default name made unique in the namespace that holds the
        /// initializer, or in its file when there is none.
        /// </summary>
        string GetNamedTypeName(ObjectInitializerExpression initializer)
        {
            // An initializer outside any namespace falls back to its file as the uniqueness scope.
            LanguageElement scope = initializer.GetParentNamespace();
            if (scope == null)
                scope = initializer.FileNode;
            return NameCollision.GetUniqueNameInsideScope(scope, STR_DefaultTypeName);
        }

        /// <summary>
        /// Marks where the active creation started, using a point bound to the document during the
        /// edits.
        /// </summary>
        void DropSoftMarker(TextDocument document, SourcePoint activeStart)
        {
            SolriNex.Markers.Drop(document, activeStart, MarkerStyle.Soft, 0, false, true);
        }

        /// <summary>
        /// Scans every type declaration in every file of the active project, so matches in other
        /// files are replaced too. A null initializer or missing active project yields an empty
        /// collection, and the missing project is also logged.
        /// </summary>
        LanguageElementCollection FindAllInitializers(ObjectInitializerExpression initializer)
        {
            LanguageElementCollection result = new LanguageElementCollection();

            if (initializer == null)
                return result;

            ProjectElement project = SolriNex.Source.ActiveProject;

            if (project == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Project is null.");
                return result;
            }

            foreach (SourceFile file in project.AllFiles)
            {
                foreach (TypeDeclaration type in file.AllTypes)
                {
                    this.AddInitializerFromScope(result, type, initializer);
                }
            }

            return result;
        }

        /// <summary>
        /// Tries four sources in order and keeps the first hit. These are the element as an object
        /// creation (its initializer), the element itself as an initializer, the nearest
        /// initializer ancestor, and an implicit variable whose value is an object creation.
        /// </summary>
        ObjectInitializerExpression GetActiveInitializer(LanguageElement element)
        {
            ObjectInitializerExpression oie = null;

            if (element == null)
                return oie;

            ObjectCreationExpression oce = element as ObjectCreationExpression;

            if (oce != null)
            {
                oie = oce.ObjectInitializer;
            }

            if (oie == null)
                oie = element as ObjectInitializerExpression;

            if (oie == null)
            {
                oie = element.GetParent(LanguageElementType.ObjectInitializerExpression) as ObjectInitializerExpression;
            }

            if (oie == null)
            {
                ImplicitVariable implicitVariable = element as ImplicitVariable;

                if (implicitVariable != null)
                {
                    oce = implicitVariable.Expression as ObjectCreationExpression;

                    if (oce != null)
                    {
                        oie = oce.ObjectInitializer;
                    }
                }
            }

            return oie;
        }

        /// <summary>
        /// Prefixes the active namespace using the language's type access operator. For example,
        /// namespace Shop.Data and name Order give Shop.Data.Order where that operator is a dot. A
        /// null or empty name returns an empty string, and an empty namespace leaves the name
        /// unqualified.
        /// </summary>
        string GetNamedTypeFullName(string newTypeName)
        {
            string name = string.Empty;

            if (newTypeName == null || newTypeName.Length == 0)
                return name;

            name = newTypeName;
            string namespaceName = SolriNex.Source.ActiveNamespaceName;

            if (!SolriNex.StrUtil.IsNullOrEmpty(namespaceName))
            {
                name = string.Format("{0}{1}{2}", namespaceName, SolriNex.Language.TypeAccessOperator, name);
            }

            return name;
        }

        /// <summary>
        /// Returns where the new class is inserted and, as a side effect, sets _IsNested when the
        /// class goes inside the containing type. A nested declaration goes at the start of the
        /// innermost containing type's code block. Otherwise the loop climbs to the outermost
        /// containing type, and the class is inserted at the start of that type's full block range.
        /// </summary>
        SourcePoint GetNamedTypePoint(
            ObjectInitializerExpression active,
            LanguageElementCollection initializers)
        {
            if (active == null || initializers == null)
                return SourcePoint.Empty;

            LanguageElement parentContainer = active.GetParentClassInterfaceStructOrModule();

            if (parentContainer == null)
                return SourcePoint.Empty;

            if (this.ShouldDeclareNestedType(active, initializers))
            {
                this._IsNested = true;

                SourcePoint sp = SourcePoint.Empty;
                SolriNex.Language.GetCodeBlockStart(parentContainer, ref sp);
                return sp;
            }

            // Each pass moves one level outward; the loop ends when no further containing type
            // exists.
            LanguageElement grandParentContainer = parentContainer.GetParentClassInterfaceStructOrModule();

            while (grandParentContainer != null)
            {
                parentContainer = grandParentContainer;
                grandParentContainer = parentContainer.GetParentClassInterfaceStructOrModule();
            }

            return parentContainer.GetFullBlockRange().Start;
        }

        string GetPropertyNameFromLocal(string name)
        {
            return SolriNex.Strings.Get("PropertyNameFromLocal", name);
        }

        /// <summary>
        /// Accepts only an ImplicitVariable whose value is an ObjectCreationExpression; anything
        /// else yields null.
        /// </summary>
        ObjectInitializerExpression GetVariableInitializer(LanguageElement active)
        {
            if (active == null)
                return null;

            ImplicitVariable implicitVariable = active as ImplicitVariable;

            if (implicitVariable == null)
                return null;

            ObjectCreationExpression oce = implicitVariable.Expression as ObjectCreationExpression;

            if (oce == null)
                return null;

            return oce.ObjectInitializer;
        }

        /// <summary>
        /// Two initializers match only when their argument collections have equal counts, the
        /// candidate's creation is unnamed, the IsKey flags agree position by position, and every
        /// key and value agrees at the same index. Order matters: new { A = 1, B = 2 } does not
        /// match new { B = 2, A = 1 }.
        /// </summary>
        bool InitializersMatch(ObjectInitializerExpression exp, ObjectInitializerExpression active, NameValueCollection activeArguments)
        {
            if (exp == null || active == null || activeArguments == null)
                return false;

            NameValueCollection expArguments = AnonymousHelper.GetTypeArguments(exp);

            if (expArguments == null)
                return false;

            if (activeArguments.Count != expArguments.Count)
                return false;

            // If the object creation is not anonymous, cease processing.
            ObjectCreationExpression objectCreation = exp.Parent as ObjectCreationExpression;

            if (objectCreation != null
                && !SolriNex.StrUtil.IsNullOrEmpty(objectCreation.Name))
            {
                return false;
            }

            // Positions where either side is not a MemberInitializerExpression, or where the
            // candidate has fewer detail nodes, are skipped rather than failing the check.
            for (int i = 0; i < active.DetailNodeCount; i++)
            {
                MemberInitializerExpression activeKeyValuePair = active.DetailNodes[i] as MemberInitializerExpression;
                MemberInitializerExpression expKeyValuePair = i < exp.DetailNodeCount ? exp.DetailNodes[i] as MemberInitializerExpression : null;

                if (activeKeyValuePair != null
                    && expKeyValuePair != null
                    && activeKeyValuePair.IsKey != expKeyValuePair.IsKey)
                {
                    return false;
                }
            }

            bool isCaseSensitive = SolriNex.Language.IsCaseSensitive;

            // NOTE:  Order Is Important
            for (int i = 0; i < activeArguments.Keys.Count; i++)
            {
                string activeKey = activeArguments.Keys[i];
                string activeValue = activeArguments[activeKey];

                string expKey = expArguments.Keys[i];
                string expValue = expArguments[expKey];

                // Compare using proper case sensitivity
                if (string.Compare(activeKey, expKey, !isCaseSensitive) != 0
                    || string.Compare(activeValue, expValue, !isCaseSensitive) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A single initializer always gets a nested type. With several, nesting is chosen only if
        /// each one that has a containing type lies in a type whose range equals the active one's.
        /// Initializers without a containing type are ignored.
        /// </summary>
        bool ShouldDeclareNestedType(
            ObjectInitializerExpression active,
            LanguageElementCollection initializers)
        {
            if (active == null || initializers == null)
                return false;

            if (initializers.Count == 1)
                return true;

            LanguageElement parentContainer = active.GetParentClassInterfaceStructOrModule();

            if (parentContainer == null)
                return false;

            foreach (LanguageElement node in initializers)
            {
                LanguageElement nodeParentContainer = node.GetParentClassInterfaceStructOrModule();

                if (nodeParentContainer == null)
                    continue;

                if (nodeParentContainer.Range != parentContainer.Range)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Turns each detail node into a positional constructor argument, cloning so the original
        /// tree is untouched. A member initializer contributes its value and a bare element
        /// reference contributes a copy with IsKey cleared. For new { X = 1, Y }, this gives the
        /// arguments 1 and Y.
        /// </summary>
        public static ExpressionCollection GetInitializerArguments(ObjectInitializerExpression exp)
        {
            ExpressionCollection arguments = new ExpressionCollection();

            if (exp == null)
                return arguments;

            for (int i = 0; i < exp.DetailNodeCount; i++)
            {
                Expression detailNode = exp.DetailNodes[i] as Expression;
                if (detailNode == null)
                    continue;

                if (detailNode is MemberInitializerExpression)
                {
                    Expression newExpression = (Expression)((MemberInitializerExpression)detailNode).Value.Clone();

                    // A Visual Basic value ".a" reads the member a of the same initializer, so that
                    // member's value is used instead. A bare name reads no member of the initializer.
                    QualifiedElementReference sibling = newExpression as QualifiedElementReference;
                    if (sibling != null && sibling.Qualifier is MemberAccessExpression)
                    {
                        Expression initializerByName = GetInitializerExpresssion(exp, sibling.Name);
                        if (initializerByName is MemberInitializerExpression)
                            newExpression = (Expression)((MemberInitializerExpression)initializerByName).Value.Clone();
                    }

                    arguments.Add(newExpression);
                }
                else if (detailNode is ElementReferenceExpression)
                {
                    ElementReferenceExpression newExpression = (ElementReferenceExpression)detailNode.Clone();
                    newExpression.IsKey = false;
                    arguments.Add(newExpression);
                }
                else
                {
                    arguments.Add((Expression)detailNode.Clone());
                }
            }

            return arguments;
        }

        /// <summary>
        /// Returns the first detail node whose name equals name using ordinal comparison, or null
        /// when there is none or the name is null or empty.
        /// </summary>
        static Expression GetInitializerExpresssion(ObjectInitializerExpression exp, string name)
        {
            if (exp == null || name == null || name.Length == 0)
                return null;

            for (int i = 0; i < exp.DetailNodeCount; i++)
            {
                Expression detailNode = exp.DetailNodes[i] as Expression;
                if (detailNode == null)
                    continue;

                if (detailNode.Name == name)
                    return detailNode;
            }

            return null;
        }

        /// <summary>
        /// Builds the replacement text as a creation of the named type with the initializer's
        /// values as positional arguments. The name is qualified through GetNamedTypeFullName only
        /// when the initializer sits in a namespace whose name differs from the active one.
        /// Trimming the last line terminator keeps the generated expression on the line being
        /// replaced.
        /// </summary>
        string GetReplaceCode(ObjectInitializerExpression exp, string typeName)
        {
            // If the anonymous type is created in a namespace 
            // other than the one in which we're going to declare
            // the named type, we need to referene the type 
            // using a fully-qualified name;
            Namespace expNamespace = exp.GetParentNamespace();

            if (expNamespace != null
                && SolriNex.Source.ActiveNamespaceName != expNamespace.Name)
            {
                typeName = GetNamedTypeFullName(typeName);
            }

            ExpressionCollection arguments = GetInitializerArguments(exp);
            ObjectCreationExpression oce = new ObjectCreationExpression(
                new TypeReferenceExpression(typeName),
                arguments);

            string expression = SolriNex.Language.GenerateElement(oce);

            return SolriNex.StrUtil.RemoveLastLineTerminator(expression);
        }

        /// <summary>
        /// The incoming range is always replaced. For the active initializer under make-explicit,
        /// the whole implicit variable declaration is rewritten as an explicitly typed one holding
        /// replaceCode. Every other initializer has just its enclosing creation replaced. A null
        /// return means no implicit variable encloses the active initializer, and the caller then
        /// adds no change.
        /// </summary>
        FileChange GetFileChange(
            ObjectInitializerExpression exp,
            string path,
            SourceRange range,
            string typeName,
            string replaceCode,
            bool makeExplicit,
            bool isActive)
        {
            ImplicitVariable local;

            if (makeExplicit && isActive == true)
            {
                local = exp.GetParent(LanguageElementType.ImplicitVariable) as ImplicitVariable;

                if (local == null)
                    return null;

                range = local.Range;
                replaceCode = VariableHelper.MakeExplicit(local, local.Name, new TypeReferenceExpression(typeName),
                    new SnippetExpression(replaceCode));
            }
            else
            {
                range = exp.Parent.Range;
            }

            return new FileChange(path, range, replaceCode);
        }

        /// <summary>
        /// Yields null when the initializer has no parent or file or the name is null. The name is
        /// wrapped with TextCommands.MultiLink before reaching TypeBuilder. SetupLinkedIdentifiers
        /// later links the ranges that ApplyChanges reports for these changes.
        /// </summary>
        FileChange GetFileChange(
            ObjectInitializerExpression active,
            ObjectInitializerExpression exp,
            string newTypeName,
            bool makeExplicit,
            bool isActive)
        {
            if (exp == null || newTypeName == null)
                return null;

            if (exp.Parent == null)
                return null;

            if (exp.FileNode == null)
                return null;

            string path = exp.FileNode.Name;
            SourceRange range = SourceRange.Empty;

            string typeName = TypeBuilder.GetNamedTypeName(active, TextCommands.MultiLink(newTypeName));
            string replaceCode = this.GetReplaceCode(exp, typeName);

            return this.GetFileChange(exp, path, range, typeName, replaceCode, makeExplicit, isActive);
        }

        /// <summary>
        /// Applies all queued changes across files and returns the affected ranges, which
        /// SetupLinkedIdentifiers consumes.
        /// </summary>
        FileSourceRangeCollection ReplaceInitializers()
        {
            return SolriNex.File.ApplyChanges(this._ChangeCollection, false);
        }

        /// <summary>
        /// For each changed file, uses its open text buffer or opens one, then links the text at
        /// every range stored in the range's Data array. Edits to the new type name can then be
        /// mirrored across all replaced sites. Entries without a SourceRange array in Data are
        /// skipped.
        /// </summary>
        void SetupLinkedIdentifiers(FileSourceRangeCollection ranges)
        {
            if (ranges == null)
                return;

            foreach (FileSourceRange range in ranges)
            {
                string path = range.File.Name;
                ITextBuffer buffer = SolriNex.TextBuffers[path];

                if (buffer == null)
                {
                    buffer = SolriNex.TextBuffers.Open(path);
                }

                if (buffer != null)
                {
                    SourceRange[] matchRanges = range.Data as SourceRange[];

                    if (matchRanges != null)
                    {
                        foreach (SourceRange r in matchRanges)
                        {
                            string text = buffer.GetText(r);
							SolriNex.LinkedIdentifiers.AddMultiLink(buffer, r, text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces _ChangeCollection with one change per initializer. Only the initializer whose
        /// range equals the active one's is treated as active, so it alone gets the explicit
        /// declaration. Changes that come back null are dropped.
        /// </summary>
        void SetupChangeCollection(
            ObjectInitializerExpression active,
            LanguageElementCollection initializers,
            string newTypeName,
            bool makeExplicit)
        {
            if (active == null || initializers == null || SolriNex.StrUtil.IsNullOrEmpty(newTypeName))
                return;

            this._ChangeCollection = new FileChangeCollection();

            for (int i = 0; i < initializers.Count; i++)
            {
                ObjectInitializerExpression exp = (ObjectInitializerExpression)initializers[i];
                bool isActive = exp.Range == active.Range;

                FileChange change = this.GetFileChange(active, exp, newTypeName, makeExplicit, isActive);

                if (change != null)
                    this._ChangeCollection.Add(change);
            }
        }

        /// <summary>
        /// TypeBuilder.Build returns the class and extra code through code; both are generated and
        /// inserted together at insertPoint. A nested class is made private, and a failed build is
        /// logged with nothing inserted.
        /// </summary>
        void DeclareNewType(TextDocument document, ObjectInitializerExpression active, SourcePoint insertPoint,
            string newTypeName)
        {
            string code;

            if (document == null || active == null || SolriNex.StrUtil.IsNullOrEmpty(newTypeName))
                return;

            Class cls = TypeBuilder.Build(active, newTypeName, out code);

            if (cls == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Can't build named type.");
                return;
            }

            if (this._IsNested)
            {
                cls.Visibility = MemberVisibility.Private;
            }

            string text = code
                          + SolriNex.Language.GenerateElement(cls);

            SolriNex.TextExpansions.Insert(document, insertPoint, text, false, true);
        }

        /// <summary>
        /// Adds references to System.Collections.Generic, System.Diagnostics and System, spelling
        /// the dotted names with the language's type access operator.
        /// </summary>
        void DeclareNamespaceReference(TextDocument document)
        {
            string operatorValue = SolriNex.Language.TypeAccessOperator;
            string genericsNamespace = string.Format(
                "System{0}Collections{0}Generic", operatorValue);

            string diagnosticsNamespace = string.Format(
                "System{0}Diagnostics", operatorValue);

            SolriNex.Source.DeclareNamespaceReference(genericsNamespace);
            SolriNex.Source.DeclareNamespaceReference(diagnosticsNamespace);
            SolriNex.Source.DeclareNamespaceReference("System");
        }

        /// <summary>
        /// The order matters. The unique name is chosen before any edit, and the replacements run
        /// before the declaration is inserted. The links are set up from the ranges returned by the
        /// replacements. Both insertPoint and activeStart are bound points, so they remain usable
        /// after the earlier edits.
        /// </summary>
        void NameAnonymousType(TextDocument document, ObjectInitializerExpression active, LanguageElementCollection initializers, SourcePoint insertPoint, SourcePoint activeStart, bool makeExplicit)
        {
            if (document == null || active == null || initializers == null)
                return;

            // set up new type name
            string newTypeName = this.GetNamedTypeName(active);

            // collect the changes
            this.SetupChangeCollection(active, initializers, newTypeName, makeExplicit);

            // do the replacements
            FileSourceRangeCollection ranges = this.ReplaceInitializers();

            // setup the multilinks
            this.SetupLinkedIdentifiers(ranges);

            // add new type declaration
            this.DeclareNewType(document, active, insertPoint, newTypeName);

            // drop a marker at the replace point
            this.DropSoftMarker(document, activeStart);

            // drop a namespace declaration
            this.DeclareNamespaceReference(document);
        }

        /// <summary>
        /// The insertion point is computed before any edit, which also sets _IsNested. Both points
        /// are bound to the document, all edits run inside one multi-file compound action and one
        /// linked-identifier group, and the finally block always releases the bindings and closes
        /// the group, then the action, even if an edit throws. The action uses rpNameType's display
        /// name for both refactorings.
        /// </summary>
        void ApplyNameAnonymousType(TextDocument document, ObjectInitializerExpression active, LanguageElementCollection initializers, bool makeExplicit)
        {
            if (document == null || active == null || initializers == null)
                return;

            SourcePoint insertPoint = this.GetNamedTypePoint(active, initializers);
            SourcePoint activeStart;

            SourcePoint sp = active.Range.Start;
            // Cloned so that binding and later edits act on a separate point, not the
            // initializer's own range start.
            activeStart = sp.Clone();
            ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(this.rpNameType.DisplayName, true);
            IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                insertPoint.BindToCode(document);
                activeStart.BindToCode(document);

                NameAnonymousType(document, active, initializers, insertPoint, activeStart, makeExplicit);
            }
            finally
            {
                insertPoint.RemoveAllBindings();
                activeStart.RemoveAllBindings();
                group.Close();
                action.Close();
            }
        }

        /// <summary>
        /// The name-only path expects the element to be an initializer already; the make-explicit
        /// path extracts it from the implicit variable. A missing document or initializer is logged
        /// and nothing changes.
        /// </summary>
        void ApplyRefactoring(TextDocument textDocument, LanguageElement active, bool makeExplicit)
        {
            if (textDocument == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            ObjectInitializerExpression exp = null;

            if (makeExplicit == false)
            {
                exp = active as ObjectInitializerExpression;
            }
            else
            {
                exp = this.GetVariableInitializer(active);
            }

            if (exp == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active ObjectInitializerExpression is null");
                return;
            }

            LanguageElementCollection initializers = this.FindAllInitializers(exp);

            this.ApplyNameAnonymousType(textDocument, exp, initializers, makeExplicit);
        }

        void InitializeFields()
        {
            this._IsNested = false;
        }

        /// <summary>
        /// Clears _IsNested before the name-type check, so an earlier apply's nested choice does
        /// not carry over.
        /// </summary>
        void rpNameType_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            this.InitializeFields();
            ea.Availability = GetAvailability(ea, false);
        }

        /// <summary>
        /// Resolves the initializer the same way the availability check did, then applies without
        /// the explicit conversion.
        /// </summary>
        void rpNameType_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ObjectInitializerExpression initializer = GetActiveInitializer(ea.Element);

            this.ApplyRefactoring(ea.TextDocument, initializer, false);
        }

        void rpNameTypeExplicit_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea, true);
        }

        /// <summary>
        /// Passes the implicit variable itself, because ApplyRefactoring extracts the initializer
        /// from it when makeExplicit is true.
        /// </summary>
        void rpNameTypeExplicit_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ImplicitVariable local = VariableHelper.GetImplicitVariable(ea.Element);

            this.ApplyRefactoring(ea.TextDocument, local, true);
        }

        /// <summary>
        /// The window is placed at the top of _PreviewRange, so that range must be set first.
        /// </summary>
        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string code)
        {
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(code);
            _PreviewWindow.ShowPreview();
        }

        /// <summary>
        /// Records the replaced creation's range, then builds the same replacement text Apply would
        /// produce for the active initializer. Markup tags are stripped for display, and the paint
        /// handler is subscribed once. The area is invalidated so the strike-through appears, and
        /// the window is shown.
        /// </summary>
        void rpNameType_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            ObjectInitializerExpression initializer = GetActiveInitializer(ea.Element);

            if (initializer == null)
                return;

            _PreviewRange = initializer.Parent.Range.Clone();

            string typeName = GetNamedTypeName(initializer);
            string replaceCode = GetReplaceCode(initializer, typeName);

            SolriNex.StrUtil.RemoveTagsForPreview(ref replaceCode);

            if (_HandlingEditorForegroundPaint == false)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea);

            CreatePreviewWindow(ea, replaceCode);
        }

        /// <summary>
        /// Invalidation runs before _PreviewRange is cleared, because InvalidatePreviews returns
        /// early on an empty range and the struck-through area would not repaint.
        /// </summary>
        void rpNameType_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint == true)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }

        /// <summary>
        /// Mirrors the name-type preview, but the range covers the whole local and the window shows
        /// the explicitly typed declaration built around the replacement text. Nothing is shown
        /// when there is no implicit variable or it holds no object creation.
        /// </summary>
        void rpNameTypeExplicit_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            ImplicitVariable local = VariableHelper.GetImplicitVariable(ea.Element);

            if (local == null)
                return;

            ObjectInitializerExpression initializer = GetVariableInitializer(local);

            if (initializer == null)
                return;

            _PreviewRange = local.Range.Clone();

            string typeName = GetNamedTypeName(initializer);
            string replaceCode = GetReplaceCode(initializer, typeName);
            string variableCode = VariableHelper.MakeExplicit(
                                    local,
                                    local.Name,
                                    new TypeReferenceExpression(typeName),
                                    new SnippetExpression(replaceCode));

            SolriNex.StrUtil.RemoveTagsForPreview(ref variableCode);

            if (_HandlingEditorForegroundPaint == false)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea);

            CreatePreviewWindow(ea, variableCode);
        }

        /// <summary>
        /// Same teardown as rpNameType_HidePreview: hide the window, unsubscribe if subscribed,
        /// invalidate, then clear the range.
        /// </summary>
        void rpNameTypeExplicit_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint == true)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }

        /// <summary>
        /// The invalidated area is the range's rectangle grown by two space widths horizontally and
        /// one line height vertically on each side. With a space width of 7 and a line height of
        /// 16, a 100 by 16 rectangle at (50, 80) becomes 128 by 48 at (36, 64).
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;

            var width = ea.TextView.SpaceWidth * 2;
            var height = ea.TextView.LineHeight;
            var rect = ea.TextView.GetRectangleFromRange(_PreviewRange);

            rect.Inflate(width, height);

            ea.TextView.Invalidate(rect);
        }

        /// <summary>
        /// While a preview is active, every editor foreground paint draws a strike-through over
        /// _PreviewRange. The StrikeThrough object is disposed after each paint.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;

            using (StrikeThrough strike = new StrikeThrough())
            {
                strike.TextView = ea.TextView;
                strike.FillColor = RefactorColors.StrikeThrough;
                strike.Range = _PreviewRange;
                strike.Paint(ea.Graphics);
            }
        }
    }
}
