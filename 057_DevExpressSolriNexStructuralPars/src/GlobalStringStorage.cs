using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Keeps one instance of each string, so that the names read again and again (tokens,
	/// metadata names) share it. Intern uses one storage for the whole process.
	/// </summary>
	public class GlobalStringStorage
	{
		static readonly GlobalStringStorage _Global = new GlobalStringStorage();
		readonly Dictionary<string, string> _Strings = new Dictionary<string, string>(StringComparer.Ordinal);

		public static string Intern(string value)
		{
			return _Global.InternString(value);
		}
		public string InternString(string value)
		{
			if (value == null)
				return null;
			lock (_Strings)
			{
				string held;
				if (_Strings.TryGetValue(value, out held))
					return held;
				_Strings.Add(value, value);
				return value;
			}
		}
	}
}
