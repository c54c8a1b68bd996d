/*
 * Maps CSS property declarations to web control attribute names for the skin conversion.
 * Dictionary keys are plain property names, or "name:value" for five keyword values (bold, italic,
 * overline, line-through, underline), where the value picks a boolean attribute. IsStyleProperty
 * builds the key and checks whether it exists. ExtractAttributeFromProperty builds the same key to
 * look up the attribute name, and sets the value to "True" for keywords or to the value's Name
 * otherwise.
 */
namespace Refactor_ConvertToSkin
{
    using DevExpress.SolriNex.StructuralParser;
    using System.Collections.Generic;

    internal static class PropertyHelper
	{
		static PropertyHelper()
		{
			nameDictionary = new Dictionary<string, string>();
			InitializeDictionary();
		}

		private static Dictionary<string, string> nameDictionary;
		private static void InitializeDictionary()
		{
			nameDictionary.Add("background-color", "BackColor");
			nameDictionary.Add("border-color", "BorderColor");
			nameDictionary.Add("border-style", "BorderStyle");
			nameDictionary.Add("border-width", "BorderWidth");
			nameDictionary.Add("font-weight:bold", "Font-Bold");
			nameDictionary.Add("font-style:italic", "Font-Italic");
			nameDictionary.Add("font-family", "Font-Names");
			nameDictionary.Add("font-size", "Font-Size");
			nameDictionary.Add("color", "ForeColor");
			nameDictionary.Add("height", "Height");
			nameDictionary.Add("width", "Width");
			nameDictionary.Add("text-decoration:overline", "Font-Overline");
			nameDictionary.Add("text-decoration:line-through", "Font-Strikeout");
			nameDictionary.Add("text-decoration:underline", "Font-Underline");
		}

		/// <summary>
		/// font-weight: bold gives "font-weight:bold", mapped to Font-Bold, while font-weight:
		/// normal gives "font-weight", which is not a key, so that property stays in the CSS.
		/// </summary>
		private static bool IsActualValue(object value)
		{
			if (value.ToString().ToLower() == "bold" ||
				value.ToString().ToLower() == "italic" ||
				value.ToString().ToLower() == "overline" ||
				value.ToString().ToLower() == "line-through" ||
				value.ToString().ToLower() == "underline")
				return true;
			else return false;
		}

		private static string GetAttributeName(string key)
		{
			foreach (KeyValuePair<string, string> pair in nameDictionary)
				if (pair.Key == key) return pair.Value;
			return string.Empty;
		}

		public static bool IsStyleProperty(CssPropertyDeclaration property)
		{
			string name = "";
			// Only the last value decides the key; a property with no values gives "" and is
			// rejected.
			foreach (object value in property.Values)
			{
				name = property.Name;
				if (IsActualValue(value)) name = name + ":" + value;
			}
			return nameDictionary.ContainsKey(name);
		}

		private static string GetValueName(LanguageElement value)
		{
			return value.Name;
		}

		public static HtmlAttribute ExtractAttributeFromProperty(CssPropertyDeclaration property)
		{
			HtmlAttribute attribute = new HtmlAttribute();
			foreach (object value in property.Values)
			{
				string name = property.Name;
				if (IsActualValue(value))
				{
					name = name + ":" + value.ToString();
					attribute.Value = "True";
				}
				else attribute.Value = GetValueName(value as LanguageElement);
				attribute.Name = GetAttributeName(name);
			}
			return attribute;
		}
    }
}
