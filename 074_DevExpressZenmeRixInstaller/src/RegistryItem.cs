/*
 * Defines the XML-serialized shape of registry entries: a hive name, key path, sibling-check flag,
 * and typed name/value items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DevExpress.ZenmeRix.Installer
{
    /// <summary>
    /// Only Bool, Integer and String are converted by the installer; the other kinds yield null
    /// there.
    /// </summary>
    public enum RegistryItemKind
    {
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
    };

    public class RegistryItem
    {
        [System.Xml.Serialization.XmlAttribute]
        public string Name;
        [System.Xml.Serialization.XmlAttribute]
        public string Value;
        [System.Xml.Serialization.XmlAttribute]
        public RegistryItemKind Type;
        /// <summary>
        /// XmlSerializer runs this constructor, so an item without a Type attribute is a String.
        /// </summary>
        public RegistryItem()
        {
            this.Type = RegistryItemKind.String;
        }
    }

    public class RegistryItems : CollectionBaseWithInsertRange
    {
        public RegistryItem this[int index] { get { return (RegistryItem)InnerList[index]; } }

        public void Add(RegistryItem item)
        {
            this.InnerList.Add(item);
        }
    }

    public class RegistryEntry
    {
        [System.Xml.Serialization.XmlAttribute]
        public string RootKey;
        [System.Xml.Serialization.XmlAttribute]
        public string Key;
        /// <summary>
        /// When true, uninstall may leave the key in place while another installed version still
        /// uses it; absent means false.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public bool CheckSiblingVersions;
        /// <summary>
        /// Items appear as repeated RegistryItem child elements directly under the entry. The array
        /// can be null, and install, uninstall and FillProperties all check for that.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName="RegistryItem")]
        public RegistryItem[] RegistryItems;
    }

    public class RegistryEntryItems : CollectionBaseWithInsertRange
    {
        public void Add(RegistryEntry item)
        {
            this.InnerList.Add(item);
        }

        /// <summary>
        /// Replaces placeholders in place; a missing key, name or value stays null.
        /// </summary>
        public void FillProperties(Properties properties)
        {
            foreach (RegistryEntry entry in this)
            {
                entry.RootKey = properties.Process(entry.RootKey);
                entry.Key = properties.Process(entry.Key);
                if (entry.RegistryItems != null)
                    foreach (RegistryItem rItem in entry.RegistryItems)
                    {
                        rItem.Name = properties.Process(rItem.Name);
                        rItem.Value = properties.Process(rItem.Value);
                    }
            }
        }

        public RegistryEntry this[int index] { get { return (RegistryEntry)List[index]; } }
    }
}
