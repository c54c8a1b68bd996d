using System;
using System.Collections;
using DevExpress.SolriNex.Core;

namespace DX_ShortcutEngine
{
	/// <summary>
	/// A folder of the shortcuts page: its bindings and its subfolders. Each folder is a section of
	/// the page's storage named by its tree path from the root ("Shortcuts\Navigation"), holding
	/// "Description", "Enabled", "Folders" (the names of its subfolders), "Bindings" (their count)
	/// and the bindings.
	/// </summary>
	public class CommandKeyFolder
	{
		const string STR_RootName = "Shortcuts";
		const char CHR_PathSeparator = '\\';

		private CommandKeyFolder _ParentFolder;
		private string _Name;
		private string _Description = String.Empty;
		private bool _Enabled = true;
		private ArrayList _Folders = new ArrayList();
		private CommandKeyBindingCollection _CommandBindings = new CommandKeyBindingCollection();

		public CommandKeyFolder() : this(null, STR_RootName)
		{
		}

		public CommandKeyFolder(CommandKeyFolder parentFolder, string name)
		{
			_ParentFolder = parentFolder;
			_Name = name;
		}

		/// <summary>
		/// Reads this folder and its subfolders from the options page's storage.
		/// </summary>
		public void Load(string category, string pageName)
		{
			using (DecoupledStorage storage = SolriNex.Options.GetStorage(category, pageName))
				Load(storage);
		}

		void Load(DecoupledStorage storage)
		{
			string section = GetTreePath(true);
			_Description = storage.ReadString(section, "Description", String.Empty);
			_Enabled = storage.ReadBoolean(section, "Enabled", true);
			_Folders.Clear();
			_CommandBindings.Clear();
			foreach (string name in storage.ReadStrings(section, "Folders", new string[0]))
			{
				CommandKeyFolder folder = new CommandKeyFolder(this, name);
				folder.Load(storage);
				_Folders.Add(folder);
			}
			int count = storage.ReadInt32(section, "Bindings", 0);
			for (int i = 0; i < count; i++)
			{
				CommandKeyBinding binding = new CommandKeyBinding(this);
				binding.Load(storage, section, "Binding" + i);
				_CommandBindings.Add(binding);
			}
		}

		/// <summary>
		/// The names of the folders from the root down to this one, joined by backslashes; the root's
		/// own name only when includeRoot.
		/// </summary>
		public string GetTreePath(bool includeRoot)
		{
			if (_ParentFolder == null)
				return includeRoot ? _Name : String.Empty;
			string parentPath = _ParentFolder.GetTreePath(includeRoot);
			return parentPath.Length == 0 ? _Name : parentPath + CHR_PathSeparator + _Name;
		}

		/// <summary>
		/// The folder under this one at the path (as GetTreePath gives it, with or without the root's
		/// name); null when there is none.
		/// </summary>
		public CommandKeyFolder FindFolderByPath(string path)
		{
			string[] names = path.Split(new char[] { CHR_PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
			CommandKeyFolder result = this;
			for (int i = 0; i < names.Length && result != null; i++)
			{
				if (i == 0 && result._ParentFolder == null && names[i] == result._Name)
					continue;
				result = result.FindFolder(names[i]);
			}
			return result;
		}

		CommandKeyFolder FindFolder(string name)
		{
			foreach (CommandKeyFolder folder in _Folders)
				if (folder._Name == name)
					return folder;
			return null;
		}

		/// <summary>
		/// The bindings of this folder, then of its subfolders, in the order the tree holds them.
		/// </summary>
		public CommandKeyBindingCollection ToPlainCollection()
		{
			CommandKeyBindingCollection result = new CommandKeyBindingCollection();
			result.AddRange(_CommandBindings);
			foreach (CommandKeyFolder folder in _Folders)
				result.AddRange(folder.ToPlainCollection());
			return result;
		}

		public string Name { get { return _Name; } }
		public string Description { get { return _Description; } }
		public bool Enabled { get { return _Enabled; } }
		public CommandKeyFolder ParentFolder { get { return _ParentFolder; } }
		public ArrayList Folders { get { return _Folders; } }
		public CommandKeyBindingCollection CommandBindings { get { return _CommandBindings; } }

		public bool IsCompletelyEnabled
		{
			get { return _Enabled && (_ParentFolder == null || _ParentFolder.IsCompletelyEnabled); }
		}
	}
}
