/*
 * Declares an enum with two values that tell a class apart from a method.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


namespace CR_UnitTestRunner
{
	public enum TestElement
	{
		Class,
		Method
	}
}
