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
		InOut,
		/// <summary>
		/// The names the language parts use for InOut (C# ref) and ParamArray (C# params).
		/// </summary>
		In_Out = InOut,
		Params = ParamArray
	}
}
