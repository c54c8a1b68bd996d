using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
    /// <summary>
    /// Where the declaration of the new variable goes.
    /// </summary>
    internal sealed class DeclarationHelper
    {
        private DeclarationHelper() { }

        static bool IsCodeBlock(LanguageElement element)
        {
            return element is ParentingStatement || element is Method || element is Accessor || element is AnonymousMethodExpression;
        }

        /// <summary>
        /// The start of the statement that holds the first reference to be renamed, among the
        /// statements of the innermost block that holds every reference to be renamed (the if of an
        /// else, the try of a catch or finally); empty when no reference is renamed.
        /// </summary>
        public static SourcePoint GetNewDeclarationPos(ArrayList referenceDescriptions)
        {
            if (referenceDescriptions == null)
                return SourcePoint.Empty;
            LanguageElement first = null;
            LanguageElement block = null;
            foreach (object item in referenceDescriptions)
            {
                ReferenceDescription description = item as ReferenceDescription;
                if (description == null || !description.MakeReplacement || description.Reference == null)
                    continue;
                LanguageElement reference = description.Reference;
                if (first == null || reference.Range.Start < first.Range.Start)
                    first = reference;
                if (block == null)
                    block = reference.GetParentCodeBlock();
                while (block != null && !block.Range.Contains(reference.Range))
                    block = block.GetParentCodeBlock();
            }
            if (first == null || block == null)
                return SourcePoint.Empty;
            LanguageElement statement = first;
            while (statement != null && statement.Parent != block)
                statement = statement.Parent;
            if (statement == null || !IsCodeBlock(block))
                return SourcePoint.Empty;
            while (statement.CompletesPrevious && statement.PreviousCodeSibling != null)
                statement = statement.PreviousCodeSibling;
            return statement.Range.Start;
        }
    }
}
