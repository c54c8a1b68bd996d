using System;
using System.Text;
using DevExpress.SolriNex.Extensions;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the string providers that plug-ins register (SolriNex.Strings): the
	/// string a provider gives for its parameters, and the string provider calls written into
	/// text, as «?Name(parameters)», formatted and expanded.
	/// </summary>
	public sealed class StringProviderServices : Service
	{
		const string STR_Category = "StringProvider";

		internal StringProviderServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Strings"; }
		}

		/// <summary>
		/// What starts a string provider call in text: the text command's opening mark and "?".
		/// </summary>
		public string StringProviderBegin
		{
			get { return SolriNex.Constants.TextCommandBegin + "?"; }
		}

		StringProvider Find(string providerName)
		{
			foreach (PlugInExtension extension in SolriNex.PlugInExtensions[STR_Category])
			{
				StringProvider provider = extension as StringProvider;
				if (provider != null && String.Compare(provider.ProviderName, providerName, StringComparison.OrdinalIgnoreCase) == 0)
					return provider;
			}
			return null;
		}

		/// <summary>
		/// The string providers the plug-ins registered.
		/// </summary>
		public StringProviderBase[] Providers
		{
			get
			{
				System.Collections.Generic.List<StringProviderBase> providers = new System.Collections.Generic.List<StringProviderBase>();
				foreach (PlugInExtension extension in SolriNex.PlugInExtensions[STR_Category])
					if (extension is StringProviderBase)
						providers.Add((StringProviderBase)extension);
				return providers.ToArray();
			}
		}

		/// <summary>
		/// The string that the provider of that name gives for the parameters (comma separated);
		/// empty when no such provider is registered.
		/// </summary>
		public string Get(string providerName, string parameters)
		{
			StringProvider provider = Find(providerName);
			if (provider == null)
				return String.Empty;
			return provider.GetValue(parameters);
		}

		/// <summary>
		/// The call of the provider with the parameters, as it is written into text.
		/// </summary>
		public string Format(string providerName, string parameters)
		{
			return StringProviderBegin + providerName + "(" + parameters + ")" + SolriNex.Constants.TextCommandEnd;
		}

		/// <summary>
		/// The text with each call of a registered string provider replaced by its string; calls
		/// of providers that are not registered stay as they are.
		/// </summary>
		public string Format(StringProviderBase provider)
		{
			return Format(provider.ProviderName, string.Empty);
		}

		public string Expand(string text)
		{
			if (String.IsNullOrEmpty(text))
				return text;
			string begin = StringProviderBegin;
			string end = ")" + SolriNex.Constants.TextCommandEnd;
			StringBuilder result = new StringBuilder();
			int index = 0;
			while (index < text.Length)
			{
				int start = text.IndexOf(begin, index, StringComparison.Ordinal);
				int open = start < 0 ? -1 : text.IndexOf('(', start + begin.Length);
				int close = open < 0 ? -1 : text.IndexOf(end, open, StringComparison.Ordinal);
				if (close < 0)
					break;
				string providerName = text.Substring(start + begin.Length, open - start - begin.Length);
				result.Append(text, index, start - index);
				if (Find(providerName) != null)
					result.Append(Get(providerName, text.Substring(open + 1, close - open - 1)));
				else
					result.Append(text, start, close + end.Length - start);
				index = close + end.Length;
			}
			result.Append(text.Substring(Math.Min(index, text.Length)));
			return result.ToString();
		}
	}
}
