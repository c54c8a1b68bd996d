/*
 * Defines a three-valued bit state whose members are 0, 1 and 2.
 */
namespace Refactor_Engine
{
	public enum BitState
	{
		False		= 0x0,
		True		= 0x1,
		Pattern		= 0x2,
	}
}
