using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Tables keyed by names, which compare as the language does: exactly, or ignoring case.
	/// </summary>
	public static class HashtableUtils
	{
		public static Hashtable CreateHashtable(bool caseSensitive)
		{
			if (caseSensitive)
				return new Hashtable();
			return new Hashtable(StringComparer.OrdinalIgnoreCase);
		}
	}
}
