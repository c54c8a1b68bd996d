/*
 * Offers to rename a top-level type so that it matches its file. IsAvailable requires a non-nested
 * type declared in exactly one file of a project, and a single-type resolve result when one is
 * supplied. The file's base name must also differ from the type name and contain no dot or space;
 * GetBaseFileNameOfType, which is public and static, derives that base name.
 */
using System;
using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace FensaRia
{
    // ------------------------------
    public class RenameTypeToMatchFileHelper : ContentAvailabilityHelperBase
    {
        // ------------------------------
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return false;
            if (type.IsNestedType)
                return false;
            // A type spread across several files, as partial types can be, has no single file name
            // to match.
            if (type.Files.Count > 1)
                return false;
            if (type.Project == null)
                return false;
            if (type.FirstFile == null)
                return false;
            // When a resolve result is present, it must contain a single type; the name
            // checks below still apply.
            if (resolveResult != null && !resolveResult.ContainsSingleType)
                return false;
            string typeFileName = GetBaseFileNameOfType(type);
            string typeName = type.Name;
            // The comparison is exact, so a file Customer.cs holding a type named customer still
            // counts as different and is offered.
            if (typeFileName == typeName)
                return false;
            // Rejects base names such as Form1.Designer from Form1.Designer.cs, which cannot serve
            // as a type name; the space test below does the same for names with spaces.
            if (typeFileName.IndexOf(".") >= 0)
                return false;
            if (typeFileName.IndexOf(" ") >= 0)
                return false;
            return true;
        }
        public static string GetBaseFileNameOfType(ITypeElement type)
        {
            if (type == null)
                return string.Empty;
            if (type.FirstFile == null)
                return string.Empty;
            string fileName = type.FirstFile.Name;
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;
            // Only the last extension is stripped, so Customer.cs gives Customer.
            return Path.GetFileNameWithoutExtension(fileName);
        }
    }
}
