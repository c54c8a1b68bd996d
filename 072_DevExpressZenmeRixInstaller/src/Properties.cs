/*
 * Expands bracketed tokens like [Dir] in text from the held properties, expanding each found value
 * again; unknown tokens stay unchanged.
 */
using System;
using System.Text.RegularExpressions;
namespace DevExpress.ZenmeRix.Installer {
	public class Properties : CollectionBaseWithInsertRange {
		const string regularExpression = @"\[[0-9a-zA-Z_]*\]";
		public Property this[int index] { get { return InnerList[index] as Property; } }
		public void Add(Property item) { InnerList.Add(item); }
		public string FindProperty(Match m) { return FindProperty(m.Value); }
		public string FindProperty(string propertyName) {
			Regex re =new Regex(regularExpression);
			foreach (Property p in this) {
				// Match text includes the brackets, so names are compared as "[Dir]"; the first
				// equal name wins.
				if(p.Name == propertyName) { 
					return re.Replace( p.Value, new MatchEvaluator(FindProperty));
				}
			}
			return propertyName;
		}
		public String Process(string line) {
			Regex re =new Regex(regularExpression);
			return re.Replace(line, new MatchEvaluator(FindProperty));
		}
	}
}
