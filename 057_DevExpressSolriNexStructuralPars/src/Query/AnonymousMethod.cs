namespace DevExpress.SolriNex.StructuralParser.Query {
	using System.Runtime;

	/// <summary>
	/// Represents an anonymous method declaration
	/// </summary>	
	internal class AnonymousMethod : Method {
		/// <summary>
		/// Only the name is set; the rest comes from the Method base class.
		/// </summary>
		public AnonymousMethod(string name) 
		{
			Name = name;
		}
	}
}
