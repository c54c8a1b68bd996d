using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class SourceModelServices
	{
		/// <summary>
		/// The C++/CLI reference type the caret is in (ref class or struct, interface class or
		/// struct, Managed C++'s __gc class), or null.
		/// </summary>
		public TypeDeclaration ActiveRefType
		{
			get
			{
				TypeDeclaration type = ActiveType as TypeDeclaration;
				return type is ManagedClass || type is ManagedStruct || type is InterfaceClass || type is InterfaceStruct ? type : null;
			}
		}
		/// <summary>
		/// The C++/CLI value type the caret is in (value class or struct), or null.
		/// </summary>
		public TypeDeclaration ActiveValueType
		{
			get
			{
				TypeDeclaration type = ActiveType as TypeDeclaration;
				return type is ValueClass || type is ValueStruct ? type : null;
			}
		}
	}
}
