using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Extractions
{
	/// <summary>
	/// A use, in the extracted code, of a local, a field or a method: the element, the declaration
	/// it names and, for a member, the type that declares it.
	/// </summary>
	public class LocalReference : CodeRange
	{
		LanguageElement _Element;
		LocalDeclaration _Declaration;
		TypeDeclaration _DeclarationParentType;
		bool _IsModified;

		public LocalReference(SmartTextBuffer buffer, SourceRange range, string name)
			: base(buffer, range)
		{
			_Name = name;
		}

		public LanguageElement Element
		{
			get { return _Element; }
			set { _Element = value; }
		}
		public LocalDeclaration Declaration
		{
			get { return _Declaration; }
			set { _Declaration = value; }
		}
		public TypeDeclaration DeclarationParentType
		{
			get { return _DeclarationParentType; }
			set { _DeclarationParentType = value; }
		}
		/// <summary>
		/// Whether the code writes to what the reference names.
		/// </summary>
		public bool IsModified
		{
			get { return _IsModified; }
			set { _IsModified = value; }
		}
	}
}
