/*
 * XML-serializable model of a registry document: named properties plus registry entries, each with
 * a root, a key path and typed values. ProcessProperties replaces every bracketed placeholder in
 * entry roots, keys, item names and values with the matching property's value, which is itself
 * expanded recursively.
 */
using System.Xml.Serialization;

namespace DevExpress.ZenmeRix.Installer{
	public class Properties : CollectionBaseWithInsertRange
	{
		private const string regularExpression = @"\[[0-9a-zA-Z_]*\]";

		public Property this[int index]
		{
			get
			{
				return InnerList[index] as Property;
			}
		}

		public void Add(Property item)
		{
			InnerList.Add(item);
		}

		/// <summary>
		/// The lookup uses the full match text, brackets included, so a Property must be named like
		/// "[Ver]" to match.
		/// </summary>
		public string FindProperty(System.Text.RegularExpressions.Match m)
		{
			return FindProperty(m.Value);
		}

		/// <summary>
		/// The first property with this exact name supplies the value, whose own placeholders are
		/// expanded in turn. An unknown name is returned unchanged, so "[Missing]" stays in the
		/// text. A property that refers back to itself recurses without end.
		/// </summary>
		public string FindProperty(string propertyName)
		{
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(regularExpression);
			foreach (Property p in this)
				if (p.Name == propertyName)
					return r.Replace(p.Value, new System.Text.RegularExpressions.MatchEvaluator(FindProperty));
			return propertyName;
		}

		/// <summary>
		/// Example: with [Ver]="1.1" and [Root]="Soft\[Ver]", "[Root]\Keys" becomes
		/// "Soft\1.1\Keys".
		/// </summary>
		public string Process(string line)
		{
			if (line == null)
				return null;
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(regularExpression);
			return r.Replace(line, new System.Text.RegularExpressions.MatchEvaluator(FindProperty));
		}
	}

	public class Property
	{
		[XmlAttribute]
		public string Name;
		[XmlAttribute]
		public string Value;
	}

	public class RegistryItem
	{
		[XmlAttribute]
		public string Name;
		[XmlAttribute]
		public string Value;
		[XmlAttribute]
		public RegistryItemKind Type;

		/// <summary>
		/// Items without a Type attribute keep this default, since the serializer only overwrites
		/// attributes present in the XML.
		/// </summary>
		public RegistryItem()
		{
			Type = RegistryItemKind.String;
		}
	}

	public class RegistryItems : CollectionBaseWithInsertRange
	{
		public RegistryItem this[int index]
		{
			get
			{
				return (RegistryItem)InnerList[index];
			}
		}

		public void Add(RegistryItem item)
		{
			InnerList.Add(item);
		}
	}

	public class RegistryEntry
	{
		[XmlAttribute]
		public string RootKey;
		[XmlAttribute]
		public string Key;
		/// <summary>
		/// Makes uninstall run the sibling-version check before removing this entry.
		/// </summary>
		[XmlAttribute]
		public bool CheckSiblingVersions;
		[XmlElement(ElementName = "RegistryItem")]
		public RegistryItem[] RegistryItems;
	}

	public class RegistryEntryItems : CollectionBaseWithInsertRange
	{
		public void Add(RegistryEntry item)
		{
			InnerList.Add(item);
		}

		/// <summary>
		/// Replaces placeholders in place; a missing key, name or value stays null.
		/// </summary>
		public void FillProperties(Properties properties)
		{
			foreach (RegistryEntry registryEntry in this)
			{
				registryEntry.RootKey = properties.Process(registryEntry.RootKey);
				registryEntry.Key = properties.Process(registryEntry.Key);
				if(registryEntry.RegistryItems != null)
					foreach (RegistryItem registryItem in registryEntry.RegistryItems )
					{
						registryItem.Name = properties.Process(registryItem.Name);
						registryItem.Value = properties.Process(registryItem.Value);
					}
			}
		}

		public RegistryEntry this[int index]
		{
			get
			{
				return (RegistryEntry)(List[index]);
			}
		}
	}

	public class RegistryKeysDocument
	{
		[XmlArrayItem(Type = typeof(Property))]
		public Properties Properties;
		[XmlArrayItem(Type = typeof(RegistryEntry))]
		public RegistryEntryItems RegistryKeys;

		public void ProcessProperties()
		{
			RegistryKeys.FillProperties(Properties);
		}

		/// <summary>
		/// The string is parsed as XML content, not as a file name or URL; with the resolver
		/// cleared, external references are not fetched.
		/// </summary>
		public static RegistryKeysDocument DeserializeString(string resource)
		{
			System.Xml.NameTable nt = new System.Xml.NameTable();
			System.Xml.XmlNamespaceManager mgr = new System.Xml.XmlNamespaceManager(nt);
			System.Xml.XmlParserContext r = new System.Xml.XmlParserContext(null, mgr, null, System.Xml.XmlSpace.None);
			System.Xml.XmlTextReader ctr = new System.Xml.XmlTextReader(resource, System.Xml.XmlNodeType.Element, r);
			ctr.XmlResolver = null;
			System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(RegistryKeysDocument));
			return ((RegistryKeysDocument)(s.Deserialize(ctr)));
		}
	}
}
