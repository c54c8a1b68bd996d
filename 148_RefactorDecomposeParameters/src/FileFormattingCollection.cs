/*
 * Typed CollectionBase list of FileFormatting objects. Execute runs each file's formatting in
 * insertion order, and the indexer casts stored items back to FileFormatting.
 */
using System.Collections;

namespace Refactor_DecomposeParameters
{
	public class FileFormattingCollection :  CollectionBase
	{
		public FileFormattingCollection()
		{
		}

		public int Add(FileFormatting formatting)
		{
			return this.List.Add(formatting);
		}

		public new void Clear()
		{
			this.List.Clear();
		}


		public void Execute()
		{
			int nCount = Count;
			if (nCount == 0)
				return;

			for (int i = 0;i < nCount;i++)
				this[i].Execute();
		}

		public FileFormatting this[int index]
		{
			get { return (FileFormatting) List[index]; }
		}
	}
}
