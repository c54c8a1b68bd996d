/*
 * Declares a service that registers, enables, disables and queries features, templates and
 * shortcuts by name, and answers whether a given shortcut pair, template or feature may execute;
 * IncreaseQuery takes a provider instance.
 */
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.Core
{
	public interface IFeatureService
	{
		FeatureState GetFeatureState(string featureName);
		bool VSBindingHasMachesFirstKey(ShortcutBase firstKey);
		bool CanExecuteShortcut(ShortcutBase firstKey, ShortcutBase secondKey, string actionName, string description, string optionPage);
		bool CanExecuteTemplate(string templateName, string expansionText, string comments, string optionPage);
		bool CanExecuteFeature(IFeature feature);
		void IncreaseQuery(ProviderBase provider);
		void AddTemplate(string name);
		void AddShortcut(string name);
		void AddFeature(string name);
		void Disable(string featureName);
		void Enable(string featureName);
	}
}
