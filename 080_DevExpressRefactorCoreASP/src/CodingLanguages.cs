namespace DevExpress.Refactor.Core.ASP
{
	/// <summary>
	/// The language of the code a markup page's code is moved into (stored under StorageKey.CodingLanguages).
	/// </summary>
	public enum CodingLanguages
	{
		CSharp
	}
}
