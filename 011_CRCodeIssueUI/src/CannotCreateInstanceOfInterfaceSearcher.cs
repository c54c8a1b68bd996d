/*
 * Flags object creations whose resolved type is an interface. The exception is an interface from a
 * referenced assembly that carries a CoClass attribute; IsCOMType detects it by the attribute's
 * short or full name.
 */
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class CannotCreateInstanceOfInterfaceSearcher : BaseInstanceCreationCodeIssueSearcher
    {
        bool IsCOMType(ITypeElement type)
        {
            if (type == null)
                return false;
            // Only referenced-assembly types are checked for CoClass, so an interface declared in
            // source with that attribute is still flagged.
            if (!type.InReferencedAssembly)
                return false;
            IAttributeElementCollection attributes = type.Attributes;
            if (attributes == null)
                return false;
            foreach (IAttributeElement attribute in attributes)
            {
                string name = attribute.Name;
                if (name == "CoClass" || name == "CoClassAttribute")
                    return true;
            }
            return false;
        }

        protected override bool IsInvalidInstance(ITypeElement type)
        {
            return (type is IInterfaceElement) && (!IsCOMType(type));
        }

        protected override string IssueMessage
        {
            get { return "Cannot create an instance of interface"; }
        }
    }
}
