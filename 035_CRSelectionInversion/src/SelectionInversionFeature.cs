/*
 * Presents one rule to SolriNex as an IFeatureWithScope, carrying its name, description and
 * options page. Scope is fixed to "Selection Inversion" and the product to Team, and the feature
 * has no action controls.
 */
using System;
using DevExpress.SolriNex.Core;

namespace CR_SelectionInversion
{
	/// <summary>
	/// Describes one rule to the SolriNex feature system, so that running it can be checked with
	/// CanExecuteFeature.
	/// </summary>
	public class SelectionInversionFeature : IFeatureWithScope
	{
		string _Name;
		string _OptionPage;
		string _Description;

		public SelectionInversionFeature(string name, string description, string optionPage)
		{			
			// For a rule named "X" the feature name becomes "Selection Inversion: X".
			_Name = String.Format(@"Selection Inversion: {0}", name);
			_OptionPage = optionPage;
			_Description = description;
		}
		
		#region IFeatureWithScope Members

		public string Scope
		{
			get
			{
				return "Selection Inversion";
			}
		}

		#endregion

		#region IFeature Members

		public IActionControls Controls
		{
			get
			{
				// Always null; the setter discards what it is given.
				return null;
			}
			set
			{
			}
		}

		public string Description
		{
			get
			{
				return _Description;
			}
		}

		public FeatureProduct FeatureProduct
		{
			get
			{
				return FeatureProduct.Team;
			}
		}

		public string Name
		{
			get
			{
				return _Name;
			}
		}

		public string OptionsPage
		{
			get
			{
				return _OptionPage;
			}
		}

		#endregion
	}
}
