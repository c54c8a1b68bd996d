/*
 * Keeps plug-in assemblies in a typed list and links each member back to this collection. It also
 * counts the members that are not loaded, so HasUnloadedPlugIns can answer without scanning the
 * list. PlugInLoaded and PlugInUnloaded adjust that count when a member's load state changes. The
 * list is saved to and read from a "plugins" XML element that carries a version and a source path.
 * LoadFromXml drops names already present. ReLoadSomeOptionsFromXml either refreshes the options
 * of existing members matched by file name, or, once a refresh has failed, adds only the files not
 * yet present. Lookups by name or file name ignore case.
 */
#region Using directives

using System;
using System.Collections;
using System.IO;
using System.Xml;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Diagnostics.Loader;

#endregion

namespace DevExpress.ZenmeRix.Loader {
	/// <summary>
	/// A collection of elements of type PlugInAssembly
	/// 
	/// This class supports the .NET framework infrastructure and is not intended to be used directly from your code.
	/// </summary>
	public class PlugInAssemblyCollection : CollectionBase, DevExpress.SolriNex.Common.IPlugInAssemblyCollection, IXmlStorable {
		private LoaderEngine _Loader;
		/// <summary>
		/// Starts from the members whose Loaded flag was false when they were inserted, and is then
		/// moved by PlugInLoaded and PlugInUnloaded; HasUnloadedPlugIns reports whether it is above
		/// zero.
		/// </summary>
		private int _UnloadedPlugInCount;
		/// <summary>
		/// Set when a refresh pass finds a member whose ReLoadSomeOptions returns false; it is the
		/// only thing that lets an adding pass of ReLoadSomeOptionsFromXml proceed.
		/// </summary>
		private bool _ReloadNeeded;
		string _SourcePath = string.Empty;
		/// <summary>
		/// Written as the "version" attribute and handed to every member's XML read and write, so
		/// both sides use the same format.
		/// </summary>
		string _Version = "1.82";

		public PlugInAssemblyCollection(LoaderEngine loader, string sourcePath) {
			if(loader == null) {
				throw new ArgumentNullException("loader");
			}
			if(sourcePath == null) {
				throw new ArgumentNullException("sourcePath");
			}
			_Loader = loader;
			_SourcePath = sourcePath;
		}

		/// <summary>
		/// Runs after Add, Insert and AddRange have stored the value: it links the member to this
		/// collection and counts it if it is not loaded yet.
		/// </summary>
		protected override void OnInsertComplete(int index, object value) {
			PlugInAssembly assembly = (PlugInAssembly)value;
			assembly.SetCollection(this);
			if(!assembly.Loaded) {
				_UnloadedPlugInCount++;
			}
		}

		/// <summary>
		/// Mirrors OnInsertComplete: it unlinks the member and takes back its unloaded count, so
		/// the counter stays equal to the unloaded members still held.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value) {
			PlugInAssembly assembly = (PlugInAssembly)value;
			assembly.SetCollection(null);
			if(!assembly.Loaded) {
				_UnloadedPlugInCount--;
			}
		}

		/// <summary>
		/// Clear does not call OnRemoveComplete, so this unlinks every member and resets the
		/// unloaded count.
		/// </summary>
		protected override void OnClear() {
			foreach(PlugInAssembly assembly in InnerList) {
				assembly.SetCollection(null);
			}
			_UnloadedPlugInCount = 0;
		}

		/// <summary>
		/// Runs before every insert, set and remove: null throws ArgumentNullException, and a type
		/// without IPlugInAssembly, looked up by the interface's full name, throws
		/// ArgumentException.
		/// </summary>
		protected override void OnValidate(object value) {
			if(value == null) {
				throw new ArgumentNullException("value");
			}
			if(value.GetType().GetInterface(typeof(IPlugInAssembly).FullName) == null) {
				throw new ArgumentException(string.Format("value must implement interface, \"{0}\"", typeof(IPlugInAssembly).FullName), "value");
			}
		}

		internal void PlugInLoaded() {
			_UnloadedPlugInCount--;
		}

		internal void PlugInUnloaded() {
			_UnloadedPlugInCount++;
		}

		public int Add(IPlugInAssembly value) {
			return List.Add(value);
		}

		/// <summary>
		/// Each element goes through List.Add, so it is validated and linked like a single Add; a
		/// null element throws partway through, and the elements before it stay added.
		/// </summary>
		public void AddRange(PlugInAssembly[] array) {
			if(array == null) {
				throw new ArgumentNullException("array");
			}
			foreach(PlugInAssembly assembly in array) {
				this.List.Add(assembly);
			}
		}

		public bool Contains(IPlugInAssembly value) {
			return List.Contains(value);
		}

		public bool Contains(string fileName) {
			return IndexOf(fileName) >= 0;
		}

