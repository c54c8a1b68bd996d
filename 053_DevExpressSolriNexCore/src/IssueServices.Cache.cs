using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The code issues: the registered code issue providers check a file (or a scope of it) and
	/// the issues found are kept for the file until it is checked again or its cache is
	/// invalidated.
	/// </summary>
	public sealed partial class IssueServices
	{
		readonly Dictionary<SourceFile, List<CodeIssue>> _Issues = new Dictionary<SourceFile, List<CodeIssue>>();

		public CodeIssueProvider[] Providers
		{
			get
			{
				List<CodeIssueProvider> result = new List<CodeIssueProvider>();
				foreach (PlugInExtension extension in SolriNex.PlugInExtensions["CodeIssue"])
					if (extension is CodeIssueProvider)
						result.Add((CodeIssueProvider)extension);
				return result.ToArray();
			}
		}

		/// <summary>
		/// The provider of the name; null when none is registered.
		/// </summary>
		public CodeIssueProvider Get(string providerName)
		{
			foreach (CodeIssueProvider provider in Providers)
				if (provider.ProviderName == providerName)
					return provider;
			return null;
		}

		public bool IsLanguageSupported(string languageID)
		{
			foreach (CodeIssueProvider provider in Providers)
				if (provider.Enabled && provider.IsLanguageSupported(languageID))
					return true;
			return false;
		}

		public bool CanCheckCodeIssues(TextDocument document)
		{
			return document != null && IsLanguageSupported(document.Language);
		}

		/// <summary>
		/// Asks every enabled provider of the file's language for the issues in the scope, and
		/// keeps them for the file: in place of all its issues when the scope is the file, else in
		/// place of those within the scope.
		/// </summary>
		public IEnumerable<CodeIssue> CheckCodeIssues(ScopeResolveResult resolveResult, SourceFile fileNode, IElement scope)
		{
			List<CodeIssue> result = new List<CodeIssue>();
			if (fileNode == null)
				return result;
			CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(resolveResult, fileNode, scope);
			string languageID = SolriNex.Language.GetLanguageID(fileNode);
			foreach (CodeIssueProvider provider in Providers)
				if (provider.IsLanguageSupported(languageID))
					result.AddRange(provider.GetCodeIssues(ea));
			List<CodeIssue> kept = new List<CodeIssue>();
			LanguageElement scopeElement = scope as LanguageElement;
			if (scopeElement != null && scope != fileNode)
				foreach (CodeIssue issue in GetCachedCodeIssues(fileNode))
					if (!scopeElement.Range.Contains(issue.Range))
						kept.Add(issue);
			kept.AddRange(result);
			_Issues[fileNode] = kept;
			return result;
		}

		public IEnumerable<CodeIssue> GetCachedCodeIssues(SourceFile fileNode)
		{
			List<CodeIssue> result;
			if (fileNode == null || !_Issues.TryGetValue(fileNode, out result))
				return new CodeIssue[0];
			return result;
		}

		public bool HasCachedCodeIssues(SourceFile fileNode)
		{
			return fileNode != null && _Issues.ContainsKey(fileNode);
		}

		public void InvalidateCache(TextDocument document)
		{
			SourceFile fileNode = document == null ? null : document.FileNodeWithoutParse as SourceFile;
			if (fileNode != null)
				_Issues.Remove(fileNode);
		}

		public IEnumerable<CodeIssue> GetIssuesInDocument(TextDocument document)
		{
			return GetCachedCodeIssues(document == null ? null : document.FileNodeWithoutParse as SourceFile);
		}

		/// <summary>
		/// The issues of the view's document on the lines the view shows.
		/// </summary>
		public IEnumerable<CodeIssue> GetIssuesInView(TextView view)
		{
			List<CodeIssue> result = new List<CodeIssue>();
			if (view == null)
				return result;
			foreach (CodeIssue issue in GetIssuesInDocument(view.TextDocument))
				if (issue.Range.End.Line >= view.TopLine && issue.Range.Start.Line <= view.BottomLine)
					result.Add(issue);
			return result;
		}

		/// <summary>
		/// The issues of the active document whose range holds the point.
		/// </summary>
		public IEnumerable<CodeIssue> GetIssuesAtPoint(SourcePoint point)
		{
			List<CodeIssue> result = new List<CodeIssue>();
			foreach (CodeIssue issue in GetIssuesInDocument(SolriNex.Documents.ActiveTextDocument))
				if (issue.Range.Contains(point))
					result.Add(issue);
			return result;
		}
	}
}
