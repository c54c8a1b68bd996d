#region #MethodTypeEnum
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Values are explicit and byte-backed, so stored numbers keep their meaning when members move.
	/// </summary>
	public enum MethodTypeEnum : byte
	{
		Constructor = 0,
		Destructor = 1,
		Function = 2,
		Void = 3,
		Procedure = Void,
		/// <summary>A procedure under Visual Basic's word.</summary>
		Sub = Void,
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
		Standard = Constructor
	}
}
#endregion
