/*
 * Stores parsed assembly metadata and per-type member lists in a CacheFileSystem built on two
 * files named from the storage path. The assembly record sits under one fixed hashed key and holds
 * four sections in order: reference info, friend assembly names, XML namespaces and root elements.
 * To read it back, call ReadInfo first and then ReadMetaDataAssemblyContent, in that order. Member
 * lists are stored per type, keyed by a hash of the type's full name. With a null or empty path no
 * file system exists, so writes do nothing and reads return null or empty until UpdateStoragePath
 * supplies one.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.ZenmeRix.IO;
namespace DevExpress.SolriNex.StructuralParser {
	internal class MetaDataCacheManager: IFileCacheProvider {
		/// <summary>
		/// Written in place of an empty or null namespace name, and turned back into null by
		/// ReadXmlNamespaceElement, so the reader always finds a string there.
		/// </summary>
		const string STR_WrongName = "Wrong";
		/// <summary>
		/// Every assembly write and read hashes this same name, so only one assembly record exists
		/// per storage path.
		/// </summary>
		const string STR_AssemblyStorageFileName = "AssemblyData";
		/// <summary>
		/// Stays null while no usable storage path has been given; most public methods check it and
		/// return early.
		/// </summary>
		CacheFileSystem _FileSystem;
		string _AssemblyStoragePath;
		public MetaDataCacheManager(string assemblyStoragePath) {
			_AssemblyStoragePath = assemblyStoragePath;
			FileUtilities.CreateDirectoryIfNecessary(assemblyStoragePath);
			InitializeFileSystem();
		}
		void InitializeFileSystem() {
			if (string.IsNullOrEmpty(_AssemblyStoragePath))
				return;
			// Both file names are formed by suffixing the path, e.g. "cache/asm" gives
			// "cache/asm_storage.dat" and "cache/asm_index.dat".
			string storageFileName = _AssemblyStoragePath + "_storage.dat";
			string indexFileName = _AssemblyStoragePath + "_index.dat";
			_FileSystem = new CacheFileSystem(storageFileName, indexFileName);
		}
		void WriteInfo(BinaryWriter writer, AssemblyReferenceInfo info) {
			string path = info.Path;
			// BinaryWriter.Write(string) throws on null, so a null path is stored as "" and
			// ReadInfo returns "" rather than null.
			if (path == null)
				path = string.Empty;
			writer.Write(path);
			writer.Write(info.LastFileSize);
			// The time is stored as text and turned back into a DateTime by DateTime.Parse in
			// ReadInfo.
			writer.Write(info.LastWriteTime.ToString());
		}
		void WriteFriendAssemblies(BinaryWriter writer, string[] friendAssemblyNames) {
			// A null array is written as count 0, so ReadFriendAssemblies returns an empty array
			// rather than null.
			int count = 0;
			if (friendAssemblyNames != null)
				count = friendAssemblyNames.Length;
			writer.Write(count);
			for (int i = 0; i < count; i++) {
				string item = friendAssemblyNames[i];
				writer.Write(item);
			}
		}
		/// <summary>
		/// Returns true only when a name was written. For a named parameter (the assembly), a bool
		/// flag comes first: false alone when the name is empty, or true followed by the name. For
		/// a plain element, an empty name becomes STR_WrongName.
		/// </summary>
		bool WriteXmlElement(BinaryWriter writer, string elementName, bool isNamedParam) {
			if (string.IsNullOrEmpty(elementName)) {
				if (isNamedParam) {
					writer.Write(false);
					return false;
				}
				else
					writer.Write(STR_WrongName);
				return false;
			}
			if (isNamedParam)
				writer.Write(true);
			writer.Write(elementName);
			return true;
		}
		void WriteXmlNamespaces(BinaryWriter writer, XmlNamespaces xmlNamespaces) {
			int count = 0;
			if (xmlNamespaces != null)
				count = xmlNamespaces.Count;
			writer.Write(count);
			// A null collection leaves only the count 0, so the reader's outer loop runs zero
			// times.
			if (xmlNamespaces == null)
				return;
			System.Collections.IDictionaryEnumerator enumerator = xmlNamespaces.GetEnumerator();
			while (enumerator.MoveNext()) {
				string xmlElementName = enumerator.Key as string;
				writer.Write(xmlElementName);
				IList<NamespaceInfo> nsInfoList = enumerator.Value as IList<NamespaceInfo>;
				// A key whose value is not an IList<NamespaceInfo> gets a row count of 0, so
				// ReadXmlNamespaces adds nothing for it.
				if (nsInfoList == null)
					writer.Write(0);
				else {
					int npsCount = nsInfoList.Count;
					writer.Write(npsCount);
					for (int i = 0; i < npsCount; i++) {
						NamespaceInfo nInfo = nsInfoList[i];
						// The assembly flag is written for every row, since ReadXmlNamespaceElement
						// always reads it after the namespace name.
						WriteXmlElement(writer, nInfo.NamespaceName, false);
						WriteXmlElement(writer, nInfo.AssemblyName, true);
					}
				}
			}
		}
		void WriteElements(LiteDataWriter writer, IElementCollection elements) {
			// A null collection is written as count 0, and ReadElements then returns an empty
			// collection.
			int count = elements != null ? elements.Count : 0;
			writer.Write(count);
			if (count == 0)
				return;
			foreach (IElement member in elements) {
				LiteMetaDataElement itemElement = member as LiteMetaDataElement;
				// Each element serializes itself; ReadElements reads each one back with
				// LiteMetaDataElement.Read.
				itemElement.Write(writer);
			}
		}
		string GetMemberStorageFileName(ICachedMemberType type) {
			// The key depends only on FullName, so two types with the same full name share one
			// stored entry.
			return CacheUtils.GetHashedFileName(type.FullName);
		}
		void WriteRootElements(BinaryWriter writer, IElementCollection rootElements) {
			// Elements are first written into two separate buffers, a data table and a string
			// heap. The output gets the table bytes first, then the heap bytes.
			MemoryStream dataTableStream = new MemoryStream();
			BinaryWriter dataTableWriter = new BinaryWriter(dataTableStream);
			using (MemoryStream stringHeapStream = new MemoryStream()) {
				LiteDataWriter dataWriter = new LiteDataWriter(stringHeapStream, dataTableWriter);
				WriteElements(dataWriter, rootElements);
				// WriteTable is called before the buffers are copied, so whatever it emits is
				// included in the output.
				dataWriter.WriteTable();
				Stream tableStream = writer.BaseStream;
				dataTableStream.WriteTo(tableStream);
				stringHeapStream.WriteTo(tableStream);
				dataWriter.Flush();
			}
		}
		IElementCollection ReadRootElements(BinaryReader reader) {
			// ReadTable must run before ReadElements, which matches the table-first layout
			// produced by WriteRootElements.
			LiteDataReader dataReader = new LiteDataReader(reader.BaseStream, reader);
			dataReader.ReadTable();
			return ReadElements(dataReader);
		}
		IElementCollection ReadElements(LiteDataReader reader) {
			IElementCollection result = new IElementCollection();
			int elementCount = reader.ReadInt32();
			for (int i = 0; i < elementCount; i++) {				
				IElement element = LiteMetaDataElement.Read(reader);
				// Null results are skipped, so the returned collection can hold fewer items than
				// the stored count.
				if (element != null)
					result.Add(element);
			}
			return result;
		}
		public void WriteMetaDataAssembly(AssemblyReferenceInfo info, string[] friendAssemblyNames, XmlNamespaces xmlNamespaces, IElementCollection rootElements) {
			if (_FileSystem == null)
				return;
			// The whole record is built in memory, rewound, and handed to the file system in a
			// single Write call.
			MemoryStream memStream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(memStream);
			{
				// The section order must match ReadMetaDataAssembly: info, friend names,
				// namespaces, root elements.
				WriteInfo(writer, info);
				WriteFriendAssemblies(writer, friendAssemblyNames);
				WriteXmlNamespaces(writer, xmlNamespaces);
				WriteRootElements(writer, rootElements);
			}
			writer.Flush();
			memStream.Seek(0, SeekOrigin.Begin);
			_FileSystem.Write(CacheUtils.GetHashedFileName(STR_AssemblyStorageFileName), memStream);
		}
		string[] ReadFriendAssemblies(BinaryReader reader) {
			int friendCount = reader.ReadInt32();
			string[] result = new string[friendCount];
			for (int i = 0; i < friendCount; i++) {
				string friend = reader.ReadString();
				result[i] = friend;
			}
			return result;
		}
		XmlNamespaces ReadXmlNamespaces(BinaryReader reader) {
			int xmlnsCount = reader.ReadInt32();
			XmlNamespaces result = new XmlNamespaces();
			for (int i = 0; i < xmlnsCount; i++) {
				string xmlElementName = reader.ReadString();
				int npsCount = reader.ReadInt32();
				for (int k = 0; k < npsCount; k++) {
					string assemblyName = null;
					string namespaceName = ReadXmlNamespaceElement(reader, out assemblyName);
					result.Add(xmlElementName, namespaceName, assemblyName);
				}
			}
			return result;
		}
		string ReadXmlNamespaceElement(BinaryReader reader, out string assemblyName) {
			assemblyName = null;
			string value = ReadXmlNamespaceElement(reader);
			bool assemblyEmpty = reader.ReadBoolean();
			// A true flag means WriteXmlElement wrote an assembly name after it; false leaves
			// assemblyName null.
			if (assemblyEmpty)
				assemblyName = reader.ReadString();
			return value;
		}
		string ReadXmlNamespaceElement(BinaryReader reader) {
			string result = reader.ReadString();
			if (result == STR_WrongName)
				return null;
			else
				return result;
		}
		/// <summary>
		/// Expects the reader to sit just past the info section, where ReadMetaDataAssembly leaves
		/// it after ReadInfo.
		/// </summary>
		public void ReadMetaDataAssemblyContent(BinaryReader reader, out string[] friendAssemblyNames, out XmlNamespaces xmlNamespaces, out IElementCollection rootElements) {
			friendAssemblyNames = ReadFriendAssemblies(reader);
			xmlNamespaces = ReadXmlNamespaces(reader);
			rootElements = ReadRootElements(reader);
		}
		public BinaryReader GetReader() {
			BinaryReader result = null;
			if (_FileSystem == null) return result;
			// No stored data, a result that is not a MemoryStream, or an empty stream all mean no
			// cache, and the method returns null.
			MemoryStream memStream = _FileSystem.Read(CacheUtils.GetHashedFileName(STR_AssemblyStorageFileName)) as MemoryStream;
			if (memStream == null || memStream.Length == 0)
				return result;
			result = new BinaryReader(memStream);
			return result;
		}
		public AssemblyReferenceInfo ReadInfo(BinaryReader reader) {
			AssemblyReferenceInfo info = new AssemblyReferenceInfo();
			info.Path = reader.ReadString();
			info.LastFileSize = reader.ReadInt64();
			string strTime = reader.ReadString();
			info.LastWriteTime = DateTime.Parse(strTime);
			return info;
		}
		public void ReadMetaDataAssembly(out AssemblyReferenceInfo info, out string[] friendAssemblyNames, out XmlNamespaces xmlNamespaces, out IElementCollection rootElements) {
			// All outputs start as null, so a missing cache yields four nulls instead of throwing.
			info = null;
			friendAssemblyNames = null;
			xmlNamespaces = null;
			rootElements = null;
			BinaryReader reader = GetReader();
			if (reader == null)
				return;
			info = ReadInfo(reader);
			ReadMetaDataAssemblyContent(reader, out friendAssemblyNames, out xmlNamespaces, out rootElements);
		}
		public void Close() {
			if (_FileSystem != null)
				_FileSystem.Close();
		}
		public void WriteMembers(ICachedMemberType type, LiteMemberElementCollection membersList) {
			if (_FileSystem == null || type == null) return;
			MemoryStream memStream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(memStream);
			IElementCollection elements = new IElementCollection();
			// A null list is stored as an empty collection with count 0.
			if (membersList != null)
				elements.AddRange(membersList);
			WriteRootElements(writer, elements);
			writer.Flush();
			memStream.Seek(0, SeekOrigin.Begin);
			_FileSystem.Write(GetMemberStorageFileName(type), memStream);
			memStream.Close();
		}
		public void SaveMembers(ICachedMemberType type) {
			if (_FileSystem == null || type == null) return;
			// If Members is not a LiteMemberElementCollection, the cast yields null and an empty
			// entry is written for the type.
			WriteMembers(type, type.Members as LiteMemberElementCollection);
		}
		public IElementCollection LoadMembers(ICachedMemberType type) {
			// Returns IElementCollection.Empty, not null, when there is no file system or no
			// stored entry.
			if (_FileSystem == null || type == null) return IElementCollection.Empty;
			string storageFileName = GetMemberStorageFileName(type);
			Stream memStream = _FileSystem.Read(storageFileName);
			if (memStream == null) return IElementCollection.Empty;
			BinaryReader reader = new BinaryReader(memStream);
			IElementCollection elements = ReadRootElements(reader);
			reader.Close();
			return elements;
		}
		public void UpdateStoragePath(string file) {
			if (string.IsNullOrEmpty(file))
				return;
			// The path can only be set once a file system is missing; after one exists, later
			// paths are ignored.
			if (_FileSystem != null)
				return;
			_AssemblyStoragePath = file;
			FileUtilities.CreateDirectoryIfNecessary(file);
			InitializeFileSystem();
		}
	}
}
