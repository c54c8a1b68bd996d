/*
 * Keeps a disk cache of parsed source data for a project. All reads and writes go through one
 * CacheFileSystem built on a storage file and an index file under a base folder. For each source
 * file, SaveDataToCache writes a file signature and then a fixed run of sections. CanLoadFromCache
 * reads and checks that signature, and LoadDataFromCache then reads the remaining sections in the
 * same order. Type members, member children and project macros go into their own cache entries,
 * named by hashing identifying strings. Several helpers switch the static
 * ProjectSourceModelCache.UseSeparateMembersStorage flag, which is shared by every caller of that
 * cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;
using DevExpress.SolriNex.Common.Collections;
using Path = System.IO.Path;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Acts as the file cache provider. Every entry is written as a fully built MemoryStream, and
	/// every entry name comes from CacheUtils.GetHashedFileName.
	/// </summary>
	public class SourceCacheManager : IFileCacheProvider {
		private const string STR_IndexFileName = "Index.dat";
		private const string STR_StorageFileName = "Storage.dat";
		/// <summary>
		/// This suffix is added to the project name before hashing. That keeps the macro-values
		/// entry apart from the macro-calls entry, which hashes the bare project name.
		/// </summary>
		private const string STR_ProjectMacros = "PM";
		
		/// <summary>
		/// The one store that all cache reads and writes use. Close releases it.
		/// </summary>
		CacheFileSystem _CacheFileSystem;
		
		ProjectElement _Project;
		/// <summary>
		/// The project's storage path, or the system temp folder when no project is given.
		/// </summary>
		string _BaseStoragePath;

		public SourceCacheManager(ProjectElement project) {
			_Project = project;
			if (project != null) {
				_BaseStoragePath = project.GetStorageBasePath();
			}
			else {
				_BaseStoragePath = System.IO.Path.GetTempPath();
			}

			// The folder is created before the CacheFileSystem is built, so the storage and index
			// files have a folder to live in.
			CreateStorageFoldersIfNeeded();
			_CacheFileSystem = new CacheFileSystem(Path.Combine(_BaseStoragePath, STR_StorageFileName), Path.Combine(_BaseStoragePath, STR_IndexFileName));
		}

		/// <summary>
		/// Does nothing for an empty path. The Info file, holding the project name and path on
		/// separate lines, is written only when the folder is first created, and only if there is a
		/// project.
		/// </summary>
		void CreateStorageFoldersIfNeeded() {
			if (string.IsNullOrEmpty(_BaseStoragePath)) {
				return;
			}

			if (!Directory.Exists(_BaseStoragePath)) {
				Directory.CreateDirectory(_BaseStoragePath);
				if (_Project != null) {
					File.WriteAllText(Path.Combine(_BaseStoragePath, "Info"), _Project.Name + "\r\n" + _Project.FilePath);
				}
			}
		}
		
		void WriteMembers(BinaryWriter writer, IElementCollection members) {
			ProjectSourceModelCache.Write(writer, members);
		}

		/// <summary>
		/// A null type selects the Read overload that takes only the project.
		/// </summary>
		IElementCollection ReadMembers(Stream membersStream, ProjectElement project, ITypeElement type) {
			if(type == null)
				return ProjectSourceModelCache.Read(membersStream, project);
			return ProjectSourceModelCache.Read(membersStream, project, type);
		}

		/// <summary>
		/// Builds one FileSignature for each file the type reports, in the same order.
		/// </summary>
		List<FileSignature> GetFileSignatures(ICachedMemberType type) {
			List<FileSignature> result = new List<FileSignature>();
			List<string> files = type.GetFiles();
			int count = files.Count;
			for (int i = 0; i < count; i++) {
				FileSignature signature = new FileSignature(files[i]);
				result.Add(signature);
			}
			return result;
		}

		/// <summary>
		/// Writes a count and then each signature, so a reader knows how many signatures follow.
		/// </summary>
		void WriteSignatures(BinaryWriter writer, ICachedMemberType type) {
			List<FileSignature> signatures = GetFileSignatures(type);
			int count = signatures.Count;
			writer.Write(count);
			for (int i = 0; i < count; i++)
			{
				FileSignature signature = signatures[i];
				signature.Write(writer);
			}
			writer.Flush();
		}
		/// <summary>
		/// Gives one entry name per file of the type. Every name uses type.FirstRange, the same key
		/// SaveMembers uses. This is what lets LoadMembers and TypePartsAreMissed find the parts
		/// that were written.
		/// </summary>
		List<string> GetStorageFileNames(ICachedMemberType type) {
			List<string> files = type.GetFiles();
			List<string> result = new List<string>();
			for(int i= 0; i < files.Count; i++) {
				string fileName = files[i];
				result.Add(GetStorageFileName(type, fileName, type.FirstRange));
			}
			return result;
		}

		void WriteSignature(BinaryWriter writer, string fileName) {
			FileSignature signature = new FileSignature(fileName);
			signature.Write(writer);
			writer.Flush();
		}

		/// <summary>
		/// Turns a range into text for hashing. For example, start 3:5 and end 10:1 become
		/// "3,5,10,1".
		/// </summary>
		string GetRangeString(TextRange textRange) {
			TextPoint start = textRange.Start;
		    TextPoint end = textRange.End;
			return String.Format("{0},{1},{2},{3}", start.Line, start.Offset, end.Line, end.Offset);
		}

		/// <summary>
		/// Uses a name already stored on a LiteMemberElement when there is one. Otherwise it hashes
		/// the first file name, the member name and the range. The empty string it returns for
		/// missing pieces tells callers to skip the read or write.
		/// </summary>
		string GetChildrenStorageFileName(IElement member) {
			LiteMemberElement liteMember = member as LiteMemberElement;
			if (liteMember != null && !string.IsNullOrEmpty(liteMember.ChildrenStorageFileName))
				return liteMember.ChildrenStorageFileName;
			if (member == null || member.Name == null || member.FirstFile == null || member.FirstFile.Name == null)
				return string.Empty;
			TextRange range = member.FirstRange;
			string rangeStr = GetRangeString(range);

			string managerName = member.FirstFile.Name + member.Name + rangeStr;
			return CacheUtils.GetHashedFileName(managerName);
		}
		/// <summary>
		/// For example, type "N.C" in "a.cs" hashes "N.Ca.cs" followed by the range string.
		/// </summary>
		string GetStorageFileName(ICachedMemberType type, string sourceFileName, TextRange range) {
			return CacheUtils.GetHashedFileName(type.FullName + sourceFileName + GetRangeString(range));
		}
		FileSignature ReadSignature(Stream storageStream) {
			BinaryReader reader = new BinaryReader(storageStream);
			return FileSignature.Read(reader);
		}

		/// <summary>
		/// Moves each element into the bucket of the first listed file equal to its FirstFile name.
		/// Matched elements are removed from the input, and elements matching no file stay behind
		/// and are not returned. For example, [m1@a, m2@b, m3@a] with list [a, b] gives a:[m1, m3]
		/// and b:[m2]. A repeated file name in the list makes Dictionary.Add throw.
		/// </summary>
		Dictionary<string, IElementCollection> SplitMembersByFiles(IElementCollection elements, List<string> list) {
			Dictionary<string, IElementCollection> result = new Dictionary<string, IElementCollection>();
			for (int i = 0; i < list.Count; i++) {
				string fileName = list[i];
				result.Add(fileName, new IElementCollection());
				int index = 0;
				while(index < elements.Count) {
					IElement element = elements[index];
					if (element.FirstFile != null && element.FirstFile.Name == fileName) {
						result[fileName].Add(element);
						elements.RemoveAt(index);
					}
					else {
						index++;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns false when the file or its document is null, so such files are treated as
		/// unchanged.
		/// </summary>
		public static bool HasChangesInMemory(SourceFile parsedFile) {
			if (parsedFile == null)
				return false;

			IDocument document = parsedFile.Document;

			if (document == null)
				return false;

			return document.HasChangesInMemory();
		}
		/// <summary>
		/// Sets the parent only on elements that are LiteElement and leaves all others as they are.
		/// </summary>
		void SetValidParentAndProject(IElementCollection elements, SourceFile parsedFile) {
			if(elements == null || elements.Count == 0 || parsedFile == null)
				return;

			for(int index = 0; index < elements.Count; index++) {
				LiteElement lite = elements[index] as LiteElement;
				if (lite != null) {
					lite.SetParent(parsedFile);
				}
			}
		}
		
		/// <summary>
		/// The same flag used when writing decides whether keys are strings or Int32 values. It
		/// must match the one stored in the stream.
		/// </summary>
		object ReadHashtableKey(bool storeStrings, BinaryReader reader) {
			if (storeStrings)
				return reader.ReadString();
			else
				return reader.ReadInt32();
		}
		/// <summary>
		/// The count decides the shape of the result: 0 gives null, 1 gives a boxed int, and more
		/// gives an int[]. An int[] of length 1 therefore reads back as a single int, and an empty
		/// int[] reads back as null.
		/// </summary>
		object ReadHashtableValue( bool storeStrings, BinaryReader reader) {
			int count = reader.ReadInt32();
			if (count == 0) {
				return null;
			}
			if (count == 1) {
				return reader.ReadInt32();
			}
			int[] value = new int[count];
			for (int i = 0; i < count; i++) {
				value[i] = reader.ReadInt32();
			}
			return value;
		}
		/// <summary>
		/// Reads count-prefixed key/value pairs. A repeated key would make Hashtable.Add throw.
		/// </summary>
		Hashtable ReadFileReferenceCacheHashTable(bool storeStrings, BinaryReader reader) {
			int count = reader.ReadInt32();
			Hashtable result = new Hashtable();
			for (int i = 0; i < count; i++) {
				object key = ReadHashtableKey(storeStrings, reader);
				object value = ReadHashtableValue(storeStrings, reader);
				result.Add(key, value);
			}
			return result;
		}
		/// <summary>
		/// Any non-null value that is not an int[] is cast to int, so any other type throws
		/// InvalidCastException.
		/// </summary>
		void WriteHashtableValue(bool storeStrings, object value, BinaryWriter writer) {
			if (value == null) {
				writer.Write(0);
				return;
			}
			int[] lines = value as int[];
			if (lines == null) {
				writer.Write(1);
				writer.Write((int)value);
				return;
			}
			else {
				writer.Write(lines.Length);
				for (int i = 0; i < lines.Length; i++) {
					writer.Write(lines[i]);
				}
			}
		}
		/// <summary>
		/// A null table is written as count 0, so it reads back as an empty Hashtable rather than
		/// null.
		/// </summary>
		void WriteFileReferenceCacheHashTable(Hashtable hash, bool storeStrings, BinaryWriter writer) {
			if (hash == null) {
				writer.Write(0);
				return;
			}
			writer.Write(hash.Count);
			IDictionaryEnumerator enumerator = hash.GetEnumerator();
			while (enumerator.MoveNext()) {
				if (storeStrings)
					writer.Write((string)enumerator.Key);
				else
					writer.Write((int)enumerator.Key);
				WriteHashtableValue(storeStrings, enumerator.Value, writer);
			}
		}
		/// <summary>
		/// Reads the key-kind flag first and returns it through storeStrings, so the caller can
		/// write the table back in the same form.
		/// </summary>
		Hashtable LoadFileReferenceCacheData(SourceFile parsedFile, BinaryReader reader, out bool storeStrings) {
			ProjectSourceModelCache.UseSeparateMembersStorage = false;
			Hashtable hash = null;
			storeStrings = reader.ReadBoolean();
			hash = ReadFileReferenceCacheHashTable(storeStrings, reader);
			return hash;
		}
		void SaveFileReferenceCacheData(BinaryWriter writer, Hashtable hash, bool storeStrings) {
			ProjectSourceModelCache.UseSeparateMembersStorage = false;
			writer.Write(storeStrings);
			WriteFileReferenceCacheHashTable(hash, storeStrings, writer);
		}
 
		/// <summary>
		/// The shared flag is true only while the symbols are read and is set back to false right
		/// after. SaveProjectSourceModelCacheData wraps the write the same way.
		/// </summary>
		IElementCollection LoadProjectSourceModelCacheData(SourceFile parsedFile, BinaryReader reader) {
			ProjectSourceModelCache.UseSeparateMembersStorage = true;
			IElementCollection members = ProjectSourceModelCache.Read(reader, _Project);
			SetValidParentAndProject(members, parsedFile);
			ProjectSourceModelCache.UseSeparateMembersStorage = false;
			return members;
		}

		void SaveProjectSourceModelCacheData(BinaryWriter writer, IElementCollection symbols) {
			ProjectSourceModelCache.UseSeparateMembersStorage = true;
			ProjectSourceModelCache.Write(writer, symbols);
			ProjectSourceModelCache.UseSeparateMembersStorage = false;
		}

		/// <summary>
		/// Null is written as count 0. ReadStringCollection returns null for 0, so a null list and
		/// an empty list both come back as null.
		/// </summary>
		void SaveInvalidateMacros(BinaryWriter writer, List<string> invalidateMacros) {
			if (invalidateMacros == null) {
				writer.Write(0);
				return;
			}
			int count = invalidateMacros.Count;
			writer.Write(count);
			for (int i = 0; i < count; i++)
				writer.Write(invalidateMacros[i]);
		}

		#region XmlNamespaces
		/// <summary>
		/// Reads two sections. The first holds named XML namespaces with their infos. The second
		/// holds unresolved triples stored as ranges, which are turned back into expressions by
		/// looking them up in the given file's tree.
		/// </summary>
		XmlNamespaces LoadXmlNamespaces(BinaryReader reader, SourceFile file) {
			XmlNamespaces xmlns = new XmlNamespaces();
			int xmlnsCount = reader.ReadInt32();
			for (int n = 0; n < xmlnsCount; n++) {
				string xmlnsName = reader.ReadString();
				IList<NamespaceInfo> infos = LoadXmlNamespaceInfos(reader);
				xmlns.AddRange(xmlnsName, infos);
			}
			int nsInfoUnresCount = reader.ReadInt32();
			for (int n = 0; n < nsInfoUnresCount; n++)
			{
				IExpression xmlnsExpr = LoadExpressionByRange(reader, file);
				IExpression nsNameExpr = LoadExpressionByRange(reader, file);
				IExpression asmNameExpr = LoadExpressionByRange(reader, file);
				xmlns.AddUnresolved(xmlnsExpr, nsNameExpr, asmNameExpr);
			}
			return xmlns;
		}
		/// <summary>
		/// Names go through the ReadString helper, so a missing value comes back as an empty
		/// string.
		/// </summary>
		IList<NamespaceInfo> LoadXmlNamespaceInfos(BinaryReader reader) {
			List<NamespaceInfo> result = new List<NamespaceInfo>();
			int nsInfoCount = reader.ReadInt32();
			for (int i = 0; i < nsInfoCount; i++) {
				string nsName = ReadString(reader);
				string asmName = ReadString(reader);
				result.Add(new NamespaceInfo(nsName, asmName));
			}
			return result;
		}
		/// <summary>
		/// A null value still writes two zero counts, which match the two counts LoadXmlNamespaces
		/// always reads.
		/// </summary>
		void SaveXmlNamespaces(BinaryWriter writer, XmlNamespaces xmlns) {
			if (xmlns is null) {
				writer.Write(0);
				writer.Write(0);
				return;
			}
			int xmlnsCount = xmlns.Count;
			writer.Write(xmlnsCount);
			IDictionaryEnumerator enumerator = xmlns.GetEnumerator();
			while (enumerator.MoveNext()) {
				SaveXmlNamespaces(writer, enumerator.Key as string, enumerator.Value as IList<NamespaceInfo>);
			}
			int unresNsInfoCount = 0;
			if (xmlns is not null && xmlns.UnresolvedNamespaces is not null) {
				unresNsInfoCount = xmlns.UnresolvedNamespaces.Count;
			}
			writer.Write(unresNsInfoCount);
			for (int i = 0; i < unresNsInfoCount; i++) {
				NamespaceInfoUnresolved info = xmlns.UnresolvedNamespaces[i];
				SaveExpressionRange(writer, info.XmlNamespace as IExpression);
				SaveExpressionRange(writer, info.NamespaceName as IExpression);
				SaveExpressionRange(writer, info.AssemblyName as IExpression);
			}
		}
		/// <summary>
		/// The namespace key is written with a plain Write, and the info strings use WriteString
		/// with its presence flag.
		/// </summary>
		void SaveXmlNamespaces(BinaryWriter writer, string xmlns, IList<NamespaceInfo> nsInfos) {
			writer.Write(xmlns);
			int nsInfosCount = 0;
			if (nsInfos is not null) {
				nsInfosCount = nsInfos.Count;
			}
			writer.Write(nsInfosCount);
			for (int i = 0; i < nsInfosCount; i++) {
				NamespaceInfo nsInfo = nsInfos[i];
				WriteString(writer, nsInfo.NamespaceName);
				WriteString(writer, nsInfo.AssemblyName);
			}
		}
		#endregion

		#region TagPrefixes
		TagPrefixInfoDictionary LoadTagPrefixes(BinaryReader reader) {
			TagPrefixInfoDictionary tagPrefixes = new TagPrefixInfoDictionary();
			tagPrefixes.Read(reader);
			return tagPrefixes;
		}
		/// <summary>
		/// A null dictionary is replaced by an empty one, so LoadTagPrefixes always finds data to
		/// read.
		/// </summary>
		void SaveTagPrefixes(BinaryWriter writer, TagPrefixInfoDictionary tagPrefixes) {
			if (tagPrefixes is null) {
				tagPrefixes = new TagPrefixInfoDictionary();
			}
			tagPrefixes.Write(writer);
		}
		#endregion

		#region FriendAssemblies
		/// <summary>
		/// Writes the resolved names first and then the unresolved expressions as ranges, each
		/// section with its own count.
		/// </summary>
		void SaveFriendAssemblyNames(BinaryWriter writer, FriendAssemblies friendAssemblies) {
			int count = 0;
			if (friendAssemblies is not null) {
				count = friendAssemblies.FriendAssembliesNames.Length;
			}
			writer.Write(count);
			int i;
			for (i = 0; i < count; i++)
				writer.Write(friendAssemblies.FriendAssembliesNames[i]);
			int unresCount = 0;
			if (friendAssemblies is not null && friendAssemblies.UnresolvedExpressions is not null) {
				unresCount = friendAssemblies.UnresolvedExpressions.Count;
			}
			writer.Write(unresCount);
			for (int i1 = 0; i1 < unresCount; i1++) {
				SaveExpressionRange(writer, friendAssemblies.UnresolvedExpressions[i1] as IExpression);
			}
		}
		/// <summary>
		/// An unresolved range that no longer maps to an expression in the file is dropped.
		/// </summary>
		FriendAssemblies LoadFriendAssemblies(BinaryReader reader, SourceFile file) {
			FriendAssemblies friendAssemblies = new FriendAssemblies();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				friendAssemblies.Add(reader.ReadString());
			int unresCount = reader.ReadInt32();
			for (int i2 = 0; i2 < unresCount; i2++) {
				IExpression expr = LoadExpressionByRange(reader, file);
				if (expr is not null) {
					friendAssemblies.AddUnresolved(expr);
				}
			}
			return friendAssemblies;
		}
		#endregion

		/// <summary>
		/// Only the first range of the expression is kept. A missing expression, or one with no
		/// ranges, is written as SourceRange.Empty, and LoadExpressionByRange reads that back as
		/// null.
		/// </summary>
		void SaveExpressionRange(BinaryWriter writer, IExpression expr) {
			SourceRange sr = SourceRange.Empty;
			if (expr is not null && expr.Ranges.Count > 0) {
				sr = expr.Ranges[0].ToSourceRange();
			}
			writer.Write(sr.Start.Line);
			writer.Write(sr.Start.Offset);
			writer.Write(sr.End.Line);
			writer.Write(sr.End.Offset);
		}
		/// <summary>
		/// The four Int32 values are read left to right, in the same order SaveExpressionRange
		/// writes them.
		/// </summary>
		IExpression LoadExpressionByRange(BinaryReader reader, SourceFile file) {
			SourceRange sr = new SourceRange(reader.ReadInt32(), reader.ReadInt32(),
				reader.ReadInt32(), reader.ReadInt32());
			if (sr.IsEmpty)
				return null;
			// Starts from the node at the range start and walks up through the parents until one
			// has exactly the stored range. It returns null when no ancestor matches or when the
			// match is not an IExpression.
			LanguageElement node = file.GetNodeAt(sr.Start);
			while (node is not null && node.Range != sr)
				node = node.Parent;
			return node as IExpression;
		}

		/// <summary>
		/// Null or empty strings are written as empty strings, so every field is always present for
		/// LoadSourceFileData to read.
		/// </summary>
		void SaveSourceFileData(BinaryWriter writer, SourceFile proxy) {
			SaveSortedList(writer, proxy.UsingList);
			SaveSortedList(writer, proxy.AssemblyList);
			writer.Write((int)proxy.AspPageLanguage);
			string aspPageBaseType = proxy.AspPageBaseType;
			if (aspPageBaseType is null)
				aspPageBaseType = string.Empty;
			writer.Write(aspPageBaseType);
			writer.Write((int)proxy.OptionStrict);
			if(string.IsNullOrEmpty(proxy.CodeBehindFileName)) {
				writer.Write(string.Empty);
				return;
			}
			writer.Write(proxy.CodeBehindFileName);
		}

		/// <summary>
		/// Existing macro calls are removed before the loaded list is assigned. The loaded list may
		/// be null.
		/// </summary>
		void LoadInvalidateMacros(BinaryReader reader, SourceFile proxy) {
			proxy.RemoveMacrosCalls();
			proxy.MacrosCalls = ReadStringCollection(reader);
		}
		
		List<string> ReadStringCollection(BinaryReader reader) {
			int count = reader.ReadInt32();
			if (count == 0) {
				return null;
			}
			List<string> invalidateDefines = new List<string>();
			for (int i = 0; i < count; i++)
				invalidateDefines.Add(reader.ReadString());
			return invalidateDefines;
		}

		/// <summary>
		/// Reads fields in exactly the order SaveSourceFileData writes them.
		/// </summary>
		void LoadSourceFileData(BinaryReader reader, SourceFile proxy) {
			proxy.UsingList = LoadSortedList(reader);
			proxy.AssemblyList = LoadSortedList(reader);
			proxy.AspPageLanguage = (DotNetLanguageType)reader.ReadInt32();
			proxy.AspPageBaseType = reader.ReadString();
			proxy.OptionStrict = (OptionStrict)reader.ReadInt32();
			proxy.CodeBehindFileName = reader.ReadString();
		}
		
		/// <summary>
		/// Only the values are written, in index order. The keys are not written.
		/// </summary>
		void SaveSortedList(BinaryWriter writer, SortedList list) {
			int count = 0;
			if (list is not null) {
				count = list.Count;
			}
			writer.Write(count);
			for (int i = 0; i < count; i++) {
				string val = list.GetByIndex(i) as string;
				if (val is null)
					val = string.Empty;
				writer.Write(val);
			}
		}
		/// <summary>
		/// Each value is used as both key and value. A repeated value would make SortedList.Add
		/// throw.
		/// </summary>
		SortedList LoadSortedList(BinaryReader reader) {
			SortedList list = new SortedList();
			int count = reader.ReadInt32();
			if (count == 0) {
				return list;
			}
			for (int i = 0; i < count; i++) {
				string value = reader.ReadString();
				list.Add(value, value);
			}
			return list;
		}
		/// <summary>
		/// A null proxy or an empty name gives an empty name, which makes the save and load paths
		/// stop early.
		/// </summary>
		string GetCacheFileName(SourceFile proxy) {
			if (proxy is null || string.IsNullOrEmpty(proxy.Name))
				return string.Empty;
			return CacheUtils.GetHashedFileName(proxy.Name);
		}
		/// <summary>
		/// Expects the reader to be already past the signature, as CanLoadFromCache leaves it. The
		/// sections are read in SaveDataToCache's order: friend assemblies, XML namespaces, tag
		/// prefixes, macros, file data, reference table, symbols.
		/// </summary>
		public void LoadDataFromCache(SourceFile proxy, BinaryReader reader, out SourceCacheData data, out bool storeStrings) {
			storeStrings = true;
			data = new SourceCacheData();

			data.FriendAssemblyNames = LoadFriendAssemblies(reader, proxy);
			data.Xmlns = LoadXmlNamespaces(reader, proxy);
			data.TagPrefixes = LoadTagPrefixes(reader);
			LoadInvalidateMacros(reader, proxy);
			LoadSourceFileData(reader, proxy);

			data.FileReferenceHash = LoadFileReferenceCacheData(proxy, reader, out storeStrings);
			data.Symbols = LoadProjectSourceModelCacheData(proxy, reader);
		}
		/// <summary>
		/// Does nothing for a document with unsaved in-memory changes, and CanLoadFromCache refuses
		/// such files too. The whole entry is built in memory before it is stored.
		/// </summary>
		public void SaveDataToCache(SourceFile proxy, SourceCacheData data, bool storeStrings) {
			if (HasChangesInMemory(proxy))
				return;
			string cacheFileName = GetCacheFileName(proxy);

			if (string.IsNullOrEmpty(cacheFileName))
				return;

			IElementCollection symbols = data.Symbols;
			Hashtable hash = data.FileReferenceHash;
			FriendAssemblies friendAssemblies = data.FriendAssemblyNames;
			XmlNamespaces xmlns = data.Xmlns;
			
			MemoryStream stream = new MemoryStream();
			
			FileSignature actualFileSignature = new FileSignature(proxy.Name);

			BinaryWriter writer = new BinaryWriter(stream);
			// The signature must come first, because CanLoadFromCache reads it before any other
			// section.
			actualFileSignature.Write(writer);
			SaveFriendAssemblyNames(writer, friendAssemblies);
			SaveXmlNamespaces(writer, xmlns);
			SaveTagPrefixes(writer, data.TagPrefixes);

			SaveInvalidateMacros(writer, proxy.MacrosCalls);
			SaveSourceFileData(writer, proxy);
			SaveFileReferenceCacheData(writer, hash, storeStrings);
			SaveProjectSourceModelCacheData(writer, symbols);
			writer.Flush();
			// The stream is rewound so it starts at the signature when it is handed to the cache.
			stream.Seek(0, SeekOrigin.Begin);
			_CacheFileSystem.Write(cacheFileName, stream);
			stream.Close();
		}

		/// <summary>
		/// Accepts only a stored stream that is a MemoryStream. On success the reader is left just
		/// past the signature. On a mismatch the reader is closed and false is returned, but the
		/// out value still refers to the closed reader.
		/// </summary>
		public bool CanLoadFromCache(SourceFile parsedFile, out BinaryReader reader) {
			reader = null;

			if (parsedFile == null || string.IsNullOrEmpty(parsedFile.Name))
				return false;

			if (HasChangesInMemory(parsedFile))
				return false;

			string cacheFileName = GetCacheFileName(parsedFile);

			if (string.IsNullOrEmpty(cacheFileName))
				return false;

			MemoryStream stream = _CacheFileSystem.Read(cacheFileName) as MemoryStream;

			if (stream == null)
				return false;

			reader = new BinaryReader(stream);
			FileSignature actualFileSignature = new FileSignature(parsedFile.Name);

			FileSignature signature = FileSignature.Read(reader);
			if (!actualFileSignature.Match(signature)) {
				reader.Close();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the list of part names into the given writer and the members into separate cache
		/// entries. A type that is not an ICachedMemberType writes nothing.
		/// </summary>
		public void SaveMembersInSeparateStream(ITypeElement type, IMemberElementCollection members, BinaryWriter writer) {
			ICachedMemberType cachedMemberType = type as ICachedMemberType;

			if (cachedMemberType == null)
				return;

			List<string> storageFileNames = GetStorageFileNames(cachedMemberType);
			writer.Write(storageFileNames.Count);
			for (int i = 0; i < storageFileNames.Count; i++)
				writer.Write(storageFileNames[i]);
			SaveMembers(cachedMemberType, members);
		}
		/// <summary>
		/// Always reads the part names, even when it then returns null because of on-demand
		/// loading.
		/// </summary>
		public NodeList ReadMembersFromSeparateStream(ITypeElement type, BinaryReader reader) {
			List<string> storageFileNames = new List<string>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				storageFileNames.Add(reader.ReadString());
			}
			if (ProjectSourceModelCache.LoadMembersOnDemand)
				return null;
			return LoadMembers(storageFileNames, _Project, type);
		}
		
		public void SaveMembers(ICachedMemberType type) {
			SaveMembers(type, type.Members);
		}
		/// <summary>
		/// Copies the members because SplitMembersByFiles removes items from its input. Members
		/// whose first file is not among the type's files are not stored. Each part holds its
		/// source file's signature followed by its members.
		/// </summary>
		public void SaveMembers(ICachedMemberType type, IMemberElementCollection members) {
			IElementCollection membersStore = new IElementCollection();
			if (members != null)
				membersStore.AddRange(members);
			Dictionary<string, IElementCollection> splittedMembers = SplitMembersByFiles(membersStore, type.GetFiles());
			foreach (KeyValuePair<string, IElementCollection> pair in splittedMembers) {
				string fileName = pair.Key;
				IElementCollection membersPart = pair.Value;
				// Every part is keyed with type.FirstRange, as GetStorageFileNames also does, so
				// the names it looks up match.
				string storageFileName = GetStorageFileName(type, fileName, type.FirstRange);
				MemoryStream stream = new MemoryStream();
				BinaryWriter writer = new BinaryWriter(stream);
				WriteSignature(writer, fileName);
				WriteMembers(writer, membersPart);
				writer.Flush();
				stream.Seek(0, SeekOrigin.Begin);
				_CacheFileSystem.Write(storageFileName, stream);
			}
		}
		/// <summary>
		/// Reads the plain string-array form written by the array overload of WriteProjectMacros.
		/// Both overloads use this entry name, so the form that is present depends on which
		/// overload wrote it last.
		/// </summary>
		public string[] ReadProjectMacros(string projectName) {
			if (string.IsNullOrEmpty(projectName))
				return null;
			string fileName = CacheUtils.GetHashedFileName(projectName + STR_ProjectMacros);
			Stream stream = _CacheFileSystem.Read(fileName);
			if (stream == null)
				return null;
			
			BinaryReader reader = new BinaryReader(stream);
			int count = reader.ReadInt32();
			string[] macros = new string[count];
			for (int i = 0; i < count; i++) {
				macros[i] = reader.ReadString();
			}
			return macros;
		}
		/// <summary>
		/// Reads the keyed form, where each key is followed by a type byte and a value in
		/// ReadValue's format.
		/// </summary>
		public Dictionary<string, object> ReadProjectMacrosDictionary(string projectName) {
			if (string.IsNullOrEmpty(projectName))
				return null;
			string fileName = CacheUtils.GetHashedFileName(projectName + STR_ProjectMacros);
			Stream stream = _CacheFileSystem.Read(fileName);
			if (stream == null)
				return null;

			BinaryReader reader = new BinaryReader(stream);
			int count = reader.ReadInt32();

			Dictionary<string, object> macros = new Dictionary<string, object>(count);
			for (int i = 0; i < count; i++) {
				string key = reader.ReadString();
				object value = ReadValue(reader);
				macros[key] = value;
			}
			return macros;
		}
		/// <summary>
		/// Each record is a key, a count and that many define names, as WriteMacrosCalls writes
		/// them.
		/// </summary>
		public DefinesNames ReadMacrosCalls(string projectName) {
			if (string.IsNullOrEmpty(projectName))
				return null;
			string fileName = CacheUtils.GetHashedFileName(projectName);
			Stream stream = _CacheFileSystem.Read(fileName);
			if (stream == null)
				return null;

			BinaryReader reader = new BinaryReader(stream);

			int count = reader.ReadInt32();
			DefinesNames result = new DefinesNames();
			for (int i = 0; i < count; i++) {
				string key = reader.ReadString();
				int value = reader.ReadInt32();
				for (int j = 0; j < value; j++) {
					string defName = reader.ReadString();
					result.AddDefineName(key, defName);
				}
			}
			return result;
		}
		/// <summary>
		/// A null array or an empty project name writes nothing, so any existing entry is kept.
		/// </summary>
		public void WriteProjectMacros(string projectName, string[] macros) {
			if (string.IsNullOrEmpty(projectName) || macros is null)
				return;
			string fileName = CacheUtils.GetHashedFileName(projectName + STR_ProjectMacros);

			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			int count = macros.Length;
			writer.Write(count);
			for (int i = 0; i < count; i++) {
				string macro = macros[i];
				writer.Write(macro);
			}
			writer.Flush();
			stream.Seek(0, SeekOrigin.Begin);
			_CacheFileSystem.Write(fileName, stream);
		}
		public void WriteProjectMacros(string projectName, Dictionary<string, object> valueDefines) {
			if (string.IsNullOrEmpty(projectName) || valueDefines is null)
				return;
			string fileName = CacheUtils.GetHashedFileName(projectName + STR_ProjectMacros);

			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			string[] defineNames = GetDefines(valueDefines);
			int count = defineNames.Length;
			writer.Write(count);
			for (int i = 0; i < count; i++) {
				string key = defineNames[i];
				writer.Write(key);
				WriteValue(writer, valueDefines[key]);
			}
			writer.Flush();
			stream.Seek(0, SeekOrigin.Begin);
			_CacheFileSystem.Write(fileName, stream);
		}
		
		/// <summary>
		/// Takes a snapshot of the keys so the caller can index the dictionary by each key while
		/// writing.
		/// </summary>
		string[] GetDefines(Dictionary<string, object> defines) {
			int count = defines.Count;
			if (count == 0)
				return new string[0];
			string[] result = new string[count];
			defines.Keys.CopyTo(result, 0);
			return result;
		}

		/// <summary>
		/// Null and unknown types are both written as None, and ReadValue returns null for
		/// None. IntNum items are narrowed to int and FloatNum items to decimal.
		/// </summary>
		void WriteValue(BinaryWriter writer, object value) {
			if(value is null) {
				writer.Write((byte)PreprocessingValueType.None);
				return;
			}
			if(value is Nothing) {
				writer.Write((byte)PreprocessingValueType.Nothing);
				return;
			}
			if (value is string) {
				writer.Write((byte)PreprocessingValueType.String);
				writer.Write((string)value);
				return;
			}
			if (value is IntNum) {
				writer.Write((byte)PreprocessingValueType.IntNumber);
				writer.Write((int)((IntNum) value).Item);
				return;
			}
			if (value is FloatNum) {
				writer.Write((byte)PreprocessingValueType.FloatNumber);
				writer.Write(((FloatNum)value).Item);
				return;
			}
			if (value is bool) {
				writer.Write((byte)PreprocessingValueType.Bool);
				writer.Write((bool) value);
				return;
			}
			writer.Write((byte)PreprocessingValueType.None);
			return;
		}
		/// <summary>
		/// Type bytes for None, and any unknown value, give null.
		/// </summary>
		object ReadValue(BinaryReader reader) {
			PreprocessingValueType type = (PreprocessingValueType)reader.ReadByte();
			switch(type) {
				case PreprocessingValueType.String:
					return reader.ReadString();
				case PreprocessingValueType.Nothing:
					return new Nothing();
				case PreprocessingValueType.IntNumber:
					return new IntNum { Item = reader.ReadInt32()};
				case PreprocessingValueType.FloatNumber:
					return new FloatNum { Item = reader.ReadDecimal() };
				case PreprocessingValueType.Bool:
					return reader.ReadBoolean();
			}
			return null;
		}
		/// <summary>
		/// The finally block stores the entry even on the early return. A null or empty input
		/// therefore replaces any earlier entry with one whose count is 0.
		/// </summary>
		public void WriteMacrosCalls(string projectName, DefinesNames macrosNames) {
			if (string.IsNullOrEmpty(projectName))
				return;
			string fileName = CacheUtils.GetHashedFileName(projectName);

			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			try {
				if (macrosNames == null || macrosNames.Count == 0) {
					writer.Write(0);
					return;
				}
				// The count is written before entries with an empty key or an empty list are
				// skipped, and is rewritten afterwards with the number of entries actually stored.
				int count = macrosNames.Count;
				// Flushing first makes sure the stream position matches everything written so far,
				// so countPosition marks the count slot.
				writer.Flush();
				long countPosition = stream.Position;
				writer.Write(count);

				IDictionaryEnumerator enumerator = macrosNames.GetEnumerator();
				while (enumerator.MoveNext()) {
					DictionaryEntry entry = (DictionaryEntry)enumerator.Current;

					string key = entry.Key as string;
					if (string.IsNullOrEmpty(key)) {
						count--;
						continue;
					}
					List<string> list = entry.Value as List<string>;
					if (list == null || list.Count == 0) {
						count--;
						continue;
					}

					writer.Write(key);
					int listCount = list.Count;
					writer.Write(listCount);
					for (int j = 0; j < listCount; j++) {
						string value = list[j];
						writer.Write(value);
					}
				}
				writer.Flush();
				// For example, three entries with one null list leave count at 2. It overwrites
				// the fixed four-byte slot without moving any of the data after it.
				stream.Position = countPosition;
				writer.Write(count);
			}
			finally {
				writer.Flush();
				stream.Seek(0, SeekOrigin.Begin);
				_CacheFileSystem.Write(fileName, stream);
			}
		}
		/// <summary>
		/// A type that is not a LiteTypeElement is passed as null, which makes ReadMembers use its
		/// project-only overload.
		/// </summary>
		public IElementCollection LoadMembers(ICachedMemberType type) {
			return LoadMembers(GetStorageFileNames(type), _Project, type as LiteTypeElement);
		}
		/// <summary>
		/// Missing entries are skipped with a console message. Each stored signature is read to
		/// move past it but is not checked.
		/// </summary>
		public IElementCollection LoadMembers(List<string> memberFileNames, ProjectElement project, ITypeElement type) {
			IElementCollection source = new IElementCollection();
			for (int i = 0; i < memberFileNames.Count; i++) {
				Stream stream = _CacheFileSystem.Read(memberFileNames[i]);
				if (stream == null) {
					Console.WriteLine("members is null");
					continue;
				}
				ReadSignature(stream);
				IElementCollection members = ReadMembers(stream, project, type);
				if (members != null)
					source.AddRange(members);
			}
			return source;
		}

		/// <summary>
		/// The computed name is stored on a LiteMemberElement, so later reads reuse that exact name
		/// instead of recomputing it.
		/// </summary>
		public void WriteChildrens(IElement member, IElementCollection childrenList) {
			string childrenStorageFileName = GetChildrenStorageFileName(member);
			if (string.IsNullOrEmpty(childrenStorageFileName))
				return;
			LiteMemberElement liteMember = member as LiteMemberElement;
			if (liteMember != null)
				liteMember.ChildrenStorageFileName = childrenStorageFileName;
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			ProjectSourceModelCache.Write(writer, childrenList);
			writer.Flush();
			stream.Seek(0, SeekOrigin.Begin);
			_CacheFileSystem.Write(childrenStorageFileName, stream);
		}
		/// <summary>
		/// Returns an empty collection when no name can be formed or nothing is stored. When the
		/// member's parent is a type, that type is passed to Read.
		/// </summary>
		public IElementCollection ReadChildrens(IElement member) {
			string childrenStorageFileName = GetChildrenStorageFileName(member);
			if (string.IsNullOrEmpty(childrenStorageFileName))
				return IElementCollection.Empty;
			Stream stream = _CacheFileSystem.Read(childrenStorageFileName);
			if (stream == null)
				return IElementCollection.Empty;
			ITypeElement type = member.Parent as ITypeElement;
			if (type != null)
				return ProjectSourceModelCache.Read(stream, _Project, type);
			return ProjectSourceModelCache.Read(stream, _Project);
		}
		public void Close() {
			_CacheFileSystem.Close();
		}

		/// <summary>
		/// Returns true when the type yields no part names, or when any part name is empty or
		/// missing from the store. A null type returns false.
		/// </summary>
		internal bool TypePartsAreMissed(ICachedMemberType type) {
			if (type == null)
				return false;
			List<string> fileNames = GetStorageFileNames(type);
			if (fileNames == null || fileNames.Count == 0)
				return true;
			for (int i = 0; i < fileNames.Count; i++) {
				string fileName = fileNames[i];
				if (string.IsNullOrEmpty(fileName))
					return true;
				if (!_CacheFileSystem.FileExists(fileName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Null and empty text are both stored as a single false flag, and ReadString turns that
		/// back into an empty string.
		/// </summary>
		internal static void WriteString(BinaryWriter writer, string text) {
			if(string.IsNullOrEmpty(text)) {
				writer.Write(false);
				return;
			}
			writer.Write(true);
			writer.Write(text);
		}
		internal static string ReadString(BinaryReader reader) {
			bool exist = reader.ReadBoolean();
			if(!exist) {
				return string.Empty;
			}
			return reader.ReadString();
		}
	}
}
