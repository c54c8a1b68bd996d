/*
 * Wraps a public property, method or event of a field's type in a new member of the class that
 * declares the field, and the new member forwards to that field. A CheckAvailability handler runs
 * IsAvailable. It accepts only a field whose name or type is under the caret or exactly selected,
 * and it fills the submenu with the type's public members of one kind. An Apply handler stores the
 * field, the member kind and the chosen submenu item in instance fields, then starts the modal
 * target picker. When a target is selected, ApplyRefactoring reads those fields, finds the chosen
 * member again, builds the wrapper as a language element, generates its text and inserts it at the
 * picked point inside one compound action. The stored state is cleared after applying or
 * canceling, and the options are loaded on first use and reloaded when their page changes.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.Refactor.Core.Options;

namespace Refactor_EncapsulateMember
{
    public partial class EncapsulateMemberPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Chooses which of the three refactorings runs, and it drives the member filter, the
        /// element filter, the member enumeration and the code generator picked below.
        /// </summary>
        private enum MemberType { Property, Method, Event };
        /// <summary>
        /// Name of the implicit accessor parameter. It is used as the setter's assigned value and
        /// as the parameter of the event add and remove accessors.
        /// </summary>
        private const string STR_Value = "value";

        /// <summary>
        /// This field, together with _ActiveVariable and _ExecutedRefactoring, carries state from
        /// StartTargetPicker to targetPicker_TargetSelected, because the picker reports its result
        /// through a separate event.
        /// </summary>
        private SubMenuItem _SelectedSubMenuItem;
        private BaseVariable _ActiveVariable;
        private MemberType _ExecutedRefactoring;
        /// <summary>
        /// Cache behind the Options property. It stays null until the first read and is replaced by
        /// EncapsulateMemberPlugIn_OptionsChanged.
        /// </summary>
        private EncapsulateMemberOptions _Options;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();        
        }

        /// <summary>
        /// Adds one submenu item per public member of the requested kind on the field's resolved
        /// type, and returns true only if at least one item was added. The item name is always the
        /// member name. The caption is a signature for methods with parameters, so overloads can be
        /// told apart, and otherwise it equals the name. GetTargetMember relies on this convention
        /// when it maps the chosen item back to a member.
        /// </summary>
        private bool AddPublicMembersToSubMenu(CheckContentAvailabilityEventArgs ea, BaseVariable activeVariable, MemberType memberType)
        {
            if (activeVariable == null)
                return false;
         
            ITypeElement typeElement = GetVariableTargetTypeElement(activeVariable);
            if (typeElement == null)
                return false;

            IElementCollection publicMembers = GetAvailablePublicMembers(typeElement, memberType);
            if (publicMembers != null && publicMembers.Count > 0)
            {
                string memberName;
                IMethodElement method;
                string memberSignature;
                foreach (IElement element in publicMembers)
                {
                    memberName = element.Name;
                    method = element as IMethodElement;
                    // For example, overloads Write() and Write(string) give two items named Write:
                    // the first has caption "Write" and the second has the signature from
                    // SignatureBuilder as its caption.
                    if (method != null && method.Parameters.Count > 0)
                    {
                        memberSignature = SignatureBuilder.GetSignature(method);
                        ea.AddSubMenuItem(memberName, memberSignature);
                    }
                    else
                    {
                        ea.AddSubMenuItem(memberName, memberName);
                    }
                }

                return true;
            }

            return false;
        }
        /// <summary>
        /// With a selection, only an exact match of the field's name range is accepted. Without
        /// one, the caret must lie in the name range, in the type range or in the range returned by
        /// GetStartWordRange for the variable.
        /// </summary>
        private bool IsValidSelection(SourceRange selectionRange, bool selectionExists, SourcePoint caret, BaseVariable activeVariable)
        {
            if (activeVariable == null)
                return false;
         
            SourceRange range = activeVariable.NameRange;
            // A selection that covers part of the name, or extends past it, fails here even when
            // the caret is inside the name.
            if (selectionExists)
                return selectionRange == range;

            if (range.Contains(caret))
                return true;

            range = activeVariable.TypeRange;
            if (range.Contains(caret))
                return true;

            if (SolriNex.Source.GetStartWordRange(activeVariable).Contains(caret))
                return true;

            return false;
        }
        /// <summary>
        /// Requires the field's declared type reference to be of the Regular kind. A field with no
        /// type reference is rejected.
        /// </summary>
        private bool IsValidTypeReference(BaseVariable activeVariable)
        {
            if (activeVariable == null)
                return false;

            TypeReferenceExpression typeReference = activeVariable.MemberTypeReference;
            if (typeReference == null)
                return false;

            return typeReference.TypeReferenceType == TypeReferenceType.Regular;
        }
        /// <summary>
        /// Runs the checks from cheapest to the one with a side effect. AddPublicMembersToSubMenu
        /// comes last, so submenu items are added only after the field, the selection and the type
        /// reference have all passed.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea, MemberType memberType)
        {
            BaseVariable activeVariable = GetActiveVariable(ea.Element);
            if (activeVariable == null)
                return false;

            // Only fields qualify. Local variables and parameters reached through
            // GetActiveVariable are rejected here.
            if (!activeVariable.IsField)
                return false;

            if (!IsValidSelection(ea.SelectionRange, ea.SelectionExists, ea.Caret, activeVariable))
                return false;

            if (!IsValidTypeReference(activeVariable))
                return false;

            if (!AddPublicMembersToSubMenu(ea, activeVariable, memberType))
                return false;

            return true;
        }

        /// <summary>
        /// Builds the wrapper's body. For a void target it emits a call statement on the field.
        /// Otherwise it emits a return of a call expression whose qualifier is set to the field.
        /// Arguments must already be filled by AddEncapsulatedMethodParameters. For example, with a
        /// field _list, a void Add(item) gives "_list.Add(item)" and an int-returning Count() gives
        /// "return _list.Count()".
        /// </summary>
        private void AddEncapsulatedMethodNode(BaseVariable activeVariable, IMethodElement targetMethod, ElementBuilder elementBuilder, 
                                               Method newMethod, ExpressionCollection arguments)
        {
            if (activeVariable == null || targetMethod == null || elementBuilder == null || newMethod == null || arguments == null)
                return;

            LanguageElement node = null;
            bool isVoidMethod = targetMethod.MethodType == MethodTypeEnum.Void;
            if (isVoidMethod)
            {
                node = elementBuilder.BuildMethodCall(targetMethod.Name, arguments, activeVariable.Name);
            }
            else
            {
                MethodCallExpression method = elementBuilder.BuildMethodCallExpression(targetMethod.Name, arguments);
                // BuildMethodCallExpression is given no target, so the qualifier is attached
                // afterward to produce the form field.Method(args).
                method.Qualifier = new MethodReferenceExpression(new SnippetExpression(activeVariable.Name), targetMethod.Name);
                node = new Return(method);
            }

            newMethod.AddNode(node);                   
        }
        /// <summary>
        /// Copies each parameter of the target method into the wrapper and rewrites its type as a
        /// short name in the field's file. It then appends one argument per new parameter, named
        /// the same and in the same order. If the target does not map to a Method element, the
        /// wrapper gets no parameters and the forwarded call gets no arguments.
        /// </summary>
        private void AddEncapsulatedMethodParameters(BaseVariable activeVariable, IMethodElement targetMethod, Method newMethod, 
                                                     ExpressionCollection arguments)
        {
            if (activeVariable == null || targetMethod == null || newMethod == null || arguments == null)
                return;

            Method method = targetMethod.ToLanguageElement() as Method;
            if (method == null)
                return;

            foreach (Param param in method.Parameters)
            {
                Param newParam = param.Clone() as Param;
                TypeReferenceExpression reference = newParam.MemberTypeReference;
                // The clone is reparented under the field's parent before simplification, so the
                // type is simplified against the scope of the file that receives the wrapper
                // rather than the file that declares the target.
                reference.SetParent(activeVariable.Parent);
                reference = SourceModelUtils.SimplifyTypeReference(activeVariable.FileNode, reference);

                // The namespace is stripped from the generated type text, and the parameter gets a
                // fresh reference built from that short name.
                string parameterTypeReferenceName = SolriNex.Source.StripNamespace(SolriNex.Language.GenerateExpressionCode(reference));
                newParam.MemberTypeReference = new TypeReferenceExpression(parameterTypeReferenceName);
                newMethod.Parameters.Add(newParam);
            }

            // This runs after all parameters are added, so the forwarded call passes every wrapper
            // parameter by name in declaration order.
            foreach (LanguageElement param in newMethod.Parameters)
            {
                arguments.Add(new SnippetExpression(param.Name));
            }
        }
        /// <summary>
        /// Applies the per-kind filter. A member of another kind, or one that fails the filter, is
        /// silently left out of the result.
        /// </summary>
        private void AddPublicMemberIfPossible(IElementCollection result, IMemberElement typeMember, MemberType memberType)
        {
            if (result == null || typeMember == null)
                return;

            switch (memberType)
            {
                case MemberType.Property:
                    IPropertyElement prop = typeMember as IPropertyElement;
                    // Both accessors are required because GetEncapsulatedPropertyCode always emits
                    // a getter and a setter. Indexed properties are excluded as well.
                    if (prop != null && !prop.IsIndexed && prop.GetMethod != null && prop.SetMethod != null)
                        result.Add(prop);
                    break;
                case MemberType.Method:
                    IMethodElement method = typeMember as IMethodElement;
                    // Constructors and destructors cannot be called through a field, so they are
                    // not offered.
                    if (method != null && !method.IsConstructor && !method.IsDestructor)
                        result.Add(method);
                    break;
                case MemberType.Event:
                    IEventElement evnt = typeMember as IEventElement;
                    if (evnt != null)
                        result.Add(evnt);
                    break;
            }
        }

        /// <summary>
        /// Returns the element itself when it is a variable. Otherwise it returns the enclosing
        /// statement or variable when that is a BaseVariable. It returns null when there is no
        /// element or neither case applies.
        /// </summary>
        private BaseVariable GetActiveVariable(LanguageElement element)
        {
            if (element == null)
                return null;

            BaseVariable activeVariable = element as BaseVariable;
            if (activeVariable == null)
                activeVariable = element.GetParentStatementOrVariable() as BaseVariable;

            return activeVariable;
        }
        /// <summary>
        /// Collects every matching member, never stopping at the first.
        /// </summary>
        private IElementCollection GetAvailablePublicMembers(ITypeElement typeElement, MemberType memberType)
        {
            bool breakOnFirstFound = false;
            return GetAvailablePublicMembers(typeElement, memberType, breakOnFirstFound);
        }
        /// <summary>
        /// Walks the declared Members of the type. A null type yields an empty collection rather
        /// than null.
        /// </summary>
        private IElementCollection GetAvailablePublicMembers(ITypeElement typeElement, MemberType memberType, bool breakOnFirstFound)
        {
            IElementCollection result = new IElementCollection();
            if (typeElement == null)
                return result;

            IMemberElementCollection typeMembers = typeElement.Members;
            MemberVisibility memberVisibility;
            foreach (IMemberElement typeMember in typeMembers)
            {
                // Static members are reached through the type rather than the field, and abstract
                // ones are skipped as well. Only public members are kept.
                if (!typeMember.IsStatic && !typeMember.IsAbstract)
                {
                    memberVisibility = typeMember.Visibility;
                    if (memberVisibility == MemberVisibility.Public)
                    {
                        AddPublicMemberIfPossible(result, typeMember, memberType);
                        // The count is checked on the whole result, so the scan stops at the first
                        // member that AddPublicMemberIfPossible actually keeps, not just at the
                        // first public one.
                        if (breakOnFirstFound && result.Count > 0)
                            break;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Builds an event of the same name style and type that forwards its add and remove
        /// accessors to field.Event. Each accessor has a value parameter of the event's type. In
        /// Basic, when the event type resolves to a delegate, a raise accessor with the delegate's
        /// parameters is added too. The visibility of the wrapped event is copied.
        /// </summary>
        private string GetEncapsulatedEventCode(BaseVariable activeVariable, IEventElement targetEvent)
        {
            if (activeVariable == null || targetEvent == null)
                return string.Empty;

            IElement resolvedType;
            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
            // For example, a field "_button" and an event "Click" with the "." operator give
            // "_button.Click".
            string operandStatement = activeVariable.Name + SolriNex.Language.MemberAccessOperator + targetEvent.Name;
            string propertyName = GetEncapsulatedMemberName(activeVariable, targetEvent);
            // The out value keeps the resolved element of the event's type, and it is checked
            // below for a delegate.
            string propertyType = GetEncapsulatedMemberType(activeVariable, targetEvent, out resolvedType);

            EventAdd add = new EventAdd();
            LanguageElement assignment = GetEventAddAssignment(elementBuilder, operandStatement, propertyType);
            add.Parameters.Add(new Param(propertyType, STR_Value));
            add.AddNode(assignment);

            EventRemove remove = new EventRemove();
            LanguageElement assignmentRemove = GetEventRemoveAssignment(elementBuilder, operandStatement);
            remove.Parameters.Add(new Param(propertyType, STR_Value));
            remove.AddNode(assignmentRemove);
           
            Event result = new Event(propertyName);
            result.MemberTypeReference = new TypeReferenceExpression(propertyType);
            result.AddNode(add);
            result.AddNode(remove);

            IDelegateElement delegateElement = resolvedType as IDelegateElement;
            if (delegateElement != null && SolriNex.Language.IsBasic)
                AddEventRaiseStatement(activeVariable, result, delegateElement);

            result.Visibility = targetEvent.Visibility;
            return SolriNex.Language.GenerateElement(result);
        }
        /// <summary>
        /// Dispatches on the member kind. Each cast uses "as", so a member of the wrong kind
        /// reaches its generator as null and yields an empty string.
        /// </summary>
        private string GetEncapsulatedMemberCode(BaseVariable activeVariable, IMemberElement targetMember, MemberType memberType)
        {
            if (activeVariable == null || targetMember == null)
                return string.Empty;

            switch (memberType)
            {
                case MemberType.Property:
                    return GetEncapsulatedPropertyCode(activeVariable, targetMember as IPropertyElement);
                case MemberType.Method:
                    return GetEncapsulatedMethodCode(activeVariable, targetMember as IMethodElement);
                case MemberType.Event:
                    return GetEncapsulatedEventCode(activeVariable, targetMember as IEventElement);
                default:
                    return string.Empty;
            }         
        }
        /// <summary>
        /// Derives the wrapper's name. With UseFieldName, the property name formed from the field
        /// through the PropertyNameFromField string goes before or after the member name, with an
        /// optional underscore between them. For example, with a derived part F and a member Click,
        /// Before plus SeparateFieldName gives "F_Click", while After without a separator gives
        /// "ClickF". The name is then made unique and wrapped with TextCommands.SelectedLink for
        /// the text expansion.
        /// </summary>
        private string GetEncapsulatedMemberName(BaseVariable activeVariable, IMemberElement targetMember)
        {
            if (activeVariable == null || targetMember == null)
                return string.Empty;

            string memberName;
            if (Options.UseFieldName)
            {
                if (Options.FieldNamePosition == FieldNamePosition.Before)
                {
                    memberName = SolriNex.Strings.Get("PropertyNameFromField", activeVariable.Name);
                    if (Options.SeparateFieldName)
                        memberName += "_";
                    memberName += targetMember.Name;
                }
                else
                {
                    memberName = targetMember.Name;
                    if (Options.SeparateFieldName)
                        memberName += "_";
                    memberName += SolriNex.Strings.Get("PropertyNameFromField", activeVariable.Name);
                }
            }
            else
            {
                memberName = targetMember.Name;
            }

            // Uniqueness is checked inside the type that declares the field, so a clash with an
            // existing member there produces a different name.
            LanguageElement root = activeVariable.GetParentTypeDeclaration();
            string name = NameCollision.GetUniqueNameInsideScope(root, memberName);

            return TextCommands.SelectedLink(name);
        }

        /// <summary>
        /// Overload for callers that do not need the resolved type element.
        /// </summary>
        private string GetEncapsulatedMemberType(BaseVariable activeVariable, IMemberElement targetMember)
        {
            IElement resolvedType;
            return GetEncapsulatedMemberType(activeVariable, targetMember, out resolvedType);
        }
        /// <summary>
        /// Returns the member's type as source text valid in the field's file. A member that is not
        /// IHasType, or whose type cannot be resolved, falls back to the object type through
        /// ResolveElementType.
        /// </summary>
        private string GetEncapsulatedMemberType(BaseVariable activeVariable, IMemberElement targetMember, out IElement resolvedType)
        {
            resolvedType = null;
            if (activeVariable == null || targetMember == null)
                return string.Empty;

            IHasType hasType = targetMember as IHasType;
            TypeReferenceExpression reference = ResolveElementType(activeVariable, ref resolvedType, hasType);
            return SolriNex.Language.GenerateExpressionCode(reference);           
        }
        /// <summary>
        /// Creates the wrapper with the target's return type text, method kind and visibility.
        /// Parameters are added before the body because the body's call uses the arguments list
        /// that the parameter step fills.
        /// </summary>
        private string GetEncapsulatedMethodCode(BaseVariable activeVariable, IMethodElement targetMethod)
        {
            if (activeVariable == null || targetMethod == null)
                return string.Empty;

            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
            string memberName = GetEncapsulatedMemberName(activeVariable, targetMethod);
            string memberType = GetEncapsulatedMemberType(activeVariable, targetMethod);

            Method result = new Method(memberType, memberName);
            result.MethodType = targetMethod.MethodType;
            result.Visibility = targetMethod.Visibility;

            ExpressionCollection arguments = new ExpressionCollection();
            AddEncapsulatedMethodParameters(activeVariable, targetMethod, result, arguments);
            AddEncapsulatedMethodNode(activeVariable, targetMethod, elementBuilder, result, arguments);                   
       
            return SolriNex.Language.GenerateElement(result);
        }
        /// <summary>
        /// Produces a property with a getter that returns field.Property and a setter that assigns
        /// value to it. For example, field "_label" and property "Text" give get { return
        /// _label.Text; } set { _label.Text = value; }.
        /// </summary>
        private string GetEncapsulatedPropertyCode(BaseVariable activeVariable, IPropertyElement targetProperty)
        {
            if (activeVariable == null || targetProperty == null)
                return string.Empty;

            ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();

            Get getter = elementBuilder.BuildGetter();
            string operandStatement = activeVariable.Name + SolriNex.Language.MemberAccessOperator + targetProperty.Name;
            Return ret = elementBuilder.BuildReturn(operandStatement);
            getter.AddNode(ret);

            Set setter = elementBuilder.BuildSetter();
            Assignment assignment = elementBuilder.BuildAssignment(operandStatement, STR_Value);
            setter.AddNode(assignment);

            string propertyName = GetEncapsulatedMemberName(activeVariable, targetProperty);
            string propertyType = GetEncapsulatedMemberType(activeVariable, targetProperty);
            Property property = elementBuilder.BuildProperty(propertyType, propertyName, getter, setter);
            // The generated property keeps the visibility of the wrapped property.
            property.Visibility = targetProperty.Visibility;
                   
            return SolriNex.Language.GenerateElement(property);
        }
        /// <summary>
        /// Maps the kind to the filter used by FindMembers in GetTargetMember. An unknown kind
        /// gives null.
        /// </summary>
        private IElementFilter GetElementFilter(MemberType memberType)
        {
            switch (memberType)
            {
                case MemberType.Property:
                    return ElementFilters.Property;
                case MemberType.Method:
                    return ElementFilters.Method;
                case MemberType.Event:
                    return ElementFilters.Event;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Basic gets an AddHandler statement. Other languages get "identifier += value" built as a
        /// plus-equals assignment.
        /// </summary>
        private LanguageElement GetEventAddAssignment(ElementBuilder elementBuilder, string identifier, string eventType)
        {
            LanguageElement add;
            if (SolriNex.Language.IsBasic)
                add = new AddHandler(new SnippetExpression(identifier), new SnippetExpression(STR_Value));
            else
                add = elementBuilder.BuildAssignment(identifier, STR_Value, AssignmentOperatorType.PlusEquals);

            return add;
        }
        /// <summary>
        /// Adds a raise accessor with one parameter per delegate parameter. Each parameter type is
        /// resolved and simplified relative to the field's file, and a type that cannot be resolved
        /// becomes object. resolvedType is only scratch space required by the ref parameter.
        /// </summary>
        private static void AddEventRaiseStatement(BaseVariable activeVariable, Event newEvent, IDelegateElement delegateElement)
        {
            IElement resolvedType = null;
            EventRaise raise = new EventRaise();
            foreach (IParameterElement parameter in delegateElement.Parameters)
            {
                TypeReferenceExpression reference = ResolveElementType(activeVariable, ref resolvedType, parameter);
                string typeName = SolriNex.Language.GenerateExpressionCode(reference);
                Param param = new Param(typeName, parameter.Name);
                raise.Parameters.Add(param);
            }

            newEvent.AddNode(raise);
        }
        /// <summary>
        /// Mirror of GetEventAddAssignment: RemoveHandler in Basic, and "identifier -= value"
        /// elsewhere.
        /// </summary>
        private LanguageElement GetEventRemoveAssignment(ElementBuilder elementBuilder, string identifier)
        {
            LanguageElement res;
            if (SolriNex.Language.IsBasic)
                res = new RemoveHandler(new SnippetExpression(identifier), new SnippetExpression(STR_Value));
            else
                res = elementBuilder.BuildAssignment(identifier, STR_Value, AssignmentOperatorType.MinusEquals);

            return res;
        }
        /// <summary>
        /// Lists every member of the requested kind in the type declaration. It is used only to
        /// find where the target picker starts.
        /// </summary>
        private IEnumerable GetMembersEnumerable(MemberType memberType, TypeDeclaration typeDeclaration)
        {
            switch (memberType)
            {
                case MemberType.Property:
                    return typeDeclaration.AllProperties;
                case MemberType.Method:
                    return typeDeclaration.AllMethods;
                case MemberType.Event:
                    return typeDeclaration.AllEvents;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Maps a submenu item back to a member of the field's type, searching by name with the
        /// kind's filter. A single match is taken as is. With several matches, a caption equal to
        /// the name selects the first parameterless method, and any other caption must equal a
        /// member's signature. No match returns null, and EncapsulateMember then logs an error.
        /// </summary>
        private IMemberElement GetTargetMember(MemberType memberType, SubMenuItem subMenuItem, ITypeElement targetType)
        {
            if (subMenuItem == null || targetType == null)
                return null;

            IElementFilter filter = GetElementFilter(memberType);
            IMemberElementCollection members = targetType.FindMembers(subMenuItem.Name, filter, false);
            IMemberElement targetMember = null;
            if (members == null)
                return targetMember;

            IMethodElement method;
            string signature;
            if (members.Count == 1)
            {        
                // With one match no signature check is made, because AddPublicMembersToSubMenu
                // built the captions from the same members.
                targetMember = members[0];
            }
            else
            {
                foreach (IMemberElement member in members)
                {
                    // A caption equal to the name marks an item built without a signature. A
                    // member that is not a parameterless method still falls through to the
                    // signature comparison below.
                    if (subMenuItem.Name == subMenuItem.Caption)
                    {
                        method = member as IMethodElement;
                        if (method != null && method.Parameters.Count == 0)
                            return member;
                    }

                    signature = SignatureBuilder.GetSignature(member);
                    if (signature == subMenuItem.Caption)
                    {          
                        targetMember = member;
                        break;
                    }
                }
            }


            return targetMember;
        }
        /// <summary>
        /// Starts the picker at the first member of the same kind in the field's declaring type, so
        /// insertion begins near existing members of that kind. It falls back to the field itself
        /// when the type has no such member or is not a TypeDeclaration.
        /// </summary>
        private LanguageElement GetTargetPickerStartElement(BaseVariable baseVariable, MemberType memberType)
        {
            if (baseVariable == null)
                return null;

            TypeDeclaration typeDeclaration = baseVariable.GetParentTypeDeclaration() as TypeDeclaration;
            LanguageElement startElement = baseVariable;
            if (typeDeclaration != null)
            {
                LanguageElement firstMemberElement = null;
                IEnumerable members = GetMembersEnumerable(memberType, typeDeclaration);
                // The loop only takes the first element and stops. An empty enumeration leaves
                // firstMemberElement null.
                foreach (LanguageElement element in members)
                {
                    if (firstMemberElement == null)
                    {
                        firstMemberElement = element;
                        break;
                    }
                }

                if (firstMemberElement != null)
                    startElement = firstMemberElement;
            }

            return startElement;
        }
        /// <summary>
        /// Resolves the field's declared type through the source tree resolver. It returns null
        /// when there is no type reference or the reference resolves to something other than a
        /// type.
        /// </summary>
        private ITypeElement GetVariableTargetTypeElement(BaseVariable activeVariable)
        {
            if (activeVariable == null)
                return null;

            TypeReferenceExpression typeReference = activeVariable.MemberTypeReference;
            if (typeReference == null)
                return null;

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            return typeReference.Resolve(resolver) as ITypeElement;
        }
        /// <summary>
        /// On success, stores the resolved element in resolvedType and builds a reference from it.
        /// Otherwise resolvedType keeps its incoming value and the language's object type is used.
        /// The reference is always reparented and simplified against the field's file, so the
        /// emitted name fits that file's imports.
        /// </summary>
        private static TypeReferenceExpression ResolveElementType(BaseVariable activeVariable, ref IElement resolvedType, IHasType memberType)
        {
            TypeReferenceExpression reference = null;
            if (memberType != null)
            {
                ITypeReferenceExpression refExpression = memberType.Type;
                if (refExpression != null)
                {
                    ISourceTreeResolver tree = ParserServices.SourceTreeResolver;
                    IElement res = refExpression.Resolve(tree);
                    if (res != null)
                    {
                        resolvedType = res;
                        reference = SourceModelUtils.CreateTypeReferenceExpression(res);
                    }
                }
            }

            if (reference == null)
                reference = SolriNex.Language.GetObjectTypeReferenceExpression();

            reference.SetParent(activeVariable.Parent);
            reference = SourceModelUtils.SimplifyTypeReference(activeVariable.FileNode, reference);
            return reference;
        }

        /// <summary>
        /// Runs at target-selection time. It resolves the field's type again, finds the chosen
        /// member and inserts the generated text at the picker's insertion point. A type or member
        /// that cannot be found is logged, and nothing is inserted.
        /// </summary>
        private void EncapsulateMember(TextDocument document, TargetPickerLocation location, BaseVariable activeVariable, MemberType memberType, SubMenuItem subMenuItem)
        {
            if (document == null || location == null || activeVariable == null || subMenuItem == null)
                return;

            ITypeElement typeElement = GetVariableTargetTypeElement(activeVariable);
            if (typeElement == null)
            {
                // The error names the type reference when there is one, and falls back to the
                // field's name otherwise.
                string typeName = activeVariable.MemberTypeReference != null ? activeVariable.MemberTypeReference.Name : activeVariable.Name;
                Log.SendErrorWithStackTrace(string.Format("Couldn't find a type with the {0} name.", typeName));
                return;
            } 

            IMemberElement targetMember = GetTargetMember(memberType, subMenuItem, typeElement);
            if (targetMember == null)
            {
                Log.SendErrorWithStackTrace(string.Format("Couldn't find a member with the name {0} in the {1} type.", subMenuItem.Name, typeElement.Name));
                return;
            } 

            string code = GetEncapsulatedMemberCode(activeVariable, targetMember, memberType);
            // The code may be an empty string, for example when the member cast in
            // GetEncapsulatedMemberCode fails.
            SolriNex.TextExpansions.Insert(document, location.InsertionPoint, code, false, true);
        }
        /// <summary>
        /// Checks each input, logs and returns on the first null, then performs the insertion
        /// inside one compound action named after the member kind.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, BaseVariable activeVariable, MemberType memberType, SubMenuItem selectedSubMenuItem, TargetPickerLocation location)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (activeVariable == null)
            {
                Log.SendErrorWithStackTrace("Active BaseVariable is null.");
                return;
            }

            if (selectedSubMenuItem == null)
            {
                Log.SendErrorWithStackTrace("Selected SubMenuItem is null.");
                return;
            }

            if (location == null)
            {
                Log.SendErrorWithStackTrace("TargetPickerLocation is null.");
                return;
            }

            // For example, MemberType.Event gives the action name "Encapsulate Event".
            ICompoundAction actionManager = document.NewCompoundAction("Encapsulate " + memberType.ToString(), true);
            try
            {
                // A marker is dropped at the current caret before the insertion runs.
                SolriNex.Markers.Drop(document, SolriNex.Caret.SourcePoint, MarkerStyle.System, 0, false, true);
                EncapsulateMember(document, location, activeVariable, memberType, selectedSubMenuItem);
            }
            finally
            {
                // The finally block closes the action and clears the stored field even if
                // generation throws. _SelectedSubMenuItem is not cleared here and is overwritten
                // by the next StartTargetPicker.
                actionManager.Close();
                _ActiveVariable = null;
            }
        }
        /// <summary>
        /// Stores the state that targetPicker_TargetSelected reads, and only then starts the
        /// picker. When no variable is found, nothing is stored and the picker does not start.
        /// </summary>
        private void StartTargetPicker(ApplyContentEventArgs ea, MemberType memberType)
        {
            BaseVariable activeVariable = GetActiveVariable(ea.Element);
            LanguageElement targetPickerStartElement = GetTargetPickerStartElement(activeVariable, memberType);
            if (targetPickerStartElement != null)
            {
                _ActiveVariable = activeVariable;
                _ExecutedRefactoring = memberType;
                _SelectedSubMenuItem = ea.SelectedSubMenuItem;
                targetPicker.Start(ea.TextView, targetPickerStartElement); 
            }
        }

        // Properties
        private EncapsulateMemberOptions Options
        {
            get
            {
                // Loaded from storage on first access, so options are read only when a name is
                // first generated.
                if (_Options == null)
                    _Options = EncapsulateMemberOptions.LoadFrom(OptEncapsulateMember.Storage);

                return _Options;
            }
        }

        // RefactoringProvider events
        private void rpEncapsulateProperty_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Availability also fills the submenu as a side effect of IsAvailable.
            ea.Available = IsAvailable(ea, MemberType.Property);
        }
        private void rpEncapsulateProperty_Apply(object sender, ApplyContentEventArgs ea)
        {
            // Does not change code itself. The change happens once the user picks a target.
            StartTargetPicker(ea, MemberType.Property);
        }

        // Methods RefactoringProvider events

        private void rpEncapsulateMethod_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
          // Same availability checks as the property provider, but members are filtered as
          // methods.
          ea.Available = IsAvailable(ea, MemberType.Method);
        }
        private void rpEncapsulateMethod_Apply(object sender, ApplyContentEventArgs ea)
        {
            // The chosen submenu item may carry a signature caption for an overloaded method.
            StartTargetPicker(ea, MemberType.Method);
        }

        // Events RefactoringProvider events

        private void rpEncapsulateEvent_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Events are filtered only by being public, non-static and non-abstract.
            ea.Available = IsAvailable(ea, MemberType.Event);
        }
        private void rpEncapsulateEvent_Apply(object sender, ApplyContentEventArgs ea)
        {
            // Event wrappers are generated with add and remove accessors, plus a raise accessor in
            // Basic.
            StartTargetPicker(ea, MemberType.Event);
        }

        // TargetPicker evennts
        private void targetPicker_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            // Uses the document active at selection time together with the state stored by
            // StartTargetPicker.
            TextDocument activeDocument = SolriNex.Documents.ActiveTextDocument;
            ApplyRefactoring(activeDocument, _ActiveVariable, _ExecutedRefactoring, _SelectedSubMenuItem, ea.Location);
        }
        /// <summary>
        /// Cancel clears the field and the item. _ExecutedRefactoring is left as is and is
        /// overwritten on the next start.
        /// </summary>
        private void targetPicker_Canceled(object sender, EventArgs e)
        {
            _ActiveVariable = null;
            _SelectedSubMenuItem = null;
        }

        private void rpEncapsulateMethod_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Marks the event handled for any language ID other than "C/C++". Only the method and
            // event providers register this handler.
            ea.Handled = ea.LanguageID != "C/C++";
        }
        private void rpEncapsulateEvent_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Same language rule as the method provider.
            ea.Handled = ea.LanguageID != "C/C++";
        }
        private void EncapsulateMemberPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // The options are reloaded only when their own page is among those changed, so the
            // next name generation uses the new settings.
            if (ea.OptionsPages.Contains(typeof(OptEncapsulateMember)))
                _Options = EncapsulateMemberOptions.LoadFrom(OptEncapsulateMember.Storage);
        }                                                                           
    }
}
