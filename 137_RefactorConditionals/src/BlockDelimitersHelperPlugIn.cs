using System;
using System.ComponentModel;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using ParentToSingleStatement = DevExpress.SolriNex.StructuralParser.ConditionalParentToSingleStatement;

namespace Refactor_Conditionals
{
	public partial class BlockDelimitersHelperPlugIn : StandardPlugIn
	{
		// ZenmeRix-generated code...
		#region InitializePlugIn

		public BlockDelimitersHelperPlugIn()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			// Overwrites the designer-set provider texts with the shared UI strings, so it must
			// run after InitializeComponent or the designer values would win.
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			rpRemoveRedundantBlockDelimiters.Description = DevExpress.Refactor.Core.UI.RemoveRedundantBlockDelimiters.Description;
			rpRemoveRedundantBlockDelimiters.DisplayName = DevExpress.Refactor.Core.UI.RemoveRedundantBlockDelimiters.Name;
			rpRemoveRedundantBlockDelimiters.ActionHintText = DevExpress.Refactor.Core.UI.RemoveRedundantBlockDelimiters.ActionHintText;

			rpAddBlockDelimiters.Description = DevExpress.Refactor.Core.UI.AddBlockDelimiters.Description;
			rpAddBlockDelimiters.DisplayName = DevExpress.Refactor.Core.UI.AddBlockDelimiters.Name;
			// The action hint for adding delimiters is set from the Name string, not from an
			// ActionHintText string as for the remove provider.
			rpAddBlockDelimiters.ActionHintText = DevExpress.Refactor.Core.UI.AddBlockDelimiters.Name;
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required by the Visual Studio .NET Component Designer
		/// It's contents may be modified in the code editor.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private DevExpress.Refactor.Core.RefactoringProvider rpRemoveRedundantBlockDelimiters;
		private DevExpress.Refactor.Core.RefactoringProvider rpAddBlockDelimiters;
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpRemoveRedundantBlockDelimiters = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpAddBlockDelimiters = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveRedundantBlockDelimiters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpAddBlockDelimiters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRemoveRedundantBlockDelimiters
			// 
			this.rpRemoveRedundantBlockDelimiters.ActionHintText = "$Remove Block Delimiters";
			this.rpRemoveRedundantBlockDelimiters.AutoActivate = true;
			this.rpRemoveRedundantBlockDelimiters.AutoUndo = true;
			this.rpRemoveRedundantBlockDelimiters.Description = "$Removes these extra block delimiters.";
			this.rpRemoveRedundantBlockDelimiters.ProviderName = "Remove Redundant Block Delimiters";
			this.rpRemoveRedundantBlockDelimiters.Register = true;
			this.rpRemoveRedundantBlockDelimiters.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveRedundantBlockDelimiters_CheckAvailability);
			this.rpRemoveRedundantBlockDelimiters.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveRedundantBlockDelimiters_Apply);
			this.rpRemoveRedundantBlockDelimiters.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpRemoveRedundantBlockDelimiters_LanguageSupported);
			// 
			// rpAddBlockDelimiters
			// 
			this.rpAddBlockDelimiters.ActionHintText = "$Add Block Delimiters";
			this.rpAddBlockDelimiters.AutoActivate = true;
			this.rpAddBlockDelimiters.AutoUndo = true;
			this.rpAddBlockDelimiters.Description = "$Embeds this statement inside block delimiters (e.g., \"{\" & \"}\" in C#).";
			this.rpAddBlockDelimiters.ProviderName = "Add Block Delimiters";
			this.rpAddBlockDelimiters.Register = true;
			this.rpAddBlockDelimiters.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddBlockDelimiters_CheckAvailability);
			this.rpAddBlockDelimiters.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddBlockDelimiters_Apply);
			this.rpAddBlockDelimiters.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpAddBlockDelimiters_LanguageSupported);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveRedundantBlockDelimiters)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpAddBlockDelimiters)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Remove Delimiters

		/// <summary>
		/// Counts only direct child nodes that are comments; a null element gives 0.
		/// </summary>
		private int CountChildrenComments(LanguageElement element)
		{
			int commentCount = 0;
			if (element == null) return commentCount;
			for (int i = 0; i < element.NodeCount; i++)
				if (element.Nodes[i] is Comment) commentCount ++;
			return commentCount;
		}
		/// <summary>
		/// True when node is an If with no Else and the target is an If with an Else, or sits under
		/// an If that has an Else but no braces. Removing the braces there would let the Else bind
		/// to the inner If.
		/// </summary>
		private bool IsNestedConditional(LanguageElement node, LanguageElement target)
		{
			If ifStatement = node as If;
			// If node is NOT an If statement it's not a nested conditional  
			if (ifStatement == null) return false;
			// An If that has its own Else is not treated as nested.
			if (ifStatement.HasElseStatement)
				return false;
			If targetIfStatement = target as If;
			if (targetIfStatement != null)
			{
				// The target is an if with an else.
				if (targetIfStatement.HasElseStatement)
					return true;
			}
			else
			{
				// The target is not an if statement... Could be a block (a block nested inside an if-else).
				If parentIfStatement = target.GetParent(LanguageElementType.If) as If;
				if (parentIfStatement != null)
					if (parentIfStatement.HasElseStatement && !parentIfStatement.HasDelimitedBlock)
						// Looks like it's a nested conditional...
						return true;
			}
			return false;
		}
		/// <summary>
		/// Searches node and its descendants depth-first for a nested conditional. It stops
		/// descending at any node that already has its own braces, because those braces keep an
		/// inner If from taking the outer Else.
		/// </summary>
		private bool HasNestedConditional(LanguageElement node, LanguageElement target)
		{
			if (node == null)
				return false;
			// If the node is a conditional statement, check for nesting.
			if (IsNestedConditional(node, target))
				return true;
			// If any embedded node (statement) is a nested conditional...
			DelimiterCapableBlock delimiterCapableBlock = node as DelimiterCapableBlock;
			if (delimiterCapableBlock != null)
				if (delimiterCapableBlock.HasDelimitedBlock == true)
					// If someone decides to add braces between an if and the else (ridiculous, but possible), this provider should no longer apply.
					return false;
			int NodeCount = node.NodeCount;
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = node.Nodes[i] as LanguageElement;
				if (HasNestedConditional(child, target))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Decides whether target can go without braces. Case bodies and blocks directly under a
		/// Case always pass. Otherwise target needs exactly one statement unless it is a Block.
		/// Declarations, labels and nested conditionals block removal, since they would change
		/// scope or meaning.
		/// </summary>
		private bool TestChildrenCodeElements(LanguageElement target)
		{
			// Need to look not only at the number of statements, but also at their types.
			int statementCount = SolriNex.Source.StatementCount(target);
			int commentCount = CountChildrenComments(target);
			// The Case checks run before the single-statement test, so a case with several
			// statements still passes.
			if (target is Block && target.Parent is Case)
				return true;
			if (target is Case)
				return true;
			// If there is more than a single child statement and it is not a Block, I don't want to remove the delimiters!
			if (statementCount != 1 && !(target is Block))
				return false;
			// The number of child statements should be correct, now look at what kind of statements they are...
			int targetNodeCount = target.NodeCount;
			for (int i = 0; i < targetNodeCount; i++)
			{
				LanguageElement child = target.Nodes[i] as LanguageElement;
				if (child != null)
				{
					if (child is InitializedVariable || child is Variable)
						return false;
					if (child is Label)
						return false;
					// if the statement is a nested conditional, return false.
					if (HasNestedConditional(child, target) == true) return false;
				}
			}
			return true;
		}
		#endregion

		#region Remove Delimiters
		/// <summary>
		/// The remove refactoring is offered with no selection and the caret on the statement's
		/// start or on one of its braces, when the statement is a single-statement parent or a Case
		/// (or a block directly under a Case) whose body may stand without the braces.
		/// </summary>
		private bool TestAvailabilityForRemoveDelimiters(CheckAvailabilityEventArgs ea)
		{
			DelimiterCapableBlock target = ea.CodeActive as DelimiterCapableBlock;
			if (target == null || ea.TextView.Selection.Exists)
				return false;
			if (!target.HasDelimitedBlock)
				return false;
			if (!(target is ParentToSingleStatement) && !(target is Case) && !(target is Block && target.Parent is Case))
				return false;
			if (target.Range.Start != ea.Caret && !target.BlockStart.Contains(ea.Caret) && !target.BlockEnd.Contains(ea.Caret))
				return false;
			return TestChildrenCodeElements(target);
		}
		#endregion

		#region Add Delimiters
		/// <summary>
		/// The add refactoring is offered only with the caret at the start of a statement, with no
		/// selection, and when that statement is the unbraced body of a single-statement parent or
		/// a Case.
		/// </summary>
		private bool TestAvailabilityForAddDelimiters(CheckAvailabilityEventArgs ea)
		{
			LanguageElement focusedElement = ea.CodeActive;
			if (focusedElement == null)
				return false;
			// Elements that complete a previous one, such as an Else, are skipped.
			if (focusedElement.CompletesPrevious)
				return false;
			if (ea.TextView.Selection.Exists)
				return false;
			// Grab the parent of the focused element -- all we want to insert delimiters around are statements
			LanguageElement test = focusedElement.GetParentStatementOrVariable();
			// If its null (not in a statement), return false.
			if (test == null)
				return false;
			// If the statement is a detail node, abort.
			if (test.IsDetailNode)
				return false;
			// Make sure the caret is at the beginning of the statement
			if (test.Range.Start != ea.Caret)
				return false;
			// If the statement is a block statement, it's already got them.
			if (test is Block)
				return false;
			// Its parent has to be a delimiter capable block.
			DelimiterCapableBlock parent = test.Parent as DelimiterCapableBlock;
			if (parent == null)
				return false;
			// Only single-statement parents and Case labels can take new braces. Other
			// delimiter-capable blocks are refused.
			if (!(parent is ParentToSingleStatement) && !(parent is Case))
				return false;
			// If it already has a block, return false.
			if (parent.HasDelimitedBlock)
				return false;
			if (parent is ParentToSingleStatement && ((ParentToSingleStatement)parent).HasBlock)
				return false;
			// This reuses the removal test, so braces are not offered where removing them would be
			// refused, for example around a declaration.
			if (!TestChildrenCodeElements(parent)) return false;
			return true;
		}
		#endregion

		/// <summary>
		/// leftText is the text before range.Start on its line, and rightText is the text after
		/// range.End on its line. The second call overwrites rightText, and its left part is thrown
		/// away.
		/// </summary>
		private void GetSurroundingText(TextDocument document, SourceRange range, out string leftText, out string rightText)
		{
			leftText = string.Empty;
			rightText = string.Empty;
			if (document == null)
				return;
			// This call is needed only for leftText. Its rightText is replaced below.
			document.GetSurroundingText(range.Start, out leftText, out rightText);
			string ignore;
			document.GetSurroundingText(range.End, out ignore, out rightText);
		}
		/// <summary>
		/// True only when nothing but whitespace shares the line with range. An empty range or a
		/// null document gives false.
		/// </summary>
		private bool IsOnWholeLines(TextDocument document, SourceRange range)
		{
			if (document == null || range == SourceRange.Empty)
				return false;
			string leftText = string.Empty;
			string rightText = string.Empty;
			GetSurroundingText(document, range, out leftText, out rightText);
			return leftText.Trim() == string.Empty && rightText.Trim() == string.Empty;
		}
		/// <summary>
		/// Returns the first direct child that lies wholly inside range, or null.
		/// </summary>
		private LanguageElement GetFirstBlockNode(LanguageElement target, SourceRange range)
		{
			if (target == null)
				return null;
			NodeList list = target.Nodes;
			for (int i = 0; i < list.Count; i++)
			{
				LanguageElement childElement = (LanguageElement)list[i];
				if (range.Contains(childElement.Range))
					return childElement;
			}
			return null;
		}
		private int GetLeadingWhiteSpace(string line)
		{
			if (line == null || line.Length == 0) return 0;
			int length = line.Length;
			int whitespace = 0;
			for (int i = 0; i < length; i++)
			{
				if (!char.IsWhiteSpace(line[i])) break;
				whitespace++;
			}
			return whitespace;
		}
		private int GetTrailingWhiteSpace(string line)
		{
			if (line == null || line.Length == 0) return 0;
			// The line terminator is removed first so that it is not counted as trailing
			// whitespace.
			if (SolriNex.StrUtil.EndsWithLineTerminator(line)) line = SolriNex.StrUtil.RemoveLastLineTerminator(line);
			int length = line.Length;
			int whitespace = 0;
			for (int i = length - 1; i >= 0; i--)
			{
				if (!char.IsWhiteSpace(line[i])) break;
				whitespace++;
			}
			return whitespace;
		}
		/// <summary>
		/// Scans the text between start and end from its last line upward and moves start to just
		/// past the last non-blank text. On start's own line the column is shifted by start.Offset,
		/// because the text there begins at start. Text that is empty or all blank leaves start
		/// unchanged.
		/// </summary>
		private SourcePoint CorrectStartPoint(TextDocument document, SourcePoint start, SourcePoint end)
		{
			if (document == null) return start;
			string text = document.GetText(start, end);
			if (text == null || text.Length == 0) return start;
			int totalLines = SolriNex.StrUtil.CountLines(text);
			int stepLineCount = 0;
			for (int i = totalLines; i >= 1; i--)
			{
				stepLineCount++;
				string line = SolriNex.StrUtil.GetLineText(text, i);
				if (SolriNex.StrUtil.EndsWithLineTerminator(line))
					line = SolriNex.StrUtil.RemoveLastLineTerminator(line);
				string strippedLine = line.Trim();
				if (strippedLine.Length != 0)
				{
					// This is the 1-based column after the last non-blank character. For example,
					// "  x;  " gives 6 - 2 + 1 = 5.
					int wsCount = line.Length - GetTrailingWhiteSpace(line) + 1;
					if (wsCount == 0)
						wsCount = 1;
					int newLine = end.Line - (stepLineCount - 1);
					if (newLine == start.Line)
						wsCount = start.Offset + wsCount;
					start = new SourcePoint(newLine, wsCount);
					break;
				}
			}
			return start;
		}
		/// <summary>
		/// Scans forward from start and moves end to the leading-whitespace column on the first
		/// non-blank line. If every line is blank, end is unchanged.
		/// </summary>
		private SourcePoint CorrectEndPoint(TextDocument document, SourcePoint start, SourcePoint end)
		{
			// A null document returns start, not end.
			if (document == null) return start;
			string text = document.GetText(start, end);
			if (text == null || text.Length == 0) return end;
			int totalLines = SolriNex.StrUtil.CountLines(text);
			int stepLineCount = 0;
			for (int i = 1; i <= totalLines; i++)
			{
				stepLineCount++;
				string line = SolriNex.StrUtil.GetLineText(text, i);
				string strippedLine = line.Trim();
				if (strippedLine.Length != 0)
				{
					int wsCount = GetLeadingWhiteSpace(line);
					if (wsCount == 0)
						wsCount = 1;
					int newLine = start.Line + (stepLineCount - 1);
					end = new SourcePoint(newLine, wsCount);
					break;
				}
			}
			return end;
		}
		/// <summary>
		/// When the brace is alone on its line, it deletes from the brace to the first inner
		/// statement, which also removes the line break. Otherwise only the brace characters are
		/// removed.
		/// </summary>
		private void RemoveStartDelimiter(TextDocument document, DelimiterCapableBlock target, SourceRange start, SourceRange end)
		{
			if (document == null || target == null)
				return;
			SourceRange braceStart = start;
			SourceRange braceEnd = end;
			if (IsOnWholeLines(document, braceStart))
			{
				SourcePoint leftStart = braceStart.Start;
				SourcePoint leftEnd = braceStart.End;
				LanguageElement firstBlockStatement = GetFirstBlockNode(target, new SourceRange(braceStart.End, braceEnd.Start));
				if (firstBlockStatement == null && target.NodeCount > 0)
					firstBlockStatement = target.Nodes[0] as LanguageElement;
				if (firstBlockStatement != null)
				{
					SourcePoint firstBlockEnd = firstBlockStatement.Range.Start;
					if (!firstBlockEnd.IsEmpty)
						leftEnd = firstBlockEnd;
				}
				// If the statement above is a comment, I think we should count that as the beginning of the block.
				leftEnd = CorrectEndPoint(document, braceStart.End, leftEnd);
				string strInsert = string.Empty;
				// For "else {" followed by an if, the text is cut right after the four letters of
				// "else" and a single space is put back, which gives "else if".
				if (target is Else && firstBlockStatement is If)
				{
					leftStart = new SourcePoint(target.StartLine, target.StartOffset + 4);
					strInsert = " ";
				}
				document.SetText(leftStart, leftEnd, strInsert);
			}
			else
			{
				document.SetText(braceStart, string.Empty);
			}
		}
		/// <summary>
		/// When the closing brace is alone on its line, it deletes from just after the last inner
		/// statement's text through the brace. This joins the lines. Otherwise only the brace is
		/// removed.
		/// </summary>
		private void RemoveEndDelimiter(TextDocument document, DelimiterCapableBlock target, SourceRange start, SourceRange end)
		{
			if (document == null || target == null)
				return;
			SourceRange rightRange = end;
			if (IsOnWholeLines(document, rightRange))
			{
				SourcePoint rightStart = rightRange.Start;
				SourcePoint rightEnd = rightRange.End;
				LanguageElement lastBlockStatement = target.LastChild;
				if (lastBlockStatement != null)
				{
					SourcePoint lastBlockEnd = lastBlockStatement.Range.End;
					if (!lastBlockEnd.IsEmpty)
						rightStart = lastBlockEnd;
				}
				rightStart = CorrectStartPoint(document, rightStart, rightRange.Start);
				document.SetText(rightStart, rightEnd, string.Empty);
			}
			else
			{
				document.SetText(rightRange, string.Empty);
			}
		}
		private void FormatCode(TextDocument document, LanguageElement target)
		{
			if (document == null || target == null)
				return;
			LanguageElement lastChild = target.LastChild;
			if (lastChild == null)
				return;
			SourceRange range = new SourceRange(target.Range.Start, lastChild.Range.End);
			document.Format(range);
		}
		/// <summary>
		/// Throws ArgumentNullException if document or target is null.
		/// </summary>
		private void RemoveDelimiters(TextDocument document, DelimiterCapableBlock target)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (target == null)
				throw new ArgumentNullException("target");
			// The whole process of removing delimiters will put the caret in spots we'd rather not have it -- it would be nice to remember the caret's position.
			// Get snapshot of caret position...
			SourcePoint snapshot = document.ActiveView.Caret.SourcePoint;
			// Manipulate snapshot to end up at the beginning of the first statement belonging to the target.
			LanguageElement firstChild = target.FirstChild;
			if (firstChild != null)
				if (!firstChild.Range.IsEmpty)
					snapshot = firstChild.Range.Start;
			// Bind snapshot to code so we can get the new corresponding point after manipulations to the source file.
			snapshot.BindToCode(document);
			try
			{
				SourceRange leftRange = target.BlockStart;
				SourceRange rightRange = target.BlockEnd;
				// The closing brace is removed before the opening one so that the opening brace
				// ranges, which are earlier in the text, stay valid.
				RemoveEndDelimiter(document, target, leftRange, rightRange);
				RemoveStartDelimiter(document, target, leftRange, rightRange);
				// Move the caret back to its snapshotted position.
				SolriNex.Caret.MoveTo(snapshot);
				// Reformat the refactored statement.
				FormatCode(document, target);
			}
			finally
			{
				snapshot.RemoveAllBindings();
			}
		}
		/// <summary>
		/// Throws ArgumentNullException if document or target is null.
		/// </summary>
		private void AddBlockDelimiters(TextDocument document, DelimiterCapableBlock target)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (target == null)
				throw new ArgumentNullException("target");
			string openDelimiter = "{";
			string closeDelimiter = "}";
			openDelimiter = string.Format("{0}\r\n", openDelimiter);
			closeDelimiter = string.Format("\r\n{0}", closeDelimiter);
			if (openDelimiter == string.Empty || closeDelimiter == string.Empty) return;
			LanguageElement firstChild = target.FirstChild;
			LanguageElement lastChild = target.LastChild;
			// A comment that follows the statement and belongs to it is wrapped too, so the
			// closing brace goes after that comment.
			Comment nextComment = target.NextSibling as Comment;
			if (nextComment != null)
				if (nextComment.TargetNode == target)
					lastChild = nextComment;
			// The closing brace is inserted first, at the later position, so firstChild's start is
			// not shifted. Binding keeps rightDelimiter correct after the opening brace is
			// inserted.
			SourceRange rightDelimiter = document.InsertText(lastChild.Range.End, closeDelimiter);
			try
			{
				rightDelimiter.BindToCode(document);
				document.InsertText(firstChild.Range.Start, openDelimiter);
				SourceRange formatRange = new SourceRange(target.Range.Start, rightDelimiter.End);
				document.ActiveView.MakeVisible(formatRange);
				document.Format(formatRange);
			}
			finally
			{
				rightDelimiter.RemoveAllBindings();
			}
		}
		/// <summary>
		/// The brace refactorings are offered only for these language IDs, compared exactly and
		/// case-sensitively.
		/// </summary>
		private bool IsLanguageSupported(string languageID)
		{
			return (languageID == "CSharp" || languageID == "C/C++" || languageID == "JavaScript");
		}
		private void rpRemoveRedundantBlockDelimiters_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = IsLanguageSupported(ea.LanguageID);
		}
		private void rpRemoveRedundantBlockDelimiters_CheckAvailability(object sender, CheckAvailabilityEventArgs e)
		{
			// Availability starts as None, so any early return hides the refactoring.
			e.Availability = RefactoringAvailability.None;
			if (!IsLanguageSupported(SolriNex.Language.Active))
				return;
			if (TestAvailabilityForRemoveDelimiters(e))
				e.Availability = RefactoringAvailability.Available;
		}
		private void rpRemoveRedundantBlockDelimiters_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			DelimiterCapableBlock delimiterCapableBlock = ea.CodeActive as DelimiterCapableBlock;
			if (delimiterCapableBlock == null)
				return;
			RemoveDelimiters(ea.TextDocument, delimiterCapableBlock);
		}

		private void rpAddBlockDelimiters_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = IsLanguageSupported(ea.LanguageID);
		}
		private void rpAddBlockDelimiters_CheckAvailability(object sender, CheckAvailabilityEventArgs e)
		{
			e.Availability = RefactoringAvailability.None;
			if (!IsLanguageSupported(SolriNex.Language.Active))
				return;
			if (TestAvailabilityForAddDelimiters(e))
				e.Availability = RefactoringAvailability.Available;
		}
		private void rpAddBlockDelimiters_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			LanguageElement focusedElement = ea.CodeActive;
			if (focusedElement == null) return;
			// The target is found the same way as in TestAvailabilityForAddDelimiters, so it
			// matches the statement that was checked.
			LanguageElement statement = focusedElement.GetParentStatementOrVariable();
			if (statement == null) return;
			DelimiterCapableBlock delimiterCapableBlock = statement.Parent as DelimiterCapableBlock;
			if (delimiterCapableBlock == null) return;
			AddBlockDelimiters(ea.TextDocument, delimiterCapableBlock);
		}
	}
}
