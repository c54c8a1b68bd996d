/*
 * Wraps a Bitmap with the colour treated as transparent and an empty flag, and supplies a
 * property-grid editor that loads a .bmp file and paints a preview. The colour is either given or
 * read from the bottom-left pixel whenever a bitmap is supplied without one. Equality compares the
 * bitmap object and the colour, cloning copies the bitmap, and the mask and recoloured images are
 * produced by graphics helpers on the bitmap and colour.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

namespace DevExpress.SolriNex.Core
{
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter)), Editor(typeof(TransparentBitmapEditor), typeof(UITypeEditor))]
    public class TransparentBitmap : ICloneable
    {
        Bitmap      _Bitmap;
        Color       _TransparentColor;
        bool        _IsEmptyBitmap;

        /// <summary>
        /// Builds a 16x16 bitmap filled entirely with the transparent colour, so it draws as
        /// nothing, and marks it empty.
        /// </summary>
        public TransparentBitmap()
        {
            // default bitmap 16 x 16 pixel
            _Bitmap         = new Bitmap(16, 16);
            _TransparentColor = Color.FromArgb(0, 0xfe, 0);
            using (Graphics g = Graphics.FromImage(_Bitmap))
            {
                g.Clear(_TransparentColor);
            }

            _IsEmptyBitmap      = true;
        }

        /// <summary>
        /// The transparent colour comes from the bitmap's bottom-left pixel; for a 16x16 image that
        /// is pixel (0, 15).
        /// </summary>
        public TransparentBitmap(Bitmap bmp)
        {
            //arguments checking
            if (bmp == null)
            { throw new ArgumentNullException("bmp"); }

            _Bitmap                 = bmp;
            _IsEmptyBitmap          = false;
            
            CalcTransparentColor();
        }

        /// <summary>
        /// The 16x16 bitmap is not filled with the given colour; it only records the colour and is
        /// flagged empty.
        /// </summary>
        public TransparentBitmap(Color aTransparentColor)
        {
            _Bitmap                 = new Bitmap(16, 16);
            _TransparentColor       = aTransparentColor;
            _IsEmptyBitmap          = true;
        }

        /// <summary>
        /// Uses the given colour as is, with no pixel sampling.
        /// </summary>
        public TransparentBitmap(Bitmap bmp, Color aTransparentColor)
        {
            //arguments checking
            if (bmp == null)
            { throw new ArgumentNullException("bmp"); }

            _Bitmap                 = bmp;
            _TransparentColor       = aTransparentColor;
            _IsEmptyBitmap          = false;
        }

        public void CalcTransparentColor()
        {
            if (_Bitmap == null)
            { return; }

            // Reads x = 0, y = Height - 1, the bottom-left corner.
            _TransparentColor       = _Bitmap.GetPixel(0, _Bitmap.Height - 1);
        }

        public Bitmap ReplaceColor(Color oldColor, Color newColor)
        {
            // Works on a clone, so the stored bitmap is left unchanged; the caller owns the
            // returned image.
            Bitmap result = (Bitmap) _Bitmap.Clone();         
            SolriNex.Graphics.ReplaceBitmapColor(result, oldColor, newColor);
            return result;
        }

        public override bool Equals(object aObj)
        {
            if (aObj == null)
                return false;
            if (this.GetType() != aObj.GetType())
                return false;

            TransparentBitmap     aTransparentBmp = (TransparentBitmap)aObj;

            // object.Equals treats two null bitmaps as equal and otherwise compares the Bitmap
            // objects themselves.
            if (!object.Equals(this._Bitmap, aTransparentBmp._Bitmap))
                return false;
            // Color.Equals also compares how the colour was made, so a named colour and the same
            // ARGB from FromArgb are not equal here.
            if (!this._TransparentColor.Equals(aTransparentBmp._TransparentColor))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode ();
        }

        public static bool operator == (TransparentBitmap aBmp1, TransparentBitmap aBmp2)
        {
            // Casting to object avoids calling this operator again; two nulls are equal, and null
            // against a value is not.
            if ((object)aBmp1 == null)
                return (object)aBmp2 == null;
            return aBmp1.Equals(aBmp2);
        }

        public static bool operator != (TransparentBitmap aBmp1, TransparentBitmap aBmp2)
        {
            return !(aBmp1 == aBmp2);
        }
        
        #region ICloneable Members
        public object Clone()
        {
            // The bitmap is cloned so the copy and the source can be changed separately; with no
            // bitmap, the copy gets a fresh blank one with the same colour.
            return _Bitmap != null ?
            (object) new TransparentBitmap((Bitmap)_Bitmap.Clone(), _TransparentColor) :
            (object) new TransparentBitmap(_TransparentColor);
        }
        #endregion


        public Bitmap Bitmap
        {
            get { return _Bitmap; }
            // Setting a bitmap clears the empty flag and re-samples the transparent colour; for a
            // null value the sampling is skipped and the old colour stays.
            set
            {
                _Bitmap         = value;
                _IsEmptyBitmap  = false;
                                    
                CalcTransparentColor();
            }
        }

        public Color TransparentColor
        {
            get { return _TransparentColor; }
            set
            {
                _TransparentColor = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         Browsable(false)]
        public Bitmap MaskBitmap
        {
            // Built anew on every read from the current bitmap and colour, so the caller receives
            // a new image each time.
            get { return SolriNex.Graphics.GetBitmapMask (_Bitmap, _TransparentColor); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         Browsable(false)]
        public bool IsEmptyBitmap
        {
            get { return _IsEmptyBitmap; }
        }
    }

    internal class TransparentBitmapEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext aContext)
        {
            return UITypeEditorEditStyle.Modal;
        }
        /// <summary>
        /// On OK returns a new TransparentBitmap whose colour comes from the loaded file's
        /// bottom-left pixel; on cancel the base editor returns the old value unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext aContext, IServiceProvider aProvider, object aValue)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Title = "Open Bitmap";
            openFileDialog1.Filter = "Bitmaps (*.bmp)|*.bmp";
            openFileDialog1.FilterIndex  = 0;
            openFileDialog1.AddExtension = true;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                return new TransparentBitmap(new Bitmap(openFileDialog1.FileName));
            }
            else 
            {
                return base.EditValue(aContext, aProvider, aValue);
            }
        }
        public override bool GetPaintValueSupported(ITypeDescriptorContext aContext)
        {
            return true;
        }
        public override void PaintValue(PaintValueEventArgs ea) 
        {   // draw bitmap to property (it would be similar to VisualStudio 2005 where bitmap is drawn in property with collection)
            TransparentBitmap   pTransparentBmp = (TransparentBitmap)ea.Value;
            if (pTransparentBmp == null || pTransparentBmp.Bitmap == null)
            { return; }
        
            //use standard method for drawing bitmap
            ea.Graphics.DrawImage(pTransparentBmp.Bitmap, ea.Bounds);
        }
    }
}
