using System.Xml;

namespace DevExpress.ZenmeRix.Loader
{
	/// <summary>
	/// What the loader keeps in its profile files: written to and read back from XML.
	/// </summary>
	interface IXmlStorable
	{
		void StoreToXml(XmlWriter writer);
		void LoadFromXml(XmlReader reader);
	}
}
