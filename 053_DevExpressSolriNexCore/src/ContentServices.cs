using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the content providers (SolriNex.Content): the refactorings and code
	/// providers that the plug-ins register, which of them are available where, and which fix a
	/// code issue. While an update runs (BeginUpdate ... EndUpdate) each provider checks its
	/// availability once and keeps the answer until the update ends.
	/// </summary>
	public class ContentServices : Service
	{
		readonly List<ContentProvider> _CheckedProviders = new List<ContentProvider>();
		int _UpdateCount;

		internal ContentServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Content"; }
		}

		/// <summary>
		/// Every registered content provider: refactorings, code providers and plain content
		/// providers.
		/// </summary>
		public virtual IEnumerable<ContentProvider> Providers
		{
			get
			{
				foreach (string category in new string[] { "Refactoring", CodeModServices.ExtensionName, "Content" })
					foreach (PlugInExtension extension in SolriNex.PlugInExtensions[category])
					{
						ContentProvider provider = extension as ContentProvider;
						if (provider != null)
							yield return provider;
					}
			}
		}

		public virtual bool CanShowSmartTag
		{
			get
			{
				foreach (ContentProvider provider in GetAvailableContentProviders(true))
					return true;
				return false;
			}
		}

		public ContentProvider[] AvailableProviders
		{
			get { return new List<ContentProvider>(GetAvailableContentProviders(false)).ToArray(); }
		}

		protected IEnumerable<ContentProvider> GetAvailableContentProviders(bool stopAtFirst)
		{
			return GetAvailableContentProviders(Providers, stopAtFirst, null);
		}

		/// <summary>
		/// The providers that are available at the caret, in their order; stopAtFirst ends the
		/// search at the first one, and an aborted background check (ea) ends it too.
		/// </summary>
		protected IEnumerable<ContentProvider> GetAvailableContentProviders(IEnumerable<ContentProvider> providers, bool stopAtFirst, AsyncAvailabilityEventArgs ea)
		{
			foreach (ContentProvider provider in providers)
			{
				if (ea != null && ea.IsAborted)
					yield break;
				if (provider.GetAvailability() == RefactoringAvailability.NotAvailable)
					continue;
				yield return provider;
				if (stopAtFirst)
					yield break;
			}
		}

		public ContentProvider Get(string providerName)
		{
			foreach (ContentProvider provider in Providers)
				if (provider.ProviderName == providerName)
					return provider;
			return null;
		}

		public bool IsAvailable(string providerName, LanguageElement element)
		{
			return IsAvailable(providerName, element, false);
		}

		/// <summary>
		/// Whether the content service (ParserServices.ContentService) finds the content of that
		/// name available at the element: a provider asks it from its own availability check,
		/// after its own rules, so the provider itself is not asked again. Without a content
		/// service nothing is available.
		/// </summary>
		public bool IsAvailable(string providerName, LanguageElement element, bool checkIssues)
		{
			return ParserServices.HasContentService && ParserServices.ContentService.IsAvailable(providerName, element, checkIssues);
		}

		public bool IsAvailable(ContentProvider provider, LanguageElement element)
		{
			return provider != null && IsAvailable(provider.ProviderName, element, false);
		}
		/// <summary>
		/// The same for an element of the symbol model, through its element in the source tree.
		/// </summary>
		public bool IsAvailable(ContentProvider provider, IElement element)
		{
			return element != null && IsAvailable(provider, element.ToLanguageElement());
		}
		public bool IsAvailable(string providerName, IElement element, bool checkIssues)
		{
			return element != null && IsAvailable(providerName, element.ToLanguageElement(), checkIssues);
		}

		/// <summary>
		/// The providers that fix the code issue of that message.
		/// </summary>
		public IEnumerable<ContentProvider> GetFixesForIssue(string issueMessage)
		{
			foreach (ContentProvider provider in Providers)
				if (provider.CanSolveIssue(issueMessage))
					yield return provider;
		}

		public void BeginUpdate()
		{
			_UpdateCount++;
		}

		/// <summary>
		/// Ends an update; when the last one ends the providers forget the availability they
		/// kept.
		/// </summary>
		public void EndUpdate()
		{
			if (_UpdateCount == 0)
				return;
			_UpdateCount--;
			if (_UpdateCount > 0)
				return;
			foreach (ContentProvider provider in _CheckedProviders)
				provider.ClearCheckedAvailability();
			_CheckedProviders.Clear();
		}

		public bool IsUpdating
		{
			get { return _UpdateCount > 0; }
		}

		internal void AddCheckedProvider(ContentProvider provider)
		{
			_CheckedProviders.Add(provider);
		}
	}
}
