namespace DevExpress.SolriNex.Core
{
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
