using System;
using DevExpress.SolriNex.StructuralParser;

namespace TorsaTix
{
	/// <summary>
	/// The criteria the memory manager releases cached type members by, from the gentlest to the
	/// hardest: the members never used since they were loaded, all but those used often, all.
	/// </summary>
	public static class MembersReleaseLogic
	{
		/// <summary>
		/// The uses that make a type's members popular.
		/// </summary>
		const int INT_PopularAccessCount = 10;

		static int GetAccessCount(IPriority priority)
		{
			MembersAccessPriority accessPriority = priority as MembersAccessPriority;
			return accessPriority == null ? 0 : accessPriority.AccessCount;
		}

		public static bool ReleaseUnusedLogic(ICachedMemberType type, IPriority priority, Int64 currentTime)
		{
			return GetAccessCount(priority) == 0;
		}

		public static bool ReleaseAllExceptMostPopularLogic(ICachedMemberType type, IPriority priority, Int64 currentTime)
		{
			return GetAccessCount(priority) < INT_PopularAccessCount;
		}

		public static bool ReleaseAllLogic(ICachedMemberType type, IPriority priority, Int64 currentTime)
		{
			return true;
		}
	}
}
