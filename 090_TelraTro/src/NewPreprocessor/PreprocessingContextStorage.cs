using System;
using System.Collections;

namespace TelraTro.NewPreprocessor
{
	/// <summary>
	/// How often each file has included each header in this session, so a chain of includes that
	/// keeps coming back to the same pair is taken for a cycle.
	/// </summary>
	public static class PreprocessingContextStorage
	{
		static readonly Hashtable _Uses = new Hashtable();

		static string Key(string file, string header)
		{
			return (file == null ? String.Empty : file.ToLowerInvariant()) + "|" + (header == null ? String.Empty : header.ToLowerInvariant());
		}
		/// <summary>
		/// How often file has included header.
		/// </summary>
		public static int CheckForCycling(string file, string header)
		{
			lock (_Uses)
			{
				object count = _Uses[Key(file, header)];
				return count == null ? 0 : (int)count;
			}
		}
		public static void UseHeaderFile(string file, string header)
		{
			lock (_Uses)
			{
				string key = Key(file, header);
				object count = _Uses[key];
				_Uses[key] = count == null ? 1 : (int)count + 1;
			}
		}
	}
}
