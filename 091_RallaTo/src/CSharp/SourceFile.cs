/*
 * C# source file element. Its members default to private visibility and its image index is fixed
 * at 76. The parameterless constructor passes an empty file name.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed SourceFile element for C-like languages.
	/// </summary>
	public class SourceFile : DevExpress.SolriNex.StructuralParser.SourceFile
	{		
		public SourceFile() : this(string.Empty)
		{
		}
		public SourceFile(string fileName) : base(fileName)
		{	
		}
		public override MemberVisibility GetDefaultVisibility()
		{
			return MemberVisibility.Private;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SourceFile result = new SourceFile();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override int GetImageIndex()
		{
			return 76;
		}
	}
}
