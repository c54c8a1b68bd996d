using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro.VariableParametrs
{
	public class CppDeclarator
	{
	}
	public class PostfixDeclarator
	{
	}
}
