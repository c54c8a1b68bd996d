using System;
using System.Text;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Pieces of the HTML that the tutorial content providers write into the user guide's pages:
	/// paragraphs, tables whose rows alternate their shading, code, and command links, which the
	/// user guide follows as !L~command(Name=Value,...)~page (the page's parameters in parentheses).
	/// </summary>
	public sealed class Html
	{
		const string STR_RowColor = "#F0F0F8";

		Html()
		{
		}

		public static string br()
		{
			return "<br>";
		}
		public static string p(string text)
		{
			return "<p>" + text + "</p>";
		}
		public static string h3(string text)
		{
			return "<h3>" + text + "</h3>";
		}
		public static string h4(string text)
		{
			return "<h4>" + text + "</h4>";
		}
		public static string RedText(string text)
		{
			return "<font color=\"red\">" + text + "</font>";
		}
		/// <summary>
		/// The description of an extension, or, when it has none, a line naming its class.
		/// </summary>
		public static string GetDescription(string description, string className)
		{
			if (String.IsNullOrEmpty(description))
				return "No description (" + className + ").";
			return GetDescription(description);
		}
		/// <summary>
		/// The parameters of an extension (of the class named), one a row; a line saying there
		/// are none when it has none.
		/// </summary>
		public static string ParameterTable(ParameterCollection parameters, string className)
		{
			if (parameters == null || parameters.Count == 0)
				return p(className + " takes no parameters.");
			StringBuilder result = new StringBuilder(TableStart());
			result.Append(HeaderRow("Parameter", "Description", "Optional", "Default"));
			int row = 0;
			foreach (Parameter parameter in parameters)
				result.Append(Row(ref row, Bold(parameter.Name), GetDescription(parameter.Description), parameter.Optional.ToString(), Convert.ToString(parameter.DefaultValue)));
			return result.Append(TableEnd()).ToString();
		}
		public static string Code(string text)
		{
			return "<code>" + text + "</code>";
		}
		public static string TableStart()
		{
			return "<table border=\"0\" cellspacing=\"0\" cellpadding=\"3\">";
		}
		public static string TableEnd()
		{
			return "</table>";
		}
		public static string HeaderRow(params string[] cells)
		{
			StringBuilder result = new StringBuilder("<tr>");
			foreach (string cell in cells)
				result.Append("<th align=\"left\">").Append(cell).Append("</th>");
			return result.Append("</tr>").ToString();
		}
		/// <summary>
		/// A row of cells; every other row (counted in row) is shaded.
		/// </summary>
		public static string Row(ref int row, params object[] cells)
		{
			StringBuilder result = new StringBuilder(row % 2 == 1 ? "<tr bgcolor=\"" + STR_RowColor + "\">" : "<tr>");
			row++;
			foreach (string cell in cells)
				result.Append("<td valign=\"top\">").Append(cell).Append("</td>");
			return result.Append("</tr>").ToString();
		}
		public static string nbsp()
		{
			return "&nbsp;";
		}
		public static string Bold(string text)
		{
			return "<b>" + text + "</b>";
		}
		public static string BlueText(string text)
		{
			return "<font color=\"blue\">" + text + "</font>";
		}
		public static string img(string source)
		{
			return "<img border=\"0\" src=\"" + source + "\">";
		}
		public static string Link(string target, string text)
		{
			return String.Format("<a href=\"{0}\">{1}</a>", target, text);
		}
		/// <summary>
		/// The description of an item, as a paragraph of its own.
		/// </summary>
		public static string GetDescription(string text)
		{
			return p(text);
		}
		/// <summary>
		/// The head of a page: its picture beside its title.
		/// </summary>
		public static string GetTitleTable(string image, string title)
		{
			return "<table border=\"0\" cellspacing=\"0\" cellpadding=\"3\"><tr><td>" + img(image) + "</td><td><h2>" + title + "</h2></td></tr></table>";
		}
		/// <summary>
		/// A link that runs the command with no parameters and shows the page.
		/// </summary>
		public static string CommandLink(string command, string page, string text)
		{
			return CommandLink(command, String.Empty, page, text);
		}
		/// <summary>
		/// A link that runs the command with the page's parameters (decoration, "(Name=Value)") and
		/// shows the page.
		/// </summary>
		public static string CommandLink(string command, string decoration, string page, string text)
		{
			return String.Format("<a href=\"!L~{0}{1}~{2}\">{3}</a>", command, decoration, page, text);
		}
	}
}
