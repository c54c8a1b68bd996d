namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of the generators that write one kind of element (expressions, members,
	/// statements, XML doc comments) for a language; each writes through the language's CodeGen
	/// that it is made with. A language extension hands them out through its
	/// GetLanguageElementCodeGenerator, GetExpressionCodeGenerator and GetXmlCodeGenerator events.
	/// </summary>
	public abstract class LanguageElementCodeGenBase
	{
		readonly CodeGen _CodeGen;

		protected LanguageElementCodeGenBase(CodeGen codeGen)
		{
			_CodeGen = codeGen;
		}
		public CodeGen CodeGen
		{
			get { return _CodeGen; }
		}
	}
	public abstract class ExpressionCodeGenBase : LanguageElementCodeGenBase
	{
		protected ExpressionCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
	public abstract class XmlCodeGenBase : LanguageElementCodeGenBase
	{
		protected XmlCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
	}
}
