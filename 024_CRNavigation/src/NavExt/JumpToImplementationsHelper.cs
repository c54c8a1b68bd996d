/*
 * Finds the members that implement an interface member, for navigation that starts on a member
 * declared in an interface. The search walks every type returned by GetDescendants on the
 * interface. It keeps members whose name matches the start member and that LiteModelUtils reports
 * as implementing an interface member. GetNavigableElements collects all such members, while
 * CheckFirstNavigableElement stops at the first one. Both share IsAppropriateMember as the test.
 */
using DevExpress.SolriNex.Library;

namespace CR_Navigation.NavExt
{
    using DevExpress.SolriNex.StructuralParser;
    using System.Collections.Generic;

    public class JumpToImplementationsHelper :
        NavigationHelperBase
    {
        public JumpToImplementationsHelper(IMemberElement start, NavigationEventArgs ea)
            : base(start, ea)
        {
        }

        protected override string GetElementDescription(IElement element)
        {
            // Every element gets an empty description, so only the place description below tells
            // results apart.
            return string.Empty;
        }

        protected override string GetElementPlaceDescription(IElement element)
        {
            // Elements from a referenced assembly are labelled with their root namespace, giving
            // signature + " in " + namespace. Source elements instead get the parent type's
            // lowercased element kind and its name.
            if (element.InReferencedAssembly)
                return SignatureBuilder.GetSignature(element) +
                       " in " + element.RootNamespaceFullName;
            return
                SignatureBuilder.GetSignature(element) + " in " + element.ParentType.ElementType.ToString().ToLower() +
                " " + element.ParentType.Name;
        }

        protected override bool CheckCaretPosition()
        {
            // The caret position never blocks this navigation.
            return true;
        }

        protected override bool CheckStartElementValidation()
        {
            if (StartElement == null)
                return false;

            if (!StartElement.IsMember)
                return false;

            // Only members declared inside an interface qualify as a start point.
            if (!(StartElement.ParentType is IInterfaceElement))
                return false;

            return true;
        }

        protected override List<IElement> GetNavigableElements()
        {
            // Each failed guard falls back to DefaultNavigableElement. If the search itself finds
            // nothing, the result is an empty list instead.
            if (StartElement == null)
                return DefaultNavigableElement;

            var parentType = StartElement.ParentType;
            if (parentType == null)
                return DefaultNavigableElement;

            var descendants = parentType.GetDescendants();
            if (descendants == null || descendants.Length <= 0)
                return DefaultNavigableElement;

            string startMemberName = StartElement.Name;
            if (string.IsNullOrEmpty(startMemberName))
                return DefaultNavigableElement;

            var result = new List<IElement>();
            foreach (var type in descendants)
            {
                foreach (IMemberElement member in type.Members)
                {
                    if (IsAppropriateMember(member))
                    {
                        result.Add(member);
                    }
                }
            }

            return result;
        }

        private bool IsAppropriateMember(IMemberElement member)
        {
            string memberName = string.Empty;
            // Explicit implementations carry a qualified name, so the text after the last dot is
            // kept: "IFoo.Bar" gives "Bar". With no dot, or a dot at index 0, memberName stays
            // empty and cannot match.
            if (member.IsExplicitInterfaceMember)
            {
                string name = member.Name;
                if (name != null)
                {
                    int index = name.LastIndexOf(".");
                    if (index > 0)
                        memberName = name.Substring(index + 1);
                }
            }
            else
            {
                memberName = member.Name;
            }

            if (memberName == StartElement.Name &&
                LiteModelUtils.IsInterfaceImplementedMember(member))
            {
                // Overloads are told apart only by parameter count. Two methods with equal counts
                // but different parameter types both match.
                if (StartElement is IMethodElement && member is IMethodElement &&
                (StartElement as IMethodElement).Parameters.Count != (member as IMethodElement).Parameters.Count)
                {
                    return false;
                }else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the same search as GetNavigableElements but returns true at the first matching
        /// member.
        /// </summary>
        protected override bool CheckFirstNavigableElement()
        {
            var parentType = StartElement.ParentType;
            if (parentType == null)
                return false;

            var descendants = parentType.GetDescendants();
            if (descendants == null || descendants.Length <= 0)
                return false;

            string startMemberName = StartElement.Name;
            if (string.IsNullOrEmpty(startMemberName))
                return false;

            foreach (var type in descendants)
            {
                foreach (IMemberElement member in type.Members)
                {
                    if (IsAppropriateMember(member))
                        return true;
                }
            }

            return false;
        }

        public override string Name
        {
            get { return "Implementations"; }
        }
    }
}
