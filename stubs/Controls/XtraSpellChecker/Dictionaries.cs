// Stand-in for the control suite's spell checker (DevExpress.ZenmeRix.Controls.XtraSpellChecker): its dictionaries.
// A plain word list (the custom dictionary, which takes new words), an ISpell word list with its affix file and
// an OpenOffice (Hunspell) word list with its affix file; the affix rules make the forms of each flagged word.
// The spell checker's files and fragment 066 need each other, so they build together into part 066's assembly
// (066_DevExpressZenmeRixControlsXtraSp/DevExpress.ZenmeRix.Controls.XtraSpellChecker.csproj).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	public abstract class SpellCheckerDictionaryBase {
		readonly HashSet<string> words = new HashSet<string>(StringComparer.Ordinal);
		readonly HashSet<string> lowerWords = new HashSet<string>(StringComparer.Ordinal);
		string alphabet;
		public string DictionaryPath { get; set; }
		public string AlphabetPath { get; set; }
		public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
		public Encoding Encoding { get; set; } = Encoding.Default;
		public bool CaseSensitive { get; set; }
		public bool Loaded { get; private set; }
		/// <summary>
		/// The letters suggestions are made of: those of the alphabet file, else those of the words.
		/// </summary>
		public string Alphabet {
			get {
				if(alphabet == null) {
					HashSet<char> letters = new HashSet<char>();
					foreach(string word in words) foreach(char letter in word.ToLower(Culture)) if(char.IsLetter(letter)) letters.Add(letter);
					alphabet = new string(new List<char>(letters).ToArray());
				}
				return alphabet;
			}
		}
		public void Load() {
			words.Clear();
			lowerWords.Clear();
			alphabet = null;
			if(!string.IsNullOrEmpty(AlphabetPath) && File.Exists(AlphabetPath)) alphabet = File.ReadAllText(AlphabetPath, Encoding).Trim().ToLower(Culture);
			LoadWords();
			Loaded = true;
		}
		protected abstract void LoadWords();
		protected void AddLoadedWord(string word) {
			if(word.Length == 0) return;
			words.Add(word);
			lowerWords.Add(word.ToLower(Culture));
		}
		/// <summary>
		/// Whether the word is in the dictionary: as written when the dictionary is case sensitive (a capital at
		/// the start of a known lower-case word still counts), in any case otherwise.
		/// </summary>
		public virtual bool FindWord(string word) {
			if(!CaseSensitive) return lowerWords.Contains(word.ToLower(Culture));
			if(words.Contains(word)) return true;
			return word.Length > 0 && char.IsUpper(word[0]) && words.Contains(char.ToLower(word[0], Culture) + word.Substring(1));
		}
		public IEnumerable<string> Words { get { return words; } }
	}

	/// <summary>
	/// A plain list of words, one a line; new words are appended to its file.
	/// </summary>
	public class SpellCheckerCustomDictionary : SpellCheckerDictionaryBase {
		protected override void LoadWords() {
			if(string.IsNullOrEmpty(DictionaryPath) || !File.Exists(DictionaryPath)) return;
			foreach(string line in File.ReadAllLines(DictionaryPath, Encoding)) AddLoadedWord(line.Trim());
		}
		public void AddWord(string word) {
			if(string.IsNullOrEmpty(word) || FindWord(word)) return;
			AddLoadedWord(word);
			if(!string.IsNullOrEmpty(DictionaryPath)) File.AppendAllText(DictionaryPath, word + Environment.NewLine, Encoding);
		}
	}

	/// <summary>
	/// A word list whose words may carry affix flags (word/FLAGS), and the affix rules of its grammar file.
	/// </summary>
	public abstract class SpellCheckerAffixDictionary : SpellCheckerDictionaryBase {
		protected class AffixRule {
			public char Flag;
			public bool Prefix, Cross;
			public string Strip = string.Empty, Add = string.Empty;
			public Regex Condition;
			public string Apply(string word) {
				if(!Condition.IsMatch(word) || word.Length <= Strip.Length) return null;
				if(Prefix) return word.StartsWith(Strip, StringComparison.Ordinal) ? Add + word.Substring(Strip.Length) : null;
				return word.EndsWith(Strip, StringComparison.Ordinal) ? word.Substring(0, word.Length - Strip.Length) + Add : null;
			}
		}
		public string GrammarPath { get; set; }
		protected abstract List<AffixRule> ReadRules(string[] lines);
		protected virtual IEnumerable<string> ReadEntries(string[] lines) { return lines; }
		protected override void LoadWords() {
			if(string.IsNullOrEmpty(DictionaryPath) || !File.Exists(DictionaryPath)) throw new FileNotFoundException("No dictionary file.", DictionaryPath);
			List<AffixRule> rules = !string.IsNullOrEmpty(GrammarPath) && File.Exists(GrammarPath) ? ReadRules(File.ReadAllLines(GrammarPath, Encoding)) : new List<AffixRule>();
			foreach(string entry in ReadEntries(File.ReadAllLines(DictionaryPath, Encoding))) {
				string line = entry.Trim();
				int slash = line.IndexOf('/');
				string word = slash < 0 ? line : line.Substring(0, slash);
				string flags = slash < 0 ? string.Empty : line.Substring(slash + 1).Split(' ', '\t')[0];
				AddLoadedWord(word);
				List<string> prefixed = new List<string>();
				foreach(AffixRule rule in rules) {
					if(flags.IndexOf(rule.Flag) < 0) continue;
					string form = rule.Apply(word);
					if(form == null) continue;
					AddLoadedWord(form);
					if(rule.Prefix && rule.Cross) prefixed.Add(form);
				}
				foreach(string form in prefixed)
					foreach(AffixRule rule in rules)
						if(!rule.Prefix && rule.Cross && flags.IndexOf(rule.Flag) >= 0) {
							string both = rule.Apply(form);
							if(both != null) AddLoadedWord(both);
						}
			}
		}
	}

	/// <summary>
	/// An OpenOffice (Hunspell) dictionary: a .dic word list after a count line, and .aff rules written
	/// "SFX flag strip add condition" after a "SFX flag Y|N count" header.
	/// </summary>
	public class SpellCheckerOpenOfficeDictionary : SpellCheckerAffixDictionary {
		protected override IEnumerable<string> ReadEntries(string[] lines) {
			for(int i = 1; i < lines.Length; i++) yield return lines[i];
		}
		protected override List<AffixRule> ReadRules(string[] lines) {
			List<AffixRule> rules = new List<AffixRule>();
			Dictionary<char, bool> cross = new Dictionary<char, bool>();
			foreach(string raw in lines) {
				string[] parts = raw.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if(parts.Length < 4 || parts[0] != "PFX" && parts[0] != "SFX") continue;
				char flag = parts[1][0];
				if(parts.Length == 4 && (parts[2] == "Y" || parts[2] == "N")) { cross[flag] = parts[2] == "Y"; continue; }
				bool prefix = parts[0] == "PFX";
				string condition = parts.Length > 4 ? parts[4] : ".";
				rules.Add(new AffixRule {
					Flag = flag, Prefix = prefix, Cross = cross.ContainsKey(flag) && cross[flag],
					Strip = parts[2] == "0" ? string.Empty : parts[2], Add = parts[3] == "0" ? string.Empty : parts[3].Split('/')[0],
					Condition = new Regex(prefix ? "^" + condition : condition + "$", RegexOptions.CultureInvariant)
				});
			}
			return rules;
		}
	}

	/// <summary>
	/// An ISpell dictionary: a word list, and an affix file of "prefixes" and "suffixes" sections of
	/// "flag *X:" groups (* allows prefix and suffix together) with rules "condition > -STRIP,ADD".
	/// </summary>
	public class SpellCheckerISpellDictionary : SpellCheckerAffixDictionary {
		protected override List<AffixRule> ReadRules(string[] lines) {
			List<AffixRule> rules = new List<AffixRule>();
			bool prefix = false, cross = false;
			char flag = '\0';
			foreach(string raw in lines) {
				string line = raw.Split('#')[0].Trim();
				if(line.Length == 0) continue;
				if(line.Equals("prefixes", StringComparison.OrdinalIgnoreCase)) { prefix = true; continue; }
				if(line.Equals("suffixes", StringComparison.OrdinalIgnoreCase)) { prefix = false; continue; }
				Match group = Regex.Match(line, @"^flag\s+(\*?)(\S):");
				if(group.Success) { cross = group.Groups[1].Value == "*"; flag = group.Groups[2].Value[0]; continue; }
				int arrow = line.IndexOf('>');
				if(arrow < 0 || flag == '\0') continue;
				string condition = Regex.Replace(line.Substring(0, arrow), @"\s+", string.Empty);
				string[] change = Regex.Replace(line.Substring(arrow + 1), @"\s+", string.Empty).Split(',');
				string strip = change.Length > 1 && change[0].StartsWith("-") ? change[0].Substring(1) : string.Empty;
				string add = change[change.Length - 1].StartsWith("-") ? string.Empty : change[change.Length - 1];
				rules.Add(new AffixRule {
					Flag = flag, Prefix = prefix, Cross = cross, Strip = strip.ToLowerInvariant(), Add = add == "-" ? string.Empty : add.ToLowerInvariant(),
					Condition = new Regex(prefix ? "^" + condition.ToLowerInvariant() : condition.ToLowerInvariant() + "$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)
				});
			}
			return rules;
		}
	}

	public class DictionaryCollection : List<SpellCheckerDictionaryBase> {
		/// <summary>
		/// The first custom dictionary, which takes the words the user adds; null when there is none.
		/// </summary>
		public SpellCheckerCustomDictionary GetCustomDictionary() {
			return (SpellCheckerCustomDictionary)Find(dictionary => dictionary is SpellCheckerCustomDictionary);
		}
	}

	/// <summary>
	/// Shows an encoding by its name and reads one from a name or code page.
	/// </summary>
	public class EncodingTypeConverter : TypeConverter {
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType); }
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			string text = value as string;
			if(text == null) return base.ConvertFrom(context, culture, value);
			int codePage;
			return int.TryParse(text, out codePage) ? Encoding.GetEncoding(codePage) : Encoding.GetEncoding(text);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			Encoding encoding = value as Encoding;
			if(destinationType == typeof(string) && encoding != null) return encoding.WebName;
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
