/*
 * Turns a property, or one of its get or set accessors, into a getter function and/or a setter
 * method, and rewrites the code that uses it. The availability check validates the element, caret
 * or selection, property form and attribute targets, and then picks an operation from which
 * accessors exist and which generated method names are already taken. Applying may first run a
 * target picker, then works inside one compound action in a fixed order: insert the generated
 * methods, reparse, find the property again, rewrite its references, then remove or trim the
 * property. Fields carry state between these steps, so that order matters.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.SolriNex.Core.Replacement;
using Attribute = DevExpress.SolriNex.StructuralParser.Attribute;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_PropertyToMethod {
    public partial class Refactor_PropertyToMethodPlugIn : StandardPlugIn {
        /// <summary>
        /// Designer-created components; LoadUserInterfaceText later overwrites their display text.
        /// </summary>
        private ActionHint actPropertyToMethod;
        private RefactoringProvider rpPropertyToMethod;
        private System.ComponentModel.IContainer components;
        private TargetPicker tpPropertyToMethod;
        private BigFeedback fdBkPropertyToMethod;
        private ShortcutsHint keyHntPropertyToMethod;
        /// <summary>
        /// Insertion target chosen in the picker; null means no target yet. Besides giving the
        /// insertion point, a non-null value tells ExecuteRefactoring that the provider was already
        /// activated.
        /// </summary>
        private TargetPickerLocation _PickerLocation;
        /// <summary>
        /// Loaded lazily through the Options property and reloaded when this plug-in's options page
        /// changes.
        /// </summary>
        private PropertyToMethodOptions _Options;
        /// <summary>
        /// Set as a side effect of GenerateSetterMethod and read later when setter calls are built
        /// at the references, so generation must come before GetFileChangeCollection.
        /// </summary>
        private string _SetterMethodName;
        /// <summary>
        /// Set as a side effect of GenerateGetterMethod and read when getter calls replace property
        /// reads.
        /// </summary>
        private string _GetterMethodName;
        /// <summary>
        /// Element the refactoring was invoked on; after the methods are inserted it is replaced by
        /// the property found again in the reparsed tree.
        /// </summary>
        private LanguageElement _ActiveElement;
        /// <summary>
        /// Clone of the property range, bound to the document, which GetMethodPoint uses as the
        /// insertion anchor; reset to empty by each availability check and teardown.
        /// </summary>
        private SourceRange _ActivePropertyRange;
        /// <summary>
        /// Chosen by SetPropertyOperation; decides which methods are generated, how references are
        /// rewritten and what remains of the property.
        /// </summary>
        private PropertyOperation _PropertyOperation;
        private InteractiveChangeRepresentor crPropertyToMethod;
        /// <summary>
        /// Set by IsValidElementType; GetActiveProperty, the node getters and the captions all
        /// branch on it.
        /// </summary>
        private ActiveElementType _ActiveElementType;
        /// <summary>
        /// Reference edits built after the methods are inserted and applied by ReplaceReferences;
        /// cleared when the change representor stops.
        /// </summary>
        private FileChangeCollection _ChangeCollection;
        /// <summary>
        /// Start line of the last assignment rewritten into a setter call, reset to -1 for each
        /// collection. In "Count = Count + 1" the left reference yields "SetCount(GetCount() + 1)",
        /// and the right-hand reference, whose assignment starts on that line, is then skipped.
        /// </summary>
        private int _LastAssignmentLine;
        /// <summary>
        /// Written by ReferenceIsAssigned and read by GetGetterMethodCall, so it always describes
        /// the reference currently being processed.
        /// </summary>
        private bool _ReferenceInsideAssignmentExpression;

        public Refactor_PropertyToMethodPlugIn() {
            // The Component Designer requires this call.
            InitializeComponent();
            // Must follow InitializeComponent, because it writes text into the components that
            // call creates.
            LoadUserInterfaceText();
        }

        /// <summary>
        ///      Use this method to load all text that will be displayed in this
        ///      plugin's user interface.  Doing this in one centralized location
        ///      is important if the plugin is to be localized to other
        ///      languages, because all displayed text is found together.
        /// </summary>
        public void LoadUserInterfaceText() {
            // Plug-in
            rpPropertyToMethod.Description = UI.PropertyToMethods.Description;
            rpPropertyToMethod.DisplayName = UI.PropertyToMethods.Name;

            // Action Hint
            actPropertyToMethod.Text                                    = UI.PropertyToMethods.Name;

            // Target Picker
            keyHntPropertyToMethod.Title                                = UI.PropertyToMethods.TargetingTitle;
            // The action names passed here must match the ActionName values given to the shortcut
            // rows in InitializeComponent.
            keyHntPropertyToMethod.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntPropertyToMethod.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntPropertyToMethod.ChangeBehaviorDescription("Refactor Accept", UI.PropertyToMethods.DeclareAtTargetLocation);
            keyHntPropertyToMethod.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
            keyHntPropertyToMethod.Key                                  = UI.ShortCutHint.Key;
            keyHntPropertyToMethod.Behavior                             = UI.ShortCutHint.Behavior;
            keyHntPropertyToMethod.UndefinedText                        = UI.ShortCutHint.UndefinedText;
            keyHntPropertyToMethod.OrText                               = UI.ShortCutHint.OrText;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            ShortcutsHintRow shortcutsHintRow1 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow2 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow3 = new ShortcutsHintRow();
            ShortcutsHintRow shortcutsHintRow4 = new ShortcutsHintRow();

            actPropertyToMethod = new ActionHint(components);
            rpPropertyToMethod = new RefactoringProvider(components);
            tpPropertyToMethod = new TargetPicker(components);
            keyHntPropertyToMethod = new ShortcutsHint(components);
            fdBkPropertyToMethod = new BigFeedback(components);
            crPropertyToMethod = new InteractiveChangeRepresentor();
            ((System.ComponentModel.ISupportInitialize)(this.actPropertyToMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpPropertyToMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPropertyToMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crPropertyToMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // actPropertyToMethod
            // 
            this.actPropertyToMethod.Color = System.Drawing.Color.Red;
            this.actPropertyToMethod.Feature = null;
            this.actPropertyToMethod.OptionsPath = null;
            this.actPropertyToMethod.ResetDisplayCountOnStartup = false;
            this.actPropertyToMethod.Text = "$Property to Method(s)";

            // 
            // rpPropertyToMethod
            // 
            this.rpPropertyToMethod.ActionHintText = "";
            this.rpPropertyToMethod.AutoActivate = true;
            this.rpPropertyToMethod.AutoUndo = false;
            this.rpPropertyToMethod.Description = "$Converts this property into two methods, creating a new function for the getter" +
                ", and a new method for the setter.";
            this.rpPropertyToMethod.ProviderName = "Property to Method(s)";
            this.rpPropertyToMethod.Register = true;
            this.rpPropertyToMethod.CheckAvailability += new CheckAvailabilityEventHandler(this.rpPropertyToMethod_CheckAvailability);
            this.rpPropertyToMethod.TearDown += new TearDownRefactoringEventHandler(this.rpPropertyToMethod_TearDown);
            this.rpPropertyToMethod.Apply += new ApplyRefactoringEventHandler(this.rpPropertyToMethod_Execute);

            // 
            // tpPropertyToMethod
            // 
            this.tpPropertyToMethod.BigHint = null;
            this.tpPropertyToMethod.IsModalMode = false;
            this.tpPropertyToMethod.ShortcutsHint = this.keyHntPropertyToMethod;
            this.tpPropertyToMethod.TargetSelected += new TargetSelectedEventHandler(this.tpPropertyToMethod_TargetSelected);
            this.tpPropertyToMethod.Canceled += new System.EventHandler(this.tpPropertyToMethod_Canceled);

            // 
            // keyHntPropertyToMethod
            // 
            this.keyHntPropertyToMethod.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.SuperFast;
            this.keyHntPropertyToMethod.Behavior = "Behavior";
            this.keyHntPropertyToMethod.FeatureDetail = null;
            this.keyHntPropertyToMethod.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Up";
            shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow1.Icon = BehaviorIcon.None;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = RowStyle.Group;
            shortcutsHintRow2.ActionName = "Refactor Target Move Down";
            shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow2.Icon = BehaviorIcon.None;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = RowStyle.Normal;
            shortcutsHintRow3.ActionName = "Refactor Accept";
            shortcutsHintRow3.Behavior = "$<b>Declare Method(s)</b> at the target location.";
            shortcutsHintRow3.Icon = BehaviorIcon.Accept;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = RowStyle.Group;
            shortcutsHintRow4.ActionName = "Refactor Cancel";
            shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow4.Icon = BehaviorIcon.Cancel;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = RowStyle.Last;
            this.keyHntPropertyToMethod.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntPropertyToMethod.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntPropertyToMethod.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntPropertyToMethod.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntPropertyToMethod.Title = "$Property to Method(s) -- Targeting";
            this.keyHntPropertyToMethod.UserGuidePage = null;

            // 
            // fdBkPropertyToMethod
            // 
            this.fdBkPropertyToMethod.Text = "$Property to Method\r\nCancelled";
            crPropertyToMethod.IsPaused = false;
            crPropertyToMethod.LeaveMarkers = false;
            crPropertyToMethod.Started += new System.EventHandler(this.crPropertyToMethod_Started);
            crPropertyToMethod.PrepareForStart += new ChangeRepresentorPrepareEventHandler(this.crPropertyToMethod_PrepareForStart);
            crPropertyToMethod.Stopped += new System.EventHandler(this.crPropertyToMethod_Stopped);
            this.OptionsChanged += new OptionsChangedEventHandler(Refactor_PropertyToMethodPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.actPropertyToMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpPropertyToMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPropertyToMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crPropertyToMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        #region Private Member Accessors
        /// <summary>
        /// Returns the declaration head, from the element's start to the end of its name. For a
        /// property that is its modifiers, type and name; for an accessor it is up to the get or
        /// set keyword. Any other element type gives an empty range, so no caret position matches.
        /// </summary>
        private SourceRange GetAvailableRange(LanguageElement active) {
            if (active == null)
                return SourceRange.Empty;
            LanguageElementType type = active.ElementType;
            switch(type) {
                case LanguageElementType.Property:
                    return new SourceRange(((Property)active).Range.Start, ((Property)active).NameRange.End);
                case LanguageElementType.PropertyAccessorGet:
                case LanguageElementType.PropertyAccessorSet:
                    return new SourceRange(active.Range.Start, active.NameRange.End);
                default:
                    return SourceRange.Empty;
            }
        }
        /// <summary>
        /// With a selection, only an exact selection of the property's name counts; otherwise the
        /// caret must sit in the declaration head. GetActiveProperty depends on _ActiveElementType,
        /// so IsValidElementType has to run first.
        /// </summary>
        private bool IsValidSelection(LanguageElement active, TextViewSelection selection, SourcePoint caret) {
            if (active == null || caret == SourcePoint.Empty)
                return false;
            if (selection == null)
                return false;
            if (selection.Exists) {
                Property property = GetActiveProperty(active);
                return property != null && selection.LogicalRange == property.NameRange;
            }
            if (GetAvailableRange(active).Contains(caret))
                return true;

            return false;
        }
        /// <summary>
        /// Besides returning the result, records the kind of element in _ActiveElementType. The
        /// field is reset to Invalid first so a kind from an earlier check cannot survive for an
        /// unsupported element; a null element returns before the reset.
        /// </summary>
        private bool IsValidElementType(LanguageElement element) {
            if (element == null)
                return false;
            _ActiveElementType = ActiveElementType.Invalid;
            switch (element.ElementType) {
                case LanguageElementType.Property:
                    _ActiveElementType = ActiveElementType.Property;
                    break;
                case LanguageElementType.PropertyAccessorSet:
                    _ActiveElementType = ActiveElementType.Setter;
                    break;
                case LanguageElementType.PropertyAccessorGet:
                    _ActiveElementType = ActiveElementType.Getter;
                    break;
            }
            if (_ActiveElementType != ActiveElementType.Invalid)
                return true;
            return false;
        }
        /// <summary>
        /// True when some attribute on the property resolves to a type whose AttributeUsage has
        /// arguments but none of them names Method or All. For example, AttributeTargets.Property
        /// alone blocks the refactoring, while Property | Method does not. That matters because
        /// GetSupportElementsCode copies the attribute sections onto the generated methods.
        /// Attributes whose declaration cannot be resolved are skipped.
        /// </summary>
        private bool HasPropertySpecificAttribute(Property property) {
            if (property == null)
                return false;
            Attribute attribute = null;
            ITypeElement attrType = null;
            IAttributeElementCollection attrs = null;
            for (int i = 0; i < property.AttributeCount; i++) {
                attribute = property.Attributes[i] as Attribute;
                if (attribute == null)
                    continue;
                attrType = attribute.GetDeclaration(false) as ITypeElement;
                if (attrType == null)
                    continue;
                attrs = attrType.Attributes;
                foreach (IAttributeElement bi in attrs) {
                    string name = bi.Name;
                    switch (name) {
                        case "AttributeUsage" :
                        case "AttributeUsageAttribute":
                            if (bi.Arguments.Count > 0 && !HasMethodAttributeTarget(bi.Arguments))
                                return true;
                            break;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Depth-first search by name: true if this element or any descendant is named Method or
        /// All, so a target nested inside a member access or a bitwise-or expression is still
        /// found.
        /// </summary>
        private bool HasMethodAttributeTarget(IElement arg) {
            if (arg == null)
                return false;
            string name = arg.Name;
            if(name == @"Method" || name == @"All")
                return true;
            IElementCollection args = arg.Children;
            foreach (IElement a in args) {
                if (HasMethodAttributeTarget(a))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// An argument list matches when any one of its arguments contains a Method or All target.
        /// </summary>
        private bool HasMethodAttributeTarget(IExpressionCollection args) {
            if(args == null)
                return false;
            foreach (IExpression arg in args) {
                if (HasMethodAttributeTarget(arg))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// For a whole property the result follows accessors and name clashes. Getter plus setter
        /// with neither method name taken gives ConvertProperty. A getter-only property, or a taken
        /// setter name, gives ConvertGetter. A setter-only property, or a taken getter name with
        /// the setter still free, gives ConvertSetter. Anything else gives None. For an accessor,
        /// only its own method name is checked.
        /// </summary>
        private void SetPropertyOperation(LanguageElement active, bool setterExist, bool getterExist) {
            if (active == null)
                return;
            _PropertyOperation = PropertyOperation.None;
            switch (_ActiveElementType) {
                case ActiveElementType.Property:
                    _PropertyOperation = PropertyOperation.ConvertProperty;
                    if(setterExist || ((Property)active).Setter == null)
                        _PropertyOperation = PropertyOperation.ConvertGetter;
                    if (getterExist || ((Property)active).Getter == null) {
                        if(!setterExist && ((Property)active).Setter != null)
                            _PropertyOperation = PropertyOperation.ConvertSetter;
                        else 
                            _PropertyOperation = PropertyOperation.None;
                    }
                    break;
                case ActiveElementType.Setter:
                    _PropertyOperation = PropertyOperation.ConvertSetter;
                    if(setterExist)
                        _PropertyOperation = PropertyOperation.None;
                    break;
                case ActiveElementType.Getter:
                    _PropertyOperation = PropertyOperation.ConvertGetter;
                    if(getterExist)
                        _PropertyOperation = PropertyOperation.None;
                    break;
            }
        }
        /// <summary>
        /// Builds both candidate method names from the enclosing property and the configured
        /// prefixes. It checks only whether a method with that exact name exists in the enclosing
        /// type; parameters are not compared.
        /// </summary>
        private void CheckExistingMethods(LanguageElement active) {
            LanguageElement parentProperty = (active is Property) ? active : active.GetParent(LanguageElementType.Property);
            string setterName = DeclarationsHelper.GetMethodName(parentProperty, Options.SetterMethodPrefix);
            string getterName = DeclarationsHelper.GetMethodName(parentProperty, Options.GetterMethodPrefix);
            bool setterExist = FindMethod(active, setterName) != null;
            bool getterExist = FindMethod(active, getterName) != null;
            SetPropertyOperation(active, setterExist, getterExist);
        }
        /// <summary>
        /// Rejects property forms that are tied to other declarations or have no accessor bodies to
        /// move: explicit interface members, abstract, extern, virtual, override and
        /// auto-implemented properties. A null property is also rejected.
        /// </summary>
        private bool ValidPropertyAttributes(Property property) {
            if (property == null)
                return false;
            if (property.IsExplicitInterfaceMember)
                return false;
            if (property.IsAbstract)
                return false;
            if (property.IsExtern)
                return false;
            if (property.IsVirtual)
                return false;
            if (property.IsOverride)
                return false;
            if (property.IsAutoImplemented)
                return false;
            return true;
        }
        /// <summary>
        /// Menu and hint captions name either the whole property, only the setter or only the
        /// getter, based on the element kind; the whole-property text is the fallback.
        /// </summary>
        private void SetupDisplayName(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return;
            string displayName = UI.PropertyToMethods.Name;
            string description = UI.PropertyToMethods.Description;
            switch (_ActiveElementType) {
                case ActiveElementType.Property:
                    displayName = UI.PropertyToMethods.Name;
                    description = UI.PropertyToMethods.Description;
                    break;
                case ActiveElementType.Setter:
                    displayName = UI.PropertySetterToMethod.Name;
                    description = UI.PropertySetterToMethod.Description;
                    break;
                case ActiveElementType.Getter:
                    displayName = UI.PropertyGetterToMethod.Name;
                    description = UI.PropertyGetterToMethod.Description;
                    break;
            }
            ea.MenuCaption = displayName;
            ea.HintCaption = displayName;
            ea.HintText = description;
        }
        /// <summary>
        /// The checks run in dependency order. IsValidElementType fills _ActiveElementType, which
        /// the selection check and GetActiveProperty need. ValidPropertyAttributes returns false
        /// for a null property, so the later lines can dereference it. CheckExistingMethods runs
        /// last and sets _PropertyOperation, which decides the result.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return RefactoringAvailability.None;
            LanguageElement active = ea.Element;
            if (active == null)
                return RefactoringAvailability.None;
            if(!IsValidElementType(active))
                return RefactoringAvailability.None;
            if (!IsValidSelection(active, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;
            Property property = GetActiveProperty(active);
            // Indexed properties, those with parameters, cannot become a parameterless getter and
            // a one-argument setter.
            if(property != null && property.Parameters.Count > 0)
                return RefactoringAvailability.None;
            if(!ValidPropertyAttributes(property))
                return RefactoringAvailability.None;
            // Interface members and implementations of interface members are excluded, since
            // turning them into methods would change the contract they declare or fulfil.
            if(property.Parent is Interface)
                return RefactoringAvailability.None;
            if(LiteModelUtils.IsInterfaceImplementedMember(property))
                return RefactoringAvailability.None;
            if(HasPropertySpecificAttribute(property))
                return RefactoringAvailability.None;
            CheckExistingMethods(active);
            if(_PropertyOperation != PropertyOperation.None) {
                SetupDisplayName(ea);
                return RefactoringAvailability.Available;
            }
            return RefactoringAvailability.None;
        }
        /// <summary>
        /// When methods go after the property, or the picked target has no element below it, the
        /// code gets a leading CRLF and loses its trailing line terminator. The inserted text then
        /// begins on a new line at the insertion point instead of ending with one. Empty input
        /// stays empty.
        /// </summary>
        private string ConvertMethod(string method) {
            if (method == string.Empty)
                return string.Empty;
            if (Options.MethodsPosition == MemberPosition.AfterSourceProperty || (_PickerLocation != null && _PickerLocation.BottomElement == null))
                return "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(method);
            return method;
        }
        /// <summary>
        /// Searches only the direct child nodes of the nearest class, interface, struct or module
        /// and returns the first method with that name. Unlike FindPropertyInNodes, it does not
        /// look inside MemberVisibilitySpecifier groups.
        /// </summary>
        private Method FindMethod(LanguageElement active, string methodName) {
            if (active == null || methodName == null)
                return null;
            LanguageElement language = active.GetParentClassInterfaceStructOrModule();
            if (language == null)
                return null;
            for (int i = 0; i < language.NodeCount; i++) {
                Method m = language.Nodes[i] as Method;
                if (m != null && m.Name == methodName)
                    return m;
            }
            return null;
        }
        /// <summary>
        /// Used after reparsing: the property is found again by name in the type that is active in
        /// the editor, since the tree has been rebuilt after the insertion.
        /// </summary>
        private Property FindProperty(string propertyName) {
            if (propertyName == null)
                return null;
            LanguageElement language = SolriNex.Source.ActiveClassInterfaceStructOrModule;
            if (language == null)
                return null;
            return FindPropertyInNodes(language.Nodes, propertyName);
        }
        /// <summary>
        /// Returns the first property with a matching name. It descends into
        /// MemberVisibilitySpecifier nodes, where grouped members sit as children, and into no
        /// other nodes.
        /// </summary>
        private Property FindPropertyInNodes(NodeList nodeList, string propertyName) {
            if (nodeList == null)
                return null;
            for (int i = 0; i < nodeList.Count; i++) {
                LanguageElement element = nodeList[i] as LanguageElement;
                if (element is Property) {
                    if (element.Name == propertyName)
                        return element as Property;
                } else if (element is MemberVisibilitySpecifier) {
                    Property property = FindPropertyInNodes(element.Nodes, propertyName);
                    if (property != null)
                        return property;
                }
            }
            return null;
        }
        /// <summary>
        /// Picks the text the operation covers. If the property has more than one child node, the
        /// active element's own range is used (one accessor, or the whole property). Otherwise the
        /// whole property range is used. Whenever that equals the property range, it widens to the
        /// full block range: a property with get and set invoked on the property name yields its
        /// full block, while invoked on the set accessor it yields just that accessor.
        /// </summary>
        private SourceRange GetActiveElementRange(LanguageElement active, Property property) {
            SourceRange result = SourceRange.Empty;
            if (active == null || property == null)
                return result;

            SourceRange range = active.Range.Clone();
            SourceRange propertyRange = property.Range.Clone();
            if (property.NodeCount > 1)     //! Quick way to know how many accessors we have
                result = range;
            else
                result = propertyRange;
            if(result == property.Range)
                result = property.GetFullBlockRange();
            return result;
        }
        /// <summary>
        /// For a property this is the element itself; for an accessor it is its enclosing property.
        /// The choice relies on _ActiveElementType being current.
        /// </summary>
        private Property GetActiveProperty(LanguageElement active) {
            if (active == null)
                return null;
            switch (_ActiveElementType) {
                case ActiveElementType.Property:
                    return active as Property;
                default:
                    return active.GetParent(LanguageElementType.Property) as Property;
            }
        }
        /// <summary>
        /// Collects the non-null child elements, which become the body of a generated method; a
        /// null element gives an empty collection.
        /// </summary>
        private LanguageElementCollectionBase GetElementNodes(LanguageElement element) {
            LanguageElementCollectionBase result = new LanguageElementCollectionBase();
            if (element == null)
                return result;
            for (int i = 0; i < element.NodeCount; i++) {
                LanguageElement node = element.Nodes[i] as LanguageElement;
                if (node != null)
                    result.Add(node);
            }
            return result;
        }
        /// <summary>
        /// The type is copied from the document text as written rather than regenerated, so it
        /// appears in the method exactly as in the source.
        /// </summary>
        private string GetPropertyType(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return string.Empty;
            SourceRange typeRange = GetPropertyTypeRange(active);
            if (typeRange == SourceRange.Empty)
                return string.Empty;
            return document.GetText(typeRange);
        }
        private SourceRange GetPropertyTypeRange(LanguageElement active) {
            if (active == null)
                return SourceRange.Empty;
            Property property = GetActiveProperty(active);
            if (property == null)
                return SourceRange.Empty;
            return property.TypeRange;
        }
        /// <summary>
        /// Insertion point for the generated code, taken from the bound property range so it still
        /// fits after earlier edits. InFront uses its start, After uses its end, and AtCursor uses
        /// the picked point. Without a picked point, or for any other option value, it falls back
        /// to the start.
        /// </summary>
        private SourcePoint GetMethodPoint(LanguageElement active) {
            if (active == null)
                return SourcePoint.Empty;
            switch (Options.MethodsPosition) {
                case MemberPosition.InFrontOfSourceProperty:
                    return _ActivePropertyRange.Start;
                case MemberPosition.AfterSourceProperty:
                    return _ActivePropertyRange.End;
                case MemberPosition.AtCursor:
                    if(_PickerLocation != null && _PickerLocation.SourcePoint != SourcePoint.Empty)
                        return _PickerLocation.SourcePoint;
                    break;

                default:
                    break;
            }
            return _ActivePropertyRange.Start;
        }
        /// <summary>
        /// Maps the option to a member visibility; a null element and any unmapped value give
        /// Public.
        /// </summary>
        private MemberVisibility GetMethodVisibility(LanguageElement active, MethodVisibility visibility) {
            if (active == null)
                return MemberVisibility.Public;
            switch (visibility) {
                case MethodVisibility.Private:
                    return MemberVisibility.Private;
                case MethodVisibility.Public:
                    return MemberVisibility.Public;
                case MethodVisibility.Internal:
                    return MemberVisibility.Internal;
                case MethodVisibility.Protected:
                    return MemberVisibility.Protected;
                case MethodVisibility.ProtectedInternal:
                    return MemberVisibility.ProtectedInternal;
                case MethodVisibility.UseSourceVisibility:
                    // An accessor's own visibility wins over the property's when set.
                    // MemberVisibility.Illegal means the accessor has none of its own.
                    Accessor accessor = active as Accessor;
                    if (accessor != null) {
                        MemberVisibility accVisibility = accessor.Visibility;
                        if (accVisibility != MemberVisibility.Illegal)
                            return accVisibility;
                    }
                    Property property = GetActiveProperty(active);
                    if (property != null)
                        return property.Visibility;
                    return MemberVisibility.Public;
                default:
                    return MemberVisibility.Public;
            }
        }
        /// <summary>
        /// Clones the property's doc comment and each attribute section and generates them as text
        /// placed in front of a generated method. When both methods are generated, each one
        /// receives the same doc comment and attributes.
        /// </summary>
        private string GetSupportElementsCode(Property property) {
            if (property == null)
                return string.Empty;
            LanguageElement propertyClone = null;
            ElementList list = new ElementList();
            if(property.DocComment != null) {
                propertyClone = property.DocComment.Clone() as LanguageElement;
                list.AddNode(propertyClone);
            }
            for (int i = 0; i < property.AttributeSectionsCount; i++) {
                LanguageElement section = property.AttributeSections[i] as LanguageElement;
                if (section != null) {
                    propertyClone = section.Clone() as LanguageElement;
                    list.AddNode(propertyClone);
                }
            }
            return SolriNex.Language.GenerateElement(list);
        }
        /// <summary>
        /// Uses the name of the setter's first parameter, so a setter that declares its own
        /// parameter name keeps it; otherwise the name is "value".
        /// </summary>
        private string GetParamName(LanguageElement active) {
            string result = "value";
            if(active == null)
                return result;
            Property property = GetActiveProperty(active);
            if (property != null) {
                Set setter = property.Setter;
                if (setter != null && setter.ParameterCount > 0)
                    result = setter.Parameters[0].Name;
            }
            return result;
        }
        /// <summary>
        /// For a whole property the body comes from its setter, and a property without a setter
        /// gives an empty body; for an accessor it comes from the accessor itself.
        /// </summary>
        private LanguageElementCollectionBase GetSetterNodes(LanguageElement active) {
            LanguageElementCollectionBase result = new LanguageElementCollectionBase();
            if(active == null)
                return result;
            if (_ActiveElementType == ActiveElementType.Property)
                return GetElementNodes(((Property)active).Setter);
            return GetElementNodes(active);
        }
        /// <summary>
        /// The setter method takes the property's access specifiers, such as static, but not the
        /// write-only flag, which has no meaning on a method. It gets one parameter of the
        /// property's type, and its body is the setter's statements. The parameter reuses the
        /// setter's own name, so the moved statements still refer to it.
        /// </summary>
        private void SetSetterMethodParameters(LanguageElement active, string paramType, string paramName, Method method) {
            method.MethodType = MethodTypeEnum.Setter;
            method.Visibility = GetMethodVisibility(active, Options.SetterMethodVisibility);
            Property property = GetActiveProperty(active);
            method.AccessSpecifiers = property.AccessSpecifiers;
            method.AccessSpecifiers.IsWriteOnly = false;
            method.Parameters.Add(new Param(paramType, paramName));
            method.AddNodes(GetSetterNodes(active));
        }
        /// <summary>
        /// The method is built without a return type. Its name is wrapped in the Caret and
        /// BlockAnchor text commands, which reach TextExpansions.Insert together with the code. Doc
        /// comment and attributes go in front of the method, and ConvertMethod then adjusts the
        /// line breaks.
        /// </summary>
        private string GetSetterMethod(LanguageElement active, string methodName, string paramType, string paramName) {
            if (active == null || methodName == null || paramType == null || paramName == null)
                return string.Empty;
            Property property = GetActiveProperty(active);
            Method method = new Method(Constants.TextCommands.Caret + methodName + Constants.TextCommands.BlockAnchor);
            SetSetterMethodParameters(active, paramType, paramName, method);
            string supportElements = GetSupportElementsCode(property);
            string methodCode = supportElements + SolriNex.Language.GenerateElement(method);
            return ConvertMethod(methodCode);
        }
        /// <summary>
        /// Records the setter name in _SetterMethodName as a side effect; the references rewritten
        /// later call that name.
        /// </summary>
        private string GenerateSetterMethod(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return string.Empty;
            LanguageElement parentProperty = (active is Property) ? active : active.GetParent(LanguageElementType.Property);
            string methodName = _SetterMethodName = DeclarationsHelper.GetMethodName(parentProperty, Options.SetterMethodPrefix);
            string paramType = GetPropertyType(active, document);
            string paramName = GetParamName(active);
            return GetSetterMethod(active, methodName, paramType, paramName);
        }
        /// <summary>
        /// For a whole property the body comes from its getter, and a missing getter gives an empty
        /// body; for an accessor it comes from the accessor itself.
        /// </summary>
        private LanguageElementCollectionBase GetGetterNodes(LanguageElement active) {
            LanguageElementCollectionBase result = new LanguageElementCollectionBase();
            if (active == null)
                return result;
            if (_ActiveElementType == ActiveElementType.Property)
                return GetElementNodes(((Property)active).Getter);
            return GetElementNodes(active);
        }
        /// <summary>
        /// Mirrors the setter case: the property's access specifiers without the read-only flag, no
        /// parameters, and the getter's statements as the body.
        /// </summary>
        private void SetGetterMethodParameters(LanguageElement active, Method method) {
            method.MethodType = MethodTypeEnum.Getter;
            method.Visibility = GetMethodVisibility(active, Options.GetterMethodVisibility);
            Property property = GetActiveProperty(active);
            method.AccessSpecifiers = property.AccessSpecifiers;
            method.AccessSpecifiers.IsReadOnly = false;
            method.AddNodes(GetGetterNodes(active));
        }
        /// <summary>
        /// Unlike the setter, the method is built with the property's type text as its return type.
        /// </summary>
        private string GetGetterMethod(LanguageElement active, string name, string type) {
            if (active == null || name == null || type == null)
                return string.Empty;
            Property property = GetActiveProperty(active);
            Method method = new Method(type, Constants.TextCommands.Caret + name + Constants.TextCommands.BlockAnchor);
            SetGetterMethodParameters(active, method);
            string supportElements = GetSupportElementsCode(property);
            string methodCode = supportElements + SolriNex.Language.GenerateElement(method);
            return ConvertMethod(methodCode);
        }
        /// <summary>
        /// Records the getter name in _GetterMethodName, which later getter calls at the references
        /// use.
        /// </summary>
        private string GenerateGetterMethod(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return string.Empty;
            LanguageElement parentProperty = (active is Property) ? active : active.GetParent(LanguageElementType.Property);
            string methodName = _GetterMethodName = DeclarationsHelper.GetMethodName(parentProperty, Options.GetterMethodPrefix);
            string methodType = GetPropertyType(active, document);
            return GetGetterMethod(active, methodName, methodType);
        }
        /// <summary>
        /// Inserts through the text-expansion service at the point chosen by GetMethodPoint, so the
        /// text commands embedded in the code are passed along with it.
        /// </summary>
        private void InsertMethod(TextDocument document, LanguageElement active, string methodCode) {
            if (document == null || active == null || methodCode == null)
                return;
            SourcePoint point = GetMethodPoint(active);
            SolriNex.TextExpansions.Insert(document, point, methodCode, false, true);
        }
        /// <summary>
        /// Builds the text that stays in place of the property. Full conversion leaves nothing and
        /// widens the range to the full block. Converting the getter keeps a copy without the
        /// getter, or nothing if there is no setter. Converting the setter mirrors that. In Basic
        /// the remaining property is marked WriteOnly or ReadOnly to match its single accessor. The
        /// result starts with the Marker text command.
        /// </summary>
        private string GetNewPropertyCode(Property active, SourceRange activeRange, ref SourceRange propertyRange) {
            if (active == null)
                return string.Empty;
            Property newProperty = active.Clone() as Property;
            if (_PropertyOperation == PropertyOperation.ConvertProperty) {
                newProperty = null;
                propertyRange = GetActiveElementRange(active, active);
            } else if (_PropertyOperation == PropertyOperation.ConvertGetter) {
                if (SolriNex.Language.IsBasic)
                    newProperty.IsWriteOnly = true;
                if (newProperty.Setter == null) {
                    newProperty = null;
                    propertyRange = GetActiveElementRange(active, active);
                } else {
                    Get getter = newProperty.Getter;
                    if (getter != null)
                        newProperty.RemoveNode(getter);
                }
            } else if (_PropertyOperation == PropertyOperation.ConvertSetter) {
                if (SolriNex.Language.IsBasic)
                    newProperty.IsReadOnly = true;
                if (newProperty.Getter == null) {
                    newProperty = null;
                    propertyRange = GetActiveElementRange(active, active);
                }
                else {
                    Set setter = newProperty.Setter;
                    if (setter != null)
                        newProperty.RemoveNode(setter);
                }
            }
            string propertySource = SolriNex.Language.GenerateElement(newProperty);
            return Constants.TextCommands.Marker +
                   SolriNex.StrUtil.RemoveLastLineTerminator(propertySource);
        }
        /// <summary>
        /// Works only when the property was found again after reparsing. With full conversion and
        /// RemoveSourceProperty turned off, the property is left untouched. A comment that follows
        /// the property and ends on the last line of its range is deleted with it. After the
        /// remaining code is inserted, a line left blank is removed.
        /// </summary>
        private void ReplaceSourceProperty(TextDocument document, SourceRange activeRange) {
            if (document == null || activeRange == SourceRange.Empty)
                return;
            if (!(_ActiveElement is Property))
                return;
            if (_PropertyOperation == PropertyOperation.ConvertProperty && !Options.RemoveSourceProperty)
                return;
            SourceRange propertyRange = _ActiveElement.Range;
            string dstBlockSource = GetNewPropertyCode((Property)_ActiveElement, activeRange, ref propertyRange);
            Comment comment = _ActiveElement.NextSibling as Comment;
            if(comment != null && comment.EndLine == activeRange.End.Line)
                propertyRange = new SourceRange(propertyRange.Start, comment.Range.End);
            SourcePoint point = propertyRange.Start;
            document.DeleteText(propertyRange);
            SolriNex.TextExpansions.Insert(document, point, dstBlockSource, false, true);
            int line = point.Line;
            if (SolriNex.StrUtil.IsNullOrEmpty(document.GetLine(line).Trim()))
                document.DeleteLine(line);
        }
        /// <summary>
        /// Only the setter method is generated and inserted; the getter stays part of the property.
        /// </summary>
        private void ReplacePropertySetter(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return;
            string methodCode = GenerateSetterMethod(active, document);
            InsertMethod(document, active, methodCode);
        }
        /// <summary>
        /// Only the getter method is generated and inserted; the setter stays part of the property.
        /// </summary>
        private void ReplacePropertyGetter(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return;
            string methodCode = GenerateGetterMethod(active, document);
            InsertMethod(document, active, methodCode);
        }
        /// <summary>
        /// Applies all reference edits at once, which may span several files when the property is
        /// not private.
        /// </summary>
        private void ReplaceReferences() {
            if(_ChangeCollection == null)
                return;
            SolriNex.File.ApplyChanges(_ChangeCollection, true, false);
        }
        /// <summary>
        /// Both methods go in at the same point in one insertion, the setter before the getter.
        /// </summary>
        private void ReplacePropertyGetterAndSetter(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return;
            string setter = GenerateSetterMethod(active, document);
            string getter = GenerateGetterMethod(active, document);
            string methodCode = setter + getter;
            InsertMethod(document, active, methodCode);
        }
        /// <summary>
        /// With None nothing is inserted; availability never offers that case.
        /// </summary>
        private void ReplaceActiveProperty(TextDocument document, LanguageElement active) {
            if (document == null || active == null)
                return;
            switch (_PropertyOperation) {
                case PropertyOperation.ConvertProperty:
                    ReplacePropertyGetterAndSetter(active, document);
                    break;
                case PropertyOperation.ConvertSetter:
                    ReplacePropertySetter(active, document);
                    break;
                case PropertyOperation.ConvertGetter:
                    ReplacePropertyGetter(active, document);
                    break;
            }
        }
        /// <summary>
        /// The methods must be inserted first, because that fills the method names the reference
        /// rewrite uses. The text then changed, so the source is reparsed and the property found
        /// again by name before its references are searched in the fresh tree.
        /// </summary>
        private void ConvertProperty(TextDocument document, LanguageElement active, Property property, SourceRange activeElementRange, string propertyName) {
            ReplaceActiveProperty(document, active);
            SolriNex.Source.ParseIfTextChanged();
            property = FindProperty(propertyName);
            _ActiveElement = property;
            _ChangeCollection = GetFileChangeCollection(property);
        }
        /// <summary>
        /// All edits run under one multi-file compound action named after the refactoring.
        /// References are rewritten before the property itself is replaced. The finally block
        /// unbinds both ranges and closes the action even when a step throws.
        /// </summary>
        private void ConvertPropertyToMethods(TextDocument document, LanguageElement active, Property property, SourceRange activeElementRange) {
            ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpPropertyToMethod.DisplayName, true);
            try {
                ConvertProperty(document, active, property, activeElementRange, property.Name);
                ReplaceReferences();
                ReplaceSourceProperty(document, activeElementRange);
            }
            finally {
                activeElementRange.RemoveBinding();
                _ActivePropertyRange.RemoveBinding();
                compoundAction.Close();
            }
        }
        /// <summary>
        /// Clones of the property range and the active element range are bound to the document
        /// before any edit, because both are read after methods have been inserted near them.
        /// </summary>
        private void PropertyToMethod(TextDocument document, LanguageElement active, Property property) {
            if (document == null || active == null || property == null)
                return;
            _ActivePropertyRange = property.Range.Clone();
            _ActivePropertyRange.BindToCode(document);
            SourceRange range = GetActiveElementRange(active, property);
            range.BindToCode(document);
            ConvertPropertyToMethods(document, active, property, range);
        }
        /// <summary>
        /// Clears any earlier target and starts the picker at the property in the active view; the
        /// result comes back through TargetSelected or Canceled.
        /// </summary>
        private void StartTargetPicker(LanguageElement active) {
            if (active == null)
                return;
            _PickerLocation = null;
            TextView view = SolriNex.TextViews.Active;
            tpPropertyToMethod.Start(view, GetActiveProperty(active));
        }
        /// <summary>
        /// Edits always apply to the active document; a missing document or property ends the run
        /// with no change.
        /// </summary>
        private void ApplyRefactoring(LanguageElement active) {
            if(active == null)
                return;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if(document == null)
                return;
            Property property = GetActiveProperty(active);
            if (property == null)
                return;
            PropertyToMethod(document, active, property);
        }
        private void InitializePicker() {
            _PickerLocation = null;
        }
        private void InitializeFields() {
            _ActivePropertyRange = SourceRange.Empty;
        }
        /// <summary>
        /// Deactivate runs in finally, so the provider activated earlier is released even when the
        /// refactoring throws.
        /// </summary>
        private void ExecuteRefactoring() {
            try {
                ApplyRefactoring(_ActiveElement);
            } finally {
                rpPropertyToMethod.Deactivate();
            }
        }
        /// <summary>
        /// First pass for the AtCursor option: with no target yet, it activates the provider,
        /// starts the picker and returns; TargetSelected re-enters with a location. For other
        /// options the picker location is null, so the provider is activated here. A picked
        /// location means it was already activated before the picker started.
        /// </summary>
        private void ExecuteRefactoring(LanguageElement active) {
            if (active == null)
                return;
            _ActiveElement = active;
            if(Options.MethodsPosition == MemberPosition.AtCursor) {
                if (_PickerLocation == null || _PickerLocation.SourcePoint == SourcePoint.Empty) {
                    rpPropertyToMethod.Activate();
                    StartTargetPicker(_ActiveElement);
                    return;
                }
            }
            if(_PickerLocation == null)
                rpPropertyToMethod.Activate();
            ExecuteRefactoring();
        }
        private void LoadOptions() {
            _Options = OptPropertyToMethod.LoadOptions();
        }
        /// <summary>
        /// Loads the options on first access, so callers never see a null value.
        /// </summary>
        public PropertyToMethodOptions Options {
            get {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }
        /// <summary>
        /// Clears the bound property range before each check, so nothing from an earlier run is
        /// used.
        /// </summary>
        private void rpPropertyToMethod_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }
        /// <summary>
        /// The picker location is cleared first, so a target picked in an earlier run cannot skip
        /// the picker now.
        /// </summary>
        private void rpPropertyToMethod_Execute(object sender, ApplyRefactoringEventArgs ea) {
            InitializePicker();
            ExecuteRefactoring(ea.Element);
        }
        private void rpPropertyToMethod_TearDown(object sender, TearDownRefactoringEventArgs ea) {
            InitializeFields();
            InitializePicker();
        }
        /// <summary>
        /// Reloads only when this plug-in's own options page is among the changed pages.
        /// </summary>
        private void Refactor_PropertyToMethodPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            if (ea.OptionsPages.Contains(typeof(OptPropertyToMethod)))
                LoadOptions();
        }
        /// <summary>
        /// Cancelling in the picker ends the refactoring before any edit is made.
        /// </summary>
        private void tpPropertyToMethod_Canceled(object sender, System.EventArgs e) {
            rpPropertyToMethod.Deactivate();
        }
        /// <summary>
        /// Stores the picked location and re-enters with the element saved on the first pass, now
        /// past the picker branch.
        /// </summary>
        private void tpPropertyToMethod_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            _PickerLocation = ea.Location;
            ExecuteRefactoring(_ActiveElement);
        }
        /// <summary>
        /// Only a null reference is rejected.
        /// </summary>
        private bool IsValidReference(LanguageElement reference) {
            if (reference == null)
                return false;
            return true;
        }
        /// <summary>
        /// Call target text for a reference. If the element has a first child node, such as the
        /// object in "obj.Name", that node is generated and joined to the method name with the
        /// language's type access operator, giving "obj" + operator + "SetName". Otherwise the bare
        /// method name is used.
        /// </summary>
        private Expression GetElementCallSource(LanguageElement element, string methodName) {
            Expression defaultSource = new SnippetExpression(methodName);
            if (element == null || methodName == null)
                return defaultSource;
            if(element.NodeCount < 1)
                return defaultSource;
            LanguageElement node = element.Nodes[0] as LanguageElement;
            if(node == null)
                return defaultSource;
            string source = SolriNex.Language.GenerateElement(node);
            source = SolriNex.StrUtil.RemoveLastLineTerminator(source);
            return new SnippetExpression(string.Format("{0}{2}{1}", source, methodName, SolriNex.Language.TypeAccessOperator));
        }
        /// <summary>
        /// Takes the call qualifier from the left side of a statement or expression assignment;
        /// with no left side the bare setter name is used.
        /// </summary>
        private Expression GetCallSourceFromAssignment(LanguageElement assignment) {
            Expression defaultSource = new SnippetExpression(_SetterMethodName);
            if (assignment == null)
                return defaultSource;
            Expression lefSide = null;
            if (assignment is Assignment)
                lefSide = (assignment as Assignment).LeftSide;
            else if (assignment is AssignmentExpression)
                lefSide = (assignment as AssignmentExpression).LeftSide;
            if (lefSide == null)
                return defaultSource;
            return GetElementCallSource(lefSide, _SetterMethodName);
        }
        /// <summary>
        /// Getter call target: the reference's own qualifier plus the getter name.
        /// </summary>
        private Expression GetCallSourceFromReference(LanguageElement reference) {
            Expression defaultSource = new SnippetExpression(_GetterMethodName);
            if (reference == null)
                return defaultSource;
            return GetElementCallSource(reference, _GetterMethodName);
        }
        /// <summary>
        /// A setter call is qualified when the reference has a qualifier or sits in a type with a
        /// different name than the property's; otherwise the bare setter name is used, as inside
        /// the declaring type.
        /// </summary>
        private Expression GetCallSource(LanguageElement reference, LanguageElement assignment) {
            Expression defaultSource = new SnippetExpression(_SetterMethodName);
            if (reference == null || assignment == null || _ActiveElement == null)
                return defaultSource;
            if(reference is IHasQualifier) {
                Expression qualifier = ((IHasQualifier)reference).Qualifier;
                if(qualifier != null)
                    return GetCallSourceFromAssignment(assignment);
            }
            LanguageElement referenceParent = reference.GetParentClassInterfaceStructOrModule();
            LanguageElement activeParent = _ActiveElement.GetParentClassInterfaceStructOrModule();
            if(referenceParent != null && activeParent != null && referenceParent.Name != activeParent.Name)
                return GetCallSourceFromAssignment(assignment);
            return defaultSource;
        }
        /// <summary>
        /// When only the setter is converted, reads stay property reads. Inside an assignment
        /// expression the name is regenerated unchanged, so the replaced expression keeps the read;
        /// elsewhere null means no change. In the other cases a call to the getter with the
        /// reference's qualifier is built.
        /// </summary>
        private LanguageElement GetGetterMethodCall(ElementBuilder elementBuilder, LanguageElement reference) {
            if (elementBuilder == null || reference == null)
                return null;
            if (_PropertyOperation == PropertyOperation.ConvertSetter) {
                if (_ReferenceInsideAssignmentExpression)
                    return new SnippetExpression(reference.Name);
                return null;
            }
            Expression methodCallSource = GetCallSourceFromReference(reference);
            return elementBuilder.BuildMethodCallExpression(methodCallSource);
        }
        /// <summary>
        /// A statement assignment counts only when its left side has the reference's name and its
        /// range contains the reference. An assignment expression returns false but sets the flag,
        /// which routes it to the compound path in GetMethodCallCode.
        /// </summary>
        private bool ReferenceIsAssigned(LanguageElement assignment, LanguageElement reference) {
            if (assignment == null || reference == null)
                return false;
            if(assignment is AssignmentExpression) {
                _ReferenceInsideAssignmentExpression = true;
                return false;
            }
            _ReferenceInsideAssignmentExpression = false;
            Expression leftSide = null;
            if (assignment is Assignment)
                leftSide = (assignment as Assignment).LeftSide;
            if (leftSide != null && leftSide.Name == reference.Name)
                return leftSide.Range.Contains(reference.Range);
            return false;
        }
        /// <summary>
        /// Detail nodes and ordinary nodes are kept in separate lists, so the replacement must go
        /// through the matching method.
        /// </summary>
        private void ReplaceReferenceNode(LanguageElement parent, ElementBuilder elementBuilder, LanguageElement lNode) {
            LanguageElement methodCall = GetGetterMethodCall(elementBuilder, lNode);
            if(lNode.IsDetailNode)
                parent.ReplaceDetailNode(lNode, methodCall);
            else
                parent.ReplaceNode(lNode, methodCall);
        }
        /// <summary>
        /// Walks both child lists recursively and replaces every element reference with the given
        /// name by a getter call. It matches by name alone and does not descend into a node it has
        /// replaced.
        /// </summary>
        private void ReplaceNodesInElement(LanguageElement parent, NodeList nodes, ElementBuilder elementBuilder, string referenceName) {
            if (parent == null || nodes == null || elementBuilder == null || referenceName == null)
                return;
            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement lNode = nodes[i] as LanguageElement;
                if (lNode != null) {
                    if (lNode is ElementReferenceExpression && lNode.Name == referenceName)
                        ReplaceReferenceNode(parent, elementBuilder, lNode);
                    else {
                        ReplaceNodesInElement(lNode, lNode.Nodes, elementBuilder, referenceName);
                        ReplaceNodesInElement(lNode, lNode.DetailNodes, elementBuilder, referenceName);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the setter argument from a copy of the right side, with property reads replaced
        /// by getter calls. For a compound operator the old value is combined in: "Count += 2"
        /// becomes "GetCount() + 2". When the getter stays a property, the reference itself or its
        /// name stands in, giving "Count + 2".
        /// </summary>
        private Expression GetAssignmentExpression(ElementBuilder elementBuilder, LanguageElement assignment, LanguageElement reference) {
            if (elementBuilder == null || assignment == null || reference == null)
                return null;
            Expression assignmentExp = GetAssignmentExpressionClone(assignment);
            ReplaceNodesInElement(assignmentExp, assignmentExp.Nodes, elementBuilder, reference.Name);
            ReplaceNodesInElement(assignmentExp, assignmentExp.DetailNodes, elementBuilder, reference.Name);
            string assignmentOper = GetAssignmentOperatorText(assignment);
            if (assignmentOper.Length > 1) {
                Expression methodCall = GetGetterMethodCall(elementBuilder, reference) as Expression;
                if (methodCall == null)
                    methodCall = (reference.Clone() as Expression) ?? new SnippetExpression(reference.Name);
                return new BinaryOperatorExpression(methodCall, assignmentOper.Substring(0, 1), assignmentExp);    //! Suposing assingment is made using +=, -=, *=  etc ( one char only )
            }
            return assignmentExp;
        }
        /// <summary>
        /// Returns a clone, so replacing nodes inside it does not alter the parsed tree.
        /// </summary>
        private Expression GetAssignmentExpressionClone(LanguageElement assignment) {
            if (assignment == null)
                return null;
            if (assignment is Assignment)
                return (Expression)((Assignment)assignment).Expression.Clone();
            if (assignment is AssignmentExpression)
                return (Expression)((AssignmentExpression)assignment).RightSide.Clone();
            return null;
        }
        /// <summary>
        /// Returns the operator text, such as "=" or "+="; its length tells GetAssignmentExpression
        /// whether the assignment is compound.
        /// </summary>
        private string GetAssignmentOperatorText(LanguageElement assignment) {
            if (assignment == null)
                return string.Empty;
            if (assignment is Assignment)
                return ((Assignment)assignment).Operator.Text;
            if (assignment is AssignmentExpression)
                return ((AssignmentExpression)assignment).OperatorText;
            return string.Empty;
        }
        /// <summary>
        /// When only the getter is converted, writes stay property writes. An assignment expression
        /// is rebuilt as an assignment to the name with getter reads replaced on the right, and a
        /// statement assignment gives null, meaning no change. Otherwise it builds a setter call on
        /// the target from GetCallSource with the rewritten right side as its one argument.
        /// </summary>
        private LanguageElement GetSetterMethodCall(ElementBuilder elementBuilder, LanguageElement reference, LanguageElement assignment) {
            if (elementBuilder == null || reference == null || assignment == null)
                return null;
            if (_PropertyOperation == PropertyOperation.ConvertGetter) {
                if (assignment is AssignmentExpression)
                    return elementBuilder.BuildAssignment(reference.Name, GetAssignmentExpression(elementBuilder, assignment, reference)); //! Keep syntax code
                return null;
            }
            Expression methodCallSource = GetCallSource(reference, assignment);
            MethodCall call = elementBuilder.BuildMethodCall(methodCallSource);
            Expression assignmentExp = GetAssignmentExpression(elementBuilder, assignment, reference);
            call.Arguments.Add(assignmentExp);
            return call;
        }
        /// <summary>
        /// Three cases. For an assigned statement target, the text from the reference to the end of
        /// the assignment is replaced by a setter call, and the line is recorded. Inside an
        /// assignment expression, the setter call is queued as a separate insertion at the start of
        /// the enclosing statement, and the whole expression is replaced by a getter call. Any
        /// other reference is a read, replaced in place by a getter call.
        /// </summary>
        private void GetMethodCallCode(FileChangeCollection changeCollection, LanguageElement reference, out SourceRange replaceRange, out LanguageElement methodCall, ElementBuilder elementBuilder, LanguageElement assignment) {
            methodCall = null;
            replaceRange = SourceRange.Empty;
            // A reference inside an assignment that starts on the line just rewritten is already
            // covered by that setter call.
            if (assignment != null && assignment.Range.Start.Line == _LastAssignmentLine)
                return;
            if (ReferenceIsAssigned(assignment, reference)) {
                replaceRange = new SourceRange(reference.Range.Start, assignment.Range.End);
                _LastAssignmentLine = assignment.Range.Start.Line;
                methodCall = GetSetterMethodCall(elementBuilder, reference, assignment);
                return;
            }
            else {
                if (assignment is AssignmentExpression) {
                    replaceRange = assignment.Range;
                    LanguageElement compoundMethodCall = GetSetterMethodCall(elementBuilder, reference, assignment);
                    LanguageElement parentStatement = reference.GetParentStatementOrVariable();
                    if (reference.FileNode != null && parentStatement != null) {
                        SourcePoint statementPoint = parentStatement.Range.Start;
                        string compoundMethodCallText = SolriNex.Language.GenerateElement(compoundMethodCall);
                        changeCollection.Add(new FileChange(reference.FileNode.Name, new SourceRange(statementPoint, statementPoint), compoundMethodCallText));
                    }
                } else
                    replaceRange = reference.Range;
            }
            // Reached for reads and assignment expressions; a null call here yields no change.
            methodCall = GetGetterMethodCall(elementBuilder, reference);
        }
        /// <summary>
        /// The call that takes the place of one reference to the property, and the range it
        /// replaces: a setter call where the reference is assigned, else a getter call.
        /// </summary>
        private string GetReplaceText(FileChangeCollection changeCollection, LanguageElement reference, out SourceRange replaceRange) {
            LanguageElement assignment = reference.GetParent(LanguageElementType.Assignment, LanguageElementType.AssignmentExpression);
            LanguageElement methodCall;
            // Uses the element builder of the active language, so the generated calls follow that
            // language's syntax.
            GetMethodCallCode(changeCollection, reference, out replaceRange, out methodCall, SolriNex.Language.GetActiveElementBuilder(), assignment);
            if (methodCall == null)
                return null;
            return SolriNex.StrUtil.RemoveLastLineTerminator(SolriNex.Language.GenerateElement(methodCall));
        }
        /// <summary>
        /// A reference gives no change when its replacement range is empty or its text is null or
        /// empty, as for reads that stay property reads.
        /// </summary>
        private FileChange GetFileChange(FileChangeCollection changeCollection, LanguageElement reference) {
            if (reference == null)
                return null;
            ISourceFile sourceFile = reference.FileNode;
            if (sourceFile == null)
                return null;
            SourceRange replaceRange;
            string replaceText = GetReplaceText(changeCollection, reference, out replaceRange);
            if (replaceRange == SourceRange.Empty || replaceText == null || replaceText == string.Empty)
                return null;
            return new FileChange(sourceFile.Name, replaceRange, replaceText);
        }
        /// <summary>
        /// Private properties are searched only in their enclosing type; any other visibility
        /// searches the whole solution.
        /// </summary>
        private LanguageElement GetPropertyScope(Property property) {
            if(property == null)
                return null;
            if (property.Visibility == MemberVisibility.Private)
                return property.GetParentClassInterfaceStructOrModule();
            return property.Solution;
        }
        /// <summary>
        /// The collection is passed down so GetMethodCallCode can add its extra statement insertion
        /// before the reference's own replacement. Resetting the line to -1 means the first
        /// assignment is never skipped.
        /// </summary>
        private FileChangeCollection GetFileChangeCollectionFromReferences(LanguageElementCollection references) {
            if (references == null || references.Count == 0)
                return null;
            _LastAssignmentLine = -1;
            FileChangeCollection changeCollection = new FileChangeCollection();
            for (int i = 0; i < references.Count; i++) {
                LanguageElement reference = references[i];
                if (reference != null && IsValidReference(reference)) {
                    FileChange change = GetFileChange(changeCollection, reference);
                    if (change != null)
                        changeCollection.Add(change);
                }
            }
            return changeCollection;
        }
        /// <summary>
        /// Null when the property has no scope or no references, in which case ReplaceReferences
        /// does nothing.
        /// </summary>
        private FileChangeCollection GetFileChangeCollection(Property property) {
            if (property == null)
                return null;
            LanguageElement scope = GetPropertyScope(property);
            if(scope == null)
                return null;
            ReferenceSearcher referenceSearcher = new ReferenceSearcher();
            LanguageElementCollection references = referenceSearcher.FindReferences(scope, property);
            if(references == null || references.Count == 0)
                return null;
            return GetFileChangeCollectionFromReferences(references);
        }
        /// <summary>
        /// Supplies no document changes to the change representor.
        /// </summary>
        private void crPropertyToMethod_PrepareForStart(object sender, out IDocChangeElementCollection docChanges) {
            docChanges = null;
        }
        private void crPropertyToMethod_Started(object sender, System.EventArgs e) {
        }
        /// <summary>
        /// Drops the reference edits once the change representor stops.
        /// </summary>
        private void crPropertyToMethod_Stopped(object sender, System.EventArgs e) {
            _ChangeCollection = null;
        }
        #endregion
    }
}
