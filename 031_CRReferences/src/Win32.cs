/*
 * Exposes the user32 GetAsyncKeyState import through a class that cannot be instantiated.
 */
using System.Runtime.InteropServices;
using DevExpress.SolriNex.PlugInCore;

namespace CR_References
{
	public sealed class Win32
	{
		private Win32(){}//Do not Create Instances

		[DllImport("user32.dll")]
		public static extern short GetAsyncKeyState(int vKey);
	}
}
