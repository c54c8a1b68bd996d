using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// How an argument is passed to its parameter.
	/// </summary>
	[Serializable]
	public enum ArgumentDirection
	{
		None,
		In,
		Out,
		Ref,
		ParamArray,
		InOut
	}
}
