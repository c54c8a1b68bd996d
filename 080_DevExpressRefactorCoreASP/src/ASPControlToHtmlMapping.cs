using System;
using System.Collections.Specialized;

namespace DevExpress.Refactor.Core.ASP
{
	/// <summary>
	/// The HTML element that an ASP.NET server control renders as, so that a style written for
	/// that element ("input.name", "span.name") is known to apply to the control.
	/// </summary>
	public static class ASPControlToHtmlMapping
	{
		static readonly StringDictionary _HtmlTypes = CreateHtmlTypes();

		static StringDictionary CreateHtmlTypes()
		{
			StringDictionary result = new StringDictionary();
			string[] pairs = {
				"Button", "input", "CheckBox", "input", "FileUpload", "input", "HiddenField", "input",
				"ImageButton", "input", "RadioButton", "input", "TextBox", "input",
				"HyperLink", "a", "LinkButton", "a", "Image", "img", "ImageMap", "img",
				"Label", "span", "Literal", "span", "Localize", "span",
				"Panel", "div", "PlaceHolder", "div", "MultiView", "div", "View", "div", "Wizard", "table",
				"Table", "table", "GridView", "table", "DataGrid", "table", "DetailsView", "table",
				"FormView", "table", "Calendar", "table", "DataList", "table", "Login", "table",
				"CheckBoxList", "table", "RadioButtonList", "table",
				"TableRow", "tr", "TableCell", "td", "TableHeaderCell", "th",
				"DropDownList", "select", "ListBox", "select",
				"BulletedList", "ul", "Repeater", "div", "Menu", "table", "TreeView", "div",
				"RequiredFieldValidator", "span", "RangeValidator", "span", "CompareValidator", "span",
				"RegularExpressionValidator", "span", "CustomValidator", "span", "ValidationSummary", "div"
			};
			for (int i = 0; i < pairs.Length; i += 2)
				result.Add(pairs[i], pairs[i + 1]);
			return result;
		}

		/// <summary>
		/// The element a control tag ("asp:TextBox") renders as ("input"); a tag that is no
		/// known control is returned as it is.
		/// </summary>
		public static string GetHtmlType(string controlTag)
		{
			if (String.IsNullOrEmpty(controlTag))
				return controlTag;
			int colon = controlTag.IndexOf(':');
			string htmlType = _HtmlTypes[colon < 0 ? controlTag : controlTag.Substring(colon + 1)];
			return htmlType != null ? htmlType : controlTag;
		}
	}
}
