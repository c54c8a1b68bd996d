/*
 * Contract service of the core. It lists the plug-in extensions registered under "Contract" that
 * are content providers, narrows them to contract providers, and does the same for the providers
 * the base class reports as available.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the method contracts (SolriNex.Contract): the contract providers
	/// that the plug-ins register, and those available where the caret is.
	/// </summary>
	public sealed class ContractServices : ContentServices
	{
		public const string ExtensionName = "Contract";

		internal ContractServices() : base()
		{
		}

		/// <summary>
		/// Enumerated lazily, so each pass sees the extensions registered at that moment;
		/// extensions of another kind are skipped.
		/// </summary>
		public override IEnumerable<ContentProvider> Providers
		{
			get
			{
				foreach (PlugInExtension extension in SolriNex.PlugInExtensions[ExtensionName])
				{
					ContentProvider provider = extension as ContentProvider;
					if (provider != null)
						yield return provider;
				}
			}
		}
		public IEnumerable<ContractProvider> ContractProviders
		{
			get
			{
				foreach (ContentProvider provider in Providers)
				{
					ContractProvider contract = provider as ContractProvider;
					if (contract != null)
						yield return contract;
				}
			}
		}
		public IEnumerable<ContractProvider> AvailableContractProviders
		{
			get
			{
				// Takes the base class's available providers and yields only the contract ones.
				foreach (ContentProvider provider in GetAvailableContentProviders(false))
				{
					ContractProvider contract = provider as ContractProvider;
					if (contract != null)
						yield return contract;
				}
			}
		}

		protected internal override string Name
		{
			get { return ExtensionName; }
		}
	}
}
