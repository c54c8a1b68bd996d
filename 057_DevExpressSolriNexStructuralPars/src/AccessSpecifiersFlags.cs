/*
 * Defines a bit-flag set of declaration modifiers, where each member takes one distinct bit of a
 * uint so that any combination fits in one value.
 */
namespace DevExpress.SolriNex.StructuralParser {
	[System.Flags]
	public enum AccessSpecifiersFlags : uint {
		None = 0,
		Abstract = 1<<0,
		Override = 1<<1,
		ReadOnly = 1<<2,
		Static = 1<<3,
		Extern = 1<<4,
		Virtual = 1<<5,
		New = 1<<6,
		Volatile = 1<<7,
		Sealed = 1<<8,
		Unsafe = 1<<9,
		WithEvents = 1<<10,
		WriteOnly = 1<<11,
		Default = 1<<12,
		Overloads = 1<<13,
		Auto = 1<<14,
		Register = 1<<15,
		Vutable = 1<<16,
		Inline = 1<<17,
		Explicit = 1<<18,
		Friend = 1<<19,
		TypeDef = 1<<20,
		Mutable = 1<<21,
		Const = 1<<22,
		ConstVolatile = 1<<23, // C++ allows the combination of const and volatile
		Partial = 1<<24,
		/// <summary>
		/// Bits 0 through 25 are in use; bits 26 to 31 are still free for further modifiers.
		/// </summary>
		PureVirtual = 1<<25
	}
}
