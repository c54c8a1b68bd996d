/*
 * Describes one Smart Paste suggestion as a feature that the IDE can check before running. The
 * name is normalised to begin with "Smart", and the options page falls back to the Intelligent
 * Paste setup page.
 */
using System;
using DevExpress.SolriNex.Core;

namespace DX_SmartPasteEngine
{
	public class SmartPasteFeature: IFeatureWithScope
	{
		private string _Description;
		private string _OptionPage;
		private string _Name = string.Empty;

		public SmartPasteFeature(string name, string description, string optionPage)
		{
			// The name must not be null. For example, "Smart X" is kept, "Paste X" becomes "Smart
			// Paste X", and "X" becomes "Smart Paste X".
			if (name.StartsWith("Smart"))
				_Name = name;
			else if (name.StartsWith("Paste"))
				_Name = string.Format("Smart {0}", name);
			else
				_Name = string.Format("Smart Paste {0}", name);

			_Description = description;
			if (String.IsNullOrEmpty(optionPage))
				_OptionPage = SolriNex.Options.GetFullName(typeof(OptSmartPasteSetup));
			else
				_OptionPage = optionPage;
		}

		#region IFeatureWithScope Members

		public string Scope
		{
			get { return "Smart Paste"; }
		}

		#endregion

		#region IFeature Members

		/// <summary>
		/// Reports no controls and ignores any assigned value.
		/// </summary>
		public IActionControls Controls
		{
			get { return null; }
			set {}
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
