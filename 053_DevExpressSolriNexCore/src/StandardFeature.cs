namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A feature of the product, given by its name, its description and the options page that
	/// controls it, as a plug-in asks the feature engine whether it may run
	/// (SolriNex.Feature.CanExecuteFeature).
	/// </summary>
	public class StandardFeature : IFeature
	{
		string _Name;
		string _Description;
		string _OptionsPage;
		FeatureProduct _FeatureProduct;
		IActionControls _Controls;

		public StandardFeature(string name, string description, string optionsPage)
			: this(name, description, optionsPage, FeatureProduct.SolriNex)
		{
		}

		public StandardFeature(string name, string description, string optionsPage, FeatureProduct product)
		{
			_Name = name;
			_Description = description;
			_OptionsPage = optionsPage;
			_FeatureProduct = product;
		}

		public string Name
		{
			get { return _Name; }
		}
		public string Description
		{
			get { return _Description; }
		}
		public string OptionsPage
		{
			get { return _OptionsPage; }
		}
		public FeatureProduct FeatureProduct
		{
			get { return _FeatureProduct; }
		}
		public IActionControls Controls
		{
			get { return _Controls; }
			set { _Controls = value; }
		}
	}
}
