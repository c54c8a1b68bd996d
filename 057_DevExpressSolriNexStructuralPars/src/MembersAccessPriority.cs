using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// How much a cached set of members is used: the number of uses and the time of the last
	/// one. The release criteria keep the members that are used often or lately.
	/// </summary>
	public class MembersAccessPriority : IPriority
	{
		int _AccessCount;
		long _LastAccessTime;

		public MembersAccessPriority()
		{
			ResetToDefault();
		}
		/// <summary>
		/// Counts one use now.
		/// </summary>
		public void UpdatePriority()
		{
			_AccessCount++;
			_LastAccessTime = DateTime.Now.Ticks;
		}
		public void ResetToDefault()
		{
			_AccessCount = 0;
			_LastAccessTime = DateTime.Now.Ticks;
		}
		/// <summary>
		/// The priority a set of members starts with.
		/// </summary>
		public IPriority StartPriority
		{
			get { return new MembersAccessPriority(); }
		}
		public int AccessCount
		{
			get { return _AccessCount; }
		}
		/// <summary>
		/// In ticks, the unit of the current time the release criteria are given.
		/// </summary>
		public long LastAccessTime
		{
			get { return _LastAccessTime; }
		}
	}
}
