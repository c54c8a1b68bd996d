/*
 * Maps each test status to a fixed image-list index and fetches that image. Any status without a
 * case falls back to index 0, the same as Undefined.
 */
using System.Drawing;
using DevExpress.SolriNex.Core.Testing;
using System.Windows.Forms;

namespace CR_UnitTestRunner
{
	public static class Images
	{
		public static int GetIndex(TestStatus status)
		{
			int result = 0;
			switch (status)
			{
				case TestStatus.Undefined:
					result = 0;
					break;
				case TestStatus.Ignored:
					result = 1;
					break;
				case TestStatus.Success:
					result = 2;
					break;
				case TestStatus.Failed:
					result = 3;
					break;
				case TestStatus.Running:
					result = 4;
					break;
				case TestStatus.Error:
					result = 5;
					break;
				default:
					break;
			}
			return result;
		}

		/// <summary>
		/// The collection needs at least six images, in GetIndex's order, because Error maps to
		/// index 5.
		/// </summary>
		public static System.Drawing.Image Get(System.Windows.Forms.ImageList.ImageCollection images, TestStatus status)
		{
			return images[GetIndex(status)];
		}
	}
}
