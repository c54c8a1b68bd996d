/*
 * Typed list of FileChange objects with helpers to read all ranges, make a shallow copy, sort in
 * place, and build one change per range that all share the same text.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.SolriNex.Core.Replacement{
	public class FileChangeCollection : CollectionBase
	{
		public FileChangeCollection()
		{
		}

		public int Add(FileChange fileChange)
		{
			return List.Add(fileChange);
		}

		public void AddRange(FileChangeCollection changes)
		{
			// Adds straight to InnerList, bypassing CollectionBase's insert hooks.
			InnerList.AddRange(changes);
		}

		public int IndexOf(FileChange fileChange)
		{
			return List.IndexOf(fileChange);
		}

		public void Insert(int index, FileChange fileChange)
		{
			List.Insert(index, fileChange);
		}

		public void Remove(FileChange fileChange)
		{
			List.Remove(fileChange);
		}

		public bool Contains(FileChange fileChange)
		{
			return List.Contains(fileChange);
		}

		/// <summary>
		/// Ranges come out in current list order; the Ranges property builds a new array on every
		/// read.
		/// </summary>
		public SourceRange[] GetRanges()
		{
			ArrayList array = new ArrayList();
			foreach(FileChange fileChange in this)
			{
				array.Add(fileChange.Range);
			}
			return (SourceRange[])array.ToArray(typeof(SourceRange));
		}

		/// <summary>
		/// The copy holds the same FileChange objects, so changing an item through the clone (as
		/// MarkOrder does with Order) also changes it in the original.
		/// </summary>
		public FileChangeCollection Clone()
		{
			FileChangeCollection cloned = new FileChangeCollection();
			cloned.AddRange(this);
			return cloned;
		}

		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}

		/// <summary>
		/// A null file node or null range array gives an empty collection. Otherwise each range
		/// gets a change with the file's Name and the same text; for example, three ranges give
		/// three changes carrying identical text.
		/// </summary>
		public static FileChangeCollection CreateInstance(SourceFile fileNode, SourceRange[] ranges, string text)
		{
			FileChangeCollection fileChanges = new FileChangeCollection();
			if (fileNode == null || ranges == null)
				return fileChanges;

			FileChange fileChange;
			foreach (SourceRange range in ranges)
			{
				fileChange = new FileChange(fileNode.Name, range, text);
				fileChanges.Add(fileChange);
			}
			return fileChanges;
		}

		public FileChange this[int index]
		{
			get { return (FileChange)List[index]; }
			set { List[index] = value; }
		}

		public SourceRange[] Ranges
		{
			get { return GetRanges(); }
		}
	}
}
