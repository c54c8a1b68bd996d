using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What a method is beside its type: Method.HasCharacteristics tests for any of the given flags.
	/// The refactorings store sets of these as raw numbers (for example 2048, the event handler; 3184,
	/// the methods that Create Overload refuses), so each flag keeps its bit.
	/// </summary>
	[Flags]
	public enum MethodCharacteristics
	{
		None = 0,
		/// <summary>Virtual, not abstract, sealed nor an override.</summary>
		VirtualStandard = 0x1,
		/// <summary>Its last parameter takes a variable number of arguments.</summary>
		VariableArguments = 0x2,
		VirtualAbstract = 0x4,
		/// <summary>A sealed override.</summary>
		VirtualSealed = 0x8,
		/// <summary>Hides the member it inherits (new).</summary>
		VirtualNewSlot = 0x10,
		VirtualOverride = 0x20,
		Extern = 0x40,
		Partial = 0x80,
		Extension = 0x100,
		HasParameters = 0x200,
		ExplicitImplementation = 0x400,
		EventHandler = 0x800,
		/// <summary>A property's accessor.</summary>
		Property = 0x1000,
		/// <summary>An event's accessor.</summary>
		Event = 0x2000,
		/// <summary>An implicit conversion operator.</summary>
		Implicit = 0x4000,
		/// <summary>Any operator, conversions included.</summary>
		Operator = 0x8000,
		/// <summary>An explicit conversion operator.</summary>
		Explicit = 0x10000,

		Abstract = VirtualAbstract,
		Override = VirtualOverride,
		PropertyMethod = Property,
		IsAnyOperator = Operator | Implicit | Explicit,
		AbstractVirtualOverrideExtern = VirtualStandard | VirtualAbstract | VirtualSealed | VirtualOverride | Extern
	}
}
