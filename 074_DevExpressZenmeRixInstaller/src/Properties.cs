/*
 * Expands bracketed placeholders in registry text from a list of name/value pairs, recursively
 * expanding the values found.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;


namespace DevExpress.ZenmeRix.Installer
{
	public class Properties : CollectionBaseWithInsertRange
	{
		public Property this[int index] { get { return this.InnerList[index] as Property; } }

		public void Add(Property item)
		{
			this.InnerList.Add(item);
		}

		/// <summary>
		/// Matches "[Name]" made of letters, digits or underscores, and also "[]".
		/// </summary>
		const string regularExpression = @"\[[0-9a-zA-Z_]*\]";

		public string FindProperty(System.Text.RegularExpressions.Match m)
		{
			return this.FindProperty(m.Value);
		}

		/// <summary>
		/// Compares the name including its brackets, so Property.Name must be stored as "[Root]".
		/// The first match wins and unknown names come back unchanged. With
		/// "[Root]"="Software\[Co]" and "[Co]"="X", "[Root]\Keys" becomes "Software\X\Keys".
		/// </summary>
		public string FindProperty(string propertyName)
		{
			System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(regularExpression);
			foreach (Property prop in this)
			{
				if (prop.Name == propertyName)
				{
					string RegRoot = regEx.Replace(prop.Value, 
						new System.Text.RegularExpressions.MatchEvaluator(this.FindProperty));
					return RegRoot;
				}
			}
			return propertyName;
		}

		public string Process(string line)
		{
			// Null passes through, so missing XML attributes stay null.
			if (line == null)
				return null;
			System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(regularExpression);
			return regEx.Replace(line, 
				new System.Text.RegularExpressions.MatchEvaluator(this.FindProperty));
		}
	}

	public class Property
	{
		[System.Xml.Serialization.XmlAttribute]
		public string Name;
		[System.Xml.Serialization.XmlAttribute]
		public string Value;
	}
}
