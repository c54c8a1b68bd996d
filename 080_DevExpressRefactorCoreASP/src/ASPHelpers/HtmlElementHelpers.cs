/*
 * Finds HTML elements in a parsed node tree by type, name, id and attribute criteria.
 * TagSearchParameters holds the criteria, and its Match runs a fixed chain of checks over one
 * shared hit flag; each check skips itself when its criterion is empty or when an earlier check
 * has already failed. HtmlHelper walks a NodeList depth first, recursing into the children of
 * every LanguageElement, and uses Match either to collect every hit or to stop at the first one.
 * The wrappers for type, name, id and attribute only build a parameter object and call
 * GetSpecificTagsList.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers
{
	public class TagSearchParameters
	{
		#region Private Fields

		private string _SearchName;
		private HtmlElementType _SearchType;
		private string _SearchId;
		private string _SearchAttributeName;
		private string _SearchAttributeValue;
		/// <summary>
		/// True only for the constructor without a type; in that case any HtmlElementType passes.
		/// </summary>
		private bool _SkipTypeValidation;

		#endregion

		#region Public Constructors

		public TagSearchParameters(HtmlElementType type, string name, string id, string attributeName, string attributeValue)
		{
			this._SearchType = type;
			this._SearchName = name;
			this._SearchId = id;
			this._SearchAttributeName = attributeName;
			this._SearchAttributeValue = attributeValue;
			this._SkipTypeValidation = false;
		}

		/// <summary>
		/// Special constructor for parameters without type specification.
		/// </summary>
		public TagSearchParameters(string name, string id, string attributeName, string attributeValue)
		{
			// Sets the type through the property to its default value, which Match ignores because
			// _SkipTypeValidation is true.
			this.SearchType = default(HtmlElementType);
			this._SearchName = name;
			this._SearchId = id;
			this._SearchAttributeName = attributeName;
			this._SearchAttributeValue = attributeValue;
			this._SkipTypeValidation = true;
		}

		#endregion

		#region Private Methods

		private void MatchType(HtmlElement element, ref bool hit)
		{
			if (hit == false)
				return;

			// The type check is exact equality with the element's HtmlElementType and has no empty
			// case, so it runs whenever type validation is on.
			if (this._SearchType != element.HtmlElementType)
			{
				hit = false;
			}
		}

		private void MatchId(HtmlElement element, ref bool hit)
		{
			if (String.IsNullOrEmpty(_SearchId))
				return;

			if (hit == false)
				return;

			string id = IDHelper.GetHtmlElementId(element);

			// The id comes from the element's id attribute and is compared without regard to case;
			// an element without an id fails whenever an id is being searched for.
			if (String.IsNullOrEmpty(id) || String.Compare(id, _SearchId, true) != 0)
			{
				hit = false;
			}
		}

		private void MatchName(HtmlElement element, ref bool hit)
		{
			if (String.IsNullOrEmpty(_SearchName))
				return;

			if (hit == false)
				return;


			// Unlike the id check, this is an ordinal, case-sensitive comparison, so Div does not
			// match div.
			if (this._SearchName != element.Name)
			{
				hit = false;
			}
		}

		private void MatchAttributeName(HtmlElement element, ref bool hit)
		{
			if (String.IsNullOrEmpty(_SearchAttributeName))
				return;

			if (hit == false)
				return;

			HtmlAttribute attrib = AttributeHelper.GetAttributeWithSpecificName(element, _SearchAttributeName);

			if (attrib == null)
			{
				hit = false;
			}
		}

		private void MatchAttributeValue(HtmlElement element, ref bool hit)
		{
			if (String.IsNullOrEmpty(_SearchAttributeValue))
				return;

			if (hit == false)
				return;

			// Looks for any attribute holding this value, ignoring case and independent of
			// _SearchAttributeName, so the name and the value may be satisfied by two different
			// attributes.
			HtmlAttribute attrib = AttributeHelper.GetAttributeWithSpecificValue(element, _SearchAttributeValue);

			if (attrib == null)
			{
				hit = false;
			}
		}

		#endregion

		#region Public Methods

		public bool Match(HtmlElement element)
		{
			bool hit = true;

			// A null element leaves hit true, so Match reports it as a match.
			if (element == null)
				return hit;

			// Every criterion must pass; once hit is false, each later check returns immediately.
			if (!this._SkipTypeValidation)
				MatchType(element, ref hit);

			MatchId(element, ref hit);
			MatchName(element, ref hit);
			MatchAttributeName(element, ref hit);
			MatchAttributeValue(element, ref hit);

			return hit;
		}

		#endregion

		#region Properties

		public string SearchAttributeName
		{
			get { return _SearchAttributeName; }
			set { _SearchAttributeName = value; }
		}

		public string SearchAttributeValue
		{
			get { return _SearchAttributeValue; }
			set { _SearchAttributeValue = value; }
		}

		public string SearchId
		{
			get { return _SearchId; }
			set { _SearchId = value; }
		}

		public string SearchName
		{
			get { return _SearchName; }
			set { _SearchName = value; }
		}

		public HtmlElementType SearchType
		{
			get { return _SearchType; }
			set { _SearchType = value; }
		}

		#endregion

	}

	public class HtmlHelper
	{
		#region Public Methods

		#region Search Methods

		public static void SearchTags(NodeList scope, TagSearchParameters param, List<HtmlElement> collection)
		{
			if (scope == null)
				return;

			if (param == null)
				return;

			if (collection == null)
				return;

			// Pre-order traversal: an element is tested before its children, and the children of a
			// matched element are searched as well, so nested matches are all collected.
			for (int i = 0; i < scope.Count; i++)
			{
				// Entries that are not LanguageElements are skipped together with everything below
				// them.
				LanguageElement element = scope[i] as LanguageElement;

				if (element != null)
				{
					if (element is HtmlElement)
					{
						if (param.Match((HtmlElement)element))
							collection.Add((HtmlElement)element);
					}

					if (element.Nodes.Count > 0)
						SearchTags(element.Nodes, param, collection);
				}
			}
		}

		public static HtmlElement SearchFirstTagSpecified(NodeList scope, TagSearchParameters param)
		{
			if (scope == null)
				return null;

			if (param == null)
				return null;

			for (int i = 0; i < scope.Count; i++)
			{
				LanguageElement element = scope[i] as LanguageElement;

				if (element != null)
				{
					if (element is HtmlElement)
					{
						if (param.Match((HtmlElement)element))
							return element as HtmlElement;
					}

					if (element.Nodes.Count > 0)
					{
						// The first hit in pre-order wins; a child subtree is searched completely
						// before the next sibling is tested.
						HtmlElement desireable = SearchFirstTagSpecified(element.Nodes, param);

						if (desireable != null)
							return desireable;
					}
				}
			}

			return null;
		}

		public static List<HtmlElement> GetSpecificTagsList(NodeList scope, TagSearchParameters param)
		{
			// Returns an empty list, not null, for a null scope or parameter.
			List<HtmlElement> lst = new List<HtmlElement>();

			if (scope == null)
				return lst;

			if (param == null)
				return lst;

			SearchTags(scope, param, lst);

			return lst;
		}

		public static List<HtmlElement> GetTagsWithSpecificType(NodeList scope, HtmlElementType type)
		{
			// Empty strings turn off the name, id and attribute checks, leaving only the type
			// test.
			TagSearchParameters param = new TagSearchParameters(type, string.Empty, string.Empty, string.Empty, string.Empty);

			return GetSpecificTagsList(scope, param);
		}

		public static List<HtmlElement> GetTagsWithSpecificName(NodeList scope, string name)
		{
			// The constructor without a type skips the type test, so only the name decides.
			TagSearchParameters param = new TagSearchParameters(name, string.Empty, string.Empty, string.Empty);

			return GetSpecificTagsList(scope, param);
		}

		public static List<HtmlElement> GetTagsWithSpecificTypeAndID(NodeList scope, HtmlElementType type, string id)
		{
			TagSearchParameters param = new TagSearchParameters(type, string.Empty, id, string.Empty, string.Empty);

			return GetSpecificTagsList(scope, param);
		}

		public static List<HtmlElement> GetTagsWithSpecificAttributeName(NodeList scope, string attributeName)
		{
			TagSearchParameters param = new TagSearchParameters(string.Empty, string.Empty, attributeName, string.Empty);

			return GetSpecificTagsList(scope, param);
		}

		public static List<HtmlElement> GetTagsWithSpecificTypeAndAttributeName(NodeList scope, HtmlElementType type, string attributeName)
		{
			TagSearchParameters param = new TagSearchParameters(type, string.Empty, string.Empty, attributeName, string.Empty);

			return GetSpecificTagsList(scope, param);
		}

		public static List<HtmlElement> GetTagsWithSpecificAttribute(NodeList scope, HtmlElementType type, HtmlAttribute attribute)
		{
			// Returns null here rather than the empty list that the other wrappers produce.
			if (attribute == null)
				return null;

			// Both the attribute's name and its value become criteria; the value may be found on
			// any attribute of the element.
			TagSearchParameters param = new TagSearchParameters(type, string.Empty, string.Empty, attribute.Name, attribute.Value);

			return GetSpecificTagsList(scope, param);
		}

		public static SourceRange GetAttributesFullRange(HtmlElement element)
		{
			if (element == null)
				return SourceRange.Empty;

			HtmlAttributeCollection attribs = element.Attributes;

			if (attribs == null)
				return SourceRange.Empty;

			if (attribs.Count <= 0)
				return SourceRange.Empty;

			// Spans from the start of the first attribute to the end of the last, in collection
			// order; attributes at 2:5 to 2:15 and 2:16 to 2:30 give 2:5 to 2:30.
			SourceRange fullRange = new SourceRange(attribs[0].Range.Start, attribs[attribs.Count - 1].Range.End);

			return fullRange;
		}

	public static bool ScopeHasHtmlElement(NodeList scope, string name) 
		{  
			if ( scope == null ) 
				return false;  
   
			if (string.IsNullOrEmpty(name))  
				return false;  
   
			// Searches the whole subtree, not just the top level, and matches the name
			// case-sensitively.
			List<HtmlElement> elements = GetTagsWithSpecificName(scope, name);  
   
			return ( elements != null ) && ( elements.Count > 0 );  
		}

	public static bool ScopeHasHtmlElement(NodeList scope, HtmlElementType type) 
		{  
			if ( scope == null ) 
				return false;  
   
			List<HtmlElement> elements = GetTagsWithSpecificType(scope, type);  
   
			// True when at least one element of the type exists anywhere under the scope.
			return ( elements != null ) && ( elements.Count > 0 );  
		}

		#endregion

		#endregion
	}
}
