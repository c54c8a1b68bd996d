/*
 * Holds one member's parsed documentation, fixed at construction: its name, its summary and
 * returns tags, and its parameter tags.
 */
namespace BriteLio
{
	public class XmlDocItem
	{
		public readonly string Name;
		public readonly Tag Summary;
		public readonly Tag Returns;
		public readonly TagCollection Parameters;

		public XmlDocItem(string name, Tag summary, Tag returns, TagCollection parameters)
		{
			Name = name;
			Summary = summary;
			Returns = returns;
			Parameters = parameters;
		}
	}
}
