/*
 * Stores one suppression record: a location string and whether the checker is muted there. It
 * saves to keyed storage under a given section, or to a "ScopeSuppression" XML element. That
 * element carries an IsSuppressed attribute and a single child written by ScopeLocation, so the
 * location passes through ScopeLocation in both XML directions.
 */
using System.Xml;

using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
	public class ProviderSuppressionScope {
		private const string StrLocation = "Location";
		private const string StrIsSuppressed = "IsSuppressed";

		/// <summary>
		/// Same text as StrIsSuppressed, so the storage key and the XML attribute share a name.
		/// </summary>
		private const string STR_IsSuppressed = "IsSuppressed";
		private const string STR_ScopeSuppression = "ScopeSuppression";

		private string _Location;
		private bool _IsSuppressed;

		public ProviderSuppressionScope() {
			Reset();
		}

		public void Reset() {
			_Location = string.Empty;
			_IsSuppressed = false;
		}
		public void Load(string section, DecoupledStorage storage) {
			_Location = storage.ReadString(section, StrLocation);
			_IsSuppressed = storage.ReadBoolean(section, StrIsSuppressed, false);
		}
		public void Save(string section, DecoupledStorage storage) {
			storage.WriteString(section, StrLocation, _Location);
			storage.WriteBoolean(section, StrIsSuppressed, _IsSuppressed);
		}
		public ScopeLocation GetScopeLocation() {
			return ScopeLocation.FromString(Location);
		}

		public XmlNode Write(XmlDocument doc) {
			if (doc == null)
				return null;
			XmlElement xmlScopeSuppression = doc.CreateElement(STR_ScopeSuppression);
			XmlAttribute xmlSuppressed = doc.CreateAttribute(STR_IsSuppressed);
			// bool.ToString writes "True" or "False", which bool.Parse in Read accepts.
			xmlSuppressed.Value = _IsSuppressed.ToString();
			xmlScopeSuppression.Attributes.Append(xmlSuppressed);
			ScopeLocation scope = ScopeLocation.FromString(_Location);
			XmlNode xmlScope = scope.Write(doc);
			xmlScopeSuppression.AppendChild(xmlScope);
			return xmlScopeSuppression;
		}
		public void Read(XmlNode node) {
			if (node == null)
				return;
			// A node with another name leaves both fields unchanged.
			if (node.Name != STR_ScopeSuppression)
				return;
			XmlNodeList childNodes = node.ChildNodes;
			XmlAttribute xmlSuppressed = node.Attributes[STR_IsSuppressed];
			_IsSuppressed = bool.Parse(xmlSuppressed.Value);
			// Only the first child is read as the location; any other children are ignored.
			XmlNode xmlScope = childNodes[0];
			ScopeLocation scope = new ScopeLocation();
			scope.Read(xmlScope);
			// The stored location is the string ScopeLocation rebuilds, not the raw text in the
			// file.
			_Location = scope.GetLocationString();
		}

		public string Location {
			get { return _Location; }
			set { _Location = value; }
		}
		public bool IsSuppressed {
			get { return _IsSuppressed; }
			set { _IsSuppressed = value; }
		}

	}
}
