using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace MivoVo
{
    public partial class CoreContextsPlugIn
    {
        /// <summary>
        /// True when a loop that a break leaves holds the element, within its method or accessor.
        /// </summary>
        private bool ParentIsBreakableLoop(LanguageElement element)
        {
            if (element == null)
                return false;
            LanguageElement member = element.GetParentMethodOrAccessor();
            for (LanguageElement parent = element.Parent; parent != null && parent != member; parent = parent.Parent)
                if (IsBreakableLoop(parent))
                    return true;
            return false;
        }

        /// <summary>
        /// The alias of the element's file (a using of a namespace under another name) that the
        /// element names, or null.
        /// </summary>
        private IElement GetAliasDeclaration(LanguageElement element)
        {
            SourceFile file = element == null ? null : element.FileNode;
            if (file == null)
                return null;
            foreach (LanguageElement node in new ElementEnumerable(file, typeof(NamespaceReference), true))
            {
                NamespaceReference reference = (NamespaceReference)node;
                if (reference.IsAlias && reference.AliasName == element.Name)
                    return reference;
            }
            return null;
        }

        /// <summary>
        /// Satisfied in an assignment, or in the initializer of a variable.
        /// </summary>
        private void ctxExpectingAssignment_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            if (GetActiveAssignment() != null)
            {
                ea.Satisfied = true;
                return;
            }
            SourcePoint caret = SolriNex.Caret.SourcePoint;
            for (LanguageElement element = SolriNex.Source.Active; element != null; element = element.Parent)
            {
                InitializedVariable variable = element as InitializedVariable;
                if (variable != null && variable.Expression != null && variable.Expression.Range.Contains(caret))
                {
                    ea.Satisfied = true;
                    return;
                }
            }
        }
    }
}
