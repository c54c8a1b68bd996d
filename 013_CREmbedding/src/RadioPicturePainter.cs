/*
 * Draws single cells from a grid bitmap that is loaded on first use from a resource stored with
 * this type. Paint picks the column from an index and the row from a ButtonState, and always draws
 * at the origin of the target graphics.
 */
using System.Drawing;

namespace CR_Embedding
{
    public class RadioPicturePainter
    {
        private int _Width;
        private int _Height;
        private Bitmap _ImageGrid;
        private string _BitmapName;

        public RadioPicturePainter(int width, int height, string bitmapName)
        {
            _Width = width;
            _Height = height;
            _BitmapName = bitmapName;
        }
        
        public void Paint(Graphics graphics, int index, ButtonState buttonState)
        {
            Rectangle rectangleDest = new Rectangle(0, 0, _Width, _Height);
            int xSource = _Width * index;
            // Each ButtonState value is a row number: with 16x16 cells, index 2 and Selected give
            // the source rectangle (32, 32, 16, 16).
            int ySource = (int)buttonState * _Height;
            Rectangle rectangleSource = new Rectangle(xSource, ySource, _Width, _Height);
            graphics.DrawImage(Images, rectangleDest, rectangleSource, GraphicsUnit.Pixel);
        }
        
        public Bitmap Images
        {
            get
            {
                if (_ImageGrid == null)
                {
                    _ImageGrid = new Bitmap(typeof(RadioPicturePainter), _BitmapName);
                }
                return _ImageGrid;
            }
        }
    }
    
    /// <summary>
    /// Paint multiplies these values by the cell height, so they must match the row order in the
    /// bitmap.
    /// </summary>
    public enum ButtonState
    {
        NotSelected = 0,
        NotSelectedHotTrack = 1,
        Selected = 2,
        SelectedHotTrack = 3
    }
} // namespace CR_Embedding
