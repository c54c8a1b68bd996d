#region #MethodTypeEnum
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Values are explicit and byte-backed, so stored numbers keep their meaning when members move.
	/// </summary>
	public enum MethodTypeEnum : byte
	{
		/// <summary>The private method without a result that Convert to Parallel makes of a loop body.</summary>
		FunctionPrivate = Void,
		/// <summary>The methods Property to Method makes of a property's accessors.</summary>
		Getter = Function,
		Setter = Void,
		/// <summary>A plain method without a result, what Move Method makes of a destructor.</summary>
		Method = Void,
		/// <summary>A method with a result (the one that has an implicit result variable in Visual Basic).</summary>
		RegularMethod = Function,
		ConstructorStatic = Constructor,
		Constructor = 0,
		Destructor = 1,
		Function = 2,
		Void = 3,
		Procedure = Void,
		/// <summary>A procedure under Visual Basic's word.</summary>
		Sub = Void,
		Subroutine = Void,
		Property = 4,
		Event = 5,
		Finalizer = 6,
		/// <summary>
		/// The invoke signature of a delegate.
		/// </summary>
		Delegate = 7,
		/// <summary>
		/// A method being built whose kind is not known yet (a function once it has a return type).
		/// </summary>
		Unknown = 8,
		FinalDestructor = Finalizer,
		/// <summary>A method that gives back a value, neither constructor nor destructor.</summary>
		Regular = Function,
		/// <summary>A static (shared) constructor is a constructor; its IsStatic tells it apart.</summary>
		StaticConstructor = Constructor,
		/// <summary>An instance constructor, as Add Missing Constructors makes one.</summary>
		Standard = Constructor,
		/// <summary>Visual Basic's name of a static constructor.</summary>
		SharedConstructor = Constructor,
		/// <summary>A property procedure that gives the value (Visual Basic's Property Get).</summary>
		Property_Get = Property,
		/// <summary>The names Extract Interface takes a method into an interface under: one with a result and one without.</summary>
		Default = Function,
		Overridden = Void
	}
}
#endregion
