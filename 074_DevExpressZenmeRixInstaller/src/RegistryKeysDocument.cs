/*
 * Holds one XML registry document: its placeholder properties and the entries they fill in.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace DevExpress.ZenmeRix.Installer
{
	public class RegistryKeysDocument
	{
		[System.Xml.Serialization.XmlArrayItem(Type = typeof(Property))]
		public Properties Properties;
		[System.Xml.Serialization.XmlArrayItem(Type = typeof(RegistryEntry))]
		public RegistryEntryItems RegistryKeys;

		public RegistryKeysDocument() { }

		/// <summary>
		/// Requires both Properties and RegistryKeys to be set, and rewrites the entries in place.
		/// </summary>
		public void ProcessProperties()
		{
			this.RegistryKeys.FillProperties(Properties);
		}

		public static RegistryKeysDocument DeserializeString(string resource)
		{
			XmlNameTable nt = new NameTable();
			var nsmgr = new XmlNamespaceManager(nt);
			var context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);

			// Parses the string as an element fragment; with XmlResolver null, no external
			// resources are fetched.
			XmlTextReader rdr = new System.Xml.XmlTextReader(resource, System.Xml.XmlNodeType.Element, context);
			rdr.XmlResolver = null;
			XmlSerializer serializer = new XmlSerializer(typeof(RegistryKeysDocument));
			return (RegistryKeysDocument)serializer.Deserialize(rdr);
        }
	}
}
