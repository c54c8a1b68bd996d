using System;
using System.Collections;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// File changes grouped by the file they change: each path (in any case) maps to the
	/// FileChangeCollection of its changes, in the order they were added.
	/// </summary>
	public class GroupedFileChanges
	{
		private Hashtable _Groups = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public void AddRange(FileChangeCollection changes)
		{
			foreach (FileChange change in changes)
			{
				FileChangeCollection group = _Groups[change.Path] as FileChangeCollection;
				if (group == null)
				{
					group = new FileChangeCollection();
					_Groups[change.Path] = group;
				}
				group.Add(change);
			}
		}

		public Hashtable Groups
		{
			get { return _Groups; }
		}
	}
}
