using System.Runtime.CompilerServices;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Common;

namespace Refactor_ExtractInterface
{
    /// <summary>
    /// Static facade over SolriNex.Refactoring so the extract-interface code calls these two steps
    /// by name; it holds no state of its own.
    /// </summary>
    public sealed class MemberHelper
    {
        /// <summary>
        /// Returns whatever the refactoring service reports for the member and its clone; no checks
        /// are made here.
        /// </summary>
        public static bool ProcessInnerTypes(Member member, Member clone)
        {
            return SolriNex.Refactoring.ProcessInnerTypes(member, clone);
        }
        /// <summary>
        /// Argument order passes straight through to the service.
        /// </summary>
        public static void ResolveShortTypesToFullTypesIfNeeded(LanguageElement targetType, LanguageElement source, LanguageElement sourceClone)
        {
            SolriNex.Refactoring.ResolveShortTypesToFullTypesIfNeeded(targetType, source, sourceClone);
        }
    }
}
