/*
 * Declares a feature's name, description, options page, product and settable action controls.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IFeature
	{
		string Name { get; }
		string Description { get; }
		string OptionsPage { get; }
		FeatureProduct FeatureProduct { get; }
		IActionControls Controls { get; set; }
	}
}
