/*
 * Answers yes/no questions about the editor state at the caret, mostly by passing a context path
 * to SolriNex.Context.Satisfied and comparing the answer with ContextResult.Yes, and partly by
 * walking the active LanguageElement tree or the caret's left and right text. Static caches are
 * shared by all callers: ancestry results for the current class location, IDisposable verdicts per
 * full type name, and assembly-reference lookups per assembly name. IsArray and IsNullable take a
 * type mnemonic by ref and strip a one-character suffix marker only when they return true. The
 * reference cache is refreshed only when a caller invokes InvalidateProjectReferences.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using System.Text.RegularExpressions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using CodeAnalysis = DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace CR_Training
{
	public class Context
	{
		private const string STR_Control = "Control";
		/// <summary>
		/// Holds InheritsFrom results keyed by class location; it is emptied whenever the active
		/// class location changes, so it only ever holds entries for the location in
		/// _LastClassNameChecked.
		/// </summary>
		private static Hashtable _AncestryCheck = new Hashtable();
		private static string _LastClassNameChecked = String.Empty;
		/// <summary>
		/// Verdicts for types that are in neither known table and that ListHelper could resolve;
		/// unresolved names are never stored here.
		/// </summary>
		private static Hashtable _CacheImplementsIDisposable = new Hashtable();
		/// <summary>
		/// Seeded by the static constructor and checked before the non-implementors table, the
		/// cache and any type resolution, so a name listed here always counts as disposable.
		/// </summary>
		private static Hashtable _KnownIDisposableImplementors = new Hashtable();
		private static Hashtable _KnownIDisposableNonImplementors = new Hashtable();
		/// <summary>
		/// Maps assembly name to whether the active project references it; filled lazily by
		/// ActiveProjectReferencesAssembly.
		/// </summary>
		private static Dictionary<string, bool> _ProjectReferences = new Dictionary<string, bool>();

		/// <summary>
		/// Hashtable.Add throws on a duplicate key, so each name can appear only once per table;
		/// adding a listed name again would make the type initializer fail.
		/// </summary>
		static Context()
		{
			_KnownIDisposableImplementors.Add("System.Data.DataSet", true);
			_KnownIDisposableImplementors.Add("System.Data.DataTable", true);
			_KnownIDisposableImplementors.Add("System.Data.SqlClient.SqlCommand", true);
			_KnownIDisposableImplementors.Add("System.Data.SqlClient.SqlCommandBuilder", true);
			_KnownIDisposableImplementors.Add("System.Data.SqlClient.SqlConnection", true);
			_KnownIDisposableImplementors.Add("System.Data.SqlClient.SqlDataAdapter", true);
			_KnownIDisposableImplementors.Add("System.Data.SqlClient.SqlDataReader", true);
			_KnownIDisposableImplementors.Add("System.Data.SqlClient.SqlTransaction", true);
			_KnownIDisposableImplementors.Add("System.Drawing.Bitmap", true);
			_KnownIDisposableImplementors.Add("System.Drawing.Brush", true);
			_KnownIDisposableImplementors.Add("System.Drawing.Font", true);
			_KnownIDisposableImplementors.Add("System.Drawing.Graphics", true);
			_KnownIDisposableImplementors.Add("System.Drawing.Pen", true);
			_KnownIDisposableImplementors.Add("System.IO.StreamReader", true);
			_KnownIDisposableImplementors.Add("System.IO.StreamWriter", true);
			_KnownIDisposableImplementors.Add("System.Net.FileWebResponse", true);
			_KnownIDisposableImplementors.Add("System.Net.HttpWebResponse", true);
			_KnownIDisposableImplementors.Add("System.Net.WebResponse", true);
			_KnownIDisposableImplementors.Add("System.Threading.ManualResetEvent", true);



			_KnownIDisposableNonImplementors.Add("System.Xml.XmlDocumentType", false);
			_KnownIDisposableNonImplementors.Add("System.Single", false);
			_KnownIDisposableNonImplementors.Add("System.Data.SqlClient.SqlParameter", false);
			_KnownIDisposableNonImplementors.Add("System.Xml.XmlNode", false);
			_KnownIDisposableNonImplementors.Add("System.UInt32", false);
			_KnownIDisposableNonImplementors.Add("System.Drawing.RectangleF", false);
			_KnownIDisposableNonImplementors.Add("System.Drawing.SizeF", false);
			_KnownIDisposableNonImplementors.Add("System.Object", false);
			_KnownIDisposableNonImplementors.Add("System.Int64", false);
			_KnownIDisposableNonImplementors.Add("System.Net.WebRequest", false);
			_KnownIDisposableNonImplementors.Add("System.Collections.Hashtable", false);
			_KnownIDisposableNonImplementors.Add("System.Globalization.GregorianCalendar", false);
			_KnownIDisposableNonImplementors.Add("System.Threading.Monitor", false);
			_KnownIDisposableNonImplementors.Add("System.Data.DataRow", false);
			_KnownIDisposableNonImplementors.Add("System.Double", false);
			_KnownIDisposableNonImplementors.Add("System.EventArgs", false);
			_KnownIDisposableNonImplementors.Add("System.Byte", false);
			_KnownIDisposableNonImplementors.Add("System.Text.StringBuilder", false);
			_KnownIDisposableNonImplementors.Add("System.Xml.XmlElement", false);
			_KnownIDisposableNonImplementors.Add("System.Guid", false);
			_KnownIDisposableNonImplementors.Add("System.Xml.XPath.XPathDocument", false);
			_KnownIDisposableNonImplementors.Add("System.Xml.XmlDocument", false);
			_KnownIDisposableNonImplementors.Add("System.Data.SqlClient.SqlClientPermission", false);
			_KnownIDisposableNonImplementors.Add("System.Int32", false);
			_KnownIDisposableNonImplementors.Add("System.Xml.XmlException", false);
			// This entry and the XmlTextReader and XmlTextWriter entries go into the implementors
			// table even though they sit among the non-implementors.
			_KnownIDisposableImplementors.Add("System.Xml.XmlWriter", true);
			_KnownIDisposableNonImplementors.Add("System.Char", false);
			_KnownIDisposableNonImplementors.Add("System.Data.SqlClient.SqlParameterCollection", false);
			_KnownIDisposableImplementors.Add("System.Xml.XmlTextReader", true);
			_KnownIDisposableNonImplementors.Add("System.Xml.Serialization.XmlSerializer", false);
			_KnownIDisposableNonImplementors.Add("System.Collections.ArrayList", false);
			_KnownIDisposableNonImplementors.Add("System.Exception", false);
			_KnownIDisposableNonImplementors.Add("System.Collections.Specialized.StringCollection", false);
			_KnownIDisposableNonImplementors.Add("System.Collections.Specialized.NameValueCollection", false);
			_KnownIDisposableNonImplementors.Add("System.Drawing.Color", false);
			_KnownIDisposableNonImplementors.Add("System.Net.FileWebRequest", false);
			_KnownIDisposableNonImplementors.Add("System.DateTime", false);
			_KnownIDisposableNonImplementors.Add("System.Threading.ThreadStart", false);
			_KnownIDisposableNonImplementors.Add("System.Net.HttpWebRequest", false);
			_KnownIDisposableNonImplementors.Add("System.IntPtr", false);
			_KnownIDisposableNonImplementors.Add("System.Threading.Thread", false);
			_KnownIDisposableNonImplementors.Add("System.Type", false);
			_KnownIDisposableNonImplementors.Add("System.Drawing.Size", false);
			_KnownIDisposableNonImplementors.Add("System.Int16", false);
			_KnownIDisposableNonImplementors.Add("System.Drawing.PointF", false);
			_KnownIDisposableNonImplementors.Add("System.Decimal", false);
			_KnownIDisposableNonImplementors.Add("System.Boolean", false);
			_KnownIDisposableNonImplementors.Add("System.Drawing.Rectangle", false);
			_KnownIDisposableNonImplementors.Add("System.Xml.XmlAttribute", false);
			_KnownIDisposableNonImplementors.Add("System.Xml.XmlComment", false);
			_KnownIDisposableNonImplementors.Add("System.String", false);
			_KnownIDisposableNonImplementors.Add("System.Text.RegularExpressions.Match", false);
			_KnownIDisposableNonImplementors.Add("System.Xml.XmlText", false);
			_KnownIDisposableImplementors.Add("System.Xml.XmlTextWriter", true);
			_KnownIDisposableNonImplementors.Add("System.Text.RegularExpressions.Regex", false);
			_KnownIDisposableNonImplementors.Add("System.Drawing.Point", false);
		}
		/// <summary>
		/// Scans one character of a camel-case walk and returns true to stop it. Backwards, an
		/// upper-case letter is recorded and the scan continues, and a lower-case letter counts
		/// only after an upper-case one and then stops. Forwards, a lower-case letter is recorded
		/// and the scan continues, and an upper-case letter counts only after a lower-case one and
		/// then stops. Whitespace or a Unicode symbol character also stops the scan.
		/// </summary>
		private static bool FoundMatchOrWhiteSpace(char chr, ref bool foundLowerCase, ref bool foundUpperCase, bool movingForward)
		{
			if ((!movingForward || foundLowerCase) && !foundUpperCase && char.IsUpper(chr))
			{
				foundUpperCase = true;
				return movingForward;
			}
			if ((movingForward || foundUpperCase) && !foundLowerCase && char.IsLower(chr))
			{
				foundLowerCase = true;
				return !movingForward;
			}
			return char.IsWhiteSpace(chr) || char.IsSymbol(chr);
		}
		/// <summary>
		/// Searches the tree depth first for an element of the given type whose name matches
		/// ignoring case; a null list or an empty name gives null.
		/// </summary>
		private static LanguageElement SearchTag(NodeList nodes, LanguageElementType type, string name)
		{
			if (nodes == null)
				return null;

			if (string.IsNullOrEmpty(name))
				return null;

			LanguageElement result = null;
			LanguageElement element;
			for (int i = 0; i < nodes.Count; i++)
			{
				element = (LanguageElement)nodes[i];
				// A later sibling that matches directly replaces an earlier result, so the loop
				// does not stop at the first hit.
				if (element.ElementType == type && string.Compare(element.Name, name, true) == 0)
					result = element;

				// Child lists are searched only while nothing has been found yet.
				if (result == null && element.Nodes.Count > 0)
					result = SearchTag(element.Nodes, type, name);
			}
			return result;
		}

		/// <summary>
		/// Asks SolriNex whether the active class derives from the named type, returning false when
		/// there is no active class. The result is cached under the class location, so a repeated
		/// call at the same location skips the Satisfied query.
		/// </summary>
		public static bool InheritsFrom(string typeFullName)
		{
			Class activeClass = SolriNex.Source.ActiveClass;
			if (activeClass == null)
				return false;

			string currentLocation = activeClass.Location;
			// Still at the same class: reuse the stored answer if one exists, otherwise fall
			// through, compute it and store it.
			if (_LastClassNameChecked == currentLocation)
			{
				if (_AncestryCheck.Contains(currentLocation))
					return (bool)_AncestryCheck[currentLocation];
			}
			else
			{
				// A new class location makes every stored answer stale, so the table is emptied
				// before the new result is added.
				_LastClassNameChecked = currentLocation;
				_AncestryCheck.Clear();
			}
			bool result = false;

			if (!SolriNex.StrUtil.IsNullOrEmpty(typeFullName))
			{
				// A null or empty type name skips the query and is cached as false.
				if (SolriNex.Context.Satisfied(@"Editor\Code\InheritsFrom(" + typeFullName + ")") == ContextResult.Yes)
					result = true;
			}
			_AncestryCheck.Add(currentLocation, result);
			return result;
		}
		public static void InvalidateProjectReferences()
		{
			_ProjectReferences.Clear();
		}

		public static bool InXmlElement(string elementName)
		{
			return SolriNex.Context.Satisfied(string.Format(@"Editor\XML\InSection({0})", elementName)) == ContextResult.Yes;
		}

		/// <summary>
		/// A trailing '[' marks an array mnemonic; for example "s[" becomes "s" and the method
		/// returns true. Without the marker the mnemonic is left unchanged.
		/// </summary>
		public static bool IsArray(ref string mnemonic)
		{
			if (mnemonic == null || mnemonic == string.Empty)
				return false;

			if (mnemonic[mnemonic.Length - 1] == '[')
			{
				mnemonic = mnemonic.Remove(mnemonic.Length - 1, 1);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Lookup order is the known-implementors table, then the known-non-implementors table,
		/// then the cache, and only then resolving the type through ListHelper and asking whether
		/// it is System.IDisposable.
		/// </summary>
		public static bool IsDisposable(string fullTypeName)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(fullTypeName))
				return false;

			if (_KnownIDisposableImplementors.ContainsKey(fullTypeName))
				return true;

			if (_KnownIDisposableNonImplementors.ContainsKey(fullTypeName))
				return false;

			if (_CacheImplementsIDisposable.ContainsKey(fullTypeName))
				return (bool)_CacheImplementsIDisposable[fullTypeName];

			ITypeElement typeElement = ListHelper.FindTypeElement(fullTypeName);
			// An unresolvable name returns false without caching, so a later call tries to resolve
			// it again.
			if (typeElement == null)
				return false;

			bool isDisposable = typeElement.Is("System.IDisposable");
			_CacheImplementsIDisposable.Add(fullTypeName, isDisposable);
			return isDisposable;
		}

		/// <summary>
		/// A trailing '0' marks a nullable mnemonic, and this is honoured only from VS2005 onward.
		/// For example, "x0" becomes "x" and the method returns true only if "x" maps to a value
		/// type; otherwise the mnemonic is left as it was.
		/// </summary>
		public static bool IsNullable(ref string mnemonic)
		{
			if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				return false;

			if (mnemonic == null || mnemonic == string.Empty)
				return false;

			bool result = false;
			if (mnemonic[mnemonic.Length - 1] == '0')
			{
				string valueMnemonic = mnemonic.Remove(mnemonic.Length - 1, 1);
				result = MnemonicIsValueType(valueMnemonic);
				if (result)
					mnemonic = valueMnemonic;
			}
			return result;
		}


		public static bool IsPrimitive(string fullTypeName)
		{
			if (!SolriNex.StrUtil.IsNullOrEmpty(fullTypeName))
			{
				if (SolriNex.Context.Satisfied(@"Editor\Code\Analysis\IsBuiltInType(" + fullTypeName + ")") == ContextResult.Yes)
					return true;
			}
			return false;
		}

		public static bool IsValueType(string typeFullName)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(typeFullName))
				return false;

			return CodeAnalysis.DefaultValueGenerator.IsValueType(typeFullName);
		}

		public static bool LeftTextMatchesRegEx(string regularExpression)
		{
			return SolriNex.Context.Satisfied(@"Editor\Line\Left Text Matches RegEx(" + regularExpression + ")") == ContextResult.Yes;
		}

		/// <summary>
		/// The mnemonic is first mapped to a full type name by ListHelper.GetType, and a null or
		/// empty mapping gives false through IsValueType.
		/// </summary>
		public static bool MnemonicIsValueType(string typeMnemonic)
		{
			return IsValueType(ListHelper.GetType(typeMnemonic));
		}

		public static bool OkayToShowElseTemplates()
		{
			return true;
		}

		/// <summary>
		/// True when the caret is inside a server control's element ("asp:...").
		/// </summary>
		public static bool InASPControl
		{
			get
			{
				// Walks from the active element up through its parents, so a caret nested anywhere
				// inside an "asp:" HTML element counts.
				for (LanguageElement element = SolriNex.Source.Active; element != null; element = element.Parent)
					if (element is HtmlElement && element.Name != null && element.Name.StartsWith("asp:", StringComparison.OrdinalIgnoreCase))
						return true;
				return false;
			}
		}

		public static bool ParentIs(string elementName)
		{
			return SolriNex.Context.Satisfied(string.Format(@"Editor\XML\ParentIs({0})", elementName)) == ContextResult.Yes;
		}
		/// <summary>
		/// Each assembly name is queried once and then served from the cache until
		/// InvalidateProjectReferences runs. The name is a Dictionary key, so it must not be null.
		/// </summary>
		public static bool ActiveProjectReferencesAssembly(string assemblyName)
		{
			if (!_ProjectReferences.ContainsKey(assemblyName))
				_ProjectReferences[assemblyName] = SolriNex.Source.AssemblyReferenced(assemblyName);

			return _ProjectReferences[assemblyName];
		}

		/// <summary>
		/// Value types give false. Otherwise the type is resolved against the active element, and
		/// only a resolved sealed type gives false.
		/// </summary>
		public static bool TypeCanBeInherited(string fullTypeName)
		{
			if (IsValueType(fullTypeName))
				return false;
			SolriNex.Source.GetDeclarationAtCaret(fullTypeName);
			if (ParserServices.HasSourceTreeResolver)
			{
				ITypeElement typeElement = ParserServices.SourceTreeResolver.ResolveType(SolriNex.Source.Active, fullTypeName) as ITypeElement;
				if (typeElement != null)
					return !typeElement.IsSealed;
			}

			// With no resolver or an unresolvable name, the type is assumed to be inheritable.
			return true;
		}

		public static bool ActiveLanguageIsHtml
		{
			get { return string.Compare(SolriNex.Language.Active, "HTML", true) == 0; }
		}
		public static bool ActiveLanguageIsXML
		{
			get { return string.Compare(SolriNex.Language.Active, "XML", true) == 0; }
		}

		public static bool AtLeastVS2005
		{
			get { return SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005); }
		}

		public static bool AtRegion
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Line\At Region End") == ContextResult.Yes || SolriNex.Context.Satisfied(@"Editor\Line\At Region Start") == ContextResult.Yes; }
		}

		public static bool AtStartOfNode
		{
			get
			{
				LanguageElement element = SolriNex.Source.Active;
				if (element == null)
					return false;
				// True only when the caret sits exactly on the first position of the active
				// element's range.
				return element.Range.Start == SolriNex.Caret.SourcePoint;
			}
		}

		public static bool ClipboardHasBoolean
		{
			get { return SolriNex.Clipboard.HasType("System.Boolean"); }
		}
		public static bool ClipboardHasIdentifier
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Clipboard\HasIdentifier") == ContextResult.Yes; }
		}

		public static bool ClipboardHasInteger
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Clipboard\HasInteger") == ContextResult.Yes; }
		}

		public static bool ClipboardHasString
		{
			get { return SolriNex.Clipboard.HasType("System.String"); }
		}

		public static bool EditingConfigFile
		{
			get { return SolriNex.Documents.ActiveFileExt == ".config"; }
		}

		public static bool ExpressionFocusAvailable
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Selection\ExpressionFocus Available") == ContextResult.Yes; }
		}

		public static bool InCase
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Code\InCase") == ContextResult.Yes; }
		}

		public static bool InCodeBlock
		{
			// Composed from the other context checks, so each read issues up to four Satisfied
			// queries.
			get { return (InMethodBlock || InPropertyAccessor) && !InComment && !InString; }
		}
		public static bool InComment
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Code\InComment") == ContextResult.Yes; }
		}

		public static bool InLoop
		{
			get
			{
				LanguageElement element = SolriNex.Source.Active;
				if (element == null)
					return false;
				// True when the active element is itself a loop or has a loop among its ancestors.
				return element.IsLoop || element.ParentLoop != null;
			}
		}
		public static bool InMethodBlock
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Code\InMethodBlock") == ContextResult.Yes; }
		}

		public static bool InParameterBlock
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Code\InParameterBlock") == ContextResult.Yes; }
		}
		public static bool InPropertyAccessor
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Code\InPropertyAccessor") == ContextResult.Yes; }
		}

		/// <summary>
		/// Scans backwards from the caret, then forwards, sharing the two flags across both passes.
		/// For left text "fooBar", the backward scan skips 'r' and 'a' because no upper-case letter
		/// has been seen yet, records 'B', then records 'o' and stops, so the property is true.
		/// With empty left text and right text "fooBar", the forward scan records 'f' and stops on
		/// 'B'.
		/// </summary>
		public static bool InsideIdentifierWithMixedCase
		{
			get
			{
				bool foundLowerCase = false;
				bool foundUpperCase = false;

				// Move backwards
				string leftText = SolriNex.Caret.LeftText;
				if (leftText != null)
				{
					for (int i = leftText.Length - 1; i >= 0; i--)
					{
						char chr = leftText[i];
						if (FoundMatchOrWhiteSpace(chr, ref foundLowerCase, ref foundUpperCase, false))
							break;
					}
				}
				// Both cases found before the caret make the forward scan unnecessary.
				if (foundLowerCase && foundUpperCase)
					return true;

				string rightText = SolriNex.Caret.RightText;
				if (rightText == null)
					return false;

				// Move forwards
				for (int i = 0; i < rightText.Length; i++)
				{
					char chr = rightText[i];
					if (FoundMatchOrWhiteSpace(chr, ref foundLowerCase, ref foundUpperCase, true))
						break;
				}
				// The flags carry the backward pass's findings, so a case seen on either side of
				// the caret counts.
				if (foundLowerCase)
					return foundUpperCase;

				return false;
			}
		}
		public static bool InString
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Code\InString") == ContextResult.Yes; }
		}

		public static bool InSwitch
		{
			get { return SolriNex.Context.Satisfied(@"Editor\Code\InSwitch") == ContextResult.Yes; }
		}

		public static bool InversionIsAvailable
		{
			get { return SolriNex.Context.Satisfied(@"System\Selection Inversion Available") == ContextResult.Yes; }
		}

		public static bool LanguageIsSupported
		{
			get { return SolriNex.Language.ActiveParser != null; }
		}

		public static bool OnEmptyLine
		{
			get
			{
				// During template expansion on an empty line, the answer is yes without reading
				// the line text.
				if (SolriNex.Templates.ExpandingOnEmptyLine)
					return true;

				// A null line or one with only whitespace counts as empty.
				string lineText = SolriNex.Documents.ActiveTextDocument.GetLine(SolriNex.TextViews.Active.Caret.Line);
				if (lineText == null || lineText.Trim() == String.Empty)
					return true;

				return false;
			}
		}
		public static bool ScopeTemplatesAvailable
		{
			get
			{
				// Scope templates are offered only outside comments, strings, method bodies and
				// property accessors. The caret must also be on an empty line, or the left text
				// must match the pattern and the active class must not inherit
				// System.Web.UI.Control.
				return !InComment
					&& !InMethodBlock
					&& !InPropertyAccessor
					&& !InString
					&& (OnEmptyLine || (LeftTextMatchesRegEx(@"^%ws%$") && !InheritsFrom("System.Web.UI.Control")));
			}
		}

		public static bool SmartPasteAvailable
		{
			get { return false; }
		}
	}
}
