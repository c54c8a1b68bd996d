/*
 * Supplies the Basic ''' marker as the prefix for generated XML documentation comment lines.
 */
using EnvDTE;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	public class VBXmlCodeGen : XmlCodeGenBase
	{
		private const string STR_Prefix = "'''";
		public VBXmlCodeGen(CodeGen codeGen) : base(codeGen) { }
		protected override void GenerateXmlPrefix()
		{
			Code.Write(STR_Prefix);
		}
	}
}
