using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    /// <summary>
    /// A type can move to a file of its own when it is a top-level type declared in one file of a
    /// project, that file holds other top-level types too, and the file is not already named
    /// after it.
    /// </summary>
    public class MoveTypeToFileHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null || type.IsNestedType || type.Files.Count > 1)
                return false;
            if (type.Project == null || type.FirstFile == null)
                return false;
            if (RenameTypeToMatchFileHelper.GetBaseFileNameOfType(type) == type.Name)
                return false;
            if (resolveResult != null)
                return !resolveResult.ContainsSingleType;
            return !new ScopeResolveResult(type.FirstFile).ContainsSingleType;
        }
    }
}
