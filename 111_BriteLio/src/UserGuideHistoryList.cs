/*
 * Stack of history items; Last pops the top item and returns null when the stack is empty.
 */
using System.Collections;

namespace BriteLio
{
	public class UserGuideHistoryList : Stack
	{
		public UserGuideHistoryItem Last()
		{
			if (Count == 0)
				return null;
			return (UserGuideHistoryItem) Pop();
		}
	}
}
