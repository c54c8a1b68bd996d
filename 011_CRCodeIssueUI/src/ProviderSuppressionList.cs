/*
 * Keeps one ProviderSuppression per checker name and forwards per-checker Suppress, Enable and
 * IsSuppressed calls to the entry found by name. Lookups take the first entry whose name matches.
 * Suppress and Enable add an entry when none exists, while Add itself allows duplicates. The whole
 * set round-trips through keyed storage (Load/Save), indexed in the "General" section, and through
 * a "ProviderSuppressionList" XML element whose children are the entries' elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
	public class ProviderSuppressionList : ICollection<ProviderSuppression>, IEnumerable<ProviderSuppression> {
		private const string StrGeneral = "General";
		private const string StrCount = "Count";
		private const string StrProvider = "Provider";
		private const string StrProviderSection = "ProviderSection";
		private const string STR_ProviderSuppressionList = "ProviderSuppressionList";

		private List<ProviderSuppression> _Suppressions;
		public ProviderSuppressionList() {
			_Suppressions = new List<ProviderSuppression>();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		bool ICollection<ProviderSuppression>.IsReadOnly { get { return false; } }

		public ProviderSuppression GetSuppression(string providerName) {
			// String.Compare with ignoreCase false is case-sensitive and uses the current culture;
			// List.Find returns null when nothing matches.
			Predicate<ProviderSuppression> find = delegate(ProviderSuppression suppression) {
				return String.Compare(suppression.ProviderName, providerName, false) == 0;
			};
			return _Suppressions.Find(find);
		}
		public ProviderSuppression Add(string providerName) {
			var suppression = new ProviderSuppression();
			suppression.ProviderName = providerName;
			Add(suppression);
			return suppression;
		}
		public void Add(ProviderSuppression item) {
			_Suppressions.Add(item);
		}
		public bool Contains(ProviderSuppression item) {
			return _Suppressions.Contains(item);
		}
		public void CopyTo(ProviderSuppression[] array, int arrayIndex) {
			_Suppressions.CopyTo(array, arrayIndex);
		}
		/// <summary>
		/// An unknown name gives null, which List.Remove does not find, so the result is false.
		/// </summary>
		public bool Remove(string providerName) {
			var suppression = GetSuppression(providerName);
			return Remove(suppression);
		}
		public bool Remove(ProviderSuppression item) {
			return _Suppressions.Remove(item);
		}
		public IEnumerator<ProviderSuppression> GetEnumerator() {
			return _Suppressions.GetEnumerator();
		}
		public void Clear() {
			_Suppressions.Clear();
		}

		/// <summary>
		/// Reads the index that Save writes: "General/Count" entries, each "General/Provider{i}"
		/// holding the name of the section that entry's data sits under.
		/// </summary>
		public void Load(DecoupledStorage storage) {
			_Suppressions.Clear();
			int count = storage.ReadInt32(StrGeneral, StrCount);
			for (int i = 0; i < count; i++) {
				string section = storage.ReadString(StrGeneral, StrProvider + i);
				var suppression = new ProviderSuppression();
				suppression.Load(section, storage);
				_Suppressions.Add(suppression);
			}
		}
		/// <summary>
		/// For two entries this writes Count = 2, Provider0 = "ProviderSection0" and Provider1 =
		/// "ProviderSection1" under "General". Each entry's name and scopes then go under its own
		/// section.
		/// </summary>
		public void Save(DecoupledStorage storage) {
			storage.WriteInt32(StrGeneral, StrCount, _Suppressions.Count);
			int count = _Suppressions.Count;
			for (int i = 0; i < count; i++) {
				string subsection = StrProviderSection + i;
				storage.WriteString(StrGeneral, StrProvider + i, subsection);
				ProviderSuppression suppression = _Suppressions[i];
				suppression.Save(subsection, storage);
			}
		}

		public void Suppress(string providerName, string scope) {
			ProviderSuppression suppression = GetSuppression(providerName);
			if (suppression == null)
				suppression = Add(providerName);
			suppression.Suppress(scope);
		}
		/// <summary>
		/// An entry added here has no scopes, since ProviderSuppression.Enable ignores unknown
		/// locations.
		/// </summary>
		public void Enable(string providerName, string scope) {
			ProviderSuppression suppression = GetSuppression(providerName);
			if (suppression == null)
				suppression = Add(providerName);
			suppression.Enable(scope);
		}
		/// <summary>
		/// A checker with no entry is reported as not suppressed.
		/// </summary>
		public bool IsSuppressed(string providerName, string scope) {
			ProviderSuppression suppression = GetSuppression(providerName);
			if (suppression == null)
				return false;
			return suppression.IsSuppressed(scope);
		}

		public XmlNode Write(XmlDocument doc) {
			if (doc == null)
				return null;
			var xmlSuppressionElement = doc.CreateElement(STR_ProviderSuppressionList);
			foreach (ProviderSuppression suppression in _Suppressions) {
				var xmlSuppression = suppression.Write(doc);
				xmlSuppressionElement.AppendChild(xmlSuppression);
			}
			return xmlSuppressionElement;
		}
		public void Read(XmlNode node) {
			if (node == null)
				return;
			// Clearing happens before the name check, so a node with another name empties the
			// list.
			Clear();
			if (node.Name != STR_ProviderSuppressionList)
				return;
			XmlNodeList suppressions = node.ChildNodes;
			// Each child node becomes an entry even if ProviderSuppression.Read rejects its name;
			// such an entry has no name and no scopes.
			foreach (XmlNode xmlSuppression in suppressions) {
				var suppression = new ProviderSuppression();
				suppression.Read(xmlSuppression);
				Add(suppression);
			}
		}

		public int Count {
			get { return _Suppressions.Count; }
		}
		public ProviderSuppression this[int index] {
			get { return _Suppressions[index]; }
		}
		/// <summary>
		/// Same first-match lookup as GetSuppression; returns null for an unknown name.
		/// </summary>
		public ProviderSuppression this[string providerName] {
			get { return GetSuppression(providerName); }
		}
	}
}
