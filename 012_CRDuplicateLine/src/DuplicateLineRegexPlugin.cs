/*
 * Answers duplicate-line requests by testing the statement against user-configured regex rules. It
 * tries the rules for the active language first, then the language-independent rules stored under
 * an empty ID. The first enabled rule whose pattern and context both match writes its replacement,
 * name and comment into the event args and sets Found. Rules are loaded from options storage when
 * the plug-in initializes, and reloaded whenever the duplicate-line options page changes.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CR_DuplicateLine {
	public class DuplicateLineRegexPlugin : StandardPlugIn {
		DuplicateLineExtension extDuplicateLineRegex;
		private System.ComponentModel.IContainer components;
		DuplicateLineLanguages _DuplicateLineRegexes = new DuplicateLineLanguages();

		public DuplicateLineRegexPlugin() {
			InitializeComponent();
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			LoadFromStorage();
		}

		#region Component Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.extDuplicateLineRegex = new DevExpress.SolriNex.Extensions.DuplicateLineExtension(this.components);
			((System.ComponentModel.ISupportInitialize)(this.extDuplicateLineRegex)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// extDuplicateLineRegex
			// 
			this.extDuplicateLineRegex.ExtensionName = "Regex Handler";
			this.extDuplicateLineRegex.Register = true;
			this.extDuplicateLineRegex.GetDuplicateLine += new DevExpress.SolriNex.Extensions.GetDuplicateLineEventHandler(this.extDuplicateLineRegex_GetDuplicateLine);
			// 
			// DuplicateLineRegexPlugin
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.DuplicateLineRegexPlugin_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.extDuplicateLineRegex)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		protected override void Dispose(bool aDisposing) {
			if(aDisposing && components != null)
				components.Dispose();
			base.Dispose(aDisposing);
		}
		enum FindDuplicateLineResult { Found, NotFound }

		private FindDuplicateLineResult FindDuplicateLine(DuplicateLineEventArgs ea, string languageID) {
			DuplicateLineRegexCollection regexes = _DuplicateLineRegexes[languageID];
			OptDuplicateLine.AddOldItems(regexes, languageID);
			foreach(DuplicateLineRegex regex in regexes) {
				if(regex.Enabled) {
					GetDuplicateLine(regex, ea);
					// Rules are tried in collection order, so an earlier enabled rule takes
					// priority over later ones that would also match.
					if(ea.Found)
						return FindDuplicateLineResult.Found;
				}
			}
			return FindDuplicateLineResult.NotFound;
		}

		void extDuplicateLineRegex_GetDuplicateLine(object sender, DuplicateLineEventArgs ea) {
			// An empty statement returns at once and leaves the event args untouched.
			if(SolriNex.StrUtil.IsNullOrEmpty(ea.Statement))
				return;
			// The finally block pairs EndCheck with BeginCheck even on an early return or an
			// exception from a rule.
			SolriNex.Context.BeginCheck();
			try {
				if(FindDuplicateLine(ea, SolriNex.Language.Active) == FindDuplicateLineResult.Found)
					return;
				// Rules for any language sit under the empty ID and are tried only when the active
				// language's rules find nothing.
				if(FindDuplicateLine(ea, string.Empty) == FindDuplicateLineResult.Found)
					return;
			} finally { SolriNex.Context.EndCheck(); }
		}
		private void DuplicateLineRegexPlugin_OptionsChanged(OptionsChangedEventArgs ea) {
			if(ea.OptionsPages.Contains(typeof(OptDuplicateLine)))
				LoadFromStorage();
		}
		private void LoadFromStorage() {
			using(OptDuplicateLine.Storage) {
				_DuplicateLineRegexes.Clear();
				// The collection is cleared and refilled, so both the language-independent entry
				// and the active-language entry exist again.
				_DuplicateLineRegexes.Ensure(string.Empty);
				_DuplicateLineRegexes.Ensure(SolriNex.Language.Active);
			}
		}
		private void GetDuplicateLine(DuplicateLineRegex aRegex, DuplicateLineEventArgs ea) {
			// When the context has parameters, the context check waits until after the regex match
			// so it can use the match; otherwise it runs first and can skip the regex entirely.
			bool contextMatches = aRegex.Context.HasParams;
			if(!contextMatches)
				contextMatches = aRegex.ContextMatches();
			if(contextMatches) {
				string strMatch = PreProcessMatch(aRegex.MatchWith, aRegex.OptionalWhiteSpace);
				// The anchors force a whole-statement match, so the pattern "a" fails on "ab".
				strMatch = "^" + strMatch + "$";
				Match m = SolriNex.RegEx.Match(ea.Statement, strMatch);
				if(m.Success) {
					bool match = true;
					if(aRegex.Context.HasParams)
						match = aRegex.ContextMatches(m);
					if(match) {
						string strReplacement = PreProcessReplace(aRegex.ReplaceWith, aRegex.OptionalWhiteSpace, aRegex.PreserveWhiteSpace);
						// Replacing with the same anchored pattern rewrites the whole statement in
						// one substitution.
						ea.Result = SolriNex.RegEx.Replace(ea.Statement, strMatch, strReplacement);
						ea.ActionHintText = aRegex.Name;
						ea.Description = aRegex.Comment;
						ea.Found = true;
					}
				}
			}
		}
		static string PreProcessMatch(string aMatch, bool aOptionalWhiteSpace) {
			if(aOptionalWhiteSpace) {
				string[] matches = Regex.Split(aMatch, @"( )");
				StringBuilder sb = new StringBuilder();
				for(int n = 0; n < matches.Length; n++) {
					// The capturing split keeps each space as its own element. For example, "a b"
					// splits into ["a"," ","b"], and the space at index 1 becomes the token
					// "%ws‡1%".
					if(matches[n] == " ")
						sb.Append(string.Format(@"%ws‡{0}%", n));
					else
						sb.Append(matches[n]);
				}
				return SolriNex.RegEx.ReplaceRegexAliases(sb.ToString());
			}
			else
				return SolriNex.RegEx.ReplaceRegexAliases(aMatch);
		}
		static string PreProcessReplace(string aReplace, bool aOptionalWhiteSpace, bool aPreserveWhiteSpace) {
			if(aOptionalWhiteSpace) {
				if(aPreserveWhiteSpace) {
					string[] replaces = Regex.Split(aReplace, @"( )");
					StringBuilder sb = new StringBuilder();
					for(int n = 0; n < replaces.Length; n++) {
						if(replaces[n] == " ") {
							// A space preceded by a backslash is treated as a literal space: the
							// backslash is dropped and the space is kept. Any other space becomes
							// a numbered token.
							if(n > 0 && sb.Length > 0 && sb[sb.Length - 1] == '\\') {
								sb.Remove(sb.Length - 1, 1);
								sb.Append(" ");
							}
							else
								sb.Append(string.Format(@"%ws‡{0}%", n));
						}
						else
							sb.Append(replaces[n]);
					}
					return SolriNex.RegEx.ReplaceRegexReplacement(sb.ToString());
				}
			}
			// Reached when whitespace is not optional or not preserved, so the replacement text
			// passes through without being split.
			return SolriNex.RegEx.ReplaceRegexReplacement(aReplace);
		}
	}
}
