#region Usings

using System;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #PrimitiveType
    /// <summary>
    /// Byte-backed. Undefined is the zero value, so an unset field reads as Undefined rather than
    /// as Boolean.
    /// </summary>
    public enum PrimitiveType : byte
    {
        Undefined,
        Boolean,
        Byte,
        SByte,
        Char,
        DBNull,
        Int16,
        Int32,
        Int64,
        UInt16,
        UInt32,
        UInt64,
        Single,
        Double,
        Decimal,
        DateTime,
        Object,
        String,
        Void,
        /// <summary>C++'s null pointer literal, the null literal under Introduce Constant's name.</summary>
        NullPtr = Void,
        RegularExpression,
        Pointer,
        /// <summary>A native integer (IntPtr) literal, under the name Use String.Format tests.</summary>
        IntPointer = Pointer,
        /// <summary>The names the string refactorings test: a whole-number literal, the null literal.</summary>
        Number = Int32,
        @null = Void,
        /// <summary>A whole-number literal with no type suffix.</summary>
        AnonymousInteger = Int32
    }
#endregion
}
#endregion
