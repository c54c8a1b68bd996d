/*
 * Declares a read-only alias record: name, value, description and extra strings.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IAlias
	{
		string Name { get; }
		string Value { get; }
		string Description { get; }
		string[] Extras { get; }
	}
}
