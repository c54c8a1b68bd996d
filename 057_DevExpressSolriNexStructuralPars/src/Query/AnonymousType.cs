/*
 * Defines a type declaration for anonymous types whose name comes from the constructor and which
 * carries a SplitOnMembers flag that starts as true.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
	using System.Runtime;

	/// <summary>
	/// Represents an anonymous type declaration.	
	/// </summary>	
	public class AnonymousType : TypeDeclaration {
		
		public const string AnonymousTypeName = "<$AnonymousTypeElement$>";
		private bool _SplitOnMembers = true;
		
		public AnonymousType(string name) {
			Name = name;
		}
		
		public bool SplitOnMembers {
            get { return _SplitOnMembers; }
            set { _SplitOnMembers = value; }
        }			
	}
}
