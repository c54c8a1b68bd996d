using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the features the user invokes (SolriNex.Feature).
	/// </summary>
	public sealed class FeatureService : Service
	{
		internal FeatureService() : base()
		{
		}

		/// <summary>
		/// Counts one more use query of the provider (a content provider that applies) with the
		/// registered feature engine, whose statistics show it.
		/// </summary>
		public void IncreaseQuery(ProviderBase provider)
		{
			if (Engine != null)
				Engine.IncreaseQuery(provider);
		}

		static IFeatureService Engine
		{
			get { return SolriNex.Interfaces.FeatureEngine; }
		}

		/// <summary>
		/// Whether the feature may run, as the registered feature engine decides; without an engine
		/// every feature may.
		/// </summary>
		public bool CanExecuteFeature(IFeature feature)
		{
			return Engine == null || Engine.CanExecuteFeature(feature);
		}

		public bool CanExecuteShortcut(ShortcutBase firstKey, ShortcutBase secondKey, string actionName, string description, string optionPage)
		{
			return Engine == null || Engine.CanExecuteShortcut(firstKey, secondKey, actionName, description, optionPage);
		}

		/// <summary>
		/// Whether the template may expand, as the registered feature engine decides; without an
		/// engine every template may.
		/// </summary>
		public bool CanExecuteTemplate(string templateName, string expansionText, string comments, string optionPage)
		{
			return Engine == null || Engine.CanExecuteTemplate(templateName, expansionText, comments, optionPage);
		}

		public void AddTemplate(string name)
		{
			if (Engine != null)
				Engine.AddTemplate(name);
		}

		public void Enable(string featureName)
		{
			if (Engine != null)
				Engine.Enable(featureName);
		}

		/// <summary>
		/// Whether a key binding of the host starts with the same first key.
		/// </summary>
		public bool VSBindingHasMachesFirstKey(ShortcutBase firstKey)
		{
			return Engine != null && Engine.VSBindingHasMachesFirstKey(firstKey);
		}

		protected internal override string Name
		{
			get { return "Feature"; }
		}
	}
}
