/*
 * Defines four named positions; Single, listed first, is zero and the enum's default.
 */
using System;

namespace Refactor_PromoteToParameter
{
	public enum ParamLocation
	{
		Single,
		Start,
		Middle,
		End
	}
}
