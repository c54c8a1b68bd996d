using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The cache of parsed files that a language's project keeps beside the solution: the
	/// solution saves and loads it, and the memory manager releases the data of files that
	/// are not used.
	/// </summary>
	public abstract class FilesCacheBase
	{
		public abstract void SerializeCache();
		public abstract void DeserializeCache();
		/// <summary>
		/// Drops the parsed data of each file that the criteria pick.
		/// </summary>
		public abstract void ReleaseData(MembersReleaseCriteria shouldReleaseMembers);
		public abstract int FileCount { get; }
		public abstract int FileWithDataCount { get; }
	}
}
