namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.IO;
	
	
	using System.Collections;
	using System.ComponentModel;
	
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Patterns;
	
	using DevExpress.SolriNex.Core.Dev;
	using DevExpress.SolriNex.Menus;
	using DevExpress.SolriNex.Common;
	
	//
	// SolriNex loads file on demand and maintains single file object for each different file. Whenever SolriNex is queried for
	// file object (or any of its members/children) and this file was never parsed before, SolriNex creates new instance for
	// this file and parses it. Next time a request comes for the same file file SolriNex will just return the instance object for
	// this file.
	// 
	// This class is responsible for maintaining file cache. 
	//
	/// <summary>
	/// The SourceFileManager class encapsulates a cache of parsed disk files. To get a parsed disk file object
    /// you can use a mechanism of object proxies, or use FindDiskFile and AddDiskFile methods of this class.
    /// Note that object proxies approach is preffered.
	/// </summary>
	public class SourceFileManager : DemandObjectManager {
		private ILanguageService _LanguageService;
		/// <summary>
		/// The source file manager.
		/// </summary>
		/// <param name="languageService">Language service.</param>
		public SourceFileManager(ILanguageService languageService) {
			// Every parse depends on the language service to pick a parser by file extension, so
			// it is required here.
			if (languageService == null)
				throw new ArgumentNullException("languageService");
			_LanguageService = languageService;
		}

		/// <summary>
		/// Returns an array of disk files.
		/// </summary>
		private NodeList GetDiskFiles() {
			if (Proxies == null || Proxies.Count == 0)
				return NodeList.Empty;
			// Copies the keys first so the list being built does not enumerate the live proxy
			// table.
			ArrayList files = new ArrayList(Proxies.Keys);
			NodeList nodes = new NodeList();
			foreach (object file in files) {
				nodes.Add(file);
			}
			return nodes;
		}

		/// <summary>
		/// Returns fixed up document code reader from a generic IFile.
		/// </summary>
		private ISourceReader GetDocumentCodeReader(SourceFile fileNode) {
			if (!ParserServices.HasDocumentServices)
				return null;
			IDocumentServices docServices = ParserServices.DocumentServices;
			// Reads the text from the document service, so unsaved editor contents are parsed
			// instead of the disk copy.
			string text = docServices.GetText(fileNode.Name, true);
			return new SourceStringReader(text);
		}


		/// <summary>
		/// Returns a source code reader from a file object. The file may contain
		/// a path, document path (filename) or no data at all.
		/// </summary>
		private ISourceReader GetSourceReader(SourceFile fileNode, bool threadHandling) {
			// Returns null on any failure, including exceptions from the reader, so callers treat
			// a failed read as "no parse".
			if (fileNode == null)
				return null;
			try {
				// On the calling thread the document text is preferred. A background
				// (thread-handling) call reads the disk file when it exists and falls back to the
				// document only when it does not.
				if (ParserServices.HasDocumentServices && !threadHandling) {
					return GetDocumentCodeReader(fileNode);
				}
				else if (File.Exists(fileNode.Name))
					return new SourceReader(fileNode.Name);
				return GetDocumentCodeReader(fileNode);
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// Parses a text file.
		/// </summary>
		private LanguageElement ParseFile(ParserBase parser, SourceFile fileNode, bool threadHandling, string ext, bool bindComments) {
			if (parser == null || fileNode == null)
				return null;
			ISourceReader reader = GetSourceReader(fileNode, threadHandling);
			if (reader == null)
				return null;
			try {
				ParserContext parserContext = new ParserContext();
				parserContext.Document = fileNode.Document;
				parserContext.Context = fileNode;
				parserContext.SourceFile = fileNode;
				parserContext.SourceReader = reader;
				parserContext.AllowCommentsInParseTree = bindComments;
				parserContext.AutoSetValues();
				ProjectElement proj = fileNode.Project;
				// The owning project may supply its own parser for this extension, and that parser
				// takes priority over the language parser.
				if ((proj != null) && proj.SupportFileExtension(ext))
					return proj.Parse(parserContext, reader);
				return parser.Parse(parserContext, reader);
			}
			finally {
				// The reader is disposed here whether parsing succeeds or throws; the state checks
				// avoid disposing it twice.
				if ((reader != null) && !reader.IsDisposing && !reader.IsDisposed)
					reader.Dispose();
			}
		}
		
		// Returns a SourceFile instance
		protected override object CreateObjectForProxy(IDemandObjectProxy proxy) {
			return GetParsedFile(proxy, true);
		}
		
		// Returns a SourceFile instance
		internal object GetParsedFile(IDemandObjectProxy proxy, bool bindComments) {
			// Only SourceFile proxies can be parsed; any other proxy yields null and no object is
			// created.
			if (!(proxy is SourceFile))
				return null;
			SourceFile proxyObject = (SourceFile)proxy;
			string ext = System.IO.Path.GetExtension(proxyObject.Name);
			ParserBase parser = LanguageService.GetParserFromFileExt(ext);
			if (parser == null)
				return null;
			SourceFile cached = parser.GetSourceFile(proxyObject.Name);
			if (cached == null)
				return null;
			ProjectElement project = proxyObject.Project;
			if (project != null)
				cached.AssignProject(project);
			IDocument document = proxyObject.Document;
			if (document != null)
				cached.SetDocument(document);
				
			LanguageElement result = ParseFile(parser, cached, proxyObject.IsThreadHandling, ext, bindComments);
			if (result is SourceFile) {
				// These stay MinValue and 0 when the file is absent from disk or cannot be read,
				// for example a document that was never saved.
				DateTime modifyTime = DateTime.MinValue;
				long fileSize = 0;				
				try {
					FileInfo fi = new FileInfo(proxyObject.Name);
					if (fi.Exists) {
						modifyTime = fi.LastWriteTime;
						fileSize = proxyObject.FileSize = fi.Length;
					}
				} 
				catch {
				}

				proxyObject.LastWriteTime = modifyTime;
				proxyObject.FileSize = fileSize;
				SourceFile resultSourceFile = (SourceFile)result;
				if (resultSourceFile.Document == null)
					resultSourceFile.SetDocument(document);
				resultSourceFile.LastWriteTime = modifyTime;
				resultSourceFile.FileSize = fileSize;
				// Copies proxy state into the parsed file before it is re-opened, so the parsed
				// instance matches what the proxy had.
				proxyObject.Synchronize(resultSourceFile);
				if (proxyObject.IsOpened)
					resultSourceFile.Open();
				// The flag is cleared before notifying, so the preprocess notification runs once
				// per reload request.
				if (proxyObject.NeedReload) {
					proxyObject.NeedReload = false;
					ParserServices.SourceModelService.OnAfterPreprocessMacro(resultSourceFile.Name, document, resultSourceFile);
				}
				return resultSourceFile;
			}
			return null;
		}
		/// <summary>
		/// Load file source and adds file object to the disk files cache.
		/// </summary>
		/// <param name="file"></param>
		public SourceFile AddDiskFile(SourceFile file) {
			// Null or empty names are rejected because the cache is keyed by path.
			if ((file == null) || (file.Name == null) || (file.Name.Length == 0))
				return null;
			string path = file.Name;
			// Returns the cached instance if the path is already present, so each path maps to one
			// SourceFile and the passed file is discarded.
			SourceFile result = FindDiskFile(path);
			if (result != null)
				return result;
			result = file;
			AddProxy(result);
			return result;
		}
		/// <summary>
		/// Load file source and adds file object to the disk files cache.
		/// </summary>
		public SourceFile AddDiskFile(string path) {
			if ((path == null) || (path.Length == 0))
				return null;
			SourceFile result = FindDiskFile(path);
			if (result != null)
				return result;
			result = new SourceFile(path);
			AddProxy(result);
			return result;
		}
		/// <summary>
		/// Adds disk files by paths.
		/// </summary>
		public SourceFile[] AddDiskFiles(string[] files) {
			if ((files == null) || (files.Length == 0))
				return new SourceFile[] {};		
			ArrayList result = new ArrayList(files.Length);
			for (int i = 0; i < files.Length; i++) {
				SourceFile file = AddDiskFile(files[i]);
				if (file != null)
					result.Add(file);
			}
			return (SourceFile[])result.ToArray(typeof(SourceFile));				
		}
		

		/// <summary>
		/// Removes the disk file that is associated with the given path. Once file is removed - all objects that are 
		/// associated with this file are invalidated. 
		/// </summary>
		
		public void RemoveDiskFile(string path) {
		    if ((path == null) || (path.Length == 0))
				return;
			
			SourceFile file = FindDiskFile(path);
			if (file == null)
				return;
			
			RemoveProxy(file);
		}
		/// <summary>
		/// Changes a file name bound to the file source object.
		/// </summary>
		public void RenameDiskFile(string oldPath, string newPath) {
			// Renaming to an empty path is treated as removing the file.
			if ((newPath == null) || (newPath.Length == 0)) {
				RemoveDiskFile(oldPath);
				return;
			}
			if ((oldPath == null) || (oldPath.Length == 0))
				return;

			SourceFile file = FindDiskFile(oldPath);
			if (file == null)
				return;
			// Project symbols are invalidated before the name changes, while they still match the
			// old path.
			file.InvalidateProjectSymbols();
			file.SetName(newPath);
			// Both the proxy and any parsed instance that is alive are renamed so they keep the
			// same path.
			SourceFile parsedFile = GetAliveObject(file) as SourceFile;
			if (parsedFile != null)
				parsedFile.SetName(newPath);
		}
		/// <summary>
		/// Returns the disk file that is associated with the given path. If file with this path does not exist - returns NULL. 
		/// </summary>
		public SourceFile FindDiskFile(string path) {
			if (path == null)
				return null;
			// Returns early on an empty cache to avoid taking the lock.
			if (ProxiesCount == 0) 
				return null;
			lock(this)
				return ProxiesHash[path] as SourceFile;
		}
		/// <summary>
		/// Returns disk file that is associated with the given file. If file is not found returns NULL.
		/// </summary>
		public SourceFile FindDiskFile(SourceFile file) {
			if (Proxies == null || Proxies.Count == 0)
				return null;
			if (file == null)
				return null;
			return FindDiskFile(file.Name);
		}
		/// <summary>
		/// Tests if file is in the disc file cache by path.
		/// </summary>
		public bool ContainsFile(string path) {
			return FindDiskFile(path) != null;
		}

		
		#region Legacy Methods and Properties
		
		[System.Obsolete("Use AddDiskFile instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile AddDiscFile(string path) { return AddDiskFile(path); }
		
		[System.Obsolete("Use AddDiskFiles instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile[] AddDiscFiles(string[] files) { return AddDiskFiles(files); }
		
		[System.Obsolete("Use FindDiskFile instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile FindDiscFile(string path) { return FindDiskFile(path); }		
		
		[System.Obsolete("Use FindDiskFile instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile FindDiscFile(SourceFile file) { return FindDiskFile(file); }
		
		[System.Obsolete("Use RemoveDiskFile instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveDiscFile(string path) { RemoveDiskFile(path); }
		
		[System.Obsolete("Use RenameDiskFile instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameDiscFile(string oldPath, string newPath) { RenameDiskFile(oldPath, newPath); }
		
		[System.Obsolete("Use DiskFiles instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public NodeList DiscFiles { get { return DiskFiles; } }
		
		#endregion
		public ILanguageService LanguageService { get { return _LanguageService; } }
		
		/// <summary>
		/// Gets an array of disk files that are cached by this source file manager. 
		/// </summary>
		public NodeList DiskFiles { get { return GetDiskFiles(); } }
	}
}
