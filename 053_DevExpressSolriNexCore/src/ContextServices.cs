using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the context providers (SolriNex.Context).
	/// </summary>
	public sealed class ContextServices : Service
	{
		int _CheckCount;
		System.Collections.Generic.Dictionary<string, ContextResult> _Checked;
		IContextResolver _Resolver;

		internal ContextServices() : base()
		{
		}

		/// <summary>
		/// Opens a batch of checks: until the matching EndCheck each context is asked of its
		/// provider once and its answer is kept for the batch.
		/// </summary>
		public void BeginCheck()
		{
			if (_CheckCount++ == 0)
				_Checked = new System.Collections.Generic.Dictionary<string, ContextResult>(StringComparer.OrdinalIgnoreCase);
		}

		public void EndCheck()
		{
			if (_CheckCount > 0 && --_CheckCount == 0)
				_Checked = null;
		}

		protected internal override string Name
		{
			get { return "Context"; }
		}

		/// <summary>
		/// Asks the context provider that the path names ("Editor\Code\InMethod", parameters in
		/// parentheses after it). Unavailable when no enabled provider of that name supports the
		/// active language; a name that no plug-in provides is the registered resolver's to answer.
		/// </summary>
		public ContextResult Satisfied(string context)
		{
			if (string.IsNullOrEmpty(context))
				return ContextResult.Unavailable;
			ContextResult result;
			if (_Checked != null && _Checked.TryGetValue(context, out result))
				return result;
			result = Ask(context);
			if (_Checked != null)
				_Checked[context] = result;
			return result;
		}

		ContextResult Ask(string context)
		{
			string providerName = context;
			string parameters = string.Empty;
			int paramsStart = context.IndexOf('(');
			if (paramsStart >= 0)
			{
				providerName = context.Substring(0, paramsStart);
				int paramsEnd = context.LastIndexOf(')');
				parameters = context.Substring(paramsStart + 1, (paramsEnd > paramsStart ? paramsEnd : context.Length) - paramsStart - 1);
			}
			foreach (PlugInExtension extension in SolriNex.PlugInExtensions["Context"])
			{
				ContextProviderBase provider = extension as ContextProviderBase;
				if (provider == null || !provider.Enabled || string.Compare(provider.ProviderName, providerName, StringComparison.OrdinalIgnoreCase) != 0)
					continue;
				string language = SolriNex.Documents.ActiveLanguage;
				if (!string.IsNullOrEmpty(language) && !provider.IsLanguageSupported(language))
					continue;
				return provider.IsContextSatisfied(parameters) ? ContextResult.Yes : ContextResult.No;
			}
			if (_Resolver == null || GetContextProvider(providerName) != null)
				return ContextResult.Unavailable;
			return _Resolver.Resolve(providerName, parameters);
		}

		/// <summary>
		/// The resolver asked for the contexts that no provider answers.
		/// </summary>
		public void RegisterContextResolver(IContextResolver resolver)
		{
			_Resolver = resolver;
		}

		/// <summary>
		/// The context providers the plug-ins registered.
		/// </summary>
		public ContextProviderBase[] Providers
		{
			get
			{
				System.Collections.Generic.List<ContextProviderBase> providers = new System.Collections.Generic.List<ContextProviderBase>();
				foreach (PlugInExtension extension in SolriNex.PlugInExtensions["Context"])
					if (extension is ContextProviderBase)
						providers.Add((ContextProviderBase)extension);
				return providers.ToArray();
			}
		}
		/// <summary>
		/// The context provider of that name (case ignored); null when none is registered.
		/// </summary>
		public ContextProviderBase GetContextProvider(string providerName)
		{
			foreach (ContextProviderBase provider in Providers)
				if (string.Compare(provider.ProviderName, providerName, StringComparison.OrdinalIgnoreCase) == 0)
					return provider;
			return null;
		}
		/// <summary>
		/// Hands the picker each enabled context provider that supports the language (every one
		/// when no language is given).
		/// </summary>
		public void PopulateContextPicker(IContextPicker picker, string languageID)
		{
			if (picker == null)
				return;
			foreach (PlugInExtension extension in SolriNex.PlugInExtensions["Context"])
			{
				ContextProviderBase provider = extension as ContextProviderBase;
				if (provider == null || !provider.Enabled)
					continue;
				if (!string.IsNullOrEmpty(languageID) && !provider.IsLanguageSupported(languageID))
					continue;
				picker.Add(provider);
			}
		}

		/// <summary>
		/// True when every context is satisfied (expected true) or none is (expected false); an
		/// empty list gives true. A match fills the contexts' group references ($1) first.
		/// </summary>
		public bool Satisfied(string[] contexts, Match match, bool expected)
		{
			if (contexts == null)
				return true;
			foreach (string context in contexts)
			{
				string checkedContext = match != null ? match.Result(context) : context;
				if ((Satisfied(checkedContext) == ContextResult.Yes) != expected)
					return false;
			}
			return true;
		}

		public bool Satisfied(StringCollection contexts, Match match, bool expected)
		{
			if (contexts == null)
				return true;
			string[] items = new string[contexts.Count];
			contexts.CopyTo(items, 0);
			return Satisfied(items, match, expected);
		}

		/// <summary>
		/// True when the context is satisfied (expected true) or is not (expected false).
		/// </summary>
		public bool Satisfied(string context, bool expected)
		{
			return (Satisfied(context) == ContextResult.Yes) == expected;
		}

		public bool Satisfied(string[] contexts, bool expected)
		{
			return Satisfied(contexts, null, expected);
		}

		public bool Satisfied(StringCollection contexts, bool expected)
		{
			return Satisfied(contexts, null, expected);
		}
	}
}
