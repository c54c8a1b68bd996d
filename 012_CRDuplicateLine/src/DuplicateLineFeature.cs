/*
 * Describes one duplicate-line feature with a localized name prefix, a localized scope shared by
 * every instance, and no action controls.
 */
using DevExpress.SolriNex.Core;

namespace CR_DuplicateLine
{
	public class DuplicateLineFeature: IFeatureWithScope
	{
		private string _Name;
		private string _OptionPage;
		private string _Description;

		public DuplicateLineFeature(string name, string optionPage, string description)
		{
			// The prefix goes before the given name, so "Selection" becomes "Duplicate Line:
			// Selection" when the default text is returned.
			_Name = DevExpress.ZenmeRix.Localization.Loc.GetString(417, "Duplicate Line: ") + name;
			_OptionPage = optionPage;
			_Description = description;
		}

		#region IFeatureWithScope Members

		public string Scope
		{
			get { return DevExpress.ZenmeRix.Localization.Loc.GetString(416, "Duplicate Line"); }
		}

		#endregion

		#region IFeature Members

		public IActionControls Controls
		{
			// The getter always returns null and the setter drops whatever is assigned.
			get { return null; }
			set { }
		}

		public string Description
		{
			get { return _Description; }
		}

		public FeatureProduct FeatureProduct
		{
			get { return FeatureProduct.SolriNex; }
		}

		public string Name
		{
			get { return _Name; }
		}

		public string OptionsPage
		{
			get { return _OptionPage; }
		}
		#endregion

	}

}
