/*
 * Graphics helper that returns an Image with a given float opacity applied.
 */
using System.Drawing;
namespace DevExpress.SolriNex.StructuralParser {
	public interface IGraphicsService {
		Image SetImageOpacity(Image image, float opacity);
	}
}
