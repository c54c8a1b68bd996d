using System;
using System.Collections.Generic;

using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public delegate void CheckCodeIssuesEventHandler(object sender, CheckCodeIssuesEventArgs ea);

	/// <summary>
	/// The kinds of code issue, from errors down to hints. The custom kinds are left for plug-ins to
	/// name.
	/// </summary>
	public enum CodeIssueType
	{
		None,
		Empty,
		CriticalError,
		Error,
		AspSyntaxError,
		FutureError,
		PotentialError,
		Warning,
		CodeSmell,
		DeadCode,
		Hint,
		Refactoring,
		Info,
		Information,
		Notice,
		Issue,
		Mismatch,
		RelevantSource,
		Custom,
		CustomError1,
		CustomError2,
		CustomError3,
		CustomHint1,
		CustomHint2,
		CustomHint3
	}

	/// <summary>
	/// Marks a class whose instances check code for a kind of issue.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class CodeIssueProviderAttribute : System.Attribute
	{
	}

	/// <summary>
	/// One issue a provider found: its kind, where it is, the part of it to highlight (empty for
	/// all of it), and the message. The range follows the document's edits while it is bound to
	/// the code.
	/// </summary>
	public class CodeIssue : BaseCodeIssue
	{
		private readonly CodeIssueProvider _Provider;
		private readonly CodeIssueType _Type;
		private SourceRange _Range;
		private SourceRange _HighlightRange;
		private readonly string _Message;
		private readonly object _Data;
		private readonly double _Score;

		public CodeIssue(CodeIssueProvider provider, CodeIssueType type, SourceRange range, SourceRange highlightRange, string message, object data, double score)
		{
			_Provider = provider;
			_Type = type;
			_Range = range;
			_HighlightRange = highlightRange;
			_Message = message;
			_Data = data;
			_Score = score;
		}

		public CodeIssue(CodeIssueProvider provider, CodeIssueType type, SourceRange range, string message)
			: this(provider, type, range, SourceRange.Empty, message, null, 0)
		{
		}

		/// <summary>
		/// Takes the range from the document again, where the issue's text has moved since the
		/// check.
		/// </summary>
		public void UpdateRangeFromMarker()
		{
			if (_Range.IsBoundToCode)
				_Range = _Range.LogicalRange;
			if (_HighlightRange.IsBoundToCode)
				_HighlightRange = _HighlightRange.LogicalRange;
		}

		public override string ToString()
		{
			return string.Format("{0}: {1} {2}", _Type, _Message, _Range);
		}

		public CodeIssueProvider Provider
		{
			get { return _Provider; }
		}
		public CodeIssueType Type
		{
			get { return _Type; }
		}
		public override SourceRange Range
		{
			get { return _Range; }
		}
		public SourceRange HighlightRange
		{
			get { return _HighlightRange; }
		}
		public string Message
		{
			get { return _Message; }
		}
		public object Data
		{
			get { return _Data; }
		}
		/// <summary>
		/// How bad a code smell is, from 0 up.
		/// </summary>
		public double Score
		{
			get { return _Score; }
		}
	}

	/// <summary>
	/// Raised for a code issue provider to check a scope (a file or a part of it). The provider adds
	/// what it finds; the scope's references are resolved once and shared by the providers.
	/// </summary>
	public class CheckCodeIssuesEventArgs : EventArgs
	{
		private readonly IElement _Scope;
		private readonly SourceFile _FileNode;
		private ScopeResolveResult _ResolveResult;
		private CodeIssueProvider _Provider;
		private readonly List<CodeIssue> _Issues = new List<CodeIssue>();

		public CheckCodeIssuesEventArgs(ScopeResolveResult resolveResult, SourceFile fileNode, IElement scope)
		{
			_ResolveResult = resolveResult;
			_FileNode = fileNode;
			_Scope = scope;
		}

		/// <summary>
		/// The references of the scope, resolved on first use when no result was given.
		/// </summary>
		public ScopeResolveResult ResolveScope()
		{
			if (_ResolveResult == null)
				_ResolveResult = SolriNex.Source.ResolveScope(_Scope);
			return _ResolveResult;
		}

		internal void SetProvider(CodeIssueProvider provider)
		{
			_Provider = provider;
		}

		public void AddIssue(CodeIssueType type, SourceRange range, string message)
		{
			AddIssue(type, range, SourceRange.Empty, message, null, 0);
		}
		public void AddIssue(CodeIssueType type, TextRange range, string message)
		{
			AddIssue(type, range.ToSourceRange(), message);
		}
		public void AddIssue(CodeIssueType type, SourceRange range, SourceRange highlightRange, string message, object data, double score)
		{
			if (range.IsEmpty)
				return;
			_Issues.Add(new CodeIssue(_Provider, type, range, highlightRange, message, data, score));
		}

		public void AddError(SourceRange range, string message)
		{
			AddIssue(CodeIssueType.Error, range, message);
		}
		public void AddError(TextRange range, string message)
		{
			AddError(range.ToSourceRange(), message);
		}
		public void AddWarning(SourceRange range, string message)
		{
			AddIssue(CodeIssueType.Warning, range, message);
		}
		public void AddWarning(TextRange range, string message)
		{
			AddWarning(range.ToSourceRange(), message);
		}
		public void AddHint(SourceRange range, string message)
		{
			AddIssue(CodeIssueType.Hint, range, message);
		}
		public void AddHint(TextRange range, string message)
		{
			AddHint(range.ToSourceRange(), message);
		}
		/// <summary>
		/// A hint over range that highlights only highlightRange, with data a fix can use.
		/// </summary>
		public void AddHint(SourceRange range, SourceRange highlightRange, string message, object data)
		{
			AddIssue(CodeIssueType.Hint, range, highlightRange, message, data, 0);
		}
		public void AddDeadCode(SourceRange range, string message)
		{
			AddIssue(CodeIssueType.DeadCode, range, message);
		}
		public void AddDeadCode(TextRange range, string message)
		{
			AddDeadCode(range.ToSourceRange(), message);
		}
		public void AddSmell(SourceRange range, string message, double score)
		{
			AddIssue(CodeIssueType.CodeSmell, range, SourceRange.Empty, message, null, score);
		}

		public IElement Scope
		{
			get { return _Scope; }
		}
		public SourceFile FileNode
		{
			get { return _FileNode; }
		}
		public CodeIssueProvider Provider
		{
			get { return _Provider; }
		}
		public IList<CodeIssue> Issues
		{
			get { return _Issues; }
		}
	}
}
