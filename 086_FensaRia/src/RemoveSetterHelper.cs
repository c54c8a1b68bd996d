/*
 * Offers removal of a property's setter when no reference to the property is written to.
 * IsAvailable joins three tests with short-circuit &&: the property's modifiers, the presence of a
 * set method, and a scan of every reference FindAllReferences returns. The scan treats a reference
 * as a write when it lies within the left side of its enclosing assignment.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace FensaRia
{
    // ------------------------------
    public class RemoveSetterHelper : ContentAvailabilityHelperBase
    {
        //------------------------------
        /// <summary>
        /// The setter is unused where nothing in the solution assigns the property.
        /// </summary>
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IPropertyElement property = element as IPropertyElement;
            // Because && short-circuits, a null property stops at AreValidProperties before
            // SetMethod is read, and the reference scan runs only for a property that has a
            // setter.
            return AreValidProperties(property) && property.SetMethod != null && !SetterReferencesExist(property);
        }
        private bool AreValidProperties(IPropertyElement property)
        {
            if (property == null)
                return false;
            // Abstract, auto-implemented, explicit-interface, extern, new, override and virtual
            // properties are excluded, leaving concrete properties with hand-written accessors.
            return  !property.IsAbstract &&
                    !property.IsAutoImplemented &&
                    !property.IsExplicitInterfaceMember &&
                    !property.IsExtern &&
                    !property.IsNew &&
                    !property.IsOverride &&
                    !property.IsVirtual;
        }
        /// <summary>
        /// A reference counts as a write when its start position lies inside the range of the left
        /// side of its enclosing assignment. In x = obj.Name, for example, the reference is on the
        /// right and does not count.
        /// </summary>
        private bool IsAssignmentReference(IElement reference)
        {
            if (reference == null)
                return false;
            IAssignmentStatement assignment = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
            if (assignment == null)
                return false;
            IExpression leftSide = assignment.LeftSide;
            if (leftSide == null)
                return false;
            return leftSide.FirstRange.Contains(reference.FirstRange.Start.Line, reference.FirstRange.Start.Offset);
        }
        private bool SetterReferencesExist(IPropertyElement property)
        {
            if (property == null)
                return false;
            // A null reference collection is treated the same as finding no writes, so the setter
            // can still be offered.
            IElementCollection references = property.FindAllReferences();
            if (references == null)
                return false;
            foreach (IElement reference in references)
                if (IsAssignmentReference(reference))
                    return true;
            return false;
        }
    }
}
