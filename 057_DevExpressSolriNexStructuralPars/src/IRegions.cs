/*
 * Exposes a region directive collection together with a single root region node.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public interface IRegions
	{
		RegionDirectiveCollection Regions { get; }
		RegionDirective RegionRootNode { get; }
	}
}
