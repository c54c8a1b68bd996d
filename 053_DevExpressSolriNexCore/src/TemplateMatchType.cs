namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// How a template's name is matched: as it is written, or as a pattern with wildcards (? for
	/// one character, * for any number).
	/// </summary>
	public enum TemplateMatchType
	{
		Exact,
		Wildcard,
		Heuristic
	}

	/// <summary>
	/// The key that expands a template: the primary trigger, the secondary one, or either.
	/// </summary>
	public enum ExpansionTriggerOption
	{
		Primary,
		Secondary,
		Either,
		Both
	}
}
