using System;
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
		/// Asks every enabled provider of the file's language for the issues in the scope, but not
		/// a provider that the code issue engine has suppressed for the file (or a scope holding it),
		/// and keeps them for the file: in place of all its issues when the scope is the file, else
		/// in place of those within the scope.
		/// </summary>
		public IEnumerable<CodeIssue> CheckCodeIssues(ScopeResolveResult resolveResult, SourceFile fileNode, IElement scope)
		{
			List<CodeIssue> result = new List<CodeIssue>();
			if (fileNode == null)
				return result;
			_CalculationStopped = false;
			CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(resolveResult, fileNode, scope);
			string languageID = SolriNex.Language.GetLanguageID(fileNode);
			ICodeSmellEngine engine = Engine;
			ISuppressionScope suppressionScope = engine == null ? null : engine.GetSuppressionScope(fileNode);
			foreach (CodeIssueProvider provider in Providers)
			{
				if (_CalculationStopped)
					return result;
				if (provider.IsLanguageSupported(languageID) && (engine == null || !engine.IsSuppressed(provider, suppressionScope)))
					result.AddRange(provider.GetCodeIssues(ea));
			}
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

		/// <summary>
		/// Stops the check under way (from another thread) before its next provider; what it found
		/// so far is returned and not kept.
		/// </summary>
		public void StopCalculation()
		{
			_CalculationStopped = true;
		}
		volatile bool _CalculationStopped;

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

		/// <summary>
		/// Draws the marks of the document's code issues again in each of its views, so that the
		/// marks of issues no longer kept go.
		/// </summary>
		public void InvalidateCodeIssueMarkers(TextDocument document)
		{
			TextView[] views = document == null ? null : document.GetTextViews();
			if (views == null)
				return;
			foreach (TextView view in views)
				view.Repaint();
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
		/// The code smells (issues of the CodeSmell kind) on the lines the view shows.
		/// </summary>
		public IEnumerable<CodeSmell> GetCodeSmellsInView(TextView view)
		{
			List<CodeSmell> result = new List<CodeSmell>();
			foreach (CodeIssue issue in GetIssuesInView(view))
				if (issue.Type == CodeIssueType.CodeSmell)
					result.Add(new CodeSmell(issue));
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

		static ICodeSmellEngine Engine
		{
			get { return SolriNex.Interfaces.CodeSmellEngine; }
		}

		public bool CodeFixHintIsActive
		{
			get { return Engine != null && Engine.CodeFixHintIsActive; }
		}

		public bool ZoomWindowHintIsActive
		{
			get { return Engine != null && Engine.ZoomWindowHintIsActive; }
		}

		public void RefreshActiveDocumentIssues()
		{
			if (Engine != null)
				Engine.RefreshActiveDocumentIssues();
		}

		public void RemoveCodeIssue(CodeIssue issue)
		{
			foreach (List<CodeIssue> issues in _Issues.Values)
				issues.Remove(issue);
		}

		/// <summary>
		/// The worst kind of issue kept for the file (the kinds run from the worst down); None when
		/// it has none.
		/// </summary>
		public CodeIssueType GetWorst(SourceFile fileNode)
		{
			CodeIssueType result = CodeIssueType.None;
			foreach (CodeIssue issue in GetCachedCodeIssues(fileNode))
				if (issue.Type > CodeIssueType.Empty && (result == CodeIssueType.None || issue.Type < result))
					result = issue.Type;
			return result;
		}

		/// <summary>
		/// Draws the mark of an issue kind in the rectangle: a disc in the kind's color (red for
		/// errors, orange for warnings, blue for smells, gray for hints and the rest).
		/// </summary>
		public void DrawIcon(System.Drawing.Graphics graphics, System.Drawing.Rectangle rect, CodeIssueType type)
		{
			System.Drawing.Color color;
			if (type <= CodeIssueType.PotentialError)
				color = System.Drawing.Color.Red;
			else if (type == CodeIssueType.Warning)
				color = System.Drawing.Color.DarkOrange;
			else if (type == CodeIssueType.CodeSmell)
				color = System.Drawing.Color.SteelBlue;
			else
				color = System.Drawing.Color.DarkGray;
			rect.Inflate(-1, -1);
			System.Drawing.Drawing2D.SmoothingMode smoothing = graphics.SmoothingMode;
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(color))
				graphics.FillEllipse(brush, rect);
			graphics.SmoothingMode = smoothing;
		}

		/// <summary>
		/// The worst kind of issue kept for the document, counting only the kinds from the worst
		/// down to leastSevere; None when it has none of them.
		/// </summary>
		public CodeIssueType GetWorst(TextDocument document, CodeIssueType leastSevere)
		{
			CodeIssueType result = CodeIssueType.None;
			foreach (CodeIssue issue in GetIssuesInDocument(document))
				if (issue.Type > CodeIssueType.Empty && issue.Type <= leastSevere && (result == CodeIssueType.None || issue.Type < result))
					result = issue.Type;
			return result;
		}

		/// <summary>
		/// Whether an issue of the provider (by its name or display name) is at the caret.
		/// </summary>
		public bool CaretInside(string providerName)
		{
			foreach (CodeIssue issue in GetIssuesAtPoint(SolriNex.Caret.SourcePoint))
				if (issue.Provider != null && (issue.Provider.ProviderName == providerName || issue.Provider.DisplayName == providerName))
					return true;
			return false;
		}

		/// <summary>
		/// The issues of the active document in the order of their start.
		/// </summary>
		List<CodeIssue> GetSortedIssues()
		{
			List<CodeIssue> result = new List<CodeIssue>(GetIssuesInDocument(SolriNex.Documents.ActiveTextDocument));
			result.Sort(delegate(CodeIssue a, CodeIssue b) { return a.Range.Start.CompareTo(b.Range.Start); });
			return result;
		}

		static bool Matches(CodeIssue issue, Predicate<CodeIssue> predicate)
		{
			return predicate == null || predicate(issue);
		}

		public CodeIssue GetFirstIssueAtCaret()
		{
			return GetFirstIssueAtCaret(null);
		}

		public CodeIssue GetFirstIssueAtCaret(Predicate<CodeIssue> predicate)
		{
			foreach (CodeIssue issue in GetSortedIssues())
				if (issue.Range.Contains(SolriNex.Caret.SourcePoint) && Matches(issue, predicate))
					return issue;
			return null;
		}

		public CodeIssue GetLastIssueAtCaret(Predicate<CodeIssue> predicate)
		{
			CodeIssue result = null;
			foreach (CodeIssue issue in GetSortedIssues())
				if (issue.Range.Contains(SolriNex.Caret.SourcePoint) && Matches(issue, predicate))
					result = issue;
			return result;
		}

		/// <summary>
		/// The first issue of the active document that starts after the point.
		/// </summary>
		public CodeIssue GetIssueAfter(SourcePoint point)
		{
			foreach (CodeIssue issue in GetSortedIssues())
				if (issue.Range.Start > point)
					return issue;
			return null;
		}

		/// <summary>
		/// The last issue of the active document that starts before the point.
		/// </summary>
		public CodeIssue GetIssueBefore(SourcePoint point)
		{
			CodeIssue result = null;
			foreach (CodeIssue issue in GetSortedIssues())
				if (issue.Range.Start < point)
					result = issue;
			return result;
		}

		/// <summary>
		/// The issue that matches after start in the order of their start; null when none does.
		/// </summary>
		public CodeIssue GetNextIssue(CodeIssue start, Predicate<CodeIssue> predicate)
		{
			List<CodeIssue> issues = GetSortedIssues();
			for (int i = issues.IndexOf(start) + 1; i < issues.Count; i++)
				if (Matches(issues[i], predicate))
					return issues[i];
			return null;
		}

		public CodeIssue GetPreviousIssue(CodeIssue start, Predicate<CodeIssue> predicate)
		{
			List<CodeIssue> issues = GetSortedIssues();
			int index = issues.IndexOf(start);
			for (int i = (index < 0 ? issues.Count : index) - 1; i >= 0; i--)
				if (Matches(issues[i], predicate))
					return issues[i];
			return null;
		}
	}
}
