/*
 * Finds a template name in the text left of the caret, looks it up for the active language and the
 * current context, and replaces it with the template's expanded text. ExpandAtCursor and
 * ExpandTemplate drive the work: they locate a Template and its matching TemplateData, build a
 * TemplateExpansion through PrepareForExpansion, and pass it to DoExpansion. PrepareForExpansion
 * resolves alias references recursively and adjusts line terminators. DoExpansion wraps the insert
 * in undo actions, declares namespaces and raises the before and after events. The fields
 * _LeftText, _RightText, _TextBeforeCurrentTemplate and _TextAfterCurrentTemplate carry the caret
 * surroundings between these steps, so they are set before PrepareForExpansion runs. PerformFilter
 * builds the primary and secondary lookup lists from the category tree in _Templates, which the
 * category and template methods edit.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Text;

using DevExpress.SolriNex;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Text;
using DevExpress.SolriNex.Diagnostics.Templates;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace CR_Templates
{
	/// <summary>
	/// Template engine that matches names at the caret against filtered template lists and inserts
	/// their expansions through the SolriNex text services.
	/// </summary>
	public class NewTemplateEngine : ITemplateEngine
	{
		/// <summary>
		/// Category tree per language ID. The empty-string key holds the categories shared by all
		/// languages; PerformFilter reads it as "all" and the overloads without a language argument
		/// pass "".
		/// </summary>
		private TemplateLanguages _Templates;
		/// <summary>
		/// Lookup lists rebuilt by PerformFilter from the shared and language categories; Find uses
		/// the primary one unless the trigger is secondary.
		/// </summary>
		private TemplateList _PrimaryTemplates;
		private TemplateList _SecondaryTemplates;
		/// <summary>
		/// Partial-match indexes built from the two lists in PerformFilter;
		/// ShouldHideCharFromIntellisense returns false while either is null.
		/// </summary>
		private PartialMatchTemplates _PrimaryTemplatesPartialMatch;
		private PartialMatchTemplates _SecondaryTemplatesPartialMatch;
		/// <summary>
		/// Language the lists were last built for. FilterTemplates skips the rebuild when asked for
		/// the same ID, and Reload does not reset it.
		/// </summary>
		private string _CurrentLanguageID;
		private bool _ShouldSupressActionHint;
		/// <summary>
		/// One args object per event, created on first use and reused; ClearValues runs after every
		/// raise.
		/// </summary>
		private BeforeTemplateExpandEventArgs _BeforeTemplateExpandArgs;
		private AfterTemplateExpandEventArgs _AfterTemplateExpandArgs;

		/// <summary>
		/// Caret surroundings for the current expansion, with the template name removed from the
		/// left side by ExpandAtCursor. GetExpansion and AddAutoLineTerminator read them, so they
		/// must be set before PrepareForExpansion.
		/// </summary>
		private string _RightText;
		private string _LeftText;

		/// <summary>
		/// Neither hint is assigned in this class. DoExpansion uses actHintCustomTemplate when the
		/// template has its own ActionHint text and actHntTemplateExpansion otherwise.
		/// </summary>
		public DevExpress.SolriNex.PlugInCore.ActionHint actHntTemplateExpansion;
		public DevExpress.SolriNex.PlugInCore.ActionHint actHintCustomTemplate;
		/// <summary>
		/// Expansion depth: 1 during a top-level DoExpansion, 2 or more when another expansion
		/// starts while one is running.
		/// </summary>
		private int _TemplateExpandCount = 0;

		/// <summary>
		/// Starts with an empty TemplateLanguages from Reload, then builds the lookup lists for the
		/// active language.
		/// </summary>
		public NewTemplateEngine()
		{
			Reload();
			FilterTemplates(SolriNex.Language.Active);
		}

	#region Template Expansion
		/// <summary>
		/// Paired with EndTemplateExpand in a try/finally in DoExpansion, so the depth returns to
		/// its previous value even when expansion throws.
		/// </summary>
		private void BeginTemplateExpand()
		{
			_TemplateExpandCount++;
		}

		private void EndTemplateExpand()
		{
			_TemplateExpandCount--;
		}

		/// <summary>
		/// True from depth 2 up. Nested expansions skip the undo action, the VB pretty-listing
		/// toggle and the action hint, leaving those to the outermost call.
		/// </summary>
		private bool NestedTemplateExpanding
		{
			get { return _TemplateExpandCount > 1; }
		}

		private bool TemplateExpanding
		{
			get { return _TemplateExpandCount > 0; }
		}

		/// <summary>
		/// Letters, digits, '_', '@' and the break characters count as part of a name. Anything
		/// else, such as a space, '(' or ';', ends the backward scan in GetPossibleTemplateNames.
		/// </summary>
		private bool IsLegalTemplateCharacter(char aChar)
		{
			if (char.IsLetterOrDigit(aChar))
				return true;
			else
			{
				if (aChar == '_')
					return true;
				else
				{
					if (aChar == '@')
						return true;
					else
						return IsPossibleTemplateBreakCharacter(aChar);
				}
			}
		}

		/// <summary>
		/// Punctuation that may appear inside a template name and also marks where a shorter
		/// candidate name can begin. Whitespace, parentheses, ';' and ':' are absent, so they are
		/// not part of any name.
		/// </summary>
		private bool IsPossibleTemplateBreakCharacter(char aChar)
		{
			return	aChar == '=' ||
					aChar == '/' ||
					aChar == ',' ||
					aChar == '+' ||
					aChar == '-' ||
					aChar == '[' ||
					aChar == ']' ||
					aChar == '.' ||
					aChar == '^' ||
					aChar == '"' ||
					aChar == '!' ||
					aChar == '&' ||
					aChar == '*' ||
					aChar == '{' ||
					aChar == '}' ||
					aChar == '#' ||
					aChar == '|' ||
					aChar == '$' ||
					aChar == '%' ||
					aChar == '`' ||
					aChar == '~' ||
					aChar == '<' ||
					aChar == '>' ||
					aChar == '?' ||
					aChar == '\\' ||
					aChar == '\'';
		}

		/// <summary>
		/// Inserts the prepared text and returns true; exceptions propagate after the finally
		/// blocks close the undo action and restore pretty listing. Only the outermost call opens
		/// an undo action, as a multi-file one when the template spans files. Namespaces are
		/// declared before the text is inserted.
		/// </summary>
		private bool DoExpansion(Template template, TemplateExpansion expansion, out SourceRange range)
		{
			ICompoundAction undoAction = null;

			// The depth does not change during this call, so this test and the one in the outer
			// finally give the same answer and suppress/restore stay paired.
			if(!this.NestedTemplateExpanding)
				SolriNex.VSSettings.SuppressVBPrettyListing();

			try
			{
				bool profile = SolriNex.Profiling.NeedProfileTemplates;
				IProfilingTask task;
				if(!this.NestedTemplateExpanding)
				{
				  //start undo action
				  ITextBuffer undoTarget = SolriNex.TextBuffers.Active;
	  #region MultiFile
				  if(template.IsMultiFile)
					undoAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(string.Format("Expand template \"{0}\"", template.DescriptiveName), true);
				  else
	  #endregion
					undoAction = undoTarget.NewCompoundAction(string.Format("Expand template \"{0}\"", template.DescriptiveName), true);

				  // The opened event is raised only when an undo action exists, matching the
				  // closing event in the finally below.
				  if(undoAction != null)
				  {
					task = profile ? SolriNex.Profiling.Task("OnTemplateUndoContextOpened") : null;
					EventNexus.OnTemplateUndoContextOpened();
					if(task != null)
						SolriNex.Profiling.EndTask(task);
				  }
				}
				//end undo action
				try
				{
					task = profile ? SolriNex.Profiling.Task("Declare Namespaces") : null;
					// Namespaces come from the SortedList in TemplateExpansion, so they are
					// declared in its key order without duplicates.
					foreach(string str in expansion.Namespaces)
					{
						SolriNex.Source.DeclareNamespaceReference(str);
					}
					template.DeclareDynamicNamespaces();
					if(task != null)
						SolriNex.Profiling.EndTask(task);

					//Check for code synch
					SolriNex.Source.ParseIfTextChanged();

					//DO EXPANSION!!!
					task = profile ? SolriNex.Profiling.Task("TextExpansions.Insert") : null;
					// The returned range goes back through the out parameter to
					// OnAfterTemplateExpand.
					range = SolriNex.TextExpansions.Insert(expansion.Expansion, true, SolriNex.CodeStyle.FormatTemplate);
					if(task != null)
						SolriNex.Profiling.EndTask(task);

					if (!NestedTemplateExpanding && !_ShouldSupressActionHint)
					{
						task = profile ? SolriNex.Profiling.Task("Show Action Hint") : null;
						// For example, ActionHint "Snippet" and MatchingName "cw" give the hint
						// text "Snippet: cw"; an empty ActionHint gives "Template: cw" on the
						// generic hint.
						if (template.ActionHint != string.Empty)
						{
							this.actHintCustomTemplate.Color = template.ActionHintColor;
							this.actHintCustomTemplate.Feature = template.ActionHint;
							this.actHintCustomTemplate.Text = string.Format("{0}: {1}", template.ActionHint, template.MatchingName);
							this.actHintCustomTemplate.PointToCaret();
						}
						else
						{
							this.actHntTemplateExpansion.Text = string.Format("Template: {0}", template.MatchingName);
							this.actHntTemplateExpansion.PointToCaret();
						}
						if(task != null)
							SolriNex.Profiling.EndTask(task);
					}

					return true;
				}
				finally
				{
				  // The closing event is raised before Close, so handlers still run inside the
				  // compound undo context, also when the insert threw.
				  if(undoAction != null)
				  {
					task = profile ? SolriNex.Profiling.Task("OnTemplateUndoContextClosing") : null;
					EventNexus.OnTemplateUndoContextClosing();
					if(task != null)
						SolriNex.Profiling.EndTask(task);
					undoAction.Close();
				  }
				}
			}
			finally
			{
				if(!this.NestedTemplateExpanding)
					SolriNex.VSSettings.RestoreVBPrettyListing();
			}
		}

		/// <summary>
		/// Brackets one expansion with the depth counter and the BeginExpansion/EndExpansion pair,
		/// then raises the before event, runs the insert and raises the after event in a finally.
		/// It returns false without inserting when there is no active view or document. The before
		/// event gets the raw data.Expansion, not the prepared text.
		/// </summary>
		private bool DoExpansion(Template template, TemplateData data, TemplateExpansion expansion)
		{
			BeginTemplateExpand();
			try
			{
				SolriNex.TextExpansions.BeginExpansion();
				try
				{
					TextView textView = SolriNex.TextViews.Active;
					if (textView == null)
						return false;

					TextDocument textDocument = textView.TextDocument;
					if (textDocument == null)
						return false;

					// Caret line captured before the insert, so both events report the same line.
					int lineToFormat = textView.Caret.Line;

					// Stays Empty if the insert throws, so the after event then reports an empty
					// range.
					SourceRange postExpansionRange = SourceRange.Empty;
					OnBeforeTemplateExpand(textDocument, textView, template.Name, lineToFormat, _LeftText, _RightText, data.Expansion);
					try
					{
						return DoExpansion(template, expansion, out postExpansionRange);
					}
					finally
					{
						OnAfterTemplateExpand(textDocument, textView, template.Name, lineToFormat, postExpansionRange);
					}
				}
				finally
				{
					SolriNex.TextExpansions.EndExpansion();
				}
			}
			finally
			{
				EndTemplateExpand();
			}
		}

		/// <summary>
		/// Fills the shared args with the current values, raises the event and clears it, so no
		/// document or view is held between raises.
		/// </summary>
		private void OnBeforeTemplateExpand(TextDocument textDocument, TextView textView, string templateName, int line, string leftText, string rightText, string expandedTemplate)
		{
			if (_BeforeTemplateExpandArgs == null)
				_BeforeTemplateExpandArgs = new BeforeTemplateExpandEventArgs();
			_BeforeTemplateExpandArgs.SetValues(textDocument, textView, templateName, line, leftText, rightText, expandedTemplate);
			EventNexus.OnBeforeTemplateExpand(_BeforeTemplateExpandArgs);
			_BeforeTemplateExpandArgs.ClearValues();
		}

		private void OnAfterTemplateExpand(TextDocument textDocument, TextView textView, string templateName, int line, SourceRange range)
		{
			if (_AfterTemplateExpandArgs == null)
				_AfterTemplateExpandArgs = new AfterTemplateExpandEventArgs();
			_AfterTemplateExpandArgs.SetValues(textDocument, textView, templateName, line, range);
			EventNexus.OnAfterTemplateExpand(_AfterTemplateExpandArgs);
			_AfterTemplateExpandArgs.ClearValues();
		}

		/// <summary>
		/// Uses a fresh args object per call and copies Handled and CancelExpansion back to the
		/// caller after the handlers return.
		/// </summary>
		private void OnProcessTemplateExpansion(string templateName, out bool handled, out bool cancelExpansion)
		{
			ProcessTemplateExpansionEventArgs event_args = new ProcessTemplateExpansionEventArgs(templateName);
			EventNexus.OnProcessTemplateExpansion(event_args);
			handled = event_args.Handled;
			cancelExpansion = event_args.CancelExpansion;
		}

		/// <summary>
		/// Removes templateName.Length characters from the end of the left text, e.g. left "    cw"
		/// with name "cw" gives "    ". A null or empty name leaves the left text as read. The left
		/// text must end with the name; a shorter left text makes Remove throw.
		/// </summary>
		private void GetTextAroundTemplate(string templateName, out string aLeftText, out string aRightText)
		{
			SolriNex.Caret.GetSurroundingText(out aLeftText, out aRightText);

			if (templateName != null)
			{
				int aLength = templateName.Length;
				if (aLength > 0)
					aLeftText = aLeftText.Remove(aLeftText.Length - aLength, aLength);
			}
		}

		/// <summary>
		/// Deletes MatchingName.Length characters before the caret on its line and moves the caret
		/// to the start of the deleted range, e.g. caret column 10 and name "cw" clear columns 8 to
		/// 10.
		/// </summary>
		private void DeleteTemplateName(Template template, TextDocument textDoc)
		{
			int currentLine = SolriNex.Caret.Line;
			int currentColumn = SolriNex.Caret.Offset;
			SourceRange oRange = textDoc.SetText(new SourcePoint(currentLine, currentColumn - template.MatchingName.Length), new SourcePoint(currentLine, currentColumn), string.Empty);
			SolriNex.Caret.MoveTo(oRange.Start);
		}

		/// <summary>
		/// Returns the text unchanged; both expansion paths still pass through it.
		/// </summary>
		private string PreProcess(string template)
		{
			return template;
		}

		/// <summary>
		/// Returns the whitespace run at the start of the last line of s. The backward scan stops
		/// at a line break and resets on every non-whitespace character, so only the whitespace
		/// before the first non-whitespace character of that line remains. For example, "foo\n    x
		/// = " gives four spaces. Characters are appended in scan order, so a mixed tab and space
		/// run comes back reversed.
		/// </summary>
		private string GetLeadingWhiteSpace(string s)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(s))
				return string.Empty;
			int length = s.Length;
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int i = length - 1; i >= 0; i--)
			{
				char ch = s[i];
				if ((ch == '\r') || (ch == '\n'))
					break;
				if (!char.IsWhiteSpace(ch))
				{
					result.Length = 0;
					continue;
				}
				result.Append(ch);
			}
			return result.ToString();
		}

		/// <summary>
		/// Prefixes every line but the first, because the first continues the line where the alias
		/// reference sat and already has that indentation. For example, "a\nb" with four spaces
		/// becomes "a", then "    b". An empty prefix returns the text unchanged; an empty
		/// expansion returns "".
		/// </summary>
		private string AddLeadingWhiteSpace(string leadingWhiteSpace, string aliasExpansion)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(leadingWhiteSpace))
				return aliasExpansion;
			if (SolriNex.StrUtil.IsNullOrEmpty(aliasExpansion))
				return string.Empty;
			string[] lines = SolriNex.StrUtil.SplitLines(aliasExpansion);
			int length = lines.Length;
			for (int i = 0; i < length; i++)
			{
				if (i == 0)
					continue;
				lines[i] = leadingWhiteSpace + lines[i];
			}
			return SolriNex.StrUtil.JoinLines(lines);
		}

		/// <summary>
		/// Marker that opens an alias reference. ExpandAliases skips startIndex + 2 to reach the
		/// alias name, so it relies on this marker being exactly two characters.
		/// </summary>
		private string TemplateAliasBegin = SolriNex.Constants.TextCommandBegin + ":";

		/// <summary>
		/// Replaces each alias reference (the marker, a template name with optional parameters,
		/// then TextCommandEnd) with that template's expansion for the current context,
		/// recursively. The text before each reference is copied and its line indentation is
		/// applied to the inserted lines. A reference with no closing marker ends the loop and the
		/// rest is copied verbatim.
		/// </summary>
		private string ExpandAliases(string templateName, string expansion, bool isSecondaryTrigger, TemplateExpansion templateExpansion)
		{
			// Guards against cycles: if a template reaches itself through its aliases, directly or
			// through others, the inner reference expands to "" and a message is logged.
			if (_UsedStack.Contains(templateName))
			{
				Log.SendMsg("Template {0} has a recursive template alias expansion", templateName);
				return string.Empty;
			}
			_UsedStack.Push(templateName);
			try
			{
				// Paired with EndCheck in the finally, as is the push with the pop, so both stay
				// balanced when a nested expansion throws.
				SolriNex.Context.BeginCheck();
				StringBuilder aliasExpansion = new StringBuilder();
				int startIndex;
				while((startIndex = expansion.IndexOf(TemplateAliasBegin)) > -1)
				{
					int endIndex = expansion.IndexOf(SolriNex.Constants.TextCommandEnd, startIndex);
					if (endIndex > -1)
					{
						string firstPartialExpansion = expansion.Substring(0, startIndex);
						string leadingWhiteSpace = GetLeadingWhiteSpace(firstPartialExpansion);
						aliasExpansion.Append(firstPartialExpansion);
						// The name runs from just past the two-character marker up to the end
						// marker; GetParameters then strips the parameter list from it through the
						// ref argument.
						string aliasName = expansion.Substring(startIndex + 2, endIndex - startIndex - 2);
						string parameterList = SolriNex.StrUtil.GetParameters(ref aliasName);
						// The remaining text starts after the end marker, so the next IndexOf
						// searches only what follows this reference.
						expansion = expansion.Substring(endIndex + 1);
						// Parameters are set as variables before the alias template is looked up
						// and expanded.
						if (parameterList != string.Empty)
							SolriNex.StrUtil.SetVariables(parameterList);

						// This flag carries the trigger kind passed in; if the
						// alias is not found for that trigger, the other trigger is tried before
						// the alias is dropped.
						bool currentIsSecondary = isSecondaryTrigger;
						Template template;
						TemplateData data;
						// If the alias is found under neither trigger, continue drops the
						// reference: the text before it is already appended and the text has moved
						// past it.
						if (!TemplateInContext(aliasName, currentIsSecondary, out template, out data))
						{
							currentIsSecondary = !currentIsSecondary;
							if (!TemplateInContext(aliasName, currentIsSecondary, out template, out data))
								continue;
						}
						// Alias templates contribute their namespaces only when a
						// TemplateExpansion is supplied; the public GetExpansion passes null.
						if (templateExpansion != null)
							templateExpansion.AddNamespaces(data.UsingClause);
						// Recurses with the alias template's Name, which is pushed onto _UsedStack
						// for the cycle check, and keeps whichever trigger kind matched.
						string innerExpansion = ExpandAliases(template.Name, data.Expansion, currentIsSecondary, templateExpansion);
						innerExpansion = AddLeadingWhiteSpace(leadingWhiteSpace, innerExpansion);
						aliasExpansion.Append(innerExpansion);
					}
					else
					{
						aliasExpansion.Append(expansion);
						expansion = string.Empty;
					}
				}
				// Appends the text after the last reference.
				if (expansion != string.Empty)
					aliasExpansion.Append(expansion);
				return aliasExpansion.ToString();
			}
			finally
			{
				SolriNex.Context.EndCheck();
				_UsedStack.Pop();
			}
		}

		/// <summary>
		/// Removes every repeat of the suffix, e.g. "x;;" with ";" gives "x". An empty suffix is
		/// skipped because EndsWith("") is true for any string and the loop would never end.
		/// </summary>
		private string RemoveTrailing(string aStr, string aSuffix)
		{
			if (aSuffix != string.Empty)
			{
				while (aStr.EndsWith(aSuffix))
					aStr = aStr.Remove(aStr.Length - aSuffix.Length, aSuffix.Length);
			}
			return aStr;
		}

		/// <summary>
		/// Passes "TemplateName," followed by the name to the "Set" string provider and discards
		/// the returned string.
		/// </summary>
		private void SetTemplateName(string templateName)
		{
			SolriNex.Strings.Get("Set", "TemplateName," + templateName);
		}

		/// <summary>
		/// Public entry for expanded text only: with no TemplateExpansion, the namespaces of alias
		/// templates are not collected.
		/// </summary>
		public string GetExpansion(TemplateData templateData, string templateName, bool isSecondaryTrigger)
		{
			string processedText = PreProcess(templateData.Expansion);
			TemplateExpansion templateExpansion = null;
			return GetExpansion(processedText, templateData, templateName, templateExpansion, isSecondaryTrigger);
		}

		/// <summary>
		/// Runs the steps in a fixed order: set the name, expand aliases, then change the last
		/// character, the terminator and '='. Later steps see the text with aliases already
		/// resolved.
		/// </summary>
		private string GetExpansion(string text, TemplateData templateData, string templateName, TemplateExpansion templateExpansion, bool isSecondaryTrigger)
		{
			SetTemplateName(templateName);
			//Aliases??!!
			text = ExpandAliases(templateName, text, isSecondaryTrigger, templateExpansion);
			// If the text does not end with TextCommandEnd, its last character c is replaced by a
			// "OneTrailing(c)" string-provider command. For example, text ending in ";" ends with
			// OneTrailing(;) followed by TextCommandEnd.
			if (templateData.SuppressLastChar)
			{
				char finalChar = SolriNex.StrUtil.LastChar(text);
				if (finalChar != SolriNex.Constants.TextCommandEnd)
					text = SolriNex.StrUtil.LeftString(text, text.Length - 1) + SolriNex.Strings.StringProviderBegin + "OneTrailing(" + finalChar + ")" + SolriNex.Constants.TextCommandEnd;
			}
			if (templateData.AutoTerminator)
				AddAutoLineTerminator(ref text);
			// Every '=' in the text is doubled when the caret sits inside parentheses, e.g. "a =
			// b" becomes "a == b".
			if (templateData.UseDoubleEqualsInsideParens && SolriNex.StrUtil.InsideParens(_LeftText, _RightText))
				text = text.Replace("=", "==");
			return text;
		}

		/// <summary>
		/// Calls template.PrepareForExpansion, then builds a TemplateExpansion holding the data's
		/// own namespaces and the final text. MatchingName, not Name, is the first entry on
		/// _UsedStack for the cycle check.
		/// </summary>
		private TemplateExpansion PrepareForExpansion(Template template, TemplateData templateData, bool isSecondaryTrigger)
		{
			//	For template group expansion
			template.PrepareForExpansion();
			TemplateExpansion templateExpansion = new TemplateExpansion();
			templateExpansion.Expansion = PreProcess(templateData.Expansion);
			templateExpansion.AddNamespaces(templateData.UsingClause);
			templateExpansion.Expansion = GetExpansion(templateExpansion.Expansion, templateData, template.MatchingName, templateExpansion, isSecondaryTrigger);
			return templateExpansion;
		}

		/// <summary>
		/// Three rules, in order, for a language with a statement terminator. First, when
		/// auto-completion just inserted a ')' or ']' at the right and a name is at the caret,
		/// exactly one terminator is forced. Second, when the right side starts with the terminator
		/// or ')', or the caret is inside parentheses, all trailing terminators are removed. Third,
		/// when the right side is empty or starts with "//", exactly one is forced. Otherwise the
		/// text is unchanged. For example, with ";" and an empty right side, "x;;" becomes "x;".
		/// </summary>
		private void AddAutoLineTerminator(ref string expansion)
		{
			string terminator = SolriNex.Language.StatementTerminator;
			if (terminator == string.Empty)
				return;

			string rightSide = RightText.Trim();

			// && binds tighter than ||, so this is (')' and just-inserted paren) or (']' and
			// just-inserted bracket); the following if applies to that result.
			if (rightSide.StartsWith(")") && this.AutoCompleteJustInsertedClosingParen
				||
				rightSide.StartsWith(@"]") && this.AutoCompleteJustInsertedClosingBracket)
				if (PossibleTemplateAtCursor)
				{
					expansion = RemoveTrailing(expansion, terminator) + terminator;
					return;
				}

			if (rightSide.StartsWith(terminator)
				||
				rightSide.StartsWith(")")
				||
				SolriNex.StrUtil.InsideParens(_LeftText, rightSide))
			{
				expansion = RemoveTrailing(expansion, terminator);
				return;
			}

			if (rightSide == string.Empty || rightSide.StartsWith("//"))
				expansion = RemoveTrailing(expansion, terminator) + terminator;
		}
	#endregion

	#region Methods
		/// <summary>
		/// An empty category means the top-level categories of the language. Otherwise the child
		/// collection of the category found by path, or null when the path does not resolve.
		/// </summary>
		TemplateCategoryCollection GetParentCategoryCollection(string language, string category)
		{
			TemplateCategoryCollection parentCollection = null;

			if(StringUtils.IsNullOrEmpty(category))
				parentCollection = GetCategories(language);
			else
			{
				TemplateCategory parent = FindCategory(category, language);
				if (parent != null)
					parentCollection = parent.Categories;
			}
			return parentCollection;
		}

		/// <summary>
		/// Case-sensitive (ignoreCase false) linear search of one level; with duplicate names the
		/// first wins.
		/// </summary>
		private TemplateCategory FindCategory(TemplateCategoryCollection categories, string name)
		{
			if (categories == null || (categories.Count == 0))
				return null;

			for (int i = 0, cnt = categories.Count; i < cnt; i++)
			{
				TemplateCategory category = categories[i];
				if (String.Compare(category.Name, name, false) == 0)
					return category;
			}

			return null;
		}

		/// <summary>
		/// Case-sensitive linear search returning the first template with the name.
		/// </summary>
		private Template FindTemplate(TemplateCollection templates, string name)
		{
			if (templates == null || (templates.Count == 0))
				return null;

			for (int i = 0, cnt = templates.Count; i < cnt; i++)
			{
				Template template = templates[i];
				if (String.Compare(template.Name, name, false) == 0)
					return template;
			}

			return null;
		}

		/// <summary>
		/// Overloads without a language use "", the categories shared by all languages.
		/// </summary>
		public Template AddTemplate(string name, string category)
		{
			return AddTemplate(name, category, "");
		}

		/// <summary>
		/// Returns null for an empty category or one that FindCategory cannot resolve, so templates
		/// are never added at the top level. Names are not checked for duplicates, and FindTemplate
		/// returns the first of any duplicates.
		/// </summary>
		public Template AddTemplate(string name, string category, string language)
		{
			if (category == null || (category.Length == 0))
				return null;

			TemplateCategory categoryObj = FindCategory(category, language);
			if (categoryObj == null)
				return null;

			Template template = new Template(name);
			categoryObj.Templates.Add(template);
			template.Category = categoryObj;

			return template;
		}

		public void RemoveTemplate(string name, string category)
		{
			RemoveTemplate(name, category, "");
		}

		/// <summary>
		/// Each missing step (empty category, unknown category, no collection, unknown name)
		/// returns without a change; only the first template with the name is removed.
		/// </summary>
		public void RemoveTemplate(string name, string category, string language)
		{
			if (category == null || (category.Length == 0))
				return;

			TemplateCategory cat = FindCategory(category, language);
			if (cat == null)
				return;

			TemplateCollection templates = cat.Templates;
			if (templates == null)
				return;

			Template template = FindTemplate(templates, name);
			if (template == null)
				return;
			templates.Remove(template);
		}

		public void RenameTemplate(string name, string newName, string category)
		{
			RenameTemplate(name, newName, category, "");
		}

		/// <summary>
		/// Renames the first template with the name in the category resolved by path; nothing
		/// happens when either is not found.
		/// </summary>
		public void RenameTemplate(string name, string newName, string category, string language)
		{
			if (category == null || (category.Length == 0))
				return;

			Template template = FindTemplate(name, category, language);
			if (template != null)
				template.Name = newName;
		}

		public Template FindTemplate(string name, string category)
		{
			return FindTemplate(name, category, "");
		}

		/// <summary>
		/// Resolves the category path, then searches only that category's own templates, not its
		/// subcategories.
		/// </summary>
		public Template FindTemplate(string name, string category, string language)
		{
			TemplateCategory categoryObj = FindCategory(category, language);

			if (categoryObj == null)
				return null;

			TemplateCollection templates = categoryObj.Templates;
			return FindTemplate(templates, name);
		}

		public TemplateCategory AddCategory(string name, string parent)
		{
			return AddCategory(name, parent, "");
		}

		/// <summary>
		/// A null or empty parent adds at the top level of the language. The name is not checked
		/// against existing siblings.
		/// </summary>
		public TemplateCategory AddCategory(string name, string parent, string language)
		{
			TemplateCategoryCollection parentCollection = GetParentCategoryCollection(language, parent);
			if (parentCollection == null) return null;

			TemplateCategory newCategory = new TemplateCategory();
			newCategory.Name = name;
			parentCollection.Add(newCategory);
			return newCategory;
		}

		public void RemoveCategory(string name, string parent)
		{
			RemoveCategory(name, parent, "");
		}

		/// <summary>
		/// The parent is a path, but the name is matched against the parent's direct children only.
		/// </summary>
		public void RemoveCategory(string name, string parent, string language)
		{
			TemplateCategoryCollection parentCollection = GetParentCategoryCollection(language, parent);
			if (parentCollection == null) return;
			TemplateCategory category = FindCategory(parentCollection, name);
			if (category == null) return;
			parentCollection.Remove(category);
		}

		public void RenameCategory(string name, string newName, string parent)
		{
			RenameCategory(name, newName, parent, "");
		}

		public void RenameCategory(string name, string newName, string parent, string language)
		{
			TemplateCategoryCollection parentCollection = GetParentCategoryCollection(language, parent);
			if (parentCollection == null) return;
			TemplateCategory category = FindCategory(parentCollection, name);
			if (category != null) category.Name = newName;
		}

		public TemplateCategoryCollection GetCategories()
		{
			return GetCategories("");
		}

		/// <summary>
		/// Returns null for a null language or when no tree is loaded; otherwise the language's
		/// entry in _Templates.
		/// </summary>
		public TemplateCategoryCollection GetCategories(string language)
		{
			if (language == null) return null;
			if (_Templates == null) return null;
			return _Templates[language];
		}

		public TemplateCategory FindCategory(string name)
		{
			return FindCategory(name, "");
		}

		/// <summary>
		/// Walks the path one level at a time and stops at the first level not found, returning the
		/// deepest category found so far. For example, "A\B\C" where only A\B exists returns B; a
		/// missing first level returns null.
		/// </summary>
		public TemplateCategory FindCategory(string name, string language)
		{
			TemplateCategoryCollection categoryCollection = GetCategories(language);
			if (categoryCollection == null) return null;
			TemplateCategory retCategory = null;
			string[] levels = StringUtils.SplitPath(name);
			foreach (string levelName in levels)
			{
				TemplateCategory category = FindCategory(categoryCollection, levelName);
				if (category == null) break;
				retCategory = category;
				categoryCollection = retCategory.Categories;
			}
			return retCategory;
		}

		/// <summary>
		/// Stores the tree, then reloads the template options page.
		/// </summary>
		public void Save()
		{
			if (_Templates == null)
				return;

			_Templates.Store();

			SolriNex.Options.Reload(typeof(optTemplateEditor));
		}

		public TemplateList Find(string name, bool isSecondaryTrigger)
		{
			if (!isSecondaryTrigger)
				return _PrimaryTemplates.FromName(name);
			else
				return _SecondaryTemplates.FromName(name);
		}

		/// <summary>
		/// Returns the first candidate, in list order, with the given match type that has a
		/// TemplateData whose context matches; it checks the template's items in order. Both outs
		/// are null when none match.
		/// </summary>
		public bool FoundTemplateInContext(out Template template, out TemplateData templateData, TemplateList templateCandidates, TemplateMatchType matchType)
		{
			int count = templateCandidates.Count;
			for (int i = 0; i < count; i++)
			{
				template = templateCandidates[i];
				if (template.MatchType != matchType)
					continue;
				int itemCount = template.Items.Count;
				for (int j = 0; j < itemCount; j++)
				{
					templateData = template.Items[j];
					if (templateData.ContextMatches())
						return true;
				}
			}
			template = null;
			templateData = null;
			return false;
		}
		/// <summary>
		/// Exact matches are tried across all candidates before any wildcard, so an exact template
		/// with a matching context beats an earlier wildcard one.
		/// </summary>
		public bool TemplateInContext(string name, bool isSecondaryTrigger, out Template template, out TemplateData item)
		{
			TemplateList candidates = Find(name, isSecondaryTrigger);
			bool found = FoundTemplateInContext(out template, out item, candidates, TemplateMatchType.Exact);
			if (!found)
				found = FoundTemplateInContext(out template, out item, candidates, TemplateMatchType.Wildcard);
			return found;
		}

		/// <summary>
		/// Scans backward from the end while characters are legal and records a candidate each time
		/// a break character is reached. For example, "x = foo.bar" gives "bar", then "foo.bar",
		/// and the scan stops at the space. Shorter names come first. A break character at the very
		/// end is not recorded alone: "a." gives only "a.".
		/// </summary>
		public StringCollection GetPossibleTemplateNames(string text)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(text))
				return new StringCollection();
			string possibleTemplateName = string.Empty;
			int textIndex = text.Length - 1;
			StringCollection result = new StringCollection();
			while ((textIndex >= 0) && IsLegalTemplateCharacter(text[textIndex]))
			{
				char aCharacter = text[textIndex];
				if (IsPossibleTemplateBreakCharacter(aCharacter) && (possibleTemplateName != string.Empty))
					result.Add(possibleTemplateName);
				possibleTemplateName = aCharacter + possibleTemplateName;
				textIndex--;
			}
			if (possibleTemplateName != string.Empty)
				result.Add(possibleTemplateName);
			return result;
		}

		/// <summary>
		/// Tries the candidates longest first, so the longest name with a matching context wins.
		/// The text fields are set before each lookup to describe that candidate. When nothing
		/// matches, both outs are null and the fields keep the values of the shortest candidate.
		/// </summary>
		public void GetTemplateAtCursor(bool aIsSecondaryTrigger, out Template aTemplate, out TemplateData aItem)
		{
			string aLeftText;
			string aRightText;
			SolriNex.Caret.GetSurroundingText(out aLeftText, out aRightText);
			StringCollection possibleTemplateNames = GetPossibleTemplateNames(aLeftText);
			for (int i = possibleTemplateNames.Count-1; i >= 0; i--)
			{
				_TextBeforeCurrentTemplate = aLeftText.Substring(0, aLeftText.Length - possibleTemplateNames[i].Length);
				_TextAfterCurrentTemplate = aRightText;
				_LeftText = _TextBeforeCurrentTemplate;
				_RightText = _TextAfterCurrentTemplate;
				if (TemplateInContext(possibleTemplateNames[i], aIsSecondaryTrigger, out aTemplate, out aItem))
					return;
			}
			aTemplate = null;
			aItem = null;
		}

		/// <summary>
		/// Sets the before and after fields to the full caret surroundings, without removing any
		/// name, and looks the template up by name.
		/// </summary>
		public void GetTemplateByName(string templateName, bool isSecondaryTrigger, out Template template, out TemplateData item)
		{
			string aLeftText;
			string aRightText;
			SolriNex.Caret.GetSurroundingText(out aLeftText, out aRightText);
			_TextBeforeCurrentTemplate = aLeftText;
			_TextAfterCurrentTemplate = aRightText;
			TemplateInContext(templateName, isSecondaryTrigger, out template, out item);
		}
        
		/// <summary>
		/// Names of templates whose aliases are currently being expanded; ExpandAliases uses it to
		/// detect cycles.
		/// </summary>
		private Stack _UsedStack = new Stack();

		/// <summary>
		/// Text before and after the current candidate name; read by TextBeforeTemplateIsEmpty,
		/// TextAfterTemplateIsEmpty and RightSideEmpty.
		/// </summary>
		private string _TextBeforeCurrentTemplate = string.Empty;
		private string _TextAfterCurrentTemplate = string.Empty;

		private void CloseIntelliSense()
		{
			if (SolriNex.Windows.IsIntellisenseActive)
				SolriNex.Windows.CloseIntellisense(false);
		}

		private void CloseIntellAssist()
		{
			if (SolriNex.Intellassist.Active)
				SolriNex.Intellassist.Cancel();
		}

		private void CloseIntelliSenseAndIntellAssist()
		{
			CloseIntelliSense();
		    CloseIntellAssist();
		}

		/// <summary>
		/// Writes "Category\Name", using only the immediate category name, as Options/SelectedNode
		/// for the active language, and sets optTemplateEditor.SelectTemplate. A template without a
		/// category is stored by its name alone.
		/// </summary>
		private void SaveExpandedTemplatePath(Template template)
		{
			if (template == null) return;

			TemplateCategory category = template.Category;
			string templateName = template.Name;

			string fullName = templateName;
			if (category != null)
				fullName = category.Name + "\\" + templateName; // Hard-code the backslash. StringUtils.SplitPath makes the same assumption.

			using (DecoupledStorage storage = new DecoupledStorage(optTemplateEditor.GetCategory(), optTemplateEditor.GetPageName()))
			{
				storage.LanguageID = SolriNex.Language.Active;
				storage.WriteString("Options", "SelectedNode", fullName);
			}
			optTemplateEditor.SelectTemplate = template;
		}
	#endregion

	#region Properties
		/// <summary>
		/// Returns false when the language has no member access operator or left is null.
		/// </summary>
		private bool EndWithMemberAccessOperator(string left)
		{
			string member_access_operator = SolriNex.Language.MemberAccessOperator;
			if (member_access_operator == null || member_access_operator.Length == 0)
				return false;
			return left != null && left.EndsWith(member_access_operator);
		}

		/// <summary>
		/// True for C#, XML and JavaScript from Visual Studio 2005 on, and for Basic, XAML and
		/// JavaScript from 2008 on.
		/// </summary>
		public static bool ShouldExpandTemplateWhileIntellisenseIsUp()
		{
			return (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) && (SolriNex.Language.IsCSharp || SolriNex.Language.IsXML || SolriNex.Language.IsJavaScript ))
					||
					  (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008) && (SolriNex.Language.IsBasic || SolriNex.Language.IsXAML || SolriNex.Language.IsJavaScript));
		}

		/// <summary>
		/// Inserts one space at the caret and moves the caret after it.
		/// </summary>
		private void InsertSpace(TextDocument document)
		{
			int line = SolriNex.Caret.Line;
			int offset = SolriNex.Caret.Offset;
			SourceRange insertionRange = document.InsertText(new SourcePoint(line, offset), " ");
			SolriNex.Caret.MoveTo(insertionRange.End);
		}

		/// <summary>
		/// Deletes the character before the caret and moves the caret to where it was.
		/// </summary>
		private void DeleteSpace(TextDocument document)
		{
			int line = SolriNex.Caret.Line;
			int offset = SolriNex.Caret.Offset;
			SourceRange deleteRange = document.SetText(new SourcePoint(line, offset - 1), new SourcePoint(line, offset), string.Empty);
			SolriNex.Caret.MoveTo(deleteRange.Start);
		}

		/// <summary>
		/// Returns false, with nothing inserted, when a selection exists without Intellassist, when
		/// IntelliSense is up for a language or version that disallows it, when no template
		/// matches, when the name follows a member access operator while IntelliSense is up, or
		/// when CanExecuteTemplate refuses. Otherwise a handler of the process event may take over;
		/// if none does, the name is deleted and the text inserted. Every return passes through the
		/// finally, which ends the expansion on success and cancels it otherwise.
		/// </summary>
		public bool ExpandAtCursor(bool aIsSecondaryTrigger)
		{
			if (SolriNex.Selection.Exists && !SolriNex.Intellassist.Active)
				return false;

			bool ok = true;
			if (SolriNex.Windows.IsIntellisenseActive)
					ok = ShouldExpandTemplateWhileIntellisenseIsUp();

			if (!ok)
				return false;

			Template aTemplate = null;
			bool result = false;
			SolriNex.TextExpansions.BeginExpansion();
			try
			{
				//	Get the template we need to expand
				IProfilingTask task = SolriNex.Profiling.NeedProfileTemplates ? SolriNex.Profiling.Task("Get Template at Cursor") : null;
				TemplateData item;
				GetTemplateAtCursor(aIsSecondaryTrigger, out aTemplate, out item);
				if (task != null)
					SolriNex.Profiling.EndTask(task);
				if (item == null)
					return result;

				// Removes the matched name from the left text, e.g. "  if (cw" with name "cw"
				// leaves "  if (". This must come before PrepareForExpansion, which reads
				// _LeftText and _RightText.
				GetTextAroundTemplate(aTemplate.MatchingName, out _LeftText, out _RightText);
				if (EndWithMemberAccessOperator(_LeftText) && SolriNex.Windows.IsIntellisenseActive)
					return false;
				_TextAfterCurrentTemplate = _RightText;
				task = SolriNex.Profiling.NeedProfileTemplates ? SolriNex.Profiling.Task("Prepare for expansion") : null;
				TemplateExpansion expansion = PrepareForExpansion(aTemplate,item, aIsSecondaryTrigger);
				if (task != null)
					SolriNex.Profiling.EndTask(task);

				string fullName = SolriNex.Options.GetFullName(typeof(optTemplateEditor));
				// Checked before IntelliSense and Intellassist are closed, so a refused template
				// leaves them open.
				if (!(SolriNex.Feature.CanExecuteTemplate(aTemplate.Name, expansion.Expansion, aTemplate.Comment, fullName)))
					return result;
				CloseIntelliSenseAndIntellAssist();

				task = SolriNex.Profiling.NeedProfileTemplates ? SolriNex.Profiling.Task("Process template expansion") : null;
				bool handled, cancelExpansion;
				// The template's expansion text is passed as the name argument of the process
				// event.
				OnProcessTemplateExpansion(item.Expansion, out handled, out cancelExpansion);
				if (task != null)
					SolriNex.Profiling.EndTask(task);

				// A handler that set Handled owns the expansion: nothing is inserted here, and the
				// result is true unless it also cancelled.
				if (handled)
					result = !cancelExpansion;
				else
				{
					//We're handling the expansion
					TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
					// The space is inserted before the compound undo action opens; it is deleted
					// inside it, together with the template name.
					InsertSpace(textDocument);

					ICompoundAction undoAction = null;
					ITextBuffer undoTarget = SolriNex.TextBuffers.Active;
					if (undoTarget != null)
						undoAction = undoTarget.NewCompoundAction(string.Format("Expand template \"{0}\"", aTemplate.DescriptiveName), true);
					try
					{
						DeleteSpace(textDocument);
						DeleteTemplateName(aTemplate, textDocument);

						task = SolriNex.Profiling.NeedProfileTemplates ? SolriNex.Profiling.Task("Do Expansion") : null;
						// The depth is 1 inside this call, so DoExpansion opens its own compound
						// undo action inside this one.
						result = DoExpansion(aTemplate, item, expansion);
						if (task != null)
							SolriNex.Profiling.EndTask(task);
					}
					finally
					{
						if (undoAction != null)
							undoAction.Close();
					}
				}
			}
			finally
			{
				// On success, records the template for the options page, ends the expansion,
				// raises the feature event and closes IntelliSense. Any early return or failure
				// cancels the expansion.
				if (result)
				{
					SaveExpandedTemplatePath(aTemplate);
					SolriNex.TextExpansions.EndExpansion();
					EventNexus.OnFeatureInvoked("Templates", "Template Expand");
					CloseIntelliSense();
				}
				else
					SolriNex.TextExpansions.CancelExpansion();
			}
			return result;
		}

		public void ExpandTemplate(string templateName)
		{
			ExpandTemplate(templateName, false);
		}

		/// <summary>
		/// Expands a template by name at the caret without deleting any typed text. The caret
		/// surroundings become _LeftText and _RightText unchanged. Source updates are bracketed and
		/// EndUpdate is told whether the insert succeeded. If no template matches, only the
		/// expansion bracket runs. PrepareForExpansion receives true as the trigger flag whatever
		/// isSecondaryTrigger holds.
		/// </summary>
		public void ExpandTemplate(string templateName, bool isSecondaryTrigger)
		{
			SolriNex.TextExpansions.BeginExpansion();
			try
			{
				SolriNex.Caret.GetSurroundingText(out _LeftText, out _RightText);
				Template template;
				TemplateData item;
				GetTemplateByName(templateName, isSecondaryTrigger, out template, out item);
				if (item != null)
				{
					TemplateExpansion expansion = PrepareForExpansion(template, item, true);
					bool success = false;
					SolriNex.Source.BeginUpdate();
					try
					{
						success = DoExpansion(template, item, expansion);
					}
					finally
					{
						SolriNex.Source.EndUpdate(success);
					}
				}
			}
			finally
			{
				SolriNex.TextExpansions.EndExpansion();
			}
		}

		/// <summary>
		/// Replaces the tree with a new TemplateLanguages but does not rebuild the lookup lists or
		/// reset _CurrentLanguageID. RefilterTemplates rebuilds them for the same language;
		/// FilterTemplates with an unchanged ID does not.
		/// </summary>
		public void Reload()
		{
			_Templates = new TemplateLanguages();
		}

		/// <summary>
		/// True for "", or for a lone ")" or "]" that auto-completion recently inserted on this
		/// line. The text is compared as given, so callers that do not trim see " )" as not empty.
		/// </summary>
		public bool IsRightSideEmpty(string text)
		{
			if (text == string.Empty)
				return true;
			if ((text == ")") && AutoCompleteRecentlyInsertedClosingParen)
				return true;
			if ((text == "]") && AutoCompleteRecentlyInsertedClosingBracket)
				return true;
			return false;
		}

		public void FilterTemplates(string languageID)
		{
			if (languageID == _CurrentLanguageID)
				return;
			this.PerformFilter(languageID);
		}

		public void RefilterTemplates()
		{
			this.PerformFilter(_CurrentLanguageID);
		}

		/// <summary>
		/// Creates an empty tree if none is loaded. An empty language ID passes null as the
		/// language collection, so only the shared categories are used. Both lists, and their
		/// partial-match indexes, are replaced with new objects.
		/// </summary>
		private void PerformFilter(string languageID)
		{
			if (_Templates == null)
				Reload();

			TemplateCategoryCollection language = null;
			if (languageID != string.Empty)
				language = _Templates[languageID];
			TemplateCategoryCollection all = _Templates[string.Empty];

			_PrimaryTemplates = new TemplateList(all, language, false);
			_PrimaryTemplatesPartialMatch = new PartialMatchTemplates(_PrimaryTemplates);

			_SecondaryTemplates = new TemplateList(all, language, true);
			_SecondaryTemplatesPartialMatch = new PartialMatchTemplates(_SecondaryTemplates);

			_CurrentLanguageID = languageID;
		}

		/// <summary>
		/// Backslash and slash are hidden from IntelliSense unconditionally.
		/// </summary>
		private bool IsHidedChar(char ch)
		{
			return ch == '\\'
				|| ch == '/';
		}

		/// <summary>
		/// Other characters are hidden only when they are special to partial matching and some
		/// candidate name before the caret, combined with the character, matches a primary or
		/// secondary template.
		/// </summary>
		public bool ShouldHideCharFromIntellisense(char ch)
		{
			if (IsHidedChar(ch))
				return true;
			if (!PartialMatchTemplates.IsSpecialChar(ch))
				return false;
			if ((_PrimaryTemplatesPartialMatch == null) || (_SecondaryTemplatesPartialMatch == null))
				return false;
			string textBeforeTemplate, textAfterTemplate;
			SolriNex.Caret.GetSurroundingText(out textBeforeTemplate, out textAfterTemplate);
			StringCollection possibleTemplateNames = GetPossibleTemplateNames(textBeforeTemplate);
			int cnt = possibleTemplateNames.Count;
			for (int i = 0; i < cnt; i++)
			{
				string possibleTemplateName = possibleTemplateNames[i];
				if (_PrimaryTemplatesPartialMatch.HasMatch(ch, possibleTemplateName))
					return true;
				if (_SecondaryTemplatesPartialMatch.HasMatch(ch, possibleTemplateName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the before and after fields from the last lookup, not a fresh read of the caret.
		/// </summary>
		public bool ExpandingOnEmptyLine
		{
			get { return this.TextBeforeTemplateIsEmpty && this.RightSideEmpty; }
		}

		/// <summary>
		/// Reads the caret text afresh. True when at least one candidate name ends at the caret and
		/// the untrimmed right side counts as empty.
		/// </summary>
		public bool PossibleTemplateAtCursor
		{
			get
			{
				string textBeforeTemplate, textAfterTemplate;
				SolriNex.Caret.GetSurroundingText(out textBeforeTemplate, out textAfterTemplate);

				StringCollection possibleTemplateNames = GetPossibleTemplateNames(textBeforeTemplate);
				return (possibleTemplateNames.Count > 0) &&
					   (IsRightSideEmpty(textAfterTemplate));
			}
		}

		/// <summary>
		/// Trims the stored right text first, so whitespace around a recently inserted ")" still
		/// counts as empty.
		/// </summary>
		public bool RightSideEmpty
		{
			get
			{
				string tmp = _TextAfterCurrentTemplate.Trim();
				return IsRightSideEmpty(tmp);
			}
		}

		/// <summary>
		/// The "Recently" properties query the context that auto-completion inserted a closing
		/// character on this line; IsRightSideEmpty uses them. The "Just" properties further down
		/// query the context that it just inserted one; AddAutoLineTerminator uses those.
		/// </summary>
		public bool AutoCompleteRecentlyInsertedClosingBracket
		{
			get { return SolriNex.Context.Satisfied("System\\AutoCompletion\\Inserted Closing Bracket on this Line") == ContextResult.Yes; }
		}

		public bool AutoCompleteRecentlyInsertedClosingParen
		{
			get { return SolriNex.Context.Satisfied("System\\AutoCompletion\\Inserted Closing Paren on this Line") == ContextResult.Yes; }
		}

		public bool AutoCompleteJustInsertedClosingBracket
		{
			get { return SolriNex.Context.Satisfied("System\\AutoCompletion\\Just Inserted Closing Bracket") == ContextResult.Yes; }
		}

		public bool AutoCompleteJustInsertedClosingParen
		{
			get { return SolriNex.Context.Satisfied("System\\AutoCompletion\\Just Inserted Closing Paren") == ContextResult.Yes; }
		}

		/// <summary>
		/// Empty or whitespace-only text before the candidate name counts as empty.
		/// </summary>
		public bool TextBeforeTemplateIsEmpty
		{
			get { return (_TextBeforeCurrentTemplate.Trim() == string.Empty); }
		}

		public bool TextAfterTemplateIsEmpty
		{
			get { return (_TextAfterCurrentTemplate.Trim() == string.Empty); }
		}

		public TemplateLanguages Templates
		{
			get { return _Templates; }
		}

		/// <summary>
		/// PerformFilter replaces these lists with new objects, so a caller holding an old
		/// reference keeps the previous filter.
		/// </summary>
		public TemplateList Primary { get { return _PrimaryTemplates; } }
		public TemplateList Secondary { get { return _SecondaryTemplates; } }

		public string LeftText { get{ return _LeftText;} }
		public string RightText { get { return _RightText; } }

		/// <summary>
		/// When true, DoExpansion shows no action hint for top-level expansions.
		/// </summary>
		public bool ShouldSupressActionHint
		{
			get { return _ShouldSupressActionHint; }
			set { _ShouldSupressActionHint = value; }
		}

		/// <summary>
		/// The category and page name of the template options, joined with Path.Combine.
		/// </summary>
		public string TemplateStoragePath
		{
			get { return Path.Combine(optTemplateEditor.GetCategory(), optTemplateEditor.GetPageName()); }
		}
	#endregion
        #region Nested Types (Template Expansion)
        /// <summary>
        /// Expanded text plus the distinct namespaces it needs. Null or empty names and repeats are
        /// ignored, and the list is created on first use.
        /// </summary>
        private class TemplateExpansion
		{
			private string _Expansion;
			private SortedList _NamespaceList;

			public void AddNamespace(string @namespace)
			{
				if (@namespace == null || @namespace.Length == 0)
					return;
				if (!NamespaceList.ContainsKey(@namespace))
					NamespaceList.Add(@namespace, null);
			}

			public void AddNamespaces(string[] namespaces)
			{
				if (namespaces == null || namespaces.Length == 0)
					return;
				for (int i = 0; i < namespaces.Length; i++)
					AddNamespace(namespaces[i]);
			}
			public void AddNamespaces(StringCollection namespaces)
			{
				if (namespaces == null || namespaces.Count == 0)
					return;
				for (int i = 0; i < namespaces.Count; i++)
					AddNamespace(namespaces[i]);
			}
			private SortedList NamespaceList
			{
				get
				{
					if (_NamespaceList == null)
						_NamespaceList = new SortedList();
					return _NamespaceList;
				}
			}
			public string Expansion
			{
				get { return _Expansion; }
				set { _Expansion = value; }
			}
			/// <summary>
			/// Returns a new array of the namespaces in the SortedList's key order on each read.
			/// </summary>
			public string[] Namespaces
			{
				get
				{
					string[] namespaces = new string[NamespaceList.Count];
					NamespaceList.Keys.CopyTo(namespaces, 0);
					return namespaces;
				}
			}
		}
        #endregion
    }
}
