using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;

namespace TelraTro.NewPreprocessor
{
	public class MacroHelper
	{
		readonly CompileUnit _CompileUnit;
		public bool SetMacroRanges;
		public SourceFile SourceFile;

		public MacroHelper(CompileUnit unit)
		{
			_CompileUnit = unit;
		}
		public void Reset()
		{
		}
	}
}
