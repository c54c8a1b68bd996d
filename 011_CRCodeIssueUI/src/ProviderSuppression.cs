/*
 * Holds the suppression settings for one checker, identified by its provider name, as a list of
 * scopes. Each scope carries a location string and an on/off flag. Suppress, Enable and
 * IsSuppressed look a scope up by exact location, and only Suppress creates an entry when none
 * exists. State round-trips two ways: Load/Save through keyed storage sections, and Read/Write
 * through an XML element whose children are the scopes' own elements. Read and Reset replace or
 * empty the scope list but keep the provider name.
 */
using System.Collections.Generic;
using System.Xml;

using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
	public class ProviderSuppression {
		private const string StrCount = "Count";
		private const string StrScope = "Scope";
		private const string StrProviderName = "ProviderName";

		private const string STR_ProviderSuppression = "ProviderSuppression";

		private string _ProviderName;
		/// <summary>
		/// Scopes are matched by location in list order, so if duplicates get in through Read or
		/// Load, the first one decides.
		/// </summary>
		private List<ProviderSuppressionScope> _Scopes;
		public ProviderSuppression() {
			Reset();
		}

		/// <summary>
		/// Builds a fresh list rather than appending, so loading twice does not double the scopes.
		/// </summary>
		private void ReadScopes(string section, DecoupledStorage storage) {
			_Scopes = new List<ProviderSuppressionScope>();
			ReadScopes(_Scopes, section, storage);
		}

		private void ReadScopes(List<ProviderSuppressionScope> scopes, string section, DecoupledStorage storage) {
			int count = storage.ReadInt32(section, StrCount, 0);
			for (int i = 0; i < count; i++) {
				// Keys each scope under its own section. For example, section "ProviderSection0"
				// with i = 2 gives "ProviderSection0Scope2". ReadScopes and WriteScopes must build
				// this name the same way.
				string subsection = section + StrScope + i;
				var scope = new ProviderSuppressionScope();
				scope.Load(subsection, storage);
				scopes.Add(scope);
			}
		}
		private void WriteScopes(string section, DecoupledStorage storage) {
			WriteScopes(_Scopes, section, storage);
		}
		private void WriteScopes(List<ProviderSuppressionScope> scopes, string section, DecoupledStorage storage) {
			// A null list is saved as a count of zero with no scope sections.
			int count = (scopes == null) ? 0 : scopes.Count;
			storage.WriteInt32(section, StrCount, count);
			for (int i = 0; i < count; i++) {
				string subsection = section + StrScope + i;
				ProviderSuppressionScope scope = scopes[i];
				scope.Save(subsection, storage);
			}
		}

		private void AddScope(ProviderSuppressionScope scope) {
			// Null scopes are dropped, so the list never holds null entries.
			if (scope == null)
				return;
			_Scopes.Add(scope);
		}


		/// <summary>
		/// Only the scopes are cleared; the provider name keeps its value.
		/// </summary>
		public void Reset() {
			_Scopes = new List<ProviderSuppressionScope>();
		}
		public void Load(string section, DecoupledStorage storage) {
			_ProviderName = storage.ReadString(section, StrProviderName, "");
			ReadScopes(section, storage);
		}
		public void Save(string section, DecoupledStorage storage) {
			storage.WriteString(section, StrProviderName, _ProviderName);
			WriteScopes(section, storage);
		}

		/// <summary>
		/// An unknown location gets a new entry. A null location finds nothing, and AddScope then
		/// returns null, so the call does nothing.
		/// </summary>
		public void Suppress(string scope) {
			ProviderSuppressionScope suppressionScope = GetScope(scope);
			if (suppressionScope == null)
				suppressionScope = AddScope(scope);
			if (suppressionScope != null)
				suppressionScope.IsSuppressed = true;
		}
		/// <summary>
		/// Enabling keeps the entry and just clears its flag; a location with no entry is left
		/// alone.
		/// </summary>
		public void Enable(string scope) {
			var suppressionScope = GetScope(scope);
			if (suppressionScope == null)
				return;
			suppressionScope.IsSuppressed = false;
		}
		public bool IsSuppressed(string scope) {
			var suppressionScope = GetScope(scope);
			if (suppressionScope == null)
				return false;
			return suppressionScope.IsSuppressed;
		}

		public ProviderSuppressionScope GetScope(string scope) {
			if (scope == null)
				return null;
			// Compares with string ==, so the match is ordinal and case-sensitive.
			foreach (var candidateScope in _Scopes) {
				if (candidateScope.Location == scope)
					return candidateScope;
			}
			return null;
		}
		public ProviderSuppressionScope AddScope(string scope) {
			if (scope == null)
				return null;
			var suppressionScope = new ProviderSuppressionScope();
			suppressionScope.Location = scope;
			AddScope(suppressionScope);
			return suppressionScope;
		}

		public XmlNode Write(XmlDocument doc) {
			if (doc == null)
				return null;
			XmlElement xmlProvider = doc.CreateElement(STR_ProviderSuppression);
			XmlAttribute xmlName = doc.CreateAttribute(StrProviderName);
			xmlName.Value = _ProviderName;
			xmlProvider.Attributes.Append(xmlName);
			foreach (ProviderSuppressionScope scope in _Scopes) {
				XmlNode xmlScope = scope.Write(doc);
				if (xmlScope != null)
					xmlProvider.AppendChild(xmlScope);
			}
			return xmlProvider;
		}
		public void Read(XmlNode node) {
			if (node == null)
				return;
			// The list is emptied before the name check, so a node with another name leaves no
			// scopes while the provider name stays.
			_Scopes.Clear();
			if (node.Name != STR_ProviderSuppression)
				return;
			XmlAttribute xmlName = node.Attributes[StrProviderName];
			_ProviderName = xmlName.Value;
			XmlNodeList scopes = node.ChildNodes;
			// Every child becomes a scope. A child that ProviderSuppressionScope.Read rejects
			// still adds an entry with an empty location and the flag off.
			foreach (XmlNode xmlScope in scopes) {
				ProviderSuppressionScope scope = new ProviderSuppressionScope();
				scope.Read(xmlScope);
				AddScope(scope);
			}
		}

		public string ProviderName {
			get { return _ProviderName; }
			set { _ProviderName = value; }
		}
		public IEnumerable<ProviderSuppressionScope> Scopes {
			get { return _Scopes; }
		}
	}
}
