/*
 * Rewrites text by finding tags with one regular expression per registered tag name, then
 * replacing each match with what a caller-supplied delegate returns. KnownUserGudeTags builds a
 * TagHandler whose pattern has the tag name inserted. UserGuideTags keeps handlers in registration
 * order, and Process passes the text through Replacer.Run once per handler, so each handler sees
 * the previous one's output. For every match, the Replacer fills a TagArguments with the attribute
 * pairs and any enclosed content, calls the handler, and splices the returned Source over either
 * the whole tag or one attribute value.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Diagnostics;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.General;

namespace BriteLio {
	/// <summary>
	/// FullTag replaces the entire matched tag; AttributeValue replaces only the value text of the
	/// attribute named in the result.
	/// </summary>
	public enum ReplaceType { FullTag, AttributeValue }
	public delegate TagHandleResult HandleTagDelegate(TagArguments args);
	public class TagArguments {
		/// <summary>
		/// A name repeated in one tag is added twice, so NameValueCollection returns both values
		/// joined by a comma: a="1" a="2" reads as "1,2".
		/// </summary>
		public NameValueCollection Attributes = new NameValueCollection();
		/// <summary>
		/// Only content tags fill this; the simple and HTML patterns have no content group, so it
		/// stays empty for them.
		/// </summary>
		public string Contents = "";
	}
	public class TagHandleResult {
		public readonly ReplaceType ReplaceType = ReplaceType.FullTag;
		public readonly string AttributeName = null;
		public readonly string Source;
		/// <summary>
		/// If type is AttributeValue here, AttributeName stays null, no attribute matches it and
		/// the tag is left unchanged.
		/// </summary>
		public TagHandleResult(ReplaceType type, string source) {
			ReplaceType = type;
			Source = source;
		}
		/// <summary>
		/// The attribute is looked up by exact, case-sensitive name; if the tag lacks it, that
		/// match is left unchanged.
		/// </summary>
		public TagHandleResult(string attribute, string source) {
			AttributeName = attribute;
			ReplaceType = ReplaceType.AttributeValue;
			Source = source;
		}
		public TagHandleResult(string source) {
			Source = source;
		}
	}
	public class TagHandler {
		private string _Name;
		private string _Pattern;
		private HandleTagDelegate _Delegate;
		public TagHandler(string name, string pattern, HandleTagDelegate tagDelegate) {
			this._Name = name;
			this._Pattern = pattern;
			this._Delegate = tagDelegate;
		}
		/// <summary>
		/// Returns null when no delegate is set or the delegate throws; the exception is logged,
		/// not rethrown, and a null result leaves the match untouched.
		/// </summary>
		public TagHandleResult Apply(TagArguments args) {
			try {
				if(this.Delegate != null)
					return this.Delegate(args);
			}
			catch(Exception e) {
				Log.SendException(string.Format("Exception has occured while trying to apply {0} tag.",
					Name), e);
			}
			return null;
		}
		public string Name {
			get { return this._Name; }
			set {
				if(this._Name == value)
					return;

				this._Name = value;

			}
		}
		public string Pattern {
			get { return this._Pattern; }
		}
		public HandleTagDelegate Delegate {
			get { return this._Delegate; }
			set {
				if(this._Delegate == value)
					return;

				this._Delegate = value;

			}
		}
	}
	public class KnownUserGudeTags {
		/// <summary>
		/// {0} is filled with the tag name as raw regex text, so characters such as a dot in the
		/// name act as regex syntax. Values may be quoted with " or &amp;quot;, and the lazy value
		/// group stops at the first closing quote. With name "note" this matches [note title="x"/].
		/// </summary>
		private const string STR_SimpleTagPattern = "\\[(?<tag>{0})\\s*((?<attrib>((?<name>\\w*)\\s*=\\s*(\"|&quot;)(?<value>.*?)(\"|&quot;)))\\s*)*/\\]";
		/// <summary>
		/// The lazy content group ends at the first [/name], so a nested tag of the same name does
		/// not pair with its own closer.
		/// </summary>
		private const string STR_ContentTagPattern = "\\[(?<tag>{0})\\s*((?<attrib>((?<name>\\w*)\\s*=\\s*(\"|&quot;)(?<value>.*?)(\"|&quot;)))\\s*)*\\](?<content>.*?)\\[/{0}\\]";
		private const string STR_HtmlTagPattern = "\\<(?<tag>{0})\\s*((?<attrib>((?<name>\\w*)\\s*=\\s*(\"|&quot;)(?<value>.*?)(\"|&quot;)))\\s*)*(\\>|/\\>)";
		private KnownUserGudeTags() {
		}
		private static string Format(string pattern, params string[] args) {
			return string.Format(pattern, args);
		}
		private static TagHandler CreateHandler(string name, string pattern, HandleTagDelegate tagDelegate) {
			return new TagHandler(name, Format(pattern, name), tagDelegate);
		}
		public static TagHandler CreateTagHandler(string name, HandleTagDelegate tagDelegate) {
			return CreateHandler(name, STR_SimpleTagPattern, tagDelegate);
		}
		public static TagHandler CreateContentTagHandler(string name, HandleTagDelegate tagDelegate) {
			return CreateHandler(name, STR_ContentTagPattern, tagDelegate);
		}
		public static TagHandler CreateHtmlTagHandler(string name, HandleTagDelegate tagDelegate) {
			return CreateHandler(name, STR_HtmlTagPattern, tagDelegate);
		}
	}
	public class Replacer {
		#region Constants
		private const string STR_InvalidAttributeList = "Invalid attribute list in tag ";
		private const string STR_Content = "content";
		private const string STR_Value = "value";
		private const string STR_Name = "name";
		#endregion
		private Replacer() {
		}
		/// <summary>
		/// Because names and values are checked to have equal counts, the index found here is also
		/// the index of the matching value capture; -1 if absent.
		/// </summary>
		private static int GetCapture(Group group, string name) {
			if(group == null || name == null)
				return -1;

			for(int i = 0; i < group.Captures.Count; i++) {
				if(group.Captures[i].Value == name)
					return i;
			}
			return -1;
		}
		private static string ReplaceMatches(MatchCollection matches, TagHandler handler, string content) {
			string _content_ = content;
			// One TagArguments is reused and cleared for every match, so a delegate that keeps the
			// reference will see it change.
			TagArguments args = new TagArguments();
			// Matches are handled from last to first so splicing only shifts text after the
			// earlier matches: with tags at 10 and 30, replacing at 30 first leaves position 10
			// valid.
			for(int i = matches.Count - 1; i >= 0 ; --i) {
				args.Attributes.Clear();
				Match match = matches[i];
				Group names = match.Groups[STR_Name];
				Group values = match.Groups[STR_Value];
				args.Contents = match.Groups[STR_Content].Value;
				// Thrown outside Apply's catch, so it propagates out of UserGuideTags.Process.
				if(names.Captures.Count != values.Captures.Count)
					throw new Exception(STR_InvalidAttributeList + handler.Name);
				int j;
				for(j = 0; j < names.Captures.Count; j++) {
					args.Attributes.Add(names.Captures[j].Value, values.Captures[j].Value);
				}
				TagHandleResult result = handler.Apply(args);
				if(result != null) {
					int index = match.Index;
					int length = match.Length;
					if(result.ReplaceType == ReplaceType.AttributeValue) {
						int tmp = GetCapture(names, result.AttributeName);
						if(tmp < 0 || tmp >= values.Captures.Count)
							continue;
						Capture capture = values.Captures[tmp];
						index = capture.Index;
						length = capture.Length;
					}
					_content_ = _content_.Remove(index, length).Insert(index, result.Source);
				}
			}
			return _content_;
		}
		private static string ReplaceTag(TagHandler handler, string text) {
			if(handler == null)
				return text;
			string content = text;
			string pattern = handler.Pattern;
			// Singleline lets '.' cross line breaks, so content and attribute values may span
			// lines.
			MatchCollection matches = Regex.Matches(content, pattern, RegexOptions.Singleline);
			return ReplaceMatches(matches, handler, content);
		}
		public static string Run(string content, TagHandler handler) {
			if(handler == null)
				return content;
			return ReplaceTag(handler, content);
		}
	}
	public class UserGuideTags {
		private ArrayList _Handlers;
		public UserGuideTags() {
			this._Handlers = new ArrayList();
		}
		public void AddTag(string name, HandleTagDelegate tagDelegate) {
			TagHandler handler = KnownUserGudeTags.CreateTagHandler(name, tagDelegate);
			this._Handlers.Add(handler);
		}
		public void AddContentTag(string name, HandleTagDelegate tagDelegate) {
			TagHandler handler = KnownUserGudeTags.CreateContentTagHandler(name, tagDelegate);
			this._Handlers.Add(handler);
		}
		public void AddHtmlTag(string name, HandleTagDelegate tagDelegate) {
			TagHandler handler = KnownUserGudeTags.CreateHtmlTagHandler(name, tagDelegate);
			this._Handlers.Add(handler);
		}
		public string Process(string content) {
			// Null and empty input both yield an empty string without running any handler.
			if(content == null || content.Length == 0)
				return string.Empty;
			string result = content;
			int count = this._Handlers.Count;
			for(int i = 0; i <count; i++) {
				TagHandler handler = (TagHandler)this._Handlers[i];
				result = Replacer.Run(result, handler);
			}
			return result;
		}
	}
}
