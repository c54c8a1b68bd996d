namespace TelraTro.CppParser
{
	public abstract class ParserErrorsBase
	{
		protected abstract string GetSyntaxErrorText(int n);
	}
}