		/// <summary>
		/// Case-insensitive match on Name, not on file name; LoadFromXml uses it to discard
		/// plug-ins read twice.
		/// </summary>
		internal bool ContainsName(string name) {
			for(int i = 0; i < this.Count; i++) {
				if(string.Compare(this[i].Name, name, true) == 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compares only the name without folder or extension with each ShortFileName:
		/// "C:\p\Foo.dll" matches a member whose ShortFileName is "foo"; any exception is logged
		/// and reported as false.
		/// </summary>
		internal bool ContainsFileName(string fileName) {
			string name = Path.GetFileNameWithoutExtension(fileName);
			try {
				for(int i = 0; i < this.Count; i++) {
					if(string.Compare(this[i].ShortFileName, name, true) == 0) {
						return true;
					}
				}
				return false;
			} catch(Exception ex) {
				Log.SendException(ex);
				return false;
			}
		}

		public void CopyTo(IPlugInAssembly[] array, int index) {
			List.CopyTo(array, index);
		}

		public int IndexOf(IPlugInAssembly value) {
			return List.IndexOf(value);
		}

		/// <summary>
		/// Returns the first member whose full FileName equals fileName ignoring case, or -1;
		/// Contains(string) and the string indexer both rely on it.
		/// </summary>
		public int IndexOf(string fileName) {
			for(int i = 0; i < this.Count; i++) {
				if(string.Compare(this[i].FileName, fileName, true) == 0) {
					return i;
				}
			}
			return -1;
		}

		public void Insert(int index, IPlugInAssembly value) {
			List.Insert(index, value);
		}

		public void Remove(IPlugInAssembly value) {
			List.Remove(value);
		}

		public bool HasUnloadedPlugIns {
			get { return _UnloadedPlugInCount > 0; }
		}

		public string SourcePath {
			get { return _SourcePath; }
		}

		IPlugInAssembly IPlugInAssemblyCollection.this[int index] {
			get { return this[index]; }
		}

		public PlugInAssembly this[int index] {
			get { return ((PlugInAssembly)(List[index])); }
			set { List[index] = value; }
		}

		/// <summary>
		/// Yields null instead of throwing when no member has that file name.
		/// </summary>
		public PlugInAssembly this[string fileName] {
			get {
				int i = IndexOf(fileName);
				if(i < 0) {
					return null;
				}
				return ((PlugInAssembly)(List[i]));
			}
		}

		/// <summary>
		/// Members whose file no longer exists on disk are left out, so the next load will not list
		/// them.
		/// </summary>
		public void StoreToXml(XmlWriter writer) {
			if(writer == null) {
				throw new ArgumentNullException("writer");
			}
			writer.WriteStartElement("plugins");
			writer.WriteAttributeString("version", _Version);
			writer.WriteAttributeString("sourcepath", _SourcePath);
			foreach(PlugInAssembly assembly in this) {
				if(File.Exists(assembly.FileName)) {
					assembly.StoreToXml(writer, _Version);
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// An empty "plugins" element is returned on without being consumed. Each "plugin" element
		/// is read by the PlugInAssembly constructor, and the loop stops at the first node that is
		/// not such an element. A plug-in whose Name is already present is built and then
		/// discarded.
		/// </summary>
		public void LoadFromXml(XmlReader reader) {
			if(reader == null) {
				throw new ArgumentNullException("reader");
			}
			if(reader.IsEmptyElement) {
				return;
			}
			reader.ReadStartElement("plugins");
			while(reader.NodeType == XmlNodeType.Element
				&& reader.Name == "plugin") {
				PlugInAssembly assembly = new PlugInAssembly(_Loader, reader, _Version, this);
				if(!ContainsName(assembly.Name)) {
					Add(assembly);
				}
			}
			reader.ReadEndElement();
		}

		/// <summary>
		/// Reads the header attributes of the "plugins" element the reader sits on. Both outputs
		/// are empty when the reader is on another element or there is no version. sourcePath stays
		/// empty when only the version is present.
		/// </summary>
		internal static void ReadVersionAndSourcePath(XmlReader reader, out string version, out string sourcePath) {
			if(reader == null) {
				throw new ArgumentNullException("reader");
			}
			version = String.Empty;
			sourcePath = String.Empty;
			if(reader.Name != "plugins") {
				return;
			}
			if(!reader.MoveToAttribute("version")) {
				return;
			}
			version = reader.Value;
			if(!reader.MoveToAttribute("sourcepath")) {
				return;
			}
			sourcePath = reader.Value;
			reader.MoveToElement();
		}

		/// <summary>
		/// Works in two passes chosen by addAssemblyToCollection. With false, each plugin element
		/// is matched by file name, and that member's ReLoadSomeOptions is called; the result is
		/// true if any call succeeded, and any failure sets ReloadNeeded. With true, nothing
		/// happens unless ReloadNeeded is set; then files not yet present are added and marked
		/// FreshInCollection, and the result stays false.
		/// </summary>
		public bool ReLoadSomeOptionsFromXml(XmlReader reader, bool addAssemblyToCollection) {
			bool result = false;
			if(addAssemblyToCollection && !_ReloadNeeded)
				return result;
			if(reader == null) {
				throw new ArgumentNullException("reader");
			}
			if(reader.IsEmptyElement) {
				return result;
			}
			reader.ReadStartElement("plugins");
			PlugInAssembly currentAssembly = new PlugInAssembly(_Loader);
			while(reader.NodeType == XmlNodeType.Element
				&& reader.Name == "plugin") {
				currentAssembly.DemandableItems.ClearList();
				currentAssembly.LoadFromXml(reader, _Version, this);
				int index = IndexOf(currentAssembly.FileName);
				if(!addAssemblyToCollection) {
					if(index >= 0) {
						if(this[index].ReLoadSomeOptions(currentAssembly)) {
							result = true;
						} else {
							_ReloadNeeded = true;
						}
					}
				} else {
					if(index < 0) {
						currentAssembly.FreshInCollection = true;
						Add(currentAssembly);
					}
				}
				// A new scratch assembly is made for every element, because the previous one may
				// have just been added to the collection and must not be refilled.
				currentAssembly = new PlugInAssembly(_Loader);
			}
			reader.ReadEndElement();
			return result;
		}

		public bool ReloadNeeded {
			get { return _ReloadNeeded; }
		}
	}
}
