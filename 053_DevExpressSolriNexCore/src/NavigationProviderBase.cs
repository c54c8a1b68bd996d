/*
 * Content provider base whose additional availability check fails when provider list options
 * disable navigation for its ProviderName.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	[ToolboxItem(false)]
	public class NavigationProviderBase : ContentProvider, IComparable
	{
		public NavigationProviderBase()
		{
		}
		protected override bool GetAdditionalAvailability()
		{
			if (!ProvidersListOptions.IsNavigationEnabled(ProviderName))
				return false;
			return true;
		}
	}
}
