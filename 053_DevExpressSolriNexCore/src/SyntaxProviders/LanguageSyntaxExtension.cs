using System.Collections.Specialized;
using DevExpress.ZenmeRix.Controls.Compona.Windows.Forms;

namespace DevExpress.SolriNex.SyntaxProviders
{
	/// <summary>
	/// The syntax of a language as a syntax box shows it, extended with the words the box marks
	/// beside the language's own (the text commands a template editor inserts).
	/// </summary>
	public class LanguageSyntaxExtension
	{
		readonly string _LanguageID;
		readonly StringCollection _Words = new StringCollection();

		public LanguageSyntaxExtension(string languageID)
		{
			_LanguageID = languageID;
		}

		public void AddWord(string word)
		{
			if (!string.IsNullOrEmpty(word) && !_Words.Contains(word))
				_Words.Add(word);
		}

		/// <summary>
		/// Gives the box the language and the words it marks.
		/// </summary>
		public void ApplyTo(SyntaxBoxControl box)
		{
			string[] words = new string[_Words.Count];
			_Words.CopyTo(words, 0);
			box.Language = _LanguageID;
			box.Keywords = words;
		}

		public string LanguageID
		{
			get { return _LanguageID; }
		}
		public StringCollection Words
		{
			get { return _Words; }
		}
	}
}
