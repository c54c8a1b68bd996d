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
		IActionControls _Controls;

		public StandardFeature(string name, string description, string optionsPage)
		{
			_Name = name;
			_Description = description;
			_OptionsPage = optionsPage;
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
			get { return FeatureProduct.SolriNex; }
		}
		public IActionControls Controls
		{
			get { return _Controls; }
			set { _Controls = value; }
		}
	}
}
