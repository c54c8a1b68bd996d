/*
 * Keeps a table of assembly files keyed by path, each with a GUID, last write time and size, and
 * stores it as XML so a later run can tell which assemblies changed. Load clears the table, reads
 * the file, checks the VersionInfo version against CacheUtils.INT_CacheVersion, and only then
 * reads the References/Reference elements. Save writes the same shape back. Between the two,
 * UpdateReference refreshes entries from disk and AssemblyChanged answers for one path, both
 * through the path-keyed dictionary.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using DevExpress.ZenmeRix.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	internal class AssemblyCacheTable
	{
		/// <summary>
		/// These attribute and element names are used both for writing and for reading, so renaming
		/// one makes files saved with the old name unreadable.
		/// </summary>
		private const string STR_PathAttr = "Path";
		private const string STR_GUIDAttr = "GUID";
		private const string STR_LastWriteTimeAttr = "LastWriteTime";
		private const string STR_LastFileSizeAttr = "LastFileSize";
		private const string STR_VersionInfo = "VersionInfo";
		private const string STR_Version = "Version";

		private Dictionary<string, AssemblyReferenceInfo> _References;
		/// <summary>
		/// Holds -1 when LoadVersionInfo finds no usable version, so it can never equal the current
		/// version (26).
		/// </summary>
		private int _CacheVersion;

		public AssemblyCacheTable()
		{
			_References = new Dictionary<string, AssemblyReferenceInfo>();
		}
		private void AddAttribute(XmlDocument doc, System.Xml.XmlElement parent, string name, string value)
		{
			System.Xml.XmlAttribute a = doc.CreateAttribute(name);
			a.Value = value;
			parent.Attributes.Append(a);
		}
		/// <summary>
		/// A missing attribute returns an empty string, so callers cannot tell an absent attribute
		/// from an empty one.
		/// </summary>
		private string GetAttributeValue(System.Xml.XmlElement element, string name)
		{
			System.Xml.XmlAttribute a = element.Attributes[name];
			if (a == null)
				return string.Empty;
			return a.Value;
		}
		private void AddReferenceInfo(System.Xml.XmlElement element)
		{
			if (element == null)
				return;
			string path = GetAttributeValue(element, STR_PathAttr);
			string guid = GetAttributeValue(element, STR_GUIDAttr);
			// A missing time or size attribute gives an empty string, which DateTime.Parse and
			// long.Parse reject with an exception. The time is parsed in the current culture, the
			// same culture that DateTime.ToString uses in AddChildNodes.
			DateTime date = DateTime.Parse(GetAttributeValue(element, STR_LastWriteTimeAttr));
			long size = long.Parse(GetAttributeValue(element, STR_LastFileSizeAttr));
			// Dictionary.Add throws if two Reference elements have the same Path.
			_References.Add(path, new AssemblyReferenceInfo(path, guid, date, size));
		}
		private void AddReferences(System.Xml.XmlNode root)
		{
			XmlNodeList referenceList = root.SelectNodes("References/Reference");
			if(referenceList == null)
				return;
			foreach(System.Xml.XmlElement referenceElement in referenceList)
				AddReferenceInfo(referenceElement);
		}
		private void AddChildNodes(XmlDocument doc, System.Xml.XmlElement xmlRoot)
		{
			System.Xml.XmlElement references = doc.CreateElement("References");
			System.Xml.XmlElement reference;
			foreach(AssemblyReferenceInfo info in _References.Values)
			{
				reference = doc.CreateElement("Reference");
				AddAttribute(doc, reference, STR_PathAttr, info.Path);
				AddAttribute(doc, reference, STR_GUIDAttr, info.Guid);
				AddAttribute(doc, reference, STR_LastWriteTimeAttr, info.LastWriteTime.ToString());
				AddAttribute(doc, reference, STR_LastFileSizeAttr, info.LastFileSize.ToString());
				references.AppendChild(reference);
			}
			xmlRoot.AppendChild(references);
		}
		private void SaveVersionInfo(XmlDocument doc, System.Xml.XmlElement xmlRoot)
		{
			System.Xml.XmlElement versionInfo = doc.CreateElement(STR_VersionInfo);
			AddAttribute(doc, versionInfo, STR_Version, CacheUtils.INT_CacheVersion.ToString());
			xmlRoot.AppendChild(versionInfo);
		}
		private void LoadVersionInfo(System.Xml.XmlNode root)
		{
			// The version is reset first, so a document with no usable version fails
			// CacheVersionIsValid.
			_CacheVersion = -1;
			System.Xml.XmlNode versionNode = root.SelectSingleNode(STR_VersionInfo);
			if (versionNode == null)
				return;
			string cacheVersion = GetAttributeValue(versionNode as System.Xml.XmlElement, STR_Version);
			if (String.IsNullOrEmpty(cacheVersion))
				return;
			_CacheVersion = int.Parse(cacheVersion);
		}
		public void Load(string path)
		{
			// The table is cleared before any check, so a Load that throws leaves the table empty
			// instead of holding old entries.
			Clear();
			if(!File.Exists(path))
				throw new InvalidOperationException("Cache table file doesn't exist.");
			XmlDocument doc = new XmlDocument();
			byte[] arrDoc = FileUtilities.ReadFile(path);
			using (MemoryStream docStream = new MemoryStream(arrDoc))
				doc.Load(docStream);
			System.Xml.XmlNode root = doc.SelectSingleNode("Root");
			LoadVersionInfo(root);
			// The version is checked before any reference is read, so a file with another version
			// adds no entries.
			if (!CacheVersionIsValid())
				throw new InvalidOperationException("Cache table version is not valid.");
			AddReferences(root);
		}
		public void Save(string path)
		{
			if (String.IsNullOrEmpty(path))
				return;
			XmlDocument doc = new XmlDocument();
			System.Xml.XmlElement xmlRoot = doc.CreateElement("Root");
			// VersionInfo is written before References, and the root is attached to the document
			// only after it is filled.
			SaveVersionInfo(doc, xmlRoot);
			AddChildNodes(doc, xmlRoot);
			doc.AppendChild(xmlRoot);
			using (MemoryStream docStream = new MemoryStream())
			{
				doc.Save(docStream);
				FileUtilities.WriteFile(path, docStream);
			}
		}
		public bool CacheVersionIsValid()
		{
			return _CacheVersion == CacheUtils.INT_CacheVersion;
		}
		public bool AssemblyChanged(string path)
		{
			if(String.IsNullOrEmpty(path))
				return true;
			AssemblyReferenceInfo info = GetAssemblyReferenceInfo(path);
			// A path not in the table counts as changed, as does an empty path.
			if(info == null)
				return true;
			return info.WasChanged(path);
		}
		public AssemblyReferenceInfo GetAssemblyReferenceInfo(string path)
		{
			AssemblyReferenceInfo result;
			if (!_References.TryGetValue(path, out result))
				return null;
			return result;
		}
		public bool Contains(string path)
		{
			return GetAssemblyReferenceInfo(path) != null;
		}
		public void UpdateReference(string path)
		{
			AssemblyReferenceInfo result = GetAssemblyReferenceInfo(path);
			if (result == null)
			{
				// A new entry gets a fresh GUID, while an existing entry keeps its GUID and only
				// its size and write time are updated.
				result = new AssemblyReferenceInfo();
				result.Guid = Guid.NewGuid().ToString();
				_References.Add(path, result);
			}
			// Size and write time are read from disk, and FileInfo.Length throws if the file does
			// not exist.
			FileInfo fileInfo = new FileInfo(path);
			result.Path = path;
			result.LastFileSize = fileInfo.Length;
			result.LastWriteTime = fileInfo.LastWriteTime;
		}
		public void Clear()
		{
			_References.Clear();
		}
	}
}
