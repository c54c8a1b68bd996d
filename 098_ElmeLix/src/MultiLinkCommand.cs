using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;

namespace ElmeLix
{
	/// <summary>
	/// «MultiLink(name)»: inserts the name and links it with the other places of the same name that
	/// the open group of multi-document links holds (SolriNex.LinkedIdentifiers.AddMultiLink), in
	/// this document or in others, so that renaming one renames them all. The text expansion
	/// engine makes it by its name.
	/// </summary>
	public class MultiLinkCommand : TextCommand
	{
		public MultiLinkCommand()
		{
			CommandName = Str.TextCommand.MultiLink;
		}

		public override void OnExecute(ExecuteTextCommandEventArgs e)
		{
			string name = String.Join(",", e.Parameters);
			SourcePoint start = e.InsertionPoint.ToSourcePoint();
			e.InsertionPoint.Insert(name);
			SolriNex.LinkedIdentifiers.AddMultiLink(e.TextDocument, new SourceRange(start, e.InsertionPoint.ToSourcePoint()), name);
		}
	}
}
