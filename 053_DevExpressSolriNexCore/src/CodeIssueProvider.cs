using System;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.SolriNex.Diagnostics.Core;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Finds one kind of code issue: its CheckCodeIssues handler looks through the scope it is given
	/// and adds what it finds.
	/// </summary>
	[ToolboxItem(true), DefaultEvent("CheckCodeIssues")]
	public class CodeIssueProvider : ProviderBase
	{
		public CodeIssueProvider()
		{
		}

		public CodeIssueProvider(IContainer container)
		{
			container.Add(this);
		}

		protected internal override string ExtensionCategory
		{
			get { return "CodeIssue"; }
		}

		[Category("SolriNex"), Description("Occurs when code is checked for issues. Add the issues found in ea.Scope through ea.")]
		public event CheckCodeIssuesEventHandler CheckCodeIssues;

		[Category("SolriNex"), Description("Handle this optional event to restrict this provider to one or more languages. If you do not handle it, the provider checks code in every language.")]
		public event LanguageSupportedEventHandler LanguageSupported;

		public override bool IsLanguageSupported(string languageID)
		{
			bool handled = true;
			if (LanguageSupported != null)
			{
				LanguageSupportedEventArgs ea = GetLanguageSupportedArgs(languageID);
				LanguageSupported(ea);
				handled = ea.Handled;
			}
			return handled;
		}

		/// <summary>
		/// Raises CheckCodeIssues and returns the issues the handler added. A handler that throws
		/// is logged and its issues up to then are kept.
		/// </summary>
		public IList<CodeIssue> GetCodeIssues(CheckCodeIssuesEventArgs ea)
		{
			CheckCodeIssuesEventHandler handler = CheckCodeIssues;
			if (handler == null || !Enabled)
				return new CodeIssue[0];
			ea.SetProvider(this);
			int first = ea.Issues.Count;
			try
			{
				handler(this, ea);
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("Exception raised while checking code issues of \"{0}\"", ProviderName), ex);
			}
			List<CodeIssue> result = new List<CodeIssue>();
			for (int i = first; i < ea.Issues.Count; i++)
				result.Add(ea.Issues[i]);
			return result;
		}
	}
}
