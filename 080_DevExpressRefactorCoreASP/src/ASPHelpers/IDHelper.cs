/*
 * Reads an element's id from its id attribute, returning an empty string when the attribute is
 * missing or empty, and gathers the non-empty ids of a set of elements into a list. Both list
 * methods return null for null input and keep duplicates in their original order.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;


namespace DevExpress.Refactor.Core.ASP.ASPHelpers
{
	public class IDHelper
	{
		#region public functional

		public static string GetHtmlElementId(HtmlElement element)
		{
			if (element == null)
				return string.Empty;

			HtmlAttribute desireable = AttributeHelper.GetAttributeWithSpecificName(element, "id");

			if (desireable == null)
				return string.Empty;

			if (String.IsNullOrEmpty(desireable.Value))
				return string.Empty;

			return desireable.Value;
		}

		public static List<string> GetAllElementIdInScope(NodeList scope)
		{
			if (scope == null)
				return null;

			List<string> list = new List<string>();

			// Looks only at the direct entries of the NodeList; nested elements are not visited.
			for (int i = 0; i < scope.Count; i++)
			{
				HtmlElement element = scope[i] as HtmlElement;

				if (element != null)
				{

					string id = GetHtmlElementId(element);

					if (!string.IsNullOrEmpty(id))
						list.Add(id);
				}
			}

			return list;
		}


		public static List<string> GetAllElementIdInScope(List<HtmlElement> scope)
		{
			if (scope == null)
				return null;

			List<string> list = new List<string>();

			foreach (HtmlElement element in scope)
			{
				string id = GetHtmlElementId(element);

				if (!string.IsNullOrEmpty(id))
					list.Add(id);
			}

			return list;
		}

		#endregion
	}
}
