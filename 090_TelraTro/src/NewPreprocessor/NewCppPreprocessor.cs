using System;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.CppCompileUnit;

namespace TelraTro.NewPreprocessor
{
	public class NewCppPreprocessor : CppPreprocessorBase
	{
		public NewCppPreprocessor(CompileUnit unit, string fileName) : base(unit, fileName)
		{
		}
		protected override Token ApplyStartRule(Token token) { return token; }
		protected override bool[,] CreateSetArray() { return null; }
		protected override void Get() { }
		protected override void PreprocessDefineDirective() { }
	}
}
