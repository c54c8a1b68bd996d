/*
 * Holds a deserialized list of assembly paths together with property definitions.
 * DeserializeString builds it from XML text, and ProcessProperties then rewrites each assembly
 * path through the document's Properties.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace DevExpress.ZenmeRix.Installer {
  public class GacDocument {

    [XmlArrayItem(Type=typeof(Property))]
    public Properties Properties;

    [XmlArrayItem(Type=typeof(AssemblyItem))]
    public AssemblyItems Assemblies;

    public GacDocument() {
    }
    public void ProcessProperties() {
      if (Assemblies != null) {
        Assemblies.FillProperties(Properties);
      }
    }
    /// <summary>
    /// Parses the string as an element fragment with its own namespace manager; XmlResolver is
    /// null, so no external resources are fetched while reading.
    /// </summary>
    public static GacDocument DeserializeString(string resource) {
        NameTable nt = new NameTable();
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
        XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
        XmlTextReader reader = new XmlTextReader(resource, XmlNodeType.Element, context);
        reader.XmlResolver = null;
        XmlSerializer xs = new XmlSerializer(typeof(GacDocument));
        return (GacDocument)xs.Deserialize(reader);
    }
  }
}
