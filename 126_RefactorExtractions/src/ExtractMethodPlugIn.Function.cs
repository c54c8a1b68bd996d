using System;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Extractions {
    partial class ExtractMethodPlugIn {
        /// <summary>
        /// Returns false when this or base is used inside the range, since a free function has
        /// neither.
        /// </summary>
        private bool CheckThisBaseReferences(AccessSpecifiedElement scope, SourceRange range) {
            if (scope == null)
                return true;
            Type[] types = new Type[] { typeof(ThisReferenceExpression), typeof(BaseReferenceExpression) };
            foreach (LanguageElement element in new ElementEnumerable(scope, types, true))
                if (range.Contains(element.Range))
                    return false;
            return true;
        }
    }
}
