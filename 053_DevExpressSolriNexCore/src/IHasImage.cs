/*
 * Declares a settable TransparentBitmap image for objects that carry one.
 */
using System.Drawing;
namespace DevExpress.SolriNex.Core
{
	public interface IHasImage
	{
		TransparentBitmap Image { get; set;}
	}
}
