/*
 * Declares one internal static dictionary from strings to integers, with no initializer here.
 */
using System.Collections.Generic;


namespace DevExpress.Refactor.Core.Options.Section 
{
	internal class OptionsConstants 
	{
		internal static Dictionary<string, int> TypesOrderMap;
	}
}
