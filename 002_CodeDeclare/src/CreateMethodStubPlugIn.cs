/*
 * Declares members that code refers to but that don't exist yet: methods and constructors, a
 * single property (plain, auto-implemented or with a backing field), a missing getter or setter of
 * an existing property, and several auto-implemented properties at once for an object initializer.
 * Each provider's CheckAvailability handler resets per-run state and calls GetAvailability. That
 * runs a chain of checks that also sets _DeclareObject, and the later generation steps all read
 * that field. An Apply handler calls StartRefactoring, which either starts the modal target picker
 * (its TargetSelected event then applies) or calls ApplyRefactoring directly. ApplyRefactoring
 * builds the member as text through the language's ElementBuilder and inserts it inside one
 * undoable compound action.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Localization;
using Attribute = DevExpress.SolriNex.StructuralParser.Attribute;
using ICompoundAction = DevExpress.ZenmeRix.TextBuffers.ICompoundAction;
using TextCommands = DevExpress.ZenmeRix.Constants.TextCommands;

namespace Code_Declare
{
    public partial class CreateMethodStubPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Orders language elements by the name of their source file without its extension, so that
        /// of several partial declarations of one type the one chosen is always the same.
        /// </summary>
        private class FileNameSorter : IComparer
        {
            /// <summary>
            /// A null element, or an element without a file node, compares equal to anything and so
            /// keeps its place relative to the others.
            /// </summary>
            public int Compare(object x, object y)
            {
                LanguageElement firstElement = x as LanguageElement;
                LanguageElement secondElement = y as LanguageElement;

                if ((firstElement == null) || (secondElement == null))
                    return 0;

                SourceFile firstFile = firstElement.FileNode;
                SourceFile secondFile = secondElement.FileNode;

                if ((firstFile == null) || (secondFile == null))
                    return 0;

                string firstFileName = System.IO.Path.GetFileNameWithoutExtension(firstFile.Name);
                string secondFileName = System.IO.Path.GetFileNameWithoutExtension(secondFile.Name);
                // Ordinary culture-aware string compare, so "Form1" (from Form1.cs) sorts before
                // "Form1.Designer" (from Form1.Designer.cs).
                return string.Compare(firstFileName, secondFileName);
            }
        }

        #region defines

        /// <summary>
        /// Context path checked by IsSmartPasteAvailable; the caret must definitely not be on an
        /// empty line.
        /// </summary>
        private const string STR_OnEmptyLine = "Editor\\Line\\OnEmptyLine";
        /// <summary>
        /// Return type text that SetMethodType turns into a Sub; GenerateConstructor passes it
        /// before forcing the constructor kind.
        /// </summary>
        private const string STR_Void = "void";

        #endregion

        #region fields

        /// <summary>
        /// Lazily loaded through the Options property, dropped in FinalizePlugIn and reloaded when
        /// its options page changes.
        /// </summary>
        private DeclareMethodStubOptions _Options;
        /// <summary>
        /// Set only by the target picker's TargetSelected event and cleared on every availability
        /// check; GetInsertionPoint and CorrectElementCode read it.
        /// </summary>
        private TargetPickerLocation _PickerLocation;
        /// <summary>
        /// Reference being declared, set by StartRefactoring and cleared in ApplyRefactoring's
        /// finally block, so it lives from Apply until the code is inserted or the run ends.
        /// </summary>
        private LanguageElement _ActiveElementReference;

        /// <summary>
        /// Cached resolver and builder, created on first use through their properties and reset by
        /// InitializeFields so each check starts fresh.
        /// </summary>
        private SourceTreeResolver _Resolver;
        private ElementBuilder _ElementBuilder;

        /// <summary>
        /// Fallback insertion point, filled by GetCodeBlockStart when the picker has no element to
        /// start from.
        /// </summary>
        private SourcePoint _TargetPoint;
        /// <summary>
        /// Kind of element to declare; not reset by InitializeFields but set again during each
        /// check by GetActiveElementReference and refined by HasDeclaration and
        /// CheckDelegateMethodDeclaration.
        /// </summary>
        private DeclareObject _DeclareObject;

        /// <summary>
        /// Cached property type text from GetPropertyType; cleared per check.
        /// </summary>
        private string _ElementType;
        /// <summary>
        /// Records whether ApplyRefactoring found a target type through a qualifier;
        /// CorrectElementCode reads it.
        /// </summary>
        private bool _HasTypeQualifier;
        /// <summary>
        /// Caret position captured by SaveCaretPos and bound to the document so it follows later
        /// edits; DeclareElement drops a marker there.
        /// </summary>
        private SourcePoint _CaretPos;

        #endregion

        #region instance initialization

        /// <summary>
        /// The designer setup runs first so the providers exist before their text and issue
        /// messages are assigned.
        /// </summary>
        public CreateMethodStubPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();

            rpCreateMethodStub.CodeIssueMessage = "Undeclared element";
            cpDeclarePropertyAuto.CodeIssueMessage = "Undeclared element";
            cpDeclarePropertyStore.CodeIssueMessage = "Undeclared element";
            cpDeclareProperties.CodeIssueMessage = "Undeclared element";
        }

        /// <summary>
        /// The localized strings replace the designer's fixed text; each Loc.GetString call pairs a
        /// resource number with the English fallback text.
        /// </summary>
        private void LoadUserInterfaceText()
        {
            rpCreateMethodStub.Description = Loc.GetString(447, "Generates a member for the selected reference with appropriate parameters.");
            rpCreateMethodStub.DisplayName = rpCreateMethodStub.ActionHintText = Loc.GetString(446, "Declare Member");
            rpCreateMethodStub.ProviderName = "Declare Member";

            cpDeclarePropertyAuto.ActionHintText = Loc.GetString(448, "Declare Property");
            cpDeclarePropertyAuto.Description = Loc.GetString(449, "Generates an auto-implemented property for the selected element reference.");
            cpDeclarePropertyAuto.DisplayName = Loc.GetString(450, "Declare Property (auto-implemented)");

            cpDeclarePropertyStore.ActionHintText = Loc.GetString(448, "Declare Property");
            cpDeclarePropertyStore.Description = Loc.GetString(451, "Generates a property with backing store for the selected element reference.");
            cpDeclarePropertyStore.DisplayName = Loc.GetString(452, "Declare Property (with backing store)");
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        /// <summary>
        /// Dropping the options here means the next Options read loads them again from storage.
        /// </summary>
        public override void FinalizePlugIn()
        {
            _Options = null;
            base.FinalizePlugIn();
        }
        #endregion

        #region nested components

        private System.ComponentModel.IContainer components;
        private DevExpress.SolriNex.Core.CodeProvider rpCreateMethodStub;
        private DevExpress.SolriNex.PlugInCore.TargetPicker tpCreateMethodStub;
        private DevExpress.SolriNex.Core.CodeProvider cpDeclarePropertyAuto;
        private DevExpress.SolriNex.Core.CodeProvider cpDeclarePropertyStore;
        private DevExpress.SolriNex.Core.CodeProvider cpDeclareProperties;

        #region Designer generated code

        /// <summary>
        /// Designer setup: creates the four providers and the picker, gives each provider its
        /// image, text and handlers, and has all four share one LanguageSupported handler.
        /// AutoActivate and AutoUndo are off on every provider, and the picker runs in modal mode
        /// with a red insertion marker.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMethodStubPlugIn));
            DevExpress.SolriNex.Core.InsertionPoint insertionPoint = new DevExpress.SolriNex.Core.InsertionPoint();
            this.rpCreateMethodStub = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            this.tpCreateMethodStub = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
            this.cpDeclarePropertyAuto = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            this.cpDeclarePropertyStore = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            this.cpDeclareProperties = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStub)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpCreateMethodStub)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyAuto)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyStore)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpCreateMethodStub.ActionHintText = "Declare Member";
            this.rpCreateMethodStub.AutoActivate = false;
            this.rpCreateMethodStub.AutoUndo = false;
            this.rpCreateMethodStub.Description = "Generates a method for the method call with appropriate parameters.";
            this.rpCreateMethodStub.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpCreateMethodStub.Image")));
            this.rpCreateMethodStub.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpCreateMethodStub.NeedsSelection = false;
            this.rpCreateMethodStub.ProviderName = "Declare Member";
            this.rpCreateMethodStub.Register = true;
            this.rpCreateMethodStub.SupportsAsyncMode = false;
            this.rpCreateMethodStub.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
            this.rpCreateMethodStub.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStub_Apply);
            this.rpCreateMethodStub.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateMethodStub_CheckAvailability);
            this.tpCreateMethodStub.BigHint = null;
            this.tpCreateMethodStub.Code = null;
            insertionPoint.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint.ArrowFillOpacity = 30;
            insertionPoint.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint.LineColor = System.Drawing.Color.Red;
            insertionPoint.LineOpacity = 200;
            this.tpCreateMethodStub.InsertionPoint = insertionPoint;
            this.tpCreateMethodStub.IsModalMode = true;
            this.tpCreateMethodStub.ShortcutsHint = null;
            this.tpCreateMethodStub.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpCreateMethodStub_TargetSelected);
            this.cpDeclarePropertyAuto.ActionHintText = "Declare Property";
            this.cpDeclarePropertyAuto.AutoActivate = false;
            this.cpDeclarePropertyAuto.AutoUndo = false;
            this.cpDeclarePropertyAuto.Description = "Generates an auto-implemented property for the selected element reference.";
            this.cpDeclarePropertyAuto.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclarePropertyAuto.Image")));
            this.cpDeclarePropertyAuto.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.cpDeclarePropertyAuto.NeedsSelection = false;
            this.cpDeclarePropertyAuto.ProviderName = "Declare Property (auto-implemented)";
            this.cpDeclarePropertyAuto.Register = true;
            this.cpDeclarePropertyAuto.SupportsAsyncMode = false;
            this.cpDeclarePropertyAuto.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
            this.cpDeclarePropertyAuto.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclarePropertyAuto_Apply);
            this.cpDeclarePropertyAuto.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclarePropertyAuto_CheckAvailability);
            this.cpDeclarePropertyStore.ActionHintText = "Declare Property";
            this.cpDeclarePropertyStore.AutoActivate = false;
            this.cpDeclarePropertyStore.AutoUndo = false;
            this.cpDeclarePropertyStore.Description = "Generates a property with backing store for the selected element reference.";
            this.cpDeclarePropertyStore.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclarePropertyStore.Image")));
            this.cpDeclarePropertyStore.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.cpDeclarePropertyStore.NeedsSelection = false;
            this.cpDeclarePropertyStore.ProviderName = "Declare Property (with backing store)";
            this.cpDeclarePropertyStore.Register = true;
            this.cpDeclarePropertyStore.SupportsAsyncMode = false;
            this.cpDeclarePropertyStore.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
            this.cpDeclarePropertyStore.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclarePropertyStore_Apply);
            this.cpDeclarePropertyStore.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclarePropertyStore_CheckAvailability);
            this.cpDeclareProperties.ActionHintText = "Declare Properties";
            this.cpDeclareProperties.AutoActivate = false;
            this.cpDeclareProperties.AutoUndo = false;
            this.cpDeclareProperties.Description = "Generates auto-implemented properties for this object initializer expression.";
            this.cpDeclareProperties.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpDeclareProperties.Image")));
            this.cpDeclareProperties.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.cpDeclareProperties.NeedsSelection = false;
            this.cpDeclareProperties.ProviderName = "Declare Properties";
            this.cpDeclareProperties.Register = true;
            this.cpDeclareProperties.SupportsAsyncMode = false;
            this.cpDeclareProperties.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
            this.cpDeclareProperties.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareProperties_Apply);
            this.cpDeclareProperties.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareProperties_CheckAvailability);
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.CreateMethodStubPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStub)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpCreateMethodStub)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyAuto)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyStore)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #endregion

        #region methods

        #region refactoring

        #region check availability

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first that fails. The order matters
        /// because HasDeclaration may switch _DeclareObject from Property to Getter or Setter,
        /// which turns off the property-only rules in IsValidReferenceQualifier.
        /// CheckDelegateMethodDeclaration runs near the end and can switch it to MethodDelegate,
        /// which always ends in false. The declareObject argument names the asking provider, while
        /// _DeclareObject holds what the reference itself calls for.
        /// </summary>
        private bool CanDeclareElement(LanguageElement activeReference, DeclareObject declareObject)
        {
            if (activeReference == null)
                return false;

            if (!IsValidReferenceName(activeReference))
                return false;

            if (!IsValidReferenceParent(activeReference))
                return false;

            if (!IsValidReferenceLevel(activeReference, declareObject))
                return false;

            if (!IsValidReferenceType(activeReference))
                return false;

            if (HasDeclaration(activeReference))
                return false;

            if (!HasValidArguments(activeReference))
                return false;

            if (IsExistingDelegateMethod(activeReference))
                return false;

            if (!IsValidReferenceQualifier(activeReference))
                return false;

            Member parentMember = GetParentMember(activeReference);
            // A reference inside an implements clause can be declared only by the general
            // provider, and only when the enclosing member is a property.
            if (IsInsideImplementsExpressions(parentMember, activeReference))
            {
                if (declareObject == DeclareObject.PropertyAutoImplemented || declareObject == DeclareObject.PropertyWithBackingStore)
                    return false;

                if (!(parentMember is Property))
                    return false;
            }

            CheckDelegateMethodDeclaration(activeReference);

            if (_DeclareObject == DeclareObject.MethodDelegate)
                return false;

            // The multiple-properties provider needs an enclosing object initializer with at least
            // two undeclared member initializers; with a single one, the single-property providers
            // cover it.
            if (declareObject == DeclareObject.Properties)
            {
                LanguageElement objectInitializer = activeReference.GetParent(LanguageElementType.ObjectInitializerExpression);
                if (objectInitializer == null)
                    return false;

                return HasMultipleUndeclaredProperty(objectInitializer as ObjectInitializerExpression);
            }

            return true;
        }

        /// <summary>
        /// Marks the reference as a method handed where a delegate type is expected (a variable, an
        /// assignment target or a created object of delegate type); CanDeclareElement then refuses
        /// it.
        /// </summary>
        private void CheckDelegateMethodDeclaration(LanguageElement activeReference)
        {
            if (activeReference == null)
                return;

            IDelegateElement delegateDeclaration = GetDelegateDeclaration(activeReference);
            if (delegateDeclaration != null)
            {
                _DeclareObject = DeclareObject.MethodDelegate;
            }
        }

        /// <summary>
        /// Object creations count as declared when a matching constructor exists. For property
        /// references the answer comes from CanDeclareSetterOrGetter: it returns false both for no
        /// declaration and for a property missing the needed accessor, and in the second case it
        /// has already switched _DeclareObject. All other cases go to CodeHelper.HasDeclaration.
        /// </summary>
        private bool HasDeclaration(LanguageElement activeReference)
        {
            if (activeReference is ObjectCreationExpression)
            {
                return !CanDeclareConstructor(activeReference as ObjectCreationExpression);
            }

            if (_DeclareObject == DeclareObject.Property)
            {
                if ((activeReference is ElementReferenceExpression) || (activeReference is MemberInitializerExpression))
                {
                    return CanDeclareSetterOrGetter(activeReference);
                }
            }

            return CodeHelper.HasDeclaration(activeReference);
        }

        /// <summary>
        /// Returns true only for two or more undeclared initializers; a null initializer or a null
        /// result gives false.
        /// </summary>
        private bool HasMultipleUndeclaredProperty(ObjectInitializerExpression objectInitializer)
        {
            if (objectInitializer == null)
                return false;

            LanguageElementCollection undeclaredProperties = GetUndeclaredProperties(objectInitializer);
            return ((undeclaredProperties != null) && (undeclaredProperties.Count > 1));
        }

        /// <summary>
        /// A reference without arguments, or with none, passes; otherwise every argument's
        /// declaration must pass IsValidArgumentDeclaration.
        /// </summary>
        private bool HasValidArguments(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            ExpressionCollection arguments = GetMethodCallArguments(activeReference);
            if ((arguments == null) || (arguments.Count == 0))
                return true;

            foreach (Expression arg in arguments)
            {
                IElement declaration = arg.GetDeclaration(false);
                if (!IsValidArgumentDeclaration(declaration))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Qualified alias expressions are refused outright. GetActiveElementReference both picks
        /// the reference and sets _DeclareObject, so it must run before CanDeclareElement, whose
        /// checks read that field.
        /// </summary>
        private bool IsAvailable(LanguageElement active, TextDocument document, TextViewSelection selection, SourcePoint caret, DeclareObject declareObject)
        {
            if ((active == null) || (document == null) || (selection == null))
                return false;

            if (active is IQualifiedAliasExpression)
                return false;

            LanguageElement activeReference = GetActiveElementReference(active);
            if (activeReference == null)
                return false;

            if (!IsValidSelection(document, selection, activeReference, caret))
                return false;

            if (!CanDeclareElement(activeReference, declareObject))
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Returns true when the created type is in source and has no constructor whose parameter
        /// types match the argument types. Only constructors with the same parameter count are
        /// compared. For example, with Foo(int, string) present, new Foo(1, "a") gives false, while
        /// new Foo(1) gives true. Types from referenced assemblies and delegate types always give
        /// false.
        /// </summary>
        private bool CanDeclareConstructor(ObjectCreationExpression exp)
        {
            if (exp == null)
                return false;

            ITypeElement type = exp.Resolve(Resolver) as ITypeElement;
            if ((type == null) || (type.InReferencedAssembly))
                return false;

            if (type is IDelegateElement)
                return false;

            string constructorName = type.Name;
            // Basic constructors are named New rather than after their type.
            if (SolriNex.Language.IsBasic)
                constructorName = "New";

            IMemberElementCollection constructors = type.FindMembers(constructorName, ElementFilters.Constructor, true);
            // A null result means no constructors were found, so any constructor may be declared.
            if (constructors == null)
                return true;

            foreach (IMemberElement member in constructors)
            {
                IMethodElement constructor = member as IMethodElement;
                if ((constructor != null) && (constructor.Parameters.Count == exp.ArgumentsCount))
                {
                    // Parameter and argument types are both turned into type reference lists so
                    // TypeComparer can compare them position by position.
                    TypeReferenceExpressionCollection constructorParameters = new TypeReferenceExpressionCollection();
                    foreach (IParameterElement parameter in constructor.Parameters)
                    {
                        constructorParameters.Add(SourceModelUtils.CreateTypeReferenceExpression(parameter.Type));
                    }

                    TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
                    foreach (Expression arg in exp.Arguments)
                    {
                        IElement argType = SolriNex.Refactoring.GetExpressionType(arg);
                        arguments.Add(SourceModelUtils.CreateTypeReferenceExpression(argType));
                    }

                    if (DevExpress.SolriNex.StructuralParser.CodeAnalysis.TypeComparer.TypesAreEqual(Resolver,
                        constructorParameters,
                        arguments))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false when there is no declaration or when an accessor should be declared, and
        /// true when the existing declaration needs nothing more. Properties that are not in
        /// source, or are auto-implemented, count as complete. A property with a single accessor
        /// node gets Setter when the reference is assigned to and there is no setter, or Getter
        /// when it is read and there is no getter.
        /// </summary>
        private bool CanDeclareSetterOrGetter(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            IElement declaration = activeReference.GetDeclaration(false);
            if (declaration == null)
                return false;

            if (!(declaration is IPropertyElement) || (declaration.InReferencedAssembly))
                return true;

            Property prop = declaration.ToLanguageElement() as Property;
            if ((prop != null) && (prop.IsAutoImplemented))
                return true;

            if ((prop != null) && (prop.NodeCount == 1))
            {
                bool isAssignment = IsAssignmentReference(activeReference);

                if ((isAssignment) && (prop.Setter == null))
                {
                    _DeclareObject = DeclareObject.Setter;
                    return false;
                }

                if ((!isAssignment) && (prop.Getter == null))
                {
                    _DeclareObject = DeclareObject.Getter;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when the reference's range lies inside one of the enclosing member's
        /// implements-clause expressions.
        /// </summary>
        private bool IsInsideImplementsExpressions(Member parentMember, LanguageElement activeReference)
        {
            if ((parentMember == null) || (activeReference == null))
                return false;

            ExpressionCollection interfaces = parentMember.ImplementsExpressions;
            if (interfaces == null)
                return false;

            SourceRange range = activeReference.Range;
            foreach (Expression expression in interfaces)
            {
                if (expression.Range.Contains(range))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Variables whose type is named pin_ptr, in any letter case, are refused; every other
        /// declaration, including null, passes.
        /// </summary>
        private bool IsValidArgumentDeclaration(IElement declaration)
        {
            if (declaration is IBaseVariable)
            {
                ITypeReferenceExpression type = null;
                IHasType hasType = declaration as IHasType;
                if (hasType != null)
                    type = hasType.Type;

                if (type != null)
                {
                    string typeName = type.Name;
                    if ((typeName != null) && (typeName.ToLower() == "pin_ptr"))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Member initializers need an enclosing object creation whose type resolves. Other
        /// references are measured through the method reference in their first node, or the
        /// reference or creation itself. Level 1 passes at once. Deeper levels need a qualifier:
        /// this passes, otherwise the qualifier must resolve to a type in a source file. A
        /// backing-store property is never put into an interface.
        /// </summary>
        private bool IsValidReferenceLevel(LanguageElement activeReference, DeclareObject declareObject)
        {
            if (activeReference == null)
                return false;

            if (activeReference is MemberInitializerExpression)
            {
                ObjectCreationExpression objectCreation = activeReference.GetParent(LanguageElementType.ObjectCreationExpression) as ObjectCreationExpression;
                if ((objectCreation != null) && (objectCreation.ObjectType != null))
                {
                    return (objectCreation.ObjectType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement) != null;
                }

                return false;
            }

            Expression activeExpression = GetMethodReferenceExpression(activeReference);
            if (activeExpression == null)
                activeExpression = activeReference as ElementReferenceExpression;
            if (activeExpression == null)
                activeExpression = activeReference as ObjectCreationExpression;

            if (activeExpression == null)
                return false;

            if (activeExpression.Level == 1)
                return true;

            if (!(activeExpression is IHasQualifier))
                return false;

            Expression qualifier = ((IHasQualifier)activeExpression).Qualifier;
            if (qualifier is ThisReferenceExpression)
                return true;

            TypeDeclaration typeDeclaration = GetTypeFromQualifier(activeReference);
            if ((declareObject == DeclareObject.PropertyWithBackingStore) && (typeDeclaration is Interface))
                return false;

            return ((typeDeclaration != null) && (typeDeclaration.FileNode != null));
        }

        /// <summary>
        /// Refuses Basic's iif in any letter case and any language keyword, so neither becomes a
        /// member name.
        /// </summary>
        private bool IsValidReferenceName(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            string name = activeReference.Name;
            if ((SolriNex.Language.IsBasic) && (name.ToLower() == "iif"))
                return false;

            if (SolriNex.Language.IsKeyword(activeReference.Name))
                return false;

            return true;
        }

        /// <summary>
        /// Refuses references that GetParent places under a method call or an assignment
        /// expression.
        /// </summary>
        private bool IsValidReferenceParent(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            if (activeReference.GetParent(LanguageElementType.MethodCallExpression) != null)
                return false;

            if (activeReference.GetParent(LanguageElementType.AssignmentExpression) != null)
                return false;

            return true;
        }

        /// <summary>
        /// For property references, a qualifier that resolves to an enumeration is refused:
        /// Color.Purple with Color an enum gives false.
        /// </summary>
        private bool IsValidReferenceQualifier(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            if ((_DeclareObject == DeclareObject.Property) && (activeReference is IHasQualifier))
            {
                Expression qualifier = ((IHasQualifier)activeReference).Qualifier;
                if (qualifier != null)
                {
                    IElement resolvedQualifier = qualifier.Resolve(Resolver);
                    if (resolvedQualifier is IEnumerationElement)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Property references with type arguments are refused, and so are constructor calls that
        /// carry an object initializer.
        /// </summary>
        private bool IsValidReferenceType(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            if (_DeclareObject == DeclareObject.Property)
            {
                IGenericExpression genericExpression = activeReference as IGenericExpression;
                if ((genericExpression != null) && (genericExpression.TypeArguments != null) && (genericExpression.TypeArguments.Count > 0))
                    return false;
            }
            else if (_DeclareObject == DeclareObject.MethodConstructor)
            {
                ObjectCreationExpression objectCreation = activeReference as ObjectCreationExpression;
                if ((objectCreation != null) && (objectCreation.ObjectInitializer != null))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// With no selection, the caret must be in the name range or the full range; member
        /// initializers accept only the name range. With a selection, it must equal one of those
        /// ranges exactly, or the name range with its end moved back by the statement terminator's
        /// length, which is one character for a one-character terminator.
        /// </summary>
        private bool IsValidSelection(TextDocument document, TextViewSelection selection, LanguageElement activeReference, SourcePoint caret)
        {
            if ((document == null) || (selection == null) || (activeReference == null))
                return false;

            SourceRange numRange = activeReference.Range;
            SourceRange nameRange = activeReference.NameRange;

            if (!selection.Exists)
            {
                if (activeReference is MemberInitializerExpression)
                    return nameRange.Contains(caret);

                return ((nameRange.Contains(caret)) || (numRange.Contains(caret)));
            }

            SourceRange selectionRange = selection.Range.LogicalRange;

            // In Basic, when the name text starts with "call ", the selection start is moved to
            // the name's start before the ranges are compared.
            if (SolriNex.Language.IsBasic)
            {
                string text = document.GetText(nameRange);
                if (text.ToLower().StartsWith("call "))
                    selectionRange.Start = nameRange.Start;
            }

            if (selectionRange == nameRange)
                return true;

            if (selectionRange == numRange)
                return true;

            int statementTerminatorSize = SolriNex.Language.StatementTerminator.Length;
            SourcePoint endPoint = nameRange.End.OffsetPoint(0, -statementTerminatorSize);

            nameRange = new SourceRange(nameRange.Start, endPoint);
            if (selectionRange == nameRange)
                return true;

            return false;
        }

        /// <summary>
        /// Only the five listed kinds get captions; any other kind leaves all three captions empty.
        /// </summary>
        private void SetupDisplayName(CheckAvailabilityEventArgs ea)
        {
            string displayName = string.Empty;
            string description = string.Empty;

            switch (_DeclareObject)
            {
                case DeclareObject.MethodConstructor:
                    displayName = Loc.GetString(453, "Declare Constructor");
                    description = Loc.GetString(454, "Generates a constructor for the selected type object with appropriate parameters.");
                    break;

                case DeclareObject.Property:
                    displayName = Loc.GetString(448, "Declare Property");
                    description = Loc.GetString(455, "Generates a property for the selected element reference.");
                    break;

                case DeclareObject.PropertyAutoImplemented:
                    displayName = Loc.GetString(450, "Declare Property (auto-implemented)");
                    description = Loc.GetString(449, "Generates an auto-implemented property for the selected element reference.");
                    break;

                case DeclareObject.Getter:
                    displayName = Loc.GetString(456, "Declare Getter");
                    description = Loc.GetString(457, "Generates a getter of the target Property for the selected element reference.");
                    break;

                case DeclareObject.Setter:
                    displayName = Loc.GetString(458, "Declare Setter");
                    description = Loc.GetString(459, "Generates a setter of the target Property for the selected element reference.");
                    break;
            }

            ea.MenuCaption = displayName;
            ea.HintCaption = displayName;
            ea.HintText = description;
        }

        #region refactoring helper

        /// <summary>
        /// Unavailable while the picker is already running. The two single-property providers are
        /// offered only when the checks left _DeclareObject at Property, so not for constructors or
        /// for missing accessors. The multiple-properties provider keeps its fixed captions. The
        /// general provider gets captions that match the chosen kind.
        /// </summary>
        private bool GetAvailability(CheckAvailabilityEventArgs ea, DeclareObject declareObject)
        {
            if (tpCreateMethodStub.IsActive)
                return false;

            TextDocument document = ea.TextDocument;
            TextViewSelection selection = ea.TextView.Selection;
            LanguageElement element = ea.Element;
            SourcePoint caret = ea.Caret;

            if (IsAvailable(element, document, selection, caret, declareObject))
            {
                if (declareObject == DeclareObject.PropertyAutoImplemented)
                {
                    return (_DeclareObject == DeclareObject.Property);
                }
                else if (declareObject == DeclareObject.PropertyWithBackingStore)
                {
                    return (_DeclareObject == DeclareObject.Property);
                }
                else if (declareObject == DeclareObject.Properties)
                {
                    return true;
                }
                else
                {
                    SetupDisplayName(ea);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a System namespace reference to the active file, except in native C++ projects.
        /// </summary>
        private void DeclareNamespaceReference()
        {
            if (IsNativeCPlusPlus())
                return;

            SolriNex.Source.DeclareNamespaceReference("System");
        }

        private LanguageElement GetActiveElementReference(LanguageElement active)
        {
            return GetActiveElementReference(active, true);
        }

        /// <summary>
        /// Element and member-initializer references mean a property; object creations, and type
        /// references directly under one, mean a constructor, and for the latter the creation is
        /// returned. The setObjectType flag lets StartRefactoring find the reference again without
        /// overwriting the kind chosen during the check.
        /// </summary>
        private LanguageElement GetActiveElementReference(LanguageElement active, bool setObjectType)
        {
            if (active == null)
                return null;

            if ((active is ElementReferenceExpression) || (active is MemberInitializerExpression))
            {
                if (setObjectType)
                    _DeclareObject = DeclareObject.Property;
                return active;
            }

            if (active is ObjectCreationExpression)
            {
                if (setObjectType)
                    _DeclareObject = DeclareObject.MethodConstructor;
                return active;
            }

            if ((active is TypeReferenceExpression) && (active.Parent is ObjectCreationExpression))
            {
                if (setObjectType)
                    _DeclareObject = DeclareObject.MethodConstructor;
                return active.Parent;
            }

            return null;
        }

        /// <summary>
        /// Takes the delegate type from the reference's parent: a variable's declared type, an
        /// assignment's left side or a creation's object type. It returns the resolved delegate, or
        /// null when the parent is none of these or the type isn't a delegate.
        /// </summary>
        private IDelegateElement GetDelegateDeclaration(LanguageElement activeReference)
        {
            if (activeReference == null)
                return null;

            Expression inType = null;
            LanguageElement activeParent = activeReference.Parent;

            if (activeParent is Variable)
            {
                inType = ((Variable)activeParent).MemberTypeReference;
            }
            else if (activeParent is Assignment)
            {
                inType = ((Assignment)activeParent).LeftSide;
            }
            else if (activeParent is ObjectCreationExpression)
            {
                inType = ((ObjectCreationExpression)activeParent).ObjectType;
            }

            if (inType == null)
                return null;

            IElement declaration = inType.Resolve(Resolver);
            if ((declaration is IDelegateElement))
                return declaration as IDelegateElement;

            return null;
        }

        /// <summary>
        /// True when the reference is an argument of a call to an existing method, in the place of
        /// a parameter of a delegate type: it names a method handed as a delegate.
        /// </summary>
        private bool IsExistingDelegateMethod(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            LanguageElement parent = activeReference.Parent;
            MethodReferenceExpression method = GetMethodReferenceExpression(parent);
            if (method == null)
                return false;

            return GetDelegateDeclarationFromMember(activeReference, method.Resolve(Resolver), parent) != null;
        }

        /// <summary>
        /// Finds the reference's position among the call's arguments and resolves the parameter at
        /// that position. It counts only when the argument and parameter counts are equal. For
        /// Run(a, Handler) against Run(int, Action), Handler sits at index 1 and the result is
        /// Action's delegate element.
        /// </summary>
        private IDelegateElement GetDelegateDeclarationFromMember(LanguageElement activeReference, IElement declaration, LanguageElement parent)
        {
            if ((activeReference == null) || (declaration == null) || (parent == null))
                return null;

            if ((declaration is IWithParameters) && (parent is IHasArguments))
            {
                ExpressionCollection methodArguments = ((IHasArguments)parent).Arguments;
                if (methodArguments == null)
                    return null;

                int argPosition = methodArguments.IndexOf(activeReference);
                if (argPosition < 0)
                    return null;

                IParameterElementCollection parameters = ((IWithParameters)declaration).Parameters;
                if ((parameters == null) || (argPosition > parameters.Count))
                    return null;

                if (parameters.Count != methodArguments.Count)
                    return null;

                IParameterElement methodParameter = parameters[argPosition];
                if ((methodParameter == null) || (methodParameter.Type == null))
                    return null;

                return methodParameter.Type.Resolve(Resolver) as IDelegateElement;
            }

            return null;
        }

        /// <summary>
        /// Getter and setter results go at the existing property's start, because InsertElementCode
        /// deletes that property and writes the completed one there. Without a target type, and for
        /// anything but a constructor, the method-position option picks the enclosing member's
        /// start or end, or the picker's point. Otherwise the picker's point is used when present,
        /// else _TargetPoint.
        /// </summary>
        private SourcePoint GetInsertionPoint(LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if (activeReference == null)
                return SourcePoint.Empty;

            if ((_DeclareObject == DeclareObject.Getter) || (_DeclareObject == DeclareObject.Setter))
            {
                LanguageElement prop = CodeHelper.GetDeclaration(activeReference);
                if (prop != null)
                    return prop.Range.Start;

                return SourcePoint.Empty;
            }

            if ((typeDeclaration == null) && (_DeclareObject != DeclareObject.MethodConstructor))
            {
                LanguageElement activeMember = activeReference.GetParentMethodOrPropertyOrEvent();
                if (activeMember == null)
                    activeMember = activeReference.GetParentStatementOrVariable();

                if (activeMember == null)
                    return SourcePoint.Empty;

                switch (Options.MethodPosition)
                {
                    case MemberPosition.TopOfType:
                        return activeMember.Range.Start;
                    case MemberPosition.BelowSource:
                        return activeMember.Range.End;
                    default:
                        return _PickerLocation.SourcePoint;
                }
            }

            if (_PickerLocation != null)
                return _PickerLocation.SourcePoint;

            return _TargetPoint;
        }

        /// <summary>
        /// Null for elements that carry no argument list.
        /// </summary>
        private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
        {
            IHasArguments hasArguments = methodCall as IHasArguments;
            if (hasArguments == null)
                return null;

            return hasArguments.Arguments;
        }

        /// <summary>
        /// A call keeps its method reference as its first node; any other first node, or no nodes,
        /// gives null.
        /// </summary>
        private MethodReferenceExpression GetMethodReferenceExpression(LanguageElement methodCall)
        {
            if (methodCall == null)
                return null;

            if (methodCall.NodeCount < 1)
                return null;

            return methodCall.Nodes[0] as MethodReferenceExpression;
        }

        private Member GetParentMember(LanguageElement element)
        {
            if (element != null)
                return element.GetParentMethodOrPropertyOrEvent() as Member;

            return null;
        }

        /// <summary>
        /// Without a target type the code goes into the active file.
        /// </summary>
        private SourceFile GetTargetSourceFile(TypeDeclaration typeDeclaration)
        {
            if (typeDeclaration == null)
                return SolriNex.Source.ActiveSourceFile;

            return typeDeclaration.FileNode;
        }

        /// <summary>
        /// Used for unqualified names inside an attribute: the attribute's own declaration is the
        /// target type.
        /// </summary>
        private TypeDeclaration GetTypeFromAttribute(Expression expression)
        {
            if (expression == null)
                return null;

            Attribute attribute = expression.GetParent(LanguageElementType.Attribute) as Attribute;
            if (attribute == null)
                return null;

            return attribute.GetDeclaration(true) as TypeDeclaration;
        }

        /// <summary>
        /// For a member initializer, the target type is the type of the enclosing new expression;
        /// it is null when that type doesn't resolve or has no source declaration.
        /// </summary>
        private TypeDeclaration GetTypeFromMemberInitializer(Expression expression)
        {
            if (expression == null)
                return null;

            ObjectInitializerExpression objectInitializer = expression.Parent as ObjectInitializerExpression;
            if (objectInitializer == null)
                return null;

            ObjectCreationExpression objectCreation = objectInitializer.Parent as ObjectCreationExpression;
            if ((objectCreation == null) || (objectCreation.ObjectType == null))
                return null;

            ITypeElement type = objectCreation.ObjectType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return null;

            return type.ToLanguageElement() as TypeDeclaration;
        }

        /// <summary>
        /// Finds the type that should receive the new member. Unqualified expressions go to the
        /// initializer or attribute rules, a this qualifier means the current type (null), and any
        /// other qualifier is resolved.
        /// </summary>
        private TypeDeclaration GetTypeFromQualifier(LanguageElement activeReference)
        {
            Expression expression = GetMethodReferenceExpression(activeReference);
            if (expression == null)
                expression = activeReference as Expression;
            if (expression == null)
                return null;

            if (!(expression is IHasQualifier))
                return GetTypeFromMemberInitializer(expression);

            Expression qualifier = ((IHasQualifier)expression).Qualifier;

            if (qualifier == null)
                return GetTypeFromAttribute(expression);

            if (qualifier is ThisReferenceExpression)
                return null;

            return ResolveQualifier(qualifier);
        }

        /// <summary>
        /// Picks where the picker starts in the target type: the first method whose name sorts
        /// after the new name, using case-insensitive order where the language is not
        /// case-sensitive. With methods Alpha and Delta and a new Beta, Delta is chosen. If none
        /// sorts after it, the last method is used; with no methods, the type's first node; with no
        /// nodes, null.
        /// </summary>
        private LanguageElement GetTypePickerStartElement(TypeDeclaration typeDeclaration, LanguageElement methodCall)
        {
            if (methodCall == null)
                return null;

            bool caseInsensitive = !SolriNex.Language.IsCaseSensitive;
            string methodName = methodCall.Name;

            LanguageElement lastMember = null;
            foreach (LanguageElement member in typeDeclaration.AllMethods)
            {
                lastMember = member;
                if (string.Compare(member.Name, methodName, caseInsensitive) > 0)
                    return member;
            }

            if (lastMember != null)
                return lastMember;

            if (typeDeclaration.NodeCount == 0)
                return null;

            return typeDeclaration.Nodes[0] as LanguageElement;
        }

        /// <summary>
        /// Collects the member initializers whose names don't resolve to a declaration; a null
        /// initializer yields an empty collection.
        /// </summary>
        private LanguageElementCollection GetUndeclaredProperties(ObjectInitializerExpression objectInitializer)
        {
            LanguageElementCollection undeclaredProperties = new LanguageElementCollection();
            if (objectInitializer == null)
                return undeclaredProperties;

            foreach (Expression expression in objectInitializer.Initializers)
            {
                MemberInitializerExpression property = expression as MemberInitializerExpression;
                if (property != null)
                {
                    IElement declaration = property.GetDeclaration();
                    if (declaration == null)
                        undeclaredProperties.Add(property);
                }
            }

            return undeclaredProperties;
        }

        /// <summary>
        /// For a type, it takes its source declarations. When there are several, as with partial
        /// types, FileNameSorter puts them in order and the first is used. For a type reference,
        /// such as a variable's declared type, it resolves the base type.
        /// </summary>
        private TypeDeclaration ResolveQualifier(Expression qualifier)
        {
            if (qualifier == null)
                return null;

            IElement resolvedQualifier = qualifier.Resolve(Resolver);
            if (resolvedQualifier is ITypeElement)
            {
                LanguageElementCollection qualifierTypeDeclarations = LanguageElementRestorer.ConvertToLanguageElements(resolvedQualifier);
                if (qualifierTypeDeclarations != null)
                {
                    if (qualifierTypeDeclarations.Count > 1)
                    {
                        qualifierTypeDeclarations.Sort(new FileNameSorter());

                        return qualifierTypeDeclarations[0] as TypeDeclaration;
                    }
                    else if (qualifierTypeDeclarations.Count > 0)
                    {
                        return qualifierTypeDeclarations[0] as TypeDeclaration;
                    }
                }

                return null;
            }
            else if (resolvedQualifier is ITypeReferenceExpression)
            {
                ITypeReferenceExpression qualifierTypeReference = (ITypeReferenceExpression)resolvedQualifier;
                if (qualifierTypeReference.BaseType != null)
                {
                    IElement typeDeclaration = qualifierTypeReference.BaseType.Resolve(Resolver);
                    if (typeDeclaration is ITypeElement)
                        return typeDeclaration.ToLanguageElement() as TypeDeclaration;
                }
            }

            return null;
        }

        /// <summary>
        /// Member initializers always count as writes. Otherwise the reference must lie in an
        /// enclosing assignment's left side. In x.Y = 1, Y counts but x does not, because it is
        /// only the qualifier of its parent; a call parent is looked through to its own qualifier
        /// first.
        /// </summary>
        private bool IsAssignmentReference(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            if (activeReference is MemberInitializerExpression)
                return true;

            Assignment assignment = activeReference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null)
                return false;

            Expression leftSide = assignment.LeftSide;
            if (leftSide == null)
                return false;

            if (!(leftSide.Range.Contains(activeReference.Range)))
                return false;

            IHasQualifier hasQualifier = activeReference.Parent as IHasQualifier;
            if (hasQualifier is MethodCallExpression)
                hasQualifier = ((MethodCallExpression)hasQualifier).Qualifier as IHasQualifier;
            if ((hasQualifier != null) && (hasQualifier.Qualifier == activeReference))
                return false;

            return true;
        }

        /// <summary>
        /// True only for C++ in an active project with native compile options; such projects get no
        /// method body and no namespace reference.
        /// </summary>
        private bool IsNativeCPlusPlus()
        {
            if (!(SolriNex.Language.IsCPlusPlus))
                return false;

            ProjectElement project = SolriNex.Source.ActiveProject;
            return ((project != null) && (project.HasNativeCompileOptions));
        }

        /// <summary>
        /// Getter and setter runs change an existing property rather than add a new member.
        /// </summary>
        private bool IsPartialElementDeclaration()
        {
            return ((_DeclareObject == DeclareObject.Getter) || (_DeclareObject == DeclareObject.Setter));
        }

        /// <summary>
        /// Requires a copy operation whose anchor or document is known, a context that is
        /// definitely not an empty line, and the entry's document being the active one. The caret
        /// must be in code, not in a comment or string, and inside a type body but not in a method
        /// or accessor.
        /// </summary>
        private bool IsSmartPasteAvailable(ClipboardEntry entry)
        {
            if (entry == null)
                return false;

            if (entry.Operation != ClipboardOperation.Copy)
                return false;

            if ((!entry.HasAnchor) && (!entry.HasDocument))
                return false;

            if (SolriNex.Context.Satisfied(STR_OnEmptyLine) != ContextResult.No)
                return false;

            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            if (doc != entry.Document)
                return false;

            if (!SolriNex.Caret.InsideCode)
                return false;

            if ((SolriNex.Caret.InsideComment) || (SolriNex.Caret.InsideString))
                return false;

            if ((!SolriNex.Source.InsideClassInterfaceStructOrModule) || (SolriNex.Source.InsideMethodOrPropertyAccessor))
                return false;

            return true;
        }

        #endregion

        private string CorrectElementCode(string elementCode)
        {
            if (elementCode == string.Empty)
                return string.Empty;

            // Forced when members go below the source with no type qualifier, or when the picked
            // location has no element below it. Such code then begins with a line break instead of
            // ending with one.
            bool forceCorrect = (((Options.MethodPosition == MemberPosition.BelowSource) && (!_HasTypeQualifier)) || ((_PickerLocation != null) && (_PickerLocation.BottomElement == null)));
            return CorrectElementCode(elementCode, forceCorrect);
        }

        private string CorrectElementCode(string elementCode, bool forceCorrect)
        {
            if (elementCode == string.Empty)
                return string.Empty;

            // For example "void M() {}\r\n" becomes "\r\nvoid M() {}".
            if (forceCorrect)
                return "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(elementCode);

            return elementCode;
        }

        /// <summary>
        /// Kinds without a generator, such as MethodDelegate or Any, give an empty string, which
        /// InsertElementCode treats as nothing to insert.
        /// </summary>
        private string GenerateElement(LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            switch (_DeclareObject)
            {
                case DeclareObject.MethodConstructor:
                    return GenerateConstructor(activeReference, typeDeclaration);

                case DeclareObject.Properties:
                    return GenerateProperties(activeReference, typeDeclaration);

                case DeclareObject.Property:
                case DeclareObject.PropertyAutoImplemented:
                case DeclareObject.PropertyWithBackingStore:
                    return GenerateProperty(activeReference, typeDeclaration);

                case DeclareObject.Getter:
                    return GeneratePropertyGetter(activeReference);

                case DeclareObject.Setter:
                    return GeneratePropertySetter(activeReference);
            }

            return string.Empty;
        }

        /// <summary>
        /// For calls the method reference's name is used, so the argument list is not part of the
        /// name.
        /// </summary>
        private string GetElementName(LanguageElement activeReference)
        {
            if (activeReference == null)
                return string.Empty;

            MethodReferenceExpression methodReference = GetMethodReferenceExpression(activeReference);
            if (methodReference != null)
                return methodReference.Name;

            return (activeReference.Name);
        }

        private string GetThrowStatementCode()
        {
            LanguageElement throwStatement = CodeHelper.GetThrowStatement();
            return CodeHelper.GenerateCode(throwStatement);
        }

        /// <summary>
        /// When the enclosing member is generic and the call has type arguments, the enclosing
        /// member's generic modifier is cloned. Otherwise the call's type arguments become new type
        /// parameters with the same names, so M&lt;T&gt;() yields a parameter named T.
        /// </summary>
        private void SetMemberGenericParameters(Member member, LanguageElement parent, LanguageElement activeReference)
        {
            if ((member == null) || (parent == null) || (activeReference == null))
                return;

            MethodReferenceExpression activeMethodReference = GetMethodReferenceExpression(activeReference);

            AccessSpecifiedElement typeParent = parent as AccessSpecifiedElement;
            if ((typeParent != null) && (typeParent.GenericModifier != null) && (activeMethodReference != null) && (activeMethodReference.TypeArguments != null) && (activeMethodReference.TypeArguments.Count > 0))
            {
                member.SetGenericModifier(typeParent.GenericModifier.Clone() as GenericModifier);
                return;
            }

            if ((activeMethodReference != null) && (activeMethodReference.TypeArguments != null) && (activeMethodReference.TypeArguments.Count > 0))
            {
                TypeParameterCollection typeParameters = new TypeParameterCollection();
                foreach (TypeReferenceExpression typeArg in activeMethodReference.TypeArguments)
                {
                    typeParameters.Add(new TypeParameter(typeArg.Name));
                }

                member.SetGenericModifier(new GenericModifier(typeParameters));
            }
        }

        /// <summary>
        /// Sets visibility and Sub or Function first, then copies static, unsafe, const and generic
        /// traits from the method or property that holds the reference.
        /// </summary>
        private void SetMemberParameters(Member member, string type, LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if ((member == null) || (type == null) || (activeReference == null))
                return;

            SetMemberVisibility(member, typeDeclaration);
            SetMethodType(member as Method, type);

            LanguageElement parent = activeReference.GetParentMethodOrProperty();

            SetMemberStaticProperty(member, parent, activeReference);
            SetMemberUnsafeProperty(member, parent, activeReference);
            SetMemberConstProperty(member, parent, activeReference);
            SetMemberGenericParameters(member, parent, activeReference);
        }

        private void SetMemberParent(Member member, LanguageElement parent)
        {
            if ((member == null) || (parent == null))
                return;

            member.SetParent(parent);
        }

        /// <summary>
        /// Copies the enclosing method's const member-function flag onto a new method.
        /// </summary>
        private void SetMemberConstProperty(Member member, LanguageElement parent, LanguageElement activeReference)
        {
            if (activeReference == null)
                return;

            Method method = member as Method;
            if (method == null)
                return;

            Method parentMethod = parent as Method;
            if (parentMethod == null)
                return;

            method.IsMemberFunctionConst = parentMethod.IsMemberFunctionConst;
        }

        /// <summary>
        /// Constructors are left as they are. Without a qualifier, the new member is static when
        /// the enclosing member is static. A this or new-object qualifier leaves the flag
        /// unchanged. Any other qualifier makes it static when the qualifier's declaration is a
        /// type, as in Helper.Run() with Helper a class.
        /// </summary>
        private void SetMemberStaticProperty(Member member, LanguageElement parent, LanguageElement activeReference)
        {
            if ((member == null) || (parent == null) || (activeReference == null))
                return;

            if (_DeclareObject == DeclareObject.MethodConstructor)
                return;

            Expression expression = GetMethodReferenceExpression(activeReference);
            if (expression == null)
                expression = activeReference as Expression;
            if (expression == null)
                return;

            Expression qualifier = null;
            if (expression is IHasQualifier)
                qualifier = ((IHasQualifier)expression).Qualifier;

            if (qualifier == null)
            {
                member.IsStatic = ((parent is Member) && (((Member)parent).IsStatic));
                return;
            }

            if (qualifier is ThisReferenceExpression)
                return;

            if (qualifier is ObjectCreationExpression)
                return;

            ITypeElement qualifierDeclaration = qualifier.GetDeclaration(false) as ITypeElement;
            member.IsStatic = !(qualifierDeclaration == null);
        }

        /// <summary>
        /// Copied from the enclosing member, then forced on when the reference sits in an unsafe
        /// statement.
        /// </summary>
        private void SetMemberUnsafeProperty(Member member, LanguageElement parent, LanguageElement activeReference)
        {
            if ((member == null) || (parent == null) || (activeReference == null))
                return;

            if (parent is Member)
                member.IsUnsafe = ((Member)parent).IsUnsafe;

            if (activeReference.GetParent(LanguageElementType.UnsafeStatement) != null)
                member.IsUnsafe = true;
        }

        /// <summary>
        /// Members placed in another type, and constructors, are public; members of the current
        /// type follow the code style's scope for properties or methods.
        /// </summary>
        private void SetMemberVisibility(Member member, TypeDeclaration typeDeclaration)
        {
            if (member == null)
                return;

            if ((typeDeclaration != null) || (_DeclareObject == DeclareObject.MethodConstructor))
            {
                member.Visibility = MemberVisibility.Public;
                return;
            }

            MemberVisibility visibility = MemberVisibility.Public;
            if (member is Property)
                visibility = SolriNex.CodeStyle.ScopeProperty;
            else
                visibility = SolriNex.CodeStyle.ScopeMethod;

            member.Visibility = visibility;
        }

        /// <summary>
        /// Native C++ gets no body; the name is wrapped in caret and block-anchor commands instead.
        /// Elsewhere the body is a throw statement, and with no parameters it is wrapped in those
        /// commands so it ends up selected after insertion.
        /// </summary>
        private void AddMethodBody(Method method)
        {
            if (method == null)
                return;

            if (IsNativeCPlusPlus())
            {
                method.Name = TextCommands.Caret + method.Name + TextCommands.BlockAnchor;
                return;
            }

            bool hasArgs = (method.ParameterCount > 0);
            LanguageElement newStatement = CodeHelper.GetThrowStatement(hasArgs);

            LanguageElement continueBodyNode = newStatement;
            if (!hasArgs)
            {
                string newStatementCode = CodeHelper.GenerateCode(newStatement);
                continueBodyNode = new SnippetCodeElement(TextCommands.Caret + newStatementCode + TextCommands.BlockAnchor + "\r\n");
            }

            method.AddNode(continueBodyNode);
        }

        /// <summary>
        /// Copies each delegate parameter's name, direction and implicit and optional flags. The
        /// type is simplified for the target file and its namespace stripped.
        /// </summary>
        private void AddMethodDelegateParameters(Method method, IDelegateElement delegateDeclaration, SourceFile targetFile)
        {
            if ((method == null) || (delegateDeclaration == null))
                return;

            foreach (IParameterElement param in delegateDeclaration.Parameters)
            {
                Param p = new Param(param.Name);
                TypeReferenceExpression type = SourceModelUtils.SimplifyTypeReference(targetFile, SourceModelUtils.CreateTypeReferenceExpression(param.Type));
                p.MemberTypeReference = new TypeReferenceExpression(SolriNex.Source.StripNamespace(targetFile, SolriNex.Language.GenerateExpressionCode(type)));
                p.Direction = param.Direction;
                p.IsImplicit = param.IsImplicit;
                p.IsOptional = param.IsOptional;
                method.Parameters.Add(p);
            }
        }

        /// <summary>
        /// Parameters are built for the target type's file, or the active file when there is none,
        /// so their type names suit the place where the code lands.
        /// </summary>
        private void AddMethodParameters(Method method, LanguageElement methodCall, TypeDeclaration typeDeclaration)
        {
            SourceFile sourceFile = null;
            if (typeDeclaration != null)
                sourceFile = typeDeclaration.FileNode;

            if (sourceFile == null)
                sourceFile = SolriNex.Source.ActiveSourceFile;

            SolriNex.CodeMod.AddMethodParameters(sourceFile, method, methodCall, true);

            //static constructor
            if ((_DeclareObject == DeclareObject.MethodConstructor) && (methodCall is ObjectCreationExpression))
            {
                ITypeElement type = ((ObjectCreationExpression)methodCall).Resolve(Resolver) as ITypeElement;
                if (type is IStructElement)
                {
                    ExpressionCollection ctorArguments = CodeHelper.GetArgumentsCollection(methodCall);
                    if ((ctorArguments != null) && (ctorArguments.Count == 0))
                        method.IsStatic = true;
                }
            }
        }

        /// <summary>
        /// Does nothing unless there is a target type. Type text that parses to something other
        /// than a type reference is parented at the reference's parent so it resolves in that
        /// scope. A clone placed in the reference's own type is then used to expand short type
        /// names for the target type.
        /// </summary>
        private void SetMemberTypeReference(LanguageElement activeReference, TypeDeclaration typeDeclaration, Member member, string memberType)
        {
            if ((activeReference == null) || (typeDeclaration == null))
                return;

            TypeReferenceExpression member_typeRef = null;

            Expression type = SolriNex.Language.ParseExpression(memberType);
            if (type != null)
            {
                if (type is TypeReferenceExpression)
                {
                    member_typeRef = type as TypeReferenceExpression;
                }
                else
                {
                    type.SetParent(activeReference.Parent);

                    ITypeElement typeElement = type.Resolve(Resolver) as ITypeElement;
                    if (typeElement != null)
                        member_typeRef = SourceModelUtils.CreateTypeReference(typeElement);
                }
            }

            if (member_typeRef != null)
                member.MemberTypeReference = member_typeRef;

            Member clone = member.Clone() as Member;
            clone.SetParent(activeReference.GetParentTypeDeclaration());
            SolriNex.Refactoring.ResolveShortTypesToFullTypesIfNeeded(typeDeclaration, clone, member);
        }

        private void SetMethodType(Method method, string type)
        {
            if (method == null)
                return;

            if (type == STR_Void)
                method.MethodType = MethodTypeEnum.Sub;
            else
                method.MethodType = MethodTypeEnum.Function;
        }

        /// <summary>
        /// SetMemberParameters marks the method as a Sub, so the constructor kind must be set after
        /// it. The member is parented to the target type only after it is built, and then turned
        /// into text.
        /// </summary>
        private string GenerateConstructor(LanguageElement methodCall, TypeDeclaration typeDeclaration)
        {
            if (methodCall == null)
                return string.Empty;

            string name = GetElementName(methodCall);
            Method ctor = ElementBuilder.BuildMethod(string.Empty, name);
            SetMemberParameters(ctor, STR_Void, methodCall, typeDeclaration);
            ctor.MethodType = MethodTypeEnum.Constructor;
            AddMethodParameters(ctor, methodCall, typeDeclaration);
            AddMethodBody(ctor);
            SetMemberParent(ctor, typeDeclaration);

            string code = SolriNex.Language.GenerateElement(ctor);
            return CorrectElementCode(code);
        }

        /// <summary>
        /// Native C++ gets an empty getter. Without a field name, it looks in the existing
        /// property's setter for an assignment from value and returns that target, wrapped in caret
        /// commands. With nothing found, the body is a throw statement wrapped in caret commands.
        /// </summary>
        private Get GetGetter(LanguageElement activeReference, string varName)
        {
            Get getter = new Get();
            if (IsNativeCPlusPlus())
                return getter;

            if (SolriNex.StrUtil.IsNullOrEmpty(varName))
            {
                Property declaration = CodeHelper.GetDeclaration(activeReference) as Property;
                if ((declaration != null) && (declaration.NodeCount > 0))
                {
                    Set setter = declaration.Nodes[0] as Set;
                    if (setter != null)
                    {
                        foreach (LanguageElement expression in setter.Nodes)
                        {
                            if ((expression is Assignment) && ((((Assignment)expression).Expression).Name.ToLower() == "value"))
                            {
                                varName = TextCommands.Caret + ((Assignment)expression).LeftSide.Name + TextCommands.BlockAnchor;
                                break;
                            }
                        }
                    }
                }
            }

            if (SolriNex.StrUtil.IsNullOrEmpty(varName))
            {
                string newStatementCode = GetThrowStatementCode();

                LanguageElement newStatement = new SnippetCodeElement(TextCommands.Caret + newStatementCode + TextCommands.BlockAnchor + "\r\n");
                getter.AddNode(newStatement);
            }
            else
            {
                Return ret = new Return(new ElementReferenceExpression(varName));
                getter.AddNode(ret);
            }

            return getter;
        }

        /// <summary>
        /// Returns null for a reference that is read and is not a member initializer, so such
        /// properties get no setter. Without a field name, it looks for a returned field in the
        /// existing getter. The throw body gets caret commands only when addTextCommands is true.
        /// </summary>
        private Set GetSetter(LanguageElement activeReference, string varName, bool isAssignment, bool addTextCommands)
        {
            if ((!isAssignment) && (!(activeReference is MemberInitializerExpression)))
                return null;

            Set setter = new Set();
            if (IsNativeCPlusPlus())
                return setter;

            if (SolriNex.StrUtil.IsNullOrEmpty(varName))
            {
                Property declaration = CodeHelper.GetDeclaration(activeReference) as Property;
                if ((declaration != null) && (declaration.NodeCount > 0))
                {
                    Get getter = declaration.Nodes[0] as Get;
                    if (getter != null)
                    {
                        foreach (LanguageElement expression in getter.Nodes)
                        {
                            if ((expression is Return) && (((Return)expression).Expression is ElementReferenceExpression))
                            {
                                varName = TextCommands.Caret + ((Return)expression).Expression.Name + TextCommands.BlockAnchor;
                                break;
                            }
                        }
                    }
                }
            }

            if (SolriNex.StrUtil.IsNullOrEmpty(varName))
            {
                string newStatementCode = GetThrowStatementCode();
                if (addTextCommands)
                    newStatementCode = TextCommands.Caret + newStatementCode + TextCommands.BlockAnchor;

                LanguageElement newStatement = new SnippetCodeElement(newStatementCode + "\r\n");
                setter.AddNode(newStatement);
            }
            else
            {
                Assignment assignment = ElementBuilder.BuildAssignment(varName, "value");
                setter.AddNode(assignment);
            }

            return setter;
        }

        /// <summary>
        /// Clones the existing property, takes its one accessor (the first node) and adds the new
        /// accessor before or after it. Getters go first and setters last.
        /// </summary>
        private Property GetFullPropertyElement(LanguageElement activeReference, LanguageElement addNode, bool addAfter)
        {
            if ((activeReference == null) || (addNode == null))
                return null;

            Property parentProperty = CodeHelper.GetDeclaration(activeReference) as Property;
            if (parentProperty == null)
                return null;

            Property cloneProperty = (Property)(parentProperty.Clone());

            LanguageElement element = (LanguageElement)(cloneProperty.Nodes[0]);
            cloneProperty.RemoveAllNodes();
            if (addAfter)
            {
                cloneProperty.AddNode(element);
                cloneProperty.AddNode(addNode);
            }
            else
            {
                cloneProperty.AddNode(addNode);
                cloneProperty.AddNode(element);
            }

            return cloneProperty;
        }

        /// <summary>
        /// A member initializer's type comes from its value expression and is not cached; other
        /// references cache their inferred type in _ElementType for later calls in the same run.
        /// </summary>
        private string GetPropertyType(LanguageElement activeReference)
        {
            string type = string.Empty;

            if (!SolriNex.StrUtil.IsNullOrEmpty(_ElementType))
                type = _ElementType;
            else if (activeReference is MemberInitializerExpression)
            {
                MemberInitializerExpression memberInitializer = activeReference as MemberInitializerExpression;
                type = SolriNex.Refactoring.GetExpressionTypeName(memberInitializer.Value);
            }
            else
                type = _ElementType = SolriNex.CodeMod.GetElementType(activeReference);

            return type;
        }

        /// <summary>
        /// Copies the enclosing member's type parameters onto a method.
        /// </summary>
        private void SetMethodGenericParameters(Method method, LanguageElement parent)
        {
            if ((method == null) || (parent == null))
                return;

            AccessSpecifiedElement typeParent = parent as AccessSpecifiedElement;
            if (typeParent == null)
                return;

            if (typeParent.GenericModifier == null)
                return;

            method.SetGenericModifier(new GenericModifier(typeParent.GenericModifier.TypeParameters));
        }

        /// <summary>
        /// Each undeclared initializer becomes a public auto-implemented property whose type is
        /// inferred from the initializer. Each name is prefixed with a caret command.
        /// </summary>
        private string GenerateProperties(LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if ((activeReference == null) || (typeDeclaration == null))
                return string.Empty;

            LanguageElement objectInitializer = activeReference.GetParent(LanguageElementType.ObjectInitializerExpression);
            LanguageElementCollection properties = GetUndeclaredProperties(objectInitializer as ObjectInitializerExpression);
            if (properties == null)
                return string.Empty;

            ElementList propertyList = new ElementList();
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();

            foreach (MemberInitializerExpression expression in properties)
            {
                string type = SolriNex.CodeMod.GetElementType(expression);
                string name = TextCommands.Caret + expression.Name;

                Property prop = builder.BuildProperty(type, name, new Get(), new Set());
                prop.IsAutoImplemented = true;
                prop.Visibility = MemberVisibility.Public;

                propertyList.AddNode(prop);
            }

            string code = SolriNex.Language.GenerateElement(propertyList);
            return CorrectElementCode(code);
        }

        /// <summary>
        /// The read-only or write-only flag is cleared because the property gets both accessors.
        /// </summary>
        private string GeneratePropertyGetter(LanguageElement activeReference)
        {
            if (activeReference == null)
                return string.Empty;

            Get getter = GetGetter(activeReference, null);
            Property completeProp = GetFullPropertyElement(activeReference, getter, false);
            completeProp.IsWriteOnly = false;

            return CodeHelper.GenerateCode(completeProp);
        }

        private string GeneratePropertySetter(LanguageElement activeReference)
        {
            if (activeReference == null)
                return string.Empty;

            Set setter = GetSetter(activeReference, null, true, true);
            Property completeProp = GetFullPropertyElement(activeReference, setter, true);
            completeProp.IsReadOnly = false;

            return CodeHelper.GenerateCode(completeProp);
        }

        /// <summary>
        /// Inside an implements clause it clones the enclosing member, renames it to the reference
        /// and places it in the target type. Otherwise it builds the property with a getter and,
        /// for writes only, a setter. A backing-store property then gets a private field, which
        /// keeps the property's access specifiers and is placed before it in the text.
        /// </summary>
        private string GenerateProperty(LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if (activeReference == null)
                return string.Empty;

            Member parentMember = GetParentMember(activeReference);
            if (IsInsideImplementsExpressions(parentMember, activeReference))
            {
                Member implementsMember = (Member)parentMember.Clone();
                implementsMember.Name = activeReference.Name;
                implementsMember.SetParent(typeDeclaration);
                return CorrectElementCode(SolriNex.Language.GenerateElement(implementsMember));
            }

            string varName = null;
            string propName = GetElementName(activeReference);
            string type = GetPropertyType(activeReference);

            bool isAssignment = IsAssignmentReference(activeReference);
            if (_DeclareObject == DeclareObject.PropertyWithBackingStore)
            {
                LanguageElement typeDeclarationNode = (typeDeclaration == null) ? activeReference.GetParentTypeDeclaration() : typeDeclaration;
                // The field name comes from the FormatFieldName string and is made unique in the
                // type; if it still equals the property name, 1 is appended, so Count becomes
                // Count1.
                varName = NameCollision.GetUniqueNameInsideScope(typeDeclarationNode, SolriNex.Strings.Get("FormatFieldName", propName));
                if (varName == propName)
                    varName += "1";
            }

            // The caret command puts the cursor on the new property's name after insertion.
            if ((_DeclareObject == DeclareObject.PropertyAutoImplemented) || (_DeclareObject == DeclareObject.PropertyWithBackingStore))
                propName = TextCommands.Caret + propName;

            Property prop = ElementBuilder.BuildProperty(type, propName, GetGetter(activeReference, varName), GetSetter(activeReference, varName, isAssignment, false));
            SetMemberParameters(prop, type, activeReference, typeDeclaration);
            SetMemberParent(prop, typeDeclaration);

            if (_DeclareObject == DeclareObject.PropertyAutoImplemented)
            {
                prop.IsAutoImplemented = true;
            }

            SetMemberTypeReference(activeReference, typeDeclaration, prop, type);

            string code = SolriNex.Language.GenerateElement(prop);

            if (_DeclareObject == DeclareObject.PropertyWithBackingStore)
            {
                Variable varElement = ElementBuilder.BuildVariable(type, varName);
                varElement.AccessSpecifiers = prop.AccessSpecifiers.Clone();
                varElement.IsReadOnly = false;
                varElement.Visibility = MemberVisibility.Private;

                code = SolriNex.Language.GenerateElement(varElement) + code;
            }

            return CorrectElementCode(code);
        }
        #endregion

        #region refactoring helper methods

        /// <summary>
        /// Runs only when the member went into an interface and the reference is not in an
        /// implements clause. If the active type is that interface type, the same element is
        /// generated for the active type and inserted after the enclosing member. A leading line
        /// break is added only when the code lacks one.
        /// </summary>
        private void InsertImplementation(TextDocument document, LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if ((document == null) || (activeReference == null))
                return;

            Member activeMember = GetParentMember(activeReference);

            if (!(typeDeclaration is Interface))
                return;

            if (IsInsideImplementsExpressions(activeMember, activeReference))
                return;

            ITypeElement currentType = SolriNex.Source.ActiveType as ITypeElement;
            if ((currentType != null) && (currentType.Is(typeDeclaration.FullName)))
            {
                if (activeMember != null)
                {
                    SourcePoint insertPoint = activeMember.Range.End;
                    TypeDeclaration currentTypeDeclaration = currentType.ToLanguageElement() as TypeDeclaration;
                    string elementCode = GenerateElement(activeReference, currentTypeDeclaration);

                    elementCode = CorrectElementCode(elementCode, (!(elementCode.StartsWith("\r\n"))));
                    SolriNex.TextExpansions.Insert(document, insertPoint, elementCode, false, true);
                }
            }
        }

        /// <summary>
        /// When the target type lives in a file, that file is activated and receives the code. For
        /// getter and setter runs, the old property's text is deleted first, and the completed
        /// property goes in at its former start. The interface implementation is added afterwards
        /// in the original document.
        /// </summary>
        private void InsertElementCode(TextDocument document, LanguageElement activeReference, TypeDeclaration typeDeclaration, SourcePoint insertPoint, string elementCode)
        {
            if ((document == null) || (activeReference == null) || (SolriNex.StrUtil.IsNullOrEmpty(elementCode)))
                return;

            TextDocument targetDocument = document;
            if ((typeDeclaration != null) && (typeDeclaration.FileNode != null))
            {
                SourceFile sourceFile = typeDeclaration.FileNode;
                targetDocument = (TextDocument)SolriNex.File.Activate(sourceFile.Name);
            }

            LanguageElement partialProperty;
            if (IsPartialElementDeclaration())
            {
                partialProperty = CodeHelper.GetDeclaration(activeReference);
                if (partialProperty != null)
                    targetDocument.DeleteText(partialProperty.Range);
            }

            SourceRange codeRange = SolriNex.TextExpansions.Insert(targetDocument, insertPoint, elementCode, false, true);
            InsertImplementation(document, activeReference, typeDeclaration);

            document.ActiveView.MakeVisible(codeRange);
        }

        /// <summary>
        /// An empty insertion point or null code ends the run here. The marker at the saved caret
        /// position is dropped before editing.
        /// </summary>
        private void DeclareElement(LanguageElement activeReference, TypeDeclaration typeDeclaration, SourcePoint insertPoint, string elementCode)
        {
            if ((activeReference == null) || (insertPoint == SourcePoint.Empty) || (elementCode == null))
                return;

            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (document == null)
                return;

            SolriNex.Markers.Drop((TextDocument)activeReference.Document, _CaretPos, MarkerStyle.UnderlineCode, 0, false, true);

            InsertElementCode(document, activeReference, typeDeclaration, insertPoint, elementCode);
        }

        #region TargetPicker helpers

        /// <summary>
        /// Finds the target type from the qualifier, or, for constructors, from the created type.
        /// Without one, the picker starts at the enclosing member or statement in the current view.
        /// With one, its file is activated and the picker starts at the element from
        /// GetTypePickerStartElement. When no start element exists, it applies at once: for a
        /// target type, after GetCodeBlockStart has filled _TargetPoint.
        /// </summary>
        private void StartTargetPicker(TextView view)
        {
            if (view == null)
                return;

            LanguageElement startElement = null;
            TextView currentView = view;
            TypeDeclaration typeDeclaration = GetTypeFromQualifier(_ActiveElementReference);

            if ((typeDeclaration == null) && (_DeclareObject == DeclareObject.MethodConstructor) && (_ActiveElementReference is ObjectCreationExpression))
            {
                ITypeElement type = ((ObjectCreationExpression)_ActiveElementReference).Resolve(Resolver) as ITypeElement;
                if (type != null)
                    typeDeclaration = type.ToLanguageElement() as TypeDeclaration;
            }

            if (typeDeclaration == null)
            {
                startElement = _ActiveElementReference.GetParentMethodOrPropertyOrEvent();
                if (startElement == null)
                    startElement = _ActiveElementReference.GetParentStatementOrVariable();
            }
            else
            {
                TextDocument document = (TextDocument)SolriNex.File.Activate(typeDeclaration.FileNode.Name);
                currentView = document.ActiveView;
                startElement = GetTypePickerStartElement(typeDeclaration, _ActiveElementReference);
                if (startElement == null)
                {
                    SolriNex.Language.GetCodeBlockStart(typeDeclaration, ref _TargetPoint);
                    ApplyRefactoring(_ActiveElementReference);
                    return;
                }
            }

            if (startElement == null)
            {
                ApplyRefactoring(_ActiveElementReference);
                return;
            }

            tpCreateMethodStub.Start(currentView, startElement);
        }

        /// <summary>
        /// All edits, including ones in other files, form one compound action under the provider's
        /// display name. _HasTypeQualifier must be set before GenerateElement, because
        /// CorrectElementCode reads it. The finally block closes the action and clears the active
        /// reference even when generation fails.
        /// </summary>
        private void ApplyRefactoring(LanguageElement activeReference)
        {
            if (activeReference == null)
                return;

            ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpCreateMethodStub.DisplayName, true);
            try
            {
                TypeDeclaration typeDeclaration = GetTypeFromQualifier(activeReference);
                _HasTypeQualifier = (typeDeclaration != null);

                SourcePoint insertPoint = GetInsertionPoint(activeReference, typeDeclaration);
                string elementCode = GenerateElement(activeReference, typeDeclaration);

                DeclareElement(activeReference, typeDeclaration, insertPoint, elementCode);

                DeclareNamespaceReference();
            }
            finally
            {
                compoundAction.Close();
                _ActiveElementReference = null;
            }
        }

        /// <summary>
        /// The reference is found again without changing _DeclareObject. The outer condition's only
        /// statement is the inner if, so the picker starts when the position option asks for it, a
        /// constructor is declared or a target type exists, and the run is not a getter or setter.
        /// All other cases apply at once.
        /// </summary>
        private void StartRefactoring(TextView textView, LanguageElement element)
        {
            _ActiveElementReference = GetActiveElementReference(element, false);
            if (_ActiveElementReference == null)
                return;

            if ((Options.MethodPosition == MemberPosition.UsePicker) || //prompt always
                (_DeclareObject == DeclareObject.MethodConstructor) || //method... prompt always
                (GetTypeFromQualifier(_ActiveElementReference) != null)) //someone else's method, prompt always
            if (!IsPartialElementDeclaration())
            {
                StartTargetPicker(textView);
                return;
            }

            ApplyRefactoring(_ActiveElementReference);
        }

        #endregion

        /// <summary>
        /// Clears state left by the previous run. The builder and resolver are rebuilt on next use,
        /// and the caret position's document binding is released.
        /// </summary>
        private void InitializeFields()
        {
            _Resolver = null;
            _ElementBuilder = null;
            _PickerLocation = null;
            _ElementType = null;
            _HasTypeQualifier = false;

            _TargetPoint = SourcePoint.Empty;
            _CaretPos.RemoveAllBindings();
        }

        /// <summary>
        /// The caret is bound to the document so the position stays correct after text is inserted
        /// above it.
        /// </summary>
        private void SaveCaretPos(CheckContentAvailabilityEventArgs ea)
        {
            TextDocument doc = ea.TextDocument;
            if (doc == null)
                return;

            _CaretPos = ea.Caret;
            _CaretPos.BindToCode(doc);
        }

        /// <summary>
        /// Created from the active language on first use in a run, so generated code follows the
        /// current language.
        /// </summary>
        private ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                    _ElementBuilder = SolriNex.Language.GetActiveElementBuilder();

                return _ElementBuilder;
            }
        }

        private void LoadOptions()
        {
            DecoupledStorage store = SolriNex.Options.GetStorage("Editor\\Refactoring", "Create Method Stub");
            _Options = DeclareMethodStubOptions.LoadFrom(store);
        }

        public DeclareMethodStubOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();

                return _Options;
            }
        }

        private SourceTreeResolver Resolver
        {
            get
            {
                if (_Resolver == null)
                    _Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());

                return _Resolver;
            }
        }

        #endregion

        #region events

        #region code provider events

        /// <summary>
        /// Only this provider saves the caret position; it checks with Any, so every kind the
        /// reference calls for is allowed.
        /// </summary>
        private void rpCreateMethodStub_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();
            SaveCaretPos(ea);

            ea.Available = GetAvailability(ea, DeclareObject.Any);
        }

        private void rpCreateMethodStub_Apply(object sender, ApplyContentEventArgs ea)
        {
            StartRefactoring(ea.TextView, ea.Element);
        }

        #endregion

        #region target picker events

        /// <summary>
        /// Storing the location first lets GetInsertionPoint and CorrectElementCode use the picked
        /// point.
        /// </summary>
        private void tpCreateMethodStub_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            _PickerLocation = ea.Location;
            ApplyRefactoring(_ActiveElementReference);
        }

        #endregion

        #region plugin options events

        /// <summary>
        /// Reloads only when its own options page is among those changed.
        /// </summary>
        private void CreateMethodStubPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains("Editor\\Refactoring\\Create Method Stub"))
                LoadOptions();
        }
        #endregion

        /// <summary>
        /// Claims every language except ASP languages and JavaScript.
        /// </summary>
        private void rpCreateMethodStub_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = true;
            if (CodeHelper.IsAspLanguage(ea.LanguageID))
                ea.Handled = false;

            if (ea.LanguageID == "JavaScript")
                ea.Handled = false;
        }

        #region auto property provider events

        /// <summary>
        /// Needs Visual Studio 2010 or later and C#; otherwise it returns without setting
        /// Available.
        /// </summary>
        private void cpDeclarePropertyAuto_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();

            if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
                return;

            if (!(SolriNex.Language.IsCSharp))
                return;

            ea.Available = GetAvailability(ea, DeclareObject.PropertyAutoImplemented);
        }

        private void cpDeclarePropertyAuto_Apply(object sender, ApplyContentEventArgs ea)
        {
            // The kind is set before StartRefactoring, which leaves it unchanged, so generation
            // builds an auto-implemented property.
            _DeclareObject = DeclareObject.PropertyAutoImplemented;
            StartRefactoring(ea.TextView, ea.Element);
        }

        #endregion

        #region property with backing store provider events

        /// <summary>
        /// Unlike the auto-implemented provider, this one has no version or language check.
        /// </summary>
        private void cpDeclarePropertyStore_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();

            ea.Available = GetAvailability(ea, DeclareObject.PropertyWithBackingStore);
        }

        private void cpDeclarePropertyStore_Apply(object sender, ApplyContentEventArgs ea)
        {
            _DeclareObject = DeclareObject.PropertyWithBackingStore;
            StartRefactoring(ea.TextView, ea.Element);
        }

        #endregion

        #region multiple property provider events

        /// <summary>
        /// Needs Visual Studio 2010 or later and C#; otherwise it returns without setting
        /// Available.
        /// </summary>
        private void cpDeclareProperties_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();

            if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
                return;

            if (!(SolriNex.Language.IsCSharp))
                return;

            ea.Available = GetAvailability(ea, DeclareObject.Properties);
        }

        private void cpDeclareProperties_Apply(object sender, ApplyContentEventArgs ea)
        {
            _DeclareObject = DeclareObject.Properties;
            StartRefactoring(ea.TextView, ea.Element);
        }

        #endregion

        #endregion

        #endregion
    }
}
