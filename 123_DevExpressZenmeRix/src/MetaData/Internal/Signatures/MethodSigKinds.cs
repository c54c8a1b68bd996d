/*
 * The flag values are 1, 2 and 4, so they combine; for example, 3 means MethodDef and MethodRef.
 */
using System;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures
{
    [Flags]
    enum MethodSigKinds
    {
        MethodDef = 0x00000001,
        MethodRef = 0x00000002,
        StandAlone = 0x00000004,
    }
}
