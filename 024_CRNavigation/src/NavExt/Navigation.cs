/*
 * Defines a set of navigation helpers, each a NavigationHelperBase subclass that decides which
 * code elements around a start element become jump targets. Each helper overrides a start-element
 * test, a method that builds the candidate list, often a yes/no test that stops at the first hit,
 * and the text that describes a target and where it sits. Several helpers share logic by
 * inheritance. Implementors flips the inheritors' interface test, the abstract ancestor swaps the
 * virtual ancestor's IsValid, overloads within ancestors turns on SearchInAncestors, enum elements
 * reuse members, and parent type and parent member replace GetParent. Tree walks go through
 * RecurentSearcher, given a validation container for the wanted element kind, a container that
 * supplies the next elements to visit, and a comparer. The two reference helpers override no
 * list-building method; they name a command through ExecCommand and are valid only when four
 * context conditions all hold.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using CR_Navigation.NavExt;
using System.Linq;
using DevExpress.SolriNex.Library;

namespace CR_Navigation.NavExt 
{
    #region Flow Breaks
    /// <summary>
    /// Collects the flow-break statements (IFlowBreakStatement) found beneath a member or a switch.
    /// </summary>
    public class JumpToFlowBreaksNavHelper : NavigationHelperBase
    {
        #region Constructors
        public JumpToFlowBreaksNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Private
        protected override string GetElementPlaceDescription(IElement element)
        {
            if (element.Ranges != null)
                return " at " + element.Ranges[0].Start.Line;
            return string.Empty;
        }
        protected override string GetElementDescription(IElement element)
        {
            // The element-type enum name is lowercased, so a type value named Return would display
            // as "return".
            return element.ElementType.ToString().ToLower();
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Returns true unconditionally; none of the other helpers here override this property.
        /// </summary>
        public override bool NavigateToEnd
        {
            get
            {
                return true;
            }
        }

        protected override bool CheckStartElementValidation()
        {
            // Only a member or a Switch can start this navigation, so flow breaks are looked for
            // only inside a member body or a switch.
            return StartElement.IsMember || StartElement is Switch;
        }
        #endregion

        protected override bool CheckFirstNavigableElement()
        {
            // Asks the searcher only whether one IFlowBreakStatement exists among the descendants
            // of StartElement, walking children with the same type filter and trailing flag as
            // GetNavigableElements, so the two must change together.
            if (RecurentSearcher<IElement>.CanFindFirstElement(StartElement, null, new ChildrenCollectonContainer<IElement>(), new ElementTypeValidationContainer<IFlowBreakStatement>(), true))
                return true;
            return false;
        }

        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;
            var elements = new List<IElement>();
            // Walks children from StartElement and keeps IFlowBreakStatement elements; the
            // comparer works on range start lines, not names.
            RecurentSearcher<IElement>.SearchForElements(StartElement, null, elements, new ElementTypeValidationContainer<IFlowBreakStatement>(),
                                                         new ChildrenCollectonContainer<IElement>(),
                                                         new RangeStartLineEqualityCamparer<IElement>(), true);
            return elements;
        }

        public override string Name
        {
            get
            {
                return "Flow Breacks";
            }
        }
    }
    #endregion
    #region Inheritors Abstract and Nested Class

    /// <summary>
    /// Lists the descendant types of a start type; interfaces are rejected here and handled by the
    /// implementors subclass.
    /// </summary>
    public class JumpToInheritorsNavHelper : NavigationHelperBase
    {
        #region Constructors
        public JumpToInheritorsNavHelper(ITypeElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        
        #region Overrides
        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;
            var ret = new List<IElement>();
            // The `as` cast is needed because StartElement is held as IElement; the constructor
            // accepts only ITypeElement, so the cast normally succeeds.
            ret.AddRange((ElementHelper.GetDescendants(StartElement as ITypeElement)));
            return ret;
        }

        protected override bool CheckStartElementValidation()
        {
            return !(StartElement is IInterfaceElement);
        }
        #endregion
        #region Properties
        public override string Name
        {
            get
            {
                return "Inheritors";
            }
        }
        #endregion
        #region Private
        protected override string GetElementPlaceDescription(IElement element)
        {
            // The place text is the parent namespace's full name, so a class in App.Models shows "
            // in App.Models".
            return " in " + element.ParentNamespace.FullName;
        }
        #endregion
    }
    #endregion
    #region Implementors
    /// <summary>
    /// Builds the same descendant list as inheritors but accepts only an interface start, which is
    /// exactly the complement of the base test.
    /// </summary>
    public class JumpToImplementorsNavHelper : JumpToInheritorsNavHelper
    {
        #region Constructors
        public JumpToImplementorsNavHelper(ITypeElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        protected override bool CheckStartElementValidation()
        {
            return StartElement is IInterfaceElement;
        }
        #endregion
    }
    #endregion
    #region Overrides
    public class JumpToOverridesNavHelper : NavigationHelperBase
    {
        #region Constructors
        public JumpToOverridesNavHelper(IMemberElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Private
        protected override string GetElementDescription(IElement element)
        {
            return string.Empty;
        }

        protected override string GetElementPlaceDescription(IElement element)
        {
            // Elements from a referenced assembly are described by their root namespace name.
            // Source elements get the lowercased kind and name of their parent type, for example "
            // in class Shape".
            if (element.InReferencedAssembly)
                return " in " + element.RootNamespaceFullName;
            return " in " + element.ParentType.ElementType.ToString().ToLower() + " " + element.ParentType.Name; 
        }

        /// <summary>
        /// Overrides the caret-position check so that it passes unconditionally for this helper.
        /// </summary>
        protected override bool CheckCaretPosition()
        {
            return true;
        }
        #endregion
        #region Overrides
        protected override bool CheckStartElementValidation()
        {
            // Non-members fail first; for members, only abstract, virtual or override ones are
            // accepted, since those are the ones that can be overridden further down.
            if (!StartElement.IsMember)
                return false;
            return ElementHelper.IsAbstractOrVirtualOrOverride(StartElement as IMemberElement);
        }

        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;
            // The chain runs from the parent type to all of its descendants, then to each
            // descendant's members. Every broken link (no parent, no descendants, no name) returns
            // DefaultNavigableElement.
            ITypeElement parentType = StartElement.ParentType;
            if (parentType == null)
                return DefaultNavigableElement;

            ITypeElement[] descendants = parentType.GetDescendants();
            if (descendants == null || descendants.Length <= 0)
                return DefaultNavigableElement;

            string startMemberName = StartElement.Name;
            if (string.IsNullOrEmpty(startMemberName))
                return DefaultNavigableElement;
            var ret = new List<IElement>();
            foreach (ITypeElement element in descendants)
            {
                foreach (IMemberElement member in element.Members)
                {
                    // ElementHelper.IsOverride decides the match from the member and the start
                    // member's name only.
                    if (ElementHelper.IsOverride(member, startMemberName))
                        ret.Add(member);
                }
            }
            return ret;
        }

        /// <summary>
        /// Repeats the GetNavigableElements steps but returns at the first matching member; the two
        /// filters must be kept identical when either changes.
        /// </summary>
        protected override bool CheckFirstNavigableElement()
        {
            ITypeElement parentType = StartElement.ParentType;
            if (parentType == null)
                return false;

            ITypeElement[] descendants = parentType.GetDescendants();
            if (descendants == null || descendants.Length <= 0)
                return false;

            string startMemberName = StartElement.Name;
            if (string.IsNullOrEmpty(startMemberName))
                return false;

            foreach (ITypeElement element in descendants)
            {
                foreach (IMemberElement member in element.Members)
                {
                    if (ElementHelper.IsOverride(member, startMemberName))
                        return true;
                }
            }
            return false;
        }
        #endregion
        #region Properties
        public override string Name
        {
            get
            {
                return "Overrides";
            }
        }
        #endregion
    }
    #endregion
    #region Overloads
    /// <summary>
    /// Lists the members of the start member's parent type that share its name.
    /// </summary>
    public class JumpToOverloadsNavHelper : NavigationHelperBase
    {
        /// <summary>
        /// Cache for FindMembers. It is filled on the first read of ParentTypeMembers and never
        /// cleared, so the SearchInAncestors value seen at that first read fixes its contents for
        /// this instance.
        /// </summary>
        private IMemberElementCollection _ParentTypeMembers;
        #region Constructors

        public JumpToOverloadsNavHelper(IMemberElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        protected override string GetElementDescription(IElement element)
        {
            return SignatureBuilder.GetSignature(element);
        }

        protected override string GetElementPlaceDescription(IElement element)
        {
            if (element.InReferencedAssembly)
                return " in " + element.RootNamespaceFullName;
            return " in " + element.ParentType.ElementType.ToString().ToLower() + " " + element.ParentType.Name; 
        }

        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;
            // Fewer than two same-named members returns the default list;
            // CheckFirstNavigableElement uses the same threshold so the two agree.
            if (ParentTypeMembers == null || ParentTypeMembers.Count <= 1)
                return DefaultNavigableElement;
            var ret = new List<IElement>();
            // The matches are copied into a fresh list, so callers never receive the cached
            // collection itself.
            foreach (IMemberElement member in ParentTypeMembers)
            {
                ret.Add(member);
            }
            return ret;
        }

        protected override bool CheckFirstNavigableElement()
        {
            if (ParentTypeMembers == null || ParentTypeMembers.Count <= 1)
                return false;
            return true;
        }

        protected override bool CheckStartElementValidation()
        {
            return StartElement is IMemberElement;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Looks up members by the start's name in its parent type. The flag decides whether
        /// ancestors are searched; a null parent type yields null, which both callers treat as no
        /// result.
        /// </summary>
        protected IMemberElementCollection GetParentTypesMembers(bool searchInAncestors) 
        {
            ITypeElement typeElement = StartElement.ParentType;
            if (typeElement == null)
                return null;
            return typeElement.FindMembers(StartElement.Name, ElementFilters.Member, searchInAncestors);
        }

        public IMemberElementCollection ParentTypeMembers
        {
            get 
            {
                if(_ParentTypeMembers == null)
                    _ParentTypeMembers = GetParentTypesMembers(SearchInAncestors);
                return _ParentTypeMembers;
            }
        }

        /// <summary>
        /// The only switch between the two overload helpers: false here, true in the
        /// within-ancestors subclass.
        /// </summary>
        protected virtual bool SearchInAncestors
        {
            get
            {
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "Overloads";
            }
        }
        #endregion
    }
    #endregion
    #region Overloads Within Ancestors
    /// <summary>
    /// Same overload search, but the cached member list also includes same-named members from
    /// ancestor types.
    /// </summary>
    public class JumpToOverloadsWithinAncestorsNavHelper : JumpToOverloadsNavHelper
    {
        #region Constructors
        public JumpToOverloadsWithinAncestorsNavHelper(IMemberElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        protected override bool SearchInAncestors
        {
            get
            {
                return true;
            }
        }

        protected override bool CheckAdditionalCondition()
        {
            // Passes only when the ancestor-inclusive list is larger than an uncached
            // own-type-only lookup. For example, 3 including ancestors against 2 in the type
            // passes, while 2 against 2 fails because ancestors add nothing.
            if (NavigableElements.Count <= GetParentTypesMembers(false).Count)
                return false;
            return true;
        }
        #endregion   
    }
    #endregion
    #region Virtual Ancestor Class
    /// <summary>
    /// Starting from a member that is neither abstract nor virtual, collects the virtual
    /// declarations of the same name found in its base types.
    /// </summary>
    public class JumpToVirtualMemberAncestorNavHelper : NavigationHelperBase
    {
        #region Constructors
        public JumpToVirtualMemberAncestorNavHelper(IMemberElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region private
        protected override string GetElementDescription(IElement element)
        {
            return SignatureBuilder.GetSignature(element);
        }

        protected override string GetElementPlaceDescription(IElement element)
        {
            if (element.InReferencedAssembly)
                return " in " + element.RootNamespaceFullName;
            return " in " + element.ParentType.ElementType.ToString().ToLower() + " " + element.ParentType.Name;
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Returns false unconditionally, as JumpToParentNavHelper also does.
        /// </summary>
        public override bool CanGoToNext
        {
            get
            {
                return false;
            }
        }
        protected override bool CheckStartElementValidation()
        {
            // Non-members fail; a member that is itself abstract or virtual is rejected, so only
            // other members look upward for an ancestor declaration.
            if (!StartElement.IsMember)
                return false;
            return !ElementHelper.IsAbstractOrVirtual(StartElement as IMemberElement);
        }

        /// <summary>
        /// The one hook the abstract-ancestor subclass replaces; both the list builder and the
        /// first-match test call it.
        /// </summary>
        protected virtual bool IsValid(string startElementName, IMemberElement member)
        {
            return ElementHelper.IsVirtualAncestor(member, startElementName);
        }
        #endregion

        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;
            string memberStartName = StartElement.Name;
            if (string.IsNullOrEmpty(memberStartName))
                return DefaultNavigableElement;
            ITypeElement typeElement = StartElement.ParentType;
            if (typeElement == null)
                return DefaultNavigableElement;
            List<IElement> ret = new List<IElement>();
            List<IElement> types = new List<IElement>();
            // Gathers the type chain by walking base types from the parent type, keeping
            // ITypeElement results, with a name-based comparer. The members of every type it
            // returns are then tested.
            RecurentSearcher<ITypeElement>.SearchForElements(typeElement, null, types,
                                                             new ElementTypeValidationContainer<ITypeElement>(),
                                                             new BaseTypesCollectionContainer<ITypeElement>(),
                                                             new NameEqualityCamparer<ITypeElement>(), true);
            foreach (ITypeElement tempType in types.Cast<ITypeElement>())
            {
                // Types whose Members is null are skipped rather than enumerated.
                if (tempType.Members == null)
                    continue;
                foreach (IMemberElement member in tempType.Members)
                {
                    if(IsValid(memberStartName, member))
                        ret.Add(member);
                }
            }

            return ret;
        }

        protected override bool CheckFirstNavigableElement()
        {
            if (string.IsNullOrEmpty(StartElement.Name))
                return false;
            ITypeElement typeElement = StartElement.ParentType;
            if (typeElement == null)
                return false;
            // An early exit that the list builder lacks: a type with no base type has no ancestor
            // to search.
            if (typeElement.GetBaseType() == null)
                return false;
            List<IElement> types = new List<IElement>();
            RecurentSearcher<ITypeElement>.SearchForElements(typeElement, null, types,
                                                             new ElementTypeValidationContainer<ITypeElement>(),
                                                             new BaseTypesCollectionContainer<ITypeElement>(),
                                                             new NameEqualityCamparer<ITypeElement>(), true);
            foreach (ITypeElement tempType in types.Cast<ITypeElement>())
            {
                if (tempType.Members == null)
                    continue;
                foreach (IMemberElement member in tempType.Members)
                {
                    if (IsValid(StartElement.Name, member))
                        return true;
                }
            }

            return false;
        }
    }

    #endregion
    #region Abstract Ancestor Class

    /// <summary>
    /// Only the member test differs, so the start must still be a member that is neither abstract
    /// nor virtual.
    /// </summary>
    public class JumpToAbstractMemberAncestorNavHelper : JumpToVirtualMemberAncestorNavHelper
    {
        #region Constructors
        public JumpToAbstractMemberAncestorNavHelper(IMemberElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        protected override bool IsValid(string startElementName, IMemberElement member)
        {
            return ElementHelper.IsAbstractAncestor(member, startElementName);
        }
    }
    #endregion
    #region Members
    /// <summary>
    /// Lists the members of the start type, or of the type that encloses a start member.
    /// </summary>
    public class JumpToMembersNavHelper : NavigationHelperBase
    {
        /// <summary>
        /// Set by SetStartType during GetNavigableElements; the public setter also lets other code
        /// replace it.
        /// </summary>
        private ITypeElement _StartType;
        #region Constructors
        public JumpToMembersNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Private
        protected override string GetElementDescription(IElement element)
        {
            return SignatureBuilder.GetSignature(element);
        }
        #endregion
        #region Overrides
        protected override bool CheckStartElementValidation()
        {
            // Types and members are accepted, but enumerations and enum elements are excluded; the
            // enum subclass uses the opposite test.
            return (StartElement is ITypeElement || StartElement is IMemberElement) && !(StartElement is IEnumerationElement) && !(StartElement is IEnumElement);
        }

        /// <summary>
        /// Appends the entries that report IsMember to the caller's list and returns that same
        /// list, so subclasses can change the filter.
        /// </summary>
        protected virtual List<IElement> GetMembers(ITypeElement startType, List<IElement> members)
        {
            foreach (IMemberElement member in startType.Members)
            {
                if (member.IsMember)
                    members.Add(member);
            }
            return members;
        }

        /// <summary>
        /// A type start is used as is; any other start uses its ParentType, which may be null and
        /// then yields the default list.
        /// </summary>
        private void SetStartType() 
        {
            if (StartElement is ITypeElement)
                StartType = StartElement as ITypeElement;
            else
                StartType = StartElement.ParentType;
        }

        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;
            SetStartType();
            if (StartType == null)
                return DefaultNavigableElement;
            List<IElement> ret = new List<IElement>();
            GetMembers(StartType, ret);
            return ret;
        }

        /// <summary>
        /// Reports whether the start element is a member; a type start makes this false.
        /// </summary>
        protected override bool CheckInsideNavCondition()
        {
            return StartElement.IsMember;
        }

        #endregion

        #region Properties
        public ITypeElement StartType
        {
            get 
            {
                return _StartType;
            }
            set
            {
                _StartType = value;
            }
        }

        public override string Name
        {
            get
            {
                return "Members";
            }
        }
        #endregion
    }
    #endregion
    #region EnumItems

    /// <summary>
    /// Reuses the member gathering but accepts only an enumeration or an enum element as the start,
    /// which is the reverse of the base exclusion.
    /// </summary>
    public class JumpToEnumElementsNavHelper : JumpToMembersNavHelper
    {
        #region Constructors
        public JumpToEnumElementsNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        protected override bool CheckStartElementValidation()
        {
            return (StartElement is IEnumerationElement || StartElement is IEnumElement);
        }

        public override string Name
        {
            get
            {
                return "Enum Elements";
            }
        }
        #endregion
    }
    #endregion
    #region Statements
    /// <summary>
    /// Lists every IStatement beneath the member that is, or contains, the start element.
    /// </summary>
    public class JumpToStatementsNavHelper : NavigationHelperBase
    {
        private IMemberElement _StartMember;
        #region Constructors
        public JumpToStatementsNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Properties
        public override string Name
        {
            get
            {
                return "Statements";
            }
        }

        #endregion
        #region Private
        protected override string GetElementDescription(IElement element)
        {
            // Lowercased kind plus name, so a statement of a kind named If with name x reads "if
            // x".
            return element.ElementType.ToString().ToLower() + " " + element.Name;
        }

        /// <summary>
        /// A member start is used directly; a statement start uses its ParentMember, which can be
        /// null.
        /// </summary>
        private void SetStartMember()
        {
            if (StartElement is IMemberElement)
                StartMember = StartElement as IMemberElement;
            else
                StartMember = StartElement.ParentMember;
        }
        #endregion
        #region Overrides
        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;

            SetStartMember();
            if (StartMember == null)
                return DefaultNavigableElement;

            var ret = new List<IElement>();
            // Walks children from StartMember and keeps IStatement elements, using a name
            // comparer.
            RecurentSearcher<IElement>.SearchForElements(StartMember, null, ret, new ElementTypeValidationContainer<IStatement>(),
                                                         new ChildrenCollectonContainer<IElement>(),
                                                         new NameEqualityCamparer<IElement>(), true);
            return ret;
        }

        protected override bool CheckFirstNavigableElement()
        {
            // Sets StartMember itself instead of relying on GetNavigableElements having run first.
            SetStartMember();
            if (StartMember == null)
                return false;
            if (RecurentSearcher<IElement>.CanFindFirstElement(StartMember, null, new ChildrenCollectonContainer<IElement>(), new ElementTypeValidationContainer<IStatement>(), true))
                return true;
            return false;
        }

        protected override bool CheckStartElementValidation()
        {
            return StartElement is IMemberElement || StartElement is IStatement;
        }
        #endregion
        
        public IMemberElement StartMember
        {
            get 
            {
                return _StartMember;
            }
            set 
            {
                _StartMember = value;
            }
        }
    }
    #endregion
    #region Jump To Parent
    /// <summary>
    /// Offers a single target, the element above the start.
    /// </summary>
    public class JumpToParentNavHelper : NavigationHelperBase
    {
        #region Overrides
        public override bool CanGoToNext
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// False here; the parent-type and parent-member subclasses override it to true.
        /// </summary>
        public override bool SelectNavTarget 
        { 
            get 
            {
                return false;
            } 
        }

        #endregion

        #region Constructors
        public JumpToParentNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion

        #region Overrides
        /// <summary>
        /// Available as soon as the list holds at least one element; GetNavigableElements adds at
        /// most the one parent.
        /// </summary>
        public override bool AvailableJumpFirst()
        {
            return NavigableElements.Count >= 1;
        }

        /// <summary>
        /// When the direct parent has the same name as the start, one level is skipped. For
        /// example, a start named Run whose parent is also named Run returns the grandparent.
        /// </summary>
        protected virtual IElement GetParent()
        {
            IElement parent = StartElement.Parent;
            if (parent == null)
                return null;
            if (parent.Name.Equals(StartElement.Name))
                parent = parent.Parent;
            if (parent == null)
                return null;
            return parent;
        }

        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;
            List<IElement> ret = new List<IElement>();
            IElement parent = GetParent();
            if (parent == null)
                return DefaultNavigableElement;
            ret.Add(parent);
            return ret;

        }

        /// <summary>
        /// Rejected when the first target is a source file, so the file itself is never offered as
        /// a parent.
        /// </summary>
        protected override bool CheckAdditionalCondition()
        {
            if (GetFirst() is ISourceFile)
                return false;
            return true;
        }



        #endregion
    }
    #endregion
    #region Jump To Parent Type
    /// <summary>
    /// Returns the enclosing type directly, without the same-name skip of the base GetParent.
    /// </summary>
    public class JumpToParentTypeNavHelper : JumpToParentNavHelper
    {
        #region Constructors
        public JumpToParentTypeNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        protected override IElement GetParent()
        {
            return StartElement.ParentType;
        }

        public override bool SelectNavTarget
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
    #endregion
    #region Jump To Parent Member
    /// <summary>
    /// Declared without an access modifier, so it is internal, unlike its public siblings; it
    /// returns the enclosing member.
    /// </summary>
    class JumpToParentMemberNavHelper : JumpToParentNavHelper
    {
        #region Constructors
        public JumpToParentMemberNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        protected override IElement GetParent()
        {
            return StartElement.ParentMember;
        }

        public override bool SelectNavTarget
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
    #endregion
    #region Jump To Children
    public class JumpToChildrenNavHelper : NavigationHelperBase
    {
        #region Constructors
        public JumpToChildrenNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        /// <summary>
        /// Available when the start element has at least one child.
        /// </summary>
        public override bool AvailableJumpFirst()
        {
            return NavigableElements.Count >= 1;
        }

        protected override List<IElement> GetNavigableElements()
        {
            if (StartElement == null)
                return DefaultNavigableElement;
            List<IElement> ret = new List<IElement>();
            // Only direct children are listed, in Children order, with no recursion or filtering.
            foreach (IElement child in StartElement.Children)
            {
                ret.Add(child);
            }
            return ret;
        }

        public override string Name
        {
            get
            {
                return "Childrens";
            }
        }
        #endregion
    }
    #endregion
    #region Next Identifier
    /// <summary>
    /// Hands navigation to the command named by ExecCommand; it builds no target list of its own.
    /// </summary>
    public class JumpToNextReferenseNavHelper : NavigationHelperBase
    {
        #region Constructors
        public JumpToNextReferenseNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        public override string ExecCommand
        {
            get
            {
                return "ReferenceNext";
            }
        }

        protected override bool CheckStartElementValidation()
        {
            // All four named contexts must be satisfied; && stops asking at the first that is not.
            return
                SolriNex.Context.Satisfied("System\\In Linked Identifier") == ContextResult.Satisfied
                && SolriNex.Context.Satisfied("System\\In Nav Field") == ContextResult.Satisfied
                && SolriNex.Context.Satisfied("System\\In Nav Link") == ContextResult.Satisfied
                && SolriNex.Context.Satisfied("System\\In TextField") == ContextResult.Satisfied;
        }

        /// <summary>
        /// Passes unconditionally, because the targets are left to the named command.
        /// </summary>
        protected override bool CheckFirstNavigableElement()
        {
            return true;
        }

        public override bool DropsMarker
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
    #endregion
    #region Prev Identifier
    /// <summary>
    /// Mirror of the next-reference helper with the previous-reference command; its four-context
    /// condition should stay identical to that one.
    /// </summary>
    public class JumpToPrevReferenseNavHelper : NavigationHelperBase
    {
        #region Constructors
        public JumpToPrevReferenseNavHelper(IElement start, NavigationEventArgs ea)
            : base(start, ea) { }
        #endregion
        #region Overrides
        public override string ExecCommand
        {
            get
            {
                return "ReferencePrevious";
            }
        }

        protected override bool CheckStartElementValidation()
        {
            return
                SolriNex.Context.Satisfied("System\\In Linked Identifier") == ContextResult.Satisfied
                && SolriNex.Context.Satisfied("System\\In Nav Field") == ContextResult.Satisfied
                && SolriNex.Context.Satisfied("System\\In Nav Link") == ContextResult.Satisfied
                && SolriNex.Context.Satisfied("System\\In TextField") == ContextResult.Satisfied;
       }

        protected override bool CheckFirstNavigableElement()
        {
            return true;
        }

        public override bool DropsMarker
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
    #endregion
}
