using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_SmartEnter
{
	// This plugin allows you to add new line using "Enter" even if caret is not at the end of the line  
	public class SmartEnterPlugIn : StandardPlugIn
	{
		private const string CRLF = "\r\n";

		private IContainer components = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private DevExpress.SolriNex.Core.Action actAddLineAfter;

		private SmartEnterOptions _Options;
		#region Construction and Finalization
		public SmartEnterPlugIn()
		{
			InitializeComponent();
		}
		// This method is called after PlugIn Constructor
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			LoadSettings(); // load plugin settings
		}

		// This method is called before PlugIn Destructor
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for DevExpress designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SmartEnterPlugIn));
			this.actAddLineAfter = new DevExpress.SolriNex.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actAddLineAfter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actAddLineAfter
			// 
			this.actAddLineAfter.ActionName = "AddLineAfter";
			this.actAddLineAfter.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actAddLineAfter.Description = "Adds a new line after this line.";
			this.actAddLineAfter.Image = ((System.Drawing.Bitmap)(resources.GetObject("actAddLineAfter.Image")));
			this.actAddLineAfter.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actAddLineAfter.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actAddLineAfter_Execute);
			// 
			// SmartEnterPlugIn
			// 
			this.KeyPressed += new DevExpress.SolriNex.Core.KeyPressedEventHandler(this.SmartEnterPlugIn_KeyPressed);
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.SmartEnterPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.actAddLineAfter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		private bool ActiveElementHasBlock()
		{
			DelimiterCapableBlock block = GetActiveDelimierCapableBlock();
			if (block == null)
				return false;
			if (block.BlockCodeRange.Contains(SolriNex.Caret.SourcePoint))
				return false;
			int currentLine = block.StartLine;
			int blockStartLine = block.BlockStart.Start.Line;
			if ((currentLine != blockStartLine) && (currentLine + 1 != blockStartLine))
				return false;
			return block.HasDelimitedBlock && (block.BlockType == DelimiterBlockType.Delimited);
		}

		/// <summary>
		/// True when the caret is outside the body of a statement without braces that has exactly
		/// one node.
		/// </summary>
		private bool ActiveElementHasSingleNode()
		{
			DelimiterCapableBlock block = GetActiveDelimierCapableBlock();
			if (block == null)
				return false;
			if (block.BlockCodeRange.Contains(SolriNex.Caret.SourcePoint))
				return false;
			if (block.HasDelimitedBlock)
				return false;
			return block.NodeCount == 1;
		}
		
		private void AddLine()
		{
			TextDocument activeTextDocument = SolriNex.Documents.ActiveTextDocument;
			if (activeTextDocument == null)
				return;
			// The line is read before the caret moves; its indent is reused for the new line.
			string line = activeTextDocument.GetLine(SolriNex.Caret.Line);
			string leadingWhiteSpace = SolriNex.StrUtil.GetLeadingWhiteSpace(line);

			// move caret to line end, but do it with Edit.LineEnd not with Edit.End command. Edit.End moves caret to the last char 
			SolriNex.Command.Execute("Edit.LineEnd");

			// A line that gets a terminator never also gets the extra tab for a statement header.
			string terminator = String.Empty;
			if (LineNeedsTermination(line)) 
			{
				terminator = SolriNex.Language.StatementTerminator;
			}
			else 
			{
				// add tab to leadingWhiteSpace, if the next element is in if/else/for/foreach/while statement
				string firstToken = GetFirstToken(line);
				if (TokenStartsParentedStatement(firstToken)) 
				{
					leadingWhiteSpace += '\t';
				}
			}
			// Inside a single unbraced node the indent is replaced with that of the statement's
			// first line.
			CheckCaretAtSingleNodeOfParenthingStatement(ref leadingWhiteSpace);

			// The terminator goes before the break, e.g. "Foo(a" becomes "Foo(a;" followed by a
			// new indented line.
			SolriNex.Caret.Insert(terminator + CRLF + leadingWhiteSpace);
			activeTextDocument.ActiveView.MakeVisible(SolriNex.Caret.SourcePoint);
		}

		/// <summary>
		/// Checks if caret is inside single node of some parented statement.
		/// If so, adds one line of indentation. This is needed when code uses: <br />
		/// if (caret here)<br />
		///    something<br />
		///    
		/// Here we have if parented statement with one node: "something".
		/// </summary>
		private void CheckCaretAtSingleNodeOfParenthingStatement(ref string leadingWhiteSpace)
		{
			DelimiterCapableBlock block = GetActiveDelimierCapableBlock();
			if (block == null)
				return;
			if (!block.BlockCodeRange.Contains(SolriNex.Caret.SourcePoint))
				return;
			if (block.HasDelimitedBlock)
				return;
			if (block.NodeCount != 1)
				return;
			TextDocument activeTextDocument = SolriNex.Documents.ActiveTextDocument;
			if (activeTextDocument == null)
				return;
			string line = activeTextDocument.GetLine(block.Range.Start.Line);
			leadingWhiteSpace = SolriNex.StrUtil.GetLeadingWhiteSpace(line);
		}

		private bool ContainsLettersOrNumbers(string text)
		{
			for (int i = 0 ; i < text.Length ; i++)
			{
				if (Char.IsLetterOrDigit(text, i))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Enter keeps its normal meaning while any popup, menu, refactoring UI or
		/// linked-identifier session is active.
		/// </summary>
		private bool EditorHasFocus()
		{
			if (SolriNex.Intellassist.Active)
				return false;
			if (SolriNex.IDE.IsMenuActive)
				return false;
			if (SolriNex.Windows.IsIntellisenseActive)
				return false;
			if (SolriNex.Refactoring.IsActive || SolriNex.Refactoring.PickerIsActive)
				return false;
			if (SolriNex.Refactoring.IsMenuActive)
				return false;
			if (SolriNex.IDE.IsMenuActive)
				return false;
			if (SolriNex.LinkedIdentifiers.Active)
				return false;

			return SolriNex.Editor.HasFocus;
		}

		private DelimiterCapableBlock GetActiveDelimierCapableBlock()
		{
			LanguageElement source = SolriNex.Source.Active;
			if (source == null)
				return null;
			return source.GetParentParentingStatement();
		}

		/// <summary>
		/// Gets point, where caret should place. It is point just after
		/// first node start of the block, or point near block end,
		/// if block is empty.
		/// </summary>
		private SourcePoint GetDestinationPoint(DelimiterCapableBlock block) 
		{
			if (block == null)
				return SourcePoint.Empty;
			if (block.NodeCount > 0) 
			{
				LanguageElement node = (LanguageElement)block.Nodes[0];
				return node.Range.Start;
			}
			return GetDestinationPointInEmptyBlock(block);
		}

		/// <summary>
		/// Gets point of destination in empty block.
		/// </summary>
		private SourcePoint GetDestinationPointInEmptyBlock(DelimiterCapableBlock block) 
		{
			if (block == null)
				return SourcePoint.Empty;
			SourcePoint blockStart = block.BlockStart.Start;
			SourcePoint blockEnd = block.BlockEnd.Start;

			// start and end are separated by only one character - caret is at good position
			if (blockStart.Line == blockEnd.Line) 
			{
				return new SourcePoint(blockStart.Line, blockStart.Offset + 1); // inside the block
			}

			// block end is in the next line - caret is at good position
			if (blockStart.Line == blockEnd.Line - 1) 
			{
				return new SourcePoint(blockStart.Line, blockStart.Offset + 1); // previous line, just after block
			}

			// block delimiters are in the different lines
			// we also know, that plugin is inside the block
			if (blockEnd.Line > blockStart.Line + 1) 
			{
				int nextLine = blockStart.Line + 1;
				// Block end is even further than next line. Check if next line is empty.
				TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
				if (textDocument == null)
					return SourcePoint.Empty;
				string nextLineText = textDocument.GetLine(nextLine);
				// Whitespace-only next line: the caret goes just past it, e.g. eight spaces give
				// offset 9.
				if (nextLineText.Length > 0 && nextLineText.Trim().Length == 0) 
				{ // line has some spaces - reposition to end of them
					return new SourcePoint(nextLine, nextLineText.Length + 1);
				} 
				else if (nextLineText.Length == 0) 
				{ // next line is truly empty (no spaces)
					// Truly empty next line: the statement's tab column plus one tab, e.g. column
					// 5 with tab size 4 gives 9.
					return new SourcePoint(nextLine, textDocument.OffsetToTabColumn(block.Range.Start.Line, block.Range.Start.Offset) + textDocument.TabSize);
				}
			}
			// An empty point makes the caller fall back to AddLine.
			return SourcePoint.Empty;
		}

		private string GetFirstToken(string line)
		{
			int index = 0;
			return GetTokenAt(line, ref index);
		}

		private void GetFirstTwoTokens(string line, out string firstToken, out string secondToken)
		{
			int index = 0;
			firstToken = GetTokenAt(line, ref index);
			secondToken = GetTokenAt(line, ref index);
		}
		
		private string GetLastWord(string leftText)
		{
			string[] tokens = leftText.Split(new char[] { ' ', '\t' });
			if (tokens == null || tokens.Length == 0)
				return String.Empty;
			return tokens[tokens.Length - 1];
		}

		/// <summary>
		/// Gets token index, but trims when index exceeds last char.
		/// </summary>
		private string GetTokenAt(string line, ref int index)
		{
			string token = String.Empty;
			while (index < line.Length)
			{
				char c = line[index];
				if (Char.IsLetterOrDigit(c))
					token += c;
				else if (token != String.Empty)
					break;
				index++;
			}
			return token.ToLower();
		}

		/// <summary>
		/// Checks if keyboard input is our key and no modifiers are down
		/// </summary>
		private bool IsEnterKey(KeyPressedEventArgs ea)
		{
			// Modifier chords and keys already handled elsewhere are left alone.
			return ea.IsEnter
				&& !ea.KeyIsBeingReleased
				&& !ea.AltKeyDown
				&& !ea.CtrlKeyDown
				&& !ea.ShiftKeyDown
				&& !ea.AlreadyHandled();
		}

		/// <summary>
		/// No terminator for empty lines, languages without one, lines already ending with it,
		/// code-block context, or headers of if, elseif, for, foreach, while, catch and else if.
		/// </summary>
		private bool LineNeedsTermination(string line)
		{
			if (line == null || line == String.Empty)
				return false;
			string terminator = SolriNex.Language.StatementTerminator;
			if (terminator == String.Empty || terminator == null)
				return false;
			LanguageElement source = SolriNex.Source.Active;
			if (source == null)
				return false;
			if (source.GetParent(LanguageElementType.QueryExpression) != null)
				return false;
			// Compares the last terminator.Length characters of the line with the terminator.
			string lineEnding = line.Substring(line.Length - terminator.Length, terminator.Length);
			if (lineEnding == terminator)
				return false;
			// Any answer other than a definite No, including an unknown one, suppresses the
			// terminator.
			if (SolriNex.Context.Satisfied(@"Editor\Code\InCodeBlock") != ContextResult.No)
				return false;

			string firstToken, secondToken;
			GetFirstTwoTokens(line, out firstToken, out secondToken);
			if (TokenStartsParentedStatement(firstToken) || (firstToken == "catch") || (firstToken == "else" && TokenStartsParentedStatement(secondToken)))
				return false;
			return true;
		}
		
		private void LoadSettings()
		{
			// The storage is disposed right after loading; the values remain in _Options.
			using (DevExpress.SolriNex.Core.DecoupledStorage storage = OptSmartEnter.Storage)
				_Options = SmartEnterOptions.Load(storage);
		}
		
		private void MoveCaretInBlock()
		{
			DelimiterCapableBlock block = GetActiveDelimierCapableBlock();

			// no block - we should add line
			if (block == null)
			{
				AddLine();
				return;
			}

			SourcePoint destinationPoint = GetDestinationPoint(block);

			// no destination point in block - add line
			if (destinationPoint.IsEmpty)
			{
				AddLine();
				return;
			}

			// move caret to destination point
			SolriNex.Caret.MoveTo(destinationPoint);
		}
		
		private void MoveCaretToNode() 
		{
			// find last block
			DelimiterCapableBlock block = GetActiveDelimierCapableBlock();

			// if block is null or not single node -> add line
			if (block == null || block.NodeCount != 1)
			{
				AddLine();
				return;
			}

			// get node in block
			LanguageElement node = (LanguageElement)block.Nodes[0];
			// The caret jumps only when the node starts on the line right after the statement's
			// first line.
			if (node.Range.Start.Line != block.Range.Start.Line + 1)
			{ // node is not in the next line to block - add new line 
				AddLine();
				return;
			}
			// move caret to node start
			SolriNex.Caret.MoveTo(node.Range.Start);
			SolriNex.Command.Execute("Edit.SelectionCancel"); // fix position when in beginning of the text
		}
		
		/// <summary>
		/// Checks, with SolriNex, if it is ok to do smart enter
		/// </summary>
		private bool SmartEnterIsOK()
		{
			// prolog,epilog, inside xml doc
			if (SolriNex.Caret.InsideXmlDocComment)
				return false;

			// tab stops
			if (SolriNex.Documents.ActiveTextDocument != null && SolriNex.Documents.ActiveTextDocument.LastActiveField != null)
				return false;

			// params in code templates
			if (SolriNex.Source.Active is Param)
				return false;

			string rightText = SolriNex.Caret.RightText;
			string leftText  = SolriNex.Caret.LeftText;

			// caret at the end of text 
			if (rightText == null || rightText == String.Empty) // rightText is empty
				return false;

			// letters or numbers to the right
			// if caret is with string "test|0", numbers are converted to varchar
			if (ContainsLettersOrNumbers(rightText))
				return false;

			bool isLeftTextOperator = false;
			// operator at the end of the line
			if (leftText != null) 
			{
				leftText = leftText.Trim();
				if (leftText.Length > 0) 
				{
					char lastChar = leftText[leftText.Length - 1];
					isLeftTextOperator = (lastChar == '+' || lastChar == '-' || lastChar == '.' || lastChar == ',' || lastChar == '*' || lastChar == '\\' || lastChar == '=' || lastChar == '{');
					if (!isLeftTextOperator) 
					{ 
						if (SolriNex.Language.IsBasic) 
						{
							string lastWord = GetLastWord(leftText).ToUpper(); // cast token to uppercase
							if (lastWord == "OR" || lastWord == "AND" || lastWord == "ORELSE" || lastWord == "ANDALSO")
								isLeftTextOperator = true;
						} 
						else
							isLeftTextOperator = (lastChar == '&' || lastChar == '|');
					}
				}
			}


			// check first character in the right text
			char rightChar = rightText[0];

			// cast quote characters (where we should not insert new line)
			bool rightTextStartsWithDblQuote = (rightChar == '"');
			// In a non-verbatim string literal the character after the quote is tested instead, so
			// right text ") is judged by ).
			if (rightTextStartsWithDblQuote && rightText.Length > 1) 
			{
				PrimitiveExpression pr = SolriNex.Source.Active as PrimitiveExpression;
				if (pr != null && pr.IsStringLiteral && !pr.Name.StartsWith("@"))
					rightChar = rightText[1];
			}
			bool rightIsClosingCharacter = (rightChar == ']' || rightChar == ')' || rightChar == ';' || rightChar == '>');

			// don't act if operator is at the end of the line
			if (isLeftTextOperator)
				return false;

			return rightIsClosingCharacter;
		}
		
		private bool TokenStartsParentedStatement(string firstToken)
		{
			return (firstToken == "if") || (firstToken == "elseif") || (firstToken == "for") || (firstToken == "foreach") || (firstToken == "while");
		}

		/// <summary>
		/// Enter passes through to the editor unchanged whenever any check fails; the key is eaten
		/// only after one of the three actions has run.
		/// </summary>
		private void SmartEnterPlugIn_KeyPressed(KeyPressedEventArgs ea)
		{
			if (!Options.Enabled)
				return;

			if (!IsEnterKey(ea))
				return;
			
			if (!EditorHasFocus()) 
				return;
			
			if (!SmartEnterIsOK())
				return;

			StandardFeature feature = new StandardFeature(
				"Smart Enter", string.Empty,
				SolriNex.Options.GetFullName(typeof(OptSmartEnter)));
			
			// check if feature is enabled
			if (!SolriNex.Feature.CanExecuteFeature(feature))
				return;

			// Order matters: a braced body is tried first, then a single unbraced node, and
			// otherwise a new line is added.
			if (ActiveElementHasBlock())
				MoveCaretInBlock();
			else if (ActiveElementHasSingleNode())
				MoveCaretToNode();
			else
				AddLine();

			// Eating the key stops the editor from inserting its own line break as well.
			ea.EatKey();
			EventNexus.OnFeatureInvoked("Code Creation", "Smart Enter");
		}

		/// <summary>
		/// Runs AddLine directly, without the Enabled flag or any key or focus checks.
		/// </summary>
		private void actAddLineAfter_Execute(ExecuteEventArgs ea)
		{
			AddLine();
		}

		private void SmartEnterPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Settings are reloaded only when this plug-in's page changed.
			if (ea.OptionsPages.Contains(typeof(OptSmartEnter)))
				LoadSettings();
		}
		
		#region Properties

		public SmartEnterOptions Options
		{
			get { return _Options; }
		}
		#endregion
	}
}
