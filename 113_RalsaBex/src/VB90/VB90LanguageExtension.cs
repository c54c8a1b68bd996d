/*
 * Extends the VB80 language extension with a VB90 parser, code generator and token set. The Visual
 * Studio version chosen at construction, VS2008 by default, is stored and copied onto each parser
 * that CreateParser builds.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
namespace RalsaBex.VB90
{
  public class VB90LanguageExtension: VB80LanguageExtension
	{
		public VB90LanguageExtension():base()
		{
			_VsVersion = VisualStudioVersion.VS2008;
		}
		public VB90LanguageExtension(VisualStudioVersion vsVersion):base()
		{
		  _VsVersion = vsVersion;
		}
		protected override ParserBase CreateParser()
		{
			return CreateParserCore(_VsVersion);
		}
		private ParserBase CreateParserCore(VisualStudioVersion vsVersion)
		{
		  VB90Parser vbParser = new VB90Parser();
		  vbParser.VsVersion = vsVersion;
		  return vbParser;
		}
		public override CodeGen GetCodeGenerator()
		{
			return new VB90CodeGen();
		}
		public override string GetTokenCategory(Token token)
		{
      // Categories use VS2008 even when the constructor was given another version.
      return VBTokensHelper.GetTokenCategory(token, VisualStudioVersion.VS2008);
		}
    public override string GetContinueStatement() 
    {
      return "Continue";
    }
		#region Properties
		public override LanguageTokensBase Tokens 
		{ 
			get { return VB90Tokens.Instance; }
		}
		#endregion
		/// <summary>
		/// Set only by the constructors and read each time a parser is created.
		/// </summary>
		private VisualStudioVersion _VsVersion;
  }
}
