using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Ranges across files, as a change of several files returns them.
	/// </summary>
	public class FileSourceRangeCollection : CollectionBase
	{
		public int Add(FileSourceRange range)
		{
			return List.Add(range);
		}
		/// <summary>
		/// Adds the FileSourceRange items of the collection.
		/// </summary>
		public void AddRange(ICollection ranges)
		{
			if (ranges == null)
				return;
			foreach (object item in ranges)
			{
				FileSourceRange range = item as FileSourceRange;
				if (range != null)
					Add(range);
			}
		}
		/// <summary>
		/// The ranges that the items carry as their Data (SourceRange arrays), each with its file.
		/// </summary>
		public FileSourceRangeCollection GetRangesFromData()
		{
			FileSourceRangeCollection result = new FileSourceRangeCollection();
			foreach (FileSourceRange range in List)
			{
				SourceRange[] dataRanges = range.Data as SourceRange[];
				if (dataRanges == null)
					continue;
				foreach (SourceRange dataRange in dataRanges)
					result.Add(new FileSourceRange(range.File, dataRange));
			}
			return result;
		}
		/// <summary>
		/// The items by file: each SourceFile maps to a FileSourceRangeCollection of its ranges.
		/// </summary>
		public Hashtable GroupByFile()
		{
			Hashtable result = new Hashtable();
			foreach (FileSourceRange range in List)
			{
				if (range.File == null)
					continue;
				FileSourceRangeCollection fileRanges = result[range.File] as FileSourceRangeCollection;
				if (fileRanges == null)
				{
					fileRanges = new FileSourceRangeCollection();
					result[range.File] = fileRanges;
				}
				fileRanges.Add(range);
			}
			return result;
		}

		public FileSourceRange this[int index]
		{
			get { return (FileSourceRange)List[index]; }
			set { List[index] = value; }
		}
		/// <summary>
		/// The ranges of the items, in order.
		/// </summary>
		public SourceRange[] Ranges
		{
			get
			{
				SourceRange[] result = new SourceRange[Count];
				for (int i = 0; i < Count; i++)
					result[i] = this[i].Range;
				return result;
			}
		}
	}
}
