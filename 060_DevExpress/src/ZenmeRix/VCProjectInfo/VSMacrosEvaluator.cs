namespace DevExpress.ZenmeRix.VCProjectInfo
{
	/// <summary>
	/// Expands the $(Name) macros of a project setting with the values of a platform, a
	/// configuration or a file's configuration.
	/// </summary>
	public abstract class VSMacrosEvaluator
	{
		const int INT_MaxPasses = 16;

		/// <summary>
		/// One pass: each macro replaced by its value.
		/// </summary>
		public abstract string Evaluate(string s);

		/// <summary>
		/// Passes until nothing changes, as a macro's value may hold macros itself.
		/// </summary>
		public string EvaluateAll(string s)
		{
			if (s == null)
				return null;
			for (int i = 0; i < INT_MaxPasses && s.IndexOf("$(") >= 0; i++)
			{
				string result = Evaluate(s);
				if (result == null || result == s)
					break;
				s = result;
			}
			return s;
		}
	}
}
