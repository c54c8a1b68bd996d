namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Reports whether getting the word succeeded.
	/// </summary>
	public enum GetWordResult
	{
		Success,
		Failure
	}
}
