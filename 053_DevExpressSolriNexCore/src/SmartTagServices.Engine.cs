using System.Collections.Generic;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The smart tags: the registered smart tag providers, the context they are checked in (the
	/// active view at the caret), and the smart tag and its menu, which the registered smart tag
	/// engine shows. Without an engine nothing shows.
	/// </summary>
	public sealed partial class SmartTagServices
	{
		SmartTagContext _Context;
		SmartTagContext _CodeFixContext;

		/// <summary>
		/// The registered smart tag engine; setting it registers the engine (null unregisters it).
		/// </summary>
		public static ISmartTagEngine Engine
		{
			get { return SolriNex.Interfaces.SmartTagEngine; }
			set { SolriNex.Interfaces.RegisterSmartTagEngine(value); }
		}

		public SmartTagProviderBase[] Providers
		{
			get
			{
				List<SmartTagProviderBase> result = new List<SmartTagProviderBase>();
				foreach (PlugInExtension extension in SolriNex.PlugInExtensions["SmartTags"])
					if (extension is SmartTagProviderBase)
						result.Add((SmartTagProviderBase)extension);
				return result.ToArray();
			}
		}

		/// <summary>
		/// The enabled providers that are available in the context now.
		/// </summary>
		public SmartTagProviderBase[] AvailableProviders
		{
			get
			{
				List<SmartTagProviderBase> result = new List<SmartTagProviderBase>();
				foreach (SmartTagProviderBase provider in Providers)
					if (provider.Enabled && provider.IsAvailable())
						result.Add(provider);
				return result.ToArray();
			}
		}

		/// <summary>
		/// The provider of the name; null when none is registered.
		/// </summary>
		public SmartTagProviderBase Get(string providerName)
		{
			foreach (SmartTagProviderBase provider in Providers)
				if (provider.ProviderName == providerName)
					return provider;
			return null;
		}

		/// <summary>
		/// The context a code fix is offered in: the view, at the start and range, as of
		/// the last UpdateCodeFixContext.
		/// </summary>
		public SmartTagContext CodeFixContext
		{
			get { return _CodeFixContext; }
		}

		public void UpdateCodeFixContext(TextView view, SourcePoint caret, SourceRange range)
		{
			_CodeFixContext = new SmartTagContext(view, caret, range);
		}

		/// <summary>
		/// The context of the active view at its caret, as of the last UpdateContext.
		/// </summary>
		public SmartTagContext Context
		{
			get
			{
				if (_Context == null)
					_Context = new SmartTagContext(SourcePoint.Empty);
				return _Context;
			}
		}

		public void UpdateContext()
		{
			Context.Update();
		}

		public bool IsSmartTagVisible
		{
			get { return Engine != null && Engine.IsSmartTagVisible; }
		}

		public void ShowSmartTag(SmartTagProviderBase provider)
		{
			if (Engine != null)
				Engine.ShowSmartTag(new SmartTagProviderBase[] { provider });
		}

		public void HideSmartTag()
		{
			if (Engine != null)
				Engine.HideSmartTag();
		}

		public void ShowPopupMenu(Point location, SmartTagProviderBase provider)
		{
			if (Engine != null)
				Engine.ShowPopupMenu(location, new SmartTagProviderBase[] { provider });
		}

		public void ShowPopupMenu(Point location, SmartTagProviderBase[] providers)
		{
			if (Engine != null)
				Engine.ShowPopupMenu(location, providers);
		}

		public void ShowPopupMenu(Point location, SmartTagProviderBase provider, bool showNotification)
		{
			if (Engine != null)
				Engine.ShowPopupMenu(location, new SmartTagProviderBase[] { provider }, showNotification);
		}

		public void HidePopupMenu()
		{
			if (Engine != null)
				Engine.HidePopupMenu();
		}

		public Point GetPopupMenuPoint()
		{
			return Engine != null ? Engine.GetPopupMenuPoint() : Point.Empty;
		}
	}
}
