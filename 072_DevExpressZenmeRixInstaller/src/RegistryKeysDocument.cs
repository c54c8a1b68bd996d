/*
 * Models an XML document of registry entries and the properties used to fill placeholders in them.
 * DeserializeString parses an XML string into a RegistryKeysDocument through XmlSerializer.
 * ProcessProperties then rewrites each non-null RootKey, Key, item Name and item Value in place
 * with the result of Properties.Process. The two calls must come in that order, and
 * ProcessProperties needs RegistryKeys to have been present in the XML.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DevExpress.ZenmeRix.Installer {
	public class Property {
		[XmlAttribute]
		public string Name;
		[XmlAttribute]
		public string Value;
	}

	public enum RegistryItemKind {
		Binary,
		Bool,
		Currency,
		Date,
		DateTime,
		ExpandString,
		Float,
		Integer,
		String,
		Time
	}

	public class RegistryItem {
		public RegistryItem() {
			// XmlSerializer creates items through this constructor, so an element without a Type
			// attribute keeps String.
			Type = RegistryItemKind.String;
		}
		[XmlAttribute]
		public string Name;
		[XmlAttribute]
		public string Value;
		[XmlAttribute]
		public RegistryItemKind Type;
	}

	public class RegistryItems : CollectionBaseWithInsertRange {
		public RegistryItem this[int index] {
			get {
				return (RegistryItem)this.InnerList[index];
			}
		}
		public void Add(RegistryItem item) {
			this.InnerList.Add(item);
		}
	}

	public class RegistryEntry {
		[XmlAttribute]
		public string RootKey;
		[XmlAttribute]
		public string Key;
		[XmlAttribute]
		public bool CheckSiblingVersions;
		/// <summary>
		/// Items are read from repeated RegistryItem child elements placed directly inside the
		/// entry element, with no wrapping element.
		/// </summary>
		[XmlElement(ElementName = "RegistryItem")]
		public RegistryItem[] RegistryItems;
	}
	
	public class RegistryEntryItems : CollectionBaseWithInsertRange {
		public void Add(RegistryEntry item) {
			this.InnerList.Add(item);
		}
		public void FillProperties(Properties properties) {
			foreach(RegistryEntry item in this) {
				// Null strings stay null because Process is only called on non-null values. Each
				// call replaces the stored string, so running this twice processes already-filled
				// text a second time.
				item.RootKey = item.RootKey == null ? null : properties.Process(item.RootKey);
				item.Key = item.Key == null ? null : properties.Process(item.Key);
				if (item.RegistryItems != null) {
					foreach(RegistryItem ri in item.RegistryItems) {
						ri.Name = ri.Name == null ? null : properties.Process(ri.Name);
						ri.Value = ri.Value == null ? null : properties.Process(ri.Value);
					}
				}
			}
		}
		public RegistryEntry this[int index] { 
			get {
				return (RegistryEntry)List[index];
			}
		}
	}

	public class RegistryKeysDocument {
		/// <summary>
		/// Properties are read from a Properties element holding Property children, and registry
		/// entries from a RegistryKeys element holding RegistryEntry children.
		/// </summary>
		[XmlArrayItem(Type = typeof(Property))]
		public Properties Properties;
		[XmlArrayItem(Type = typeof(RegistryEntry))]
		public RegistryEntryItems RegistryKeys;
		
		public void ProcessProperties() {
			RegistryKeys.FillProperties(Properties);
		}

		public static RegistryKeysDocument DeserializeString(string resource) {
			NameTable nTable = new NameTable();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nTable);
			XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
			// XmlNodeType.Element makes the reader parse the string itself as an XML fragment
			// rather than open it as a file name or URL.
			XmlTextReader reader = new XmlTextReader ( resource, XmlNodeType.Element, context );
			XmlSerializer serializer = new XmlSerializer(typeof(RegistryKeysDocument));
			return (RegistryKeysDocument)serializer.Deserialize(reader);
		}

	}
}
