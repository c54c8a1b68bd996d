/*
 * A serializable byte enum; None, 0, is what an unset field holds.
 */
#region #SourcePointBinding
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    public enum SourcePointBinding : byte
    {
        None,
        EditPoint,
        Anchor
    }
}
#endregion
