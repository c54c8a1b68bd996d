/*
 * Describes, as XML-serializable types, a document holding a list of properties and a list of
 * assembly paths. DeserializeString parses the XML text itself, not a file name, into a
 * GacDocument. ProcessProperties then replaces each assembly path with what the Properties
 * object's Process method returns for it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Collections;
using System.Diagnostics;

namespace DevExpress.ZenmeRix.Installer {
	#region Serializable Classes

	public class GacDocument {
		[XmlArrayItem(Type = typeof(Property))]
		public Properties Properties;

		[XmlArrayItem(Type = typeof(AssemblyItem))]
		public AssemblyItems Assemblies;

		public GacDocument() {
		}

		public void ProcessProperties() {
			if(this.Assemblies != null)
				this.Assemblies.FillProperties(this.Properties);
		}
		public static GacDocument DeserializeString(string resource) {
			NameTable nt = new NameTable();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
			XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
			// The string is read as element content, and the null resolver keeps external
			// resources from being fetched while parsing.
			XmlTextReader reader = new XmlTextReader(resource, XmlNodeType.Element, context);
			reader.XmlResolver = null;
			XmlSerializer xs1 = new XmlSerializer(typeof(GacDocument));
			return (GacDocument)xs1.Deserialize(reader);
		}
	}
	#endregion

	#region Support Classes

	/// <summary>
	/// InsertRange and the one-argument Insert put items at the front, while AddRange appends. All
	/// of them write InnerList directly, which bypasses CollectionBase's OnInsert hooks.
	/// </summary>
	public class CollectionBaseWithInsertRange : System.Collections.CollectionBase {
		public void InsertRange(System.Collections.ICollection c) {
			this.InnerList.InsertRange(0, c);
		}
		public void Insert(object o) {
			this.Insert(0, o);
		}
		public void Insert(int pos, object o) {
			this.InnerList.Insert(pos, o);
		}
		public void AddRange(ICollection c) {
			this.InnerList.AddRange(c);
		}
	}

	public class AssemblyItems : CollectionBaseWithInsertRange {
		public void Add(AssemblyItem item) {
			this.InnerList.Add(item);
		}
		public void FillProperties(Properties properties) {
			foreach (AssemblyItem item in this)
				item.Path = properties.Process(item.Path);
		}
		/// <summary>
		/// A read-only typed indexer that casts each stored item back to AssemblyItem.
		/// </summary>
		public new AssemblyItem this[int index] {
			get { return (AssemblyItem)List[index]; }
		}
	}
	public class AssemblyItem {
		[XmlAttribute]
		public string Path;
		public AssemblyItem() { }
	}
	#endregion
}
