/*
 * Byte flags for a local declaration; Implicit and ReturnValue are separate bits that combine to
 * 3.
 */
#region Usings

using System;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #LocalDeclarationFlags
	[Flags]
    internal enum LocalDeclarationFlags : byte
    {
        None = 0,
        Implicit = 1,
        ReturnValue = 2
    }
#endregion
}
#endregion
