namespace DevExpress.SolriNex.Core.Dev
{
	/// <summary>
	/// A light stand-in for an object that is costly to make (a parsed file): the manager keeps the
	/// proxies by name and makes the real object when it is first asked for.
	/// </summary>
	public interface IDemandObjectProxy
	{
		string Name { get; }
	}
}
