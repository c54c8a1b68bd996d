/*
 * Feeds an identifier-completion extension. On each suggestion request it stores the typed prefix
 * and the text to the right of the caret in shared fields. It then collects matching names from
 * the current scope, from the other parts of a partial class, and from the declaring class's
 * Implements list. SuggestionIsAppropriate reads those fields, so they must be set before any list
 * is filled. When a suggestion backed by a LanguageElementData is accepted, the plug-in may insert
 * a period or parentheses and run an editor command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_Intellassist
{
	public class IntellassistPlugIn : StandardPlugIn
	{
		private const string STR_GETSTATEMENT = "get";
		private const string STR_SETSTATEMENT = "set";

		/// <summary>
		/// Per-request search state, written at the start of extIntellassistCore_GetSuggestions and
		/// read by the filters; values are lowercased when matching is case-insensitive.
		/// </summary>
		private bool _IntellassistIsCaseSensitive;
		private bool _NoValueToCompareAgainst;
		private string _ValueToMatch;
		private string _RightText;
		private int _MinSuggestionLength;
		private int _RightTextLength;

		public IntellassistPlugIn(System.ComponentModel.IContainer aContainer)
		{
			aContainer.Add(this);
			InitializeComponent();
		}

		public IntellassistPlugIn()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Makes the extension require activation in code, comments and strings, and hooks both
		/// event handlers; the BeginInit/EndInit pairs bracket the property setup.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.extIntellassistCore = new DevExpress.SolriNex.Extensions.IntellassistExtension(this.components);
			((System.ComponentModel.ISupportInitialize)(this.extIntellassistCore)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.extIntellassistCore.ActivationOverrides.InCode = DevExpress.SolriNex.Core.ActivationAction.Require;
			this.extIntellassistCore.ActivationOverrides.InComments = DevExpress.SolriNex.Core.ActivationAction.Require;
			this.extIntellassistCore.ActivationOverrides.InStrings = DevExpress.SolriNex.Core.ActivationAction.Require;
			this.extIntellassistCore.Description = "Suggests in-scope identifiers when typing in source code, strings, and comments.";
			this.extIntellassistCore.DisplayName = "Identifier Assist";
			this.extIntellassistCore.ExtensionName = "IntellassistCore";
			this.extIntellassistCore.Register = true;
			this.extIntellassistCore.Useable.Anywhere = true;
			this.extIntellassistCore.Useable.InClasses = true;
			this.extIntellassistCore.Useable.InMethods = true;
			this.extIntellassistCore.SuggestionAccepted += new DevExpress.SolriNex.Extensions.SuggestionAcceptedEventHandler(this.extIntellassistCore_SuggestionAccepted);
			this.extIntellassistCore.GetSuggestions += new DevExpress.SolriNex.Extensions.GetIntellassistSuggestionsEventHandler(this.extIntellassistCore_GetSuggestions);
			((System.ComponentModel.ISupportInitialize)(this.extIntellassistCore)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(aDisposing);
		}

		private DevExpress.SolriNex.Extensions.IntellassistExtension extIntellassistCore;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Rejects null elements, null names and names containing '[' or '.'; otherwise outputs the
		/// name, lowercased when matching is case-insensitive so it compares with the lowercased
		/// prefix.
		/// </summary>
		private bool GetSuggestion(LanguageElement identifier, out string compareName)
		{
			if (identifier == null)
			{
				compareName = "";
				return false;
			}

			compareName = identifier.Name;

			if (compareName == null)
				return false;

			if (compareName.IndexOf('[') >= 0 || compareName.IndexOf('.') >= 0)
				return false;

			if (!_IntellassistIsCaseSensitive)
				compareName = compareName.ToLower();

			return true;
		}

		/// <summary>
		/// A prefix longer than both "get" and "set" passes at once. Inside a property but outside
		/// any accessor, a prefix that begins either keyword is rejected, so "ge" fails while "x"
		/// passes; an empty prefix also fails there, since IndexOf("") is 0.
		/// </summary>
		private bool ContextIsSatisfied()
		{
			string checkString = _ValueToMatch.ToLower();
			if (
				( checkString != null ) &&
				( checkString.Length > STR_GETSTATEMENT.Length ) &&
				( checkString.Length > STR_SETSTATEMENT.Length ))
				return true;

			if (SolriNex.Source != null)
				if(SolriNex.Source.ActiveProperty != null)
					if (SolriNex.Source.ActivePropertyAccessor == null)
					{
						if (STR_GETSTATEMENT.IndexOf(checkString) == 0 || STR_SETSTATEMENT.IndexOf(checkString) == 0)
							return false;
						else
							return true;
					}

			return true;
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, an empty prefix skips the length, prefix and
		/// context checks, but the right-text check always applies. For typed "ab" with "count" to
		/// the right, the minimum is 7, so "abcount" fails and "abxcount" passes.
		/// </summary>
		private bool SuggestionIsAppropriate(string suggestion)
		{
			return (
				(_NoValueToCompareAgainst) || 
				(
				(suggestion.Length > _MinSuggestionLength) &&
				(suggestion.StartsWith(_ValueToMatch)) ) &&
				(ContextIsSatisfied())
				) &&
				
				((_RightTextLength == 0) || (suggestion.EndsWith(_RightText)));
		}

		/// <summary>
		/// Returns null when the class is not partial, has no project, is not found, or yields no
		/// elements; otherwise each other part that has child nodes contributes one IdentifierList.
		/// </summary>
		private List<IdentifierList> GetPartialClassIdentifierList(Class activeClass)
		{
			if (activeClass == null || !activeClass.IsPartial)
				return null;

			IProjectElement project = activeClass.Project;
			if (project == null)
				return null;

			IElement classElement = null;
			// Symbol sync is re-enabled in the finally block so that a failed lookup cannot leave
			// it disabled.
			project.SourceModel.DisableSymbolsSync();
			try
			{
				classElement = project.FindElementByFullName(activeClass.FullName);
			}
			finally
			{
				project.SourceModel.EnableSymbolsSync();
			}
			if (classElement == null)
				return null;

			LanguageElementCollection lec = LanguageElementRestorer.ConvertToLanguageElements(classElement);
			if (lec == null || lec.Count == 0)
				return null;

			List<IdentifierList> localCollector = new List<IdentifierList>();
			foreach (LanguageElement le in lec)
			{
				// The active part is skipped because SolriNex.Source.Identifiers already covers
				// its scope.
				if (le != activeClass)
				{
					int nodeCount = le.NodeCount;
					if (nodeCount != 0)
					{
						// The list is built from the part's last child node and that child's end
						// position.
						LanguageElement child = (LanguageElement)le.Nodes[nodeCount - 1];
						localCollector.Add(new IdentifierList(child,child.EndLine,child.EndOffset));
					}
				}
			}
			return localCollector;
		}

		/// <summary>
		/// A name already in the list is counted rather than added again, and the accept handler
		/// uses a nonzero RepeatCount to put a marker and the cursor inside the inserted
		/// parentheses.
		/// </summary>
		void FillSuggestionsList(GetIntellassistSuggestionsEventArgs ea, IEnumerable enumerator)
		{
			string compareName;
			foreach (LanguageElement e in enumerator)
			{
				if (GetSuggestion(e, out compareName))
				{
					if (SuggestionIsAppropriate(compareName))
					{
						// The lookup uses the element's original-case name, not the lowercased
						// compareName.
						int existingIndex = ea.StandardPriorityList.IndexOf(e.Name);

						if (existingIndex >= 0)
						{
							// Intellassist already suggested this item due to the partial class.
							IntellassistSuggestion existingIS = ea.StandardPriorityList[existingIndex];
							existingIS.RepeatCount += 1;
						}
						else
						{
							IntellassistSuggestion s = new IntellassistSuggestion(e.Name);
							s.Hint = String.Format("{0} - {1}", e.ParentPath, e.Name);
							s.ImageIndex = e.GetImageIndex();
							s.CustomData = new LanguageElementData(e);

							ea.StandardPriorityList.Add(s);
						}
					}
				}
			}
		}

		/// <summary>
		/// Order matters: the fields are set first, then the scope identifiers are added, then the
		/// partial parts are bumped or added, then the interface names are added.
		/// </summary>
		private void extIntellassistCore_GetSuggestions(GetIntellassistSuggestionsEventArgs ea)
		{
			if (SolriNex.Source.ActiveFileNode == null)
				return;

			// Set up search variables.
			_ValueToMatch = ea.ValueToMatch;
			_RightText = ea.TextToRight;
			if (_RightText == null)
				_RightText = "";

			_IntellassistIsCaseSensitive = ea.CaseSensitive;
			
			if (!_IntellassistIsCaseSensitive)
			{
				_ValueToMatch = _ValueToMatch.ToLower();
				_RightText = _RightText.ToLower();
			}
			_RightTextLength = _RightText.Length;
			// The right text counts toward the minimum, so a suggestion must be longer than the
			// prefix and the suffix together.
			_MinSuggestionLength = _ValueToMatch.Length + _RightTextLength;
			_NoValueToCompareAgainst = _ValueToMatch == null || _ValueToMatch.Length == 0;

			// For each identifier in scope...
			FillSuggestionsList(ea, SolriNex.Source.Identifiers);

			// Get identifiers in partial classes of current class.
			Class activeClass = SolriNex.Source.ActiveClass;
			List<IdentifierList> identifierLists = GetPartialClassIdentifierList(activeClass);
			if (identifierLists != null)
			{
				foreach (IdentifierList il in identifierLists)
				{
					if (il != null)
					{
						FillSuggestionsList(ea, il);
					}
				}
			}

			// Add To Interface Members
			LanguageElement xSource = SolriNex.Source.Active;
			if (xSource != null)
			{
				Class classed = xSource.GetDeclaringType() as Class;
				if (classed != null)
				{
					if (classed.Implements != null)
					{
						foreach (string implements in classed.Implements)
						{
							// Interface names use the same filter but carry no
							// LanguageElementData, so accepting one makes the accept handler
							// return early.
							if (SuggestionIsAppropriate(_IntellassistIsCaseSensitive ? implements : implements.ToLower()))
							{
								if (ea.StandardPriorityList.IndexOf(implements) < 0)
								{
									string hint = string.Format("{0} (implemented by {1}).", implements, classed.Name);
									ea.StandardPriorityList.Add(new IntellassistSuggestion(implements, hint, 27));
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only suggestions built by FillSuggestionsList carry LanguageElementData; any others are
		/// ignored.
		/// </summary>
		private void extIntellassistCore_SuggestionAccepted(SuggestionAcceptedEventArgs ea)
		{
			if (!(ea.AcceptedSuggestion.CustomData is LanguageElementData))
				return;

			string commandKeys = "";

			bool okayToAppendAfterMethodName = false;
			// A line that starts with the language's trimmed region header is treated as a
			// directive, not as code.
			string regionHeaderStart = SolriNex.Language.GetRegionHeader("").Trim();
			int line = SolriNex.Caret.Line;
			string activeLineStart = SolriNex.Documents.ActiveTextDocument.GetLine(line).TrimStart();
			bool isCsharpRegionDirective = activeLineStart.StartsWith(regionHeaderStart);
			bool isAnIdentifier = !(SolriNex.Source.InsideComment) && SolriNex.Source.ActiveString == null && !isCsharpRegionDirective;
			LanguageElementData acceptedLanguageElementData = (LanguageElementData)ea.AcceptedSuggestion.CustomData;
			string rightText = SolriNex.Caret.RightText;
			if (rightText == null)
				rightText = "";
			rightText = rightText.Trim();
			string additionalCommmand = "";
			
			// ShiftEnter always appends parentheses. Dot inserts a period and may reopen member
			// completion. Any other key appends parentheses only for methods in code when the text
			// to the right does not already start with "(".
			if (ea.AcceptKey == AcceptKey.ShiftEnter)
			{
				okayToAppendAfterMethodName = true;
			}
			else if (ea.AcceptKey == AcceptKey.Dot)
			{			// <Dot>		=> Period
				commandKeys = ".";
				if (SolriNex.VSSettings.TextEditor.ActiveLanguage.AutoListMembers)
					additionalCommmand = "Edit.CompleteWord";
			}
			else if (acceptedLanguageElementData.IsMethod)
			{
				if (isAnIdentifier && !rightText.StartsWith("("))
					okayToAppendAfterMethodName = true;
			}


			if (okayToAppendAfterMethodName)
			{	
				// Handles the ^+enter (AcceptKey.ShiftEnter) and the Enter (AcceptKey.Enter) for methods
				string extraParensChar = "";
				// True when the method takes parameters or its name was seen more than once;
				// either case adds a marker and puts the cursor between the parentheses. A
				// non-method accepted by ShiftEnter gets plain "()".
				bool doesntHaveMethodArgs = acceptedLanguageElementData.IsMethod && ( acceptedLanguageElementData.ParamCount > 0 ||  ea.AcceptedSuggestion.RepeatCount > 0);
				// A semicolon is added only in non-Basic code when nothing but whitespace follows
				// the caret.
				if ( isAnIdentifier && !SolriNex.Language.IsBasic && rightText == "")
					extraParensChar = ";";

				string tmpString = doesntHaveMethodArgs ? "(«Marker(15)»«Cursor»)" : "()";
				commandKeys = tmpString + extraParensChar;
				if (SolriNex.VSSettings.TextEditor.ActiveLanguage.AutoListParams)
					additionalCommmand = "Edit.ParameterInfo";
			}

			if (commandKeys != "")
			{
				SolriNex.TextExpansions.Insert(commandKeys);
			}

			if (additionalCommmand != "")
			{
				SolriNex.Command.Execute(additionalCommmand);
			}
		}
	}

	/// <summary>
	/// Snapshot of an element's name, type and method status, kept as suggestion data; ParamCount
	/// stays 0 for non-methods.
	/// </summary>
	public class LanguageElementData
	{
		private LanguageElementType _ElementType;
		private string _Name;
		private int _ParamCount;
		private bool _IsMethod;
		public LanguageElementData(LanguageElement languageElement)
		{
			_Name = languageElement.Name;
			_ParamCount = 0;
			_ElementType = languageElement.ElementType;

			_IsMethod = languageElement is Method;
			if (_IsMethod)
			{
				Method m = (Method)languageElement;
				_ParamCount = m.ParameterCount;
			}
		}

		public LanguageElementType ElementType { get { return _ElementType; } }

		public bool IsMethod { get { return _IsMethod; } }
		public string Name { get { return _Name; } }
		public int ParamCount { get { return _ParamCount; } }
	}
}
