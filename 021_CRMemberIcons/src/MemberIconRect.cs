/*
 * Pairs an element that carries an access specifier with the editor rectangle where its icon is
 * painted. GetIconIndex picks an image index according to the configured icon style. The drawing
 * methods paint that image one pixel inside the rectangle, faded by the opacity setting except
 * when drawn as selected. Equality, hashing and the implicit conversion all go through the
 * rectangle alone, so instances compare by where they sit on screen.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DocumentElement = DevExpress.SolriNex.StructuralParser.LanguageElement;
namespace CR_MemberIcons
{
    public class MemberIconRect
    {
        private Rectangle _EditRect;
        private AccessSpecifiedElement _Element;

        public MemberIconRect(AccessSpecifiedElement aAccessSpecifiedElement, Rectangle aEditRect)
        {
            _EditRect = aEditRect;
            _Element = aAccessSpecifiedElement;
        }

        public Rectangle EditRect
        {
            get { return _EditRect; }
        }
        public AccessSpecifiedElement Element
        {
            get { return _Element; }
        }

        /// <summary>
        /// Uses the visibility image index unless it equals 109, in which case the member's own
        /// image index is used instead.
        /// </summary>
        private int ClassicVisibilityImageIndex
        {
            get
            {
                int i = _Element.GetVisibilityImageIndex();
                if (i == 109)
                    i = _Element.GetImageIndex();
                return i;
            }
        }
        /// <summary>
        /// Turns the byte-scaled setting into a fraction for drawing: a setting of 51 gives 1 - 0.2
        /// = 0.8, and 255 gives 0.
        /// </summary>
        private double IconOpacity
        {
            get
            {
                return 1 - (Settings.IconOpacity/255.0);
            }
        }
        /// <summary>
        /// Fills the rectangle at the setting's alpha, inset one pixel at top and bottom and
        /// trimmed one at the right, so a 16x16 rectangle at (10,20) fills (10,21) sized 15x14; the
        /// brush is disposed after its single fill.
        /// </summary>
        private void DrawOverlayTransparentRect(System.Drawing.Graphics graphics, System.Drawing.Color color)
        {
            Brush backBrush;
            backBrush = new SolidBrush(Color.FromArgb(Settings.IconOpacity, color));
            Rectangle fillRect = new Rectangle(_EditRect.Left, _EditRect.Top + 1, _EditRect.Width - 1, _EditRect.Height - 2);
            graphics.FillRectangle(backBrush, fillRect);
            backBrush.Dispose();
        }
        /// <summary>
        /// Shows the visibility image only when the element's VisibilityRange is empty, and the
        /// member image otherwise.
        /// </summary>
        private int GetSmartStyleImageIndex()
        {
            int iconIndex;
            if (_Element.VisibilityRange == SourceRange.Empty)
                iconIndex = _Element.GetVisibilityImageIndex();
            else
                iconIndex = _Element.GetImageIndex();
            return iconIndex;
        }
        /// <summary>
        /// Any style other than Visibility, Member or Classic falls through to the smart rule.
        /// </summary>
        public int GetIconIndex()
        {
            int iconIndex;
            if (Settings.IconStyle == MemberIconStyle.Visibility)
                iconIndex = _Element.GetVisibilityImageIndex();
            else if (Settings.IconStyle == MemberIconStyle.Member)
                iconIndex = _Element.GetImageIndex();
            else if (Settings.IconStyle == MemberIconStyle.Classic)
                iconIndex = ClassicVisibilityImageIndex;
            else
                iconIndex = GetSmartStyleImageIndex();
            return iconIndex;
        }
        public void Draw(System.Drawing.Graphics graphics, System.Drawing.Color aBackgroundColor)
        {
            int iconIndex = GetIconIndex();

            // The +1 offsets place the image one pixel inside the rectangle's top-left corner.
            SolriNex.Resources.DrawSourceModelImage(graphics, _EditRect.X + 1, _EditRect.Y + 1, iconIndex, IconOpacity);
        }
        public void HighlightDraw(System.Drawing.Graphics graphics, System.Drawing.Color aBackgroundColor)
        {
            int iconIndex = GetIconIndex();
            SolriNex.Resources.HighlightSourceModelImage(graphics, _EditRect.X + 1, _EditRect.Y + 1, iconIndex, IconOpacity);
        }
        public void DrawSelected(System.Drawing.Graphics graphics)
        {
            int iconIndex = GetIconIndex();
            // A selected icon is always drawn at opacity 1, whatever the setting.
            SolriNex.Resources.DrawSourceModelImage(graphics, _EditRect.X + 1, _EditRect.Y + 1, iconIndex, 1);
        }
        public override int GetHashCode()
        {
            return _EditRect.GetHashCode();
        }
        public static implicit operator Rectangle(MemberIconRect iconRect)
        {
            return iconRect._EditRect;
        }
        public override bool Equals(object aObj)
        {
            if (aObj == null)
                return false;
            if (aObj is MemberIconRect)
                return Equals((MemberIconRect)aObj);
            return false;
        }
        /// <summary>
        /// Two instances are equal whenever their rectangles match, even if they wrap different
        /// elements, which keeps this consistent with GetHashCode.
        /// </summary>
        public bool Equals(MemberIconRect iconRect)
        {
            if ((object)iconRect == null)
                return false;
            if (iconRect.EditRect == EditRect)
                return true;
            if ((object)iconRect == (object)this)
                return true;
            return false;
        }
        /// <summary>
        /// Casting to object checks for null without re-entering this operator, and two nulls
        /// compare equal.
        /// </summary>
        public static bool operator ==(MemberIconRect iconRect1, MemberIconRect iconRect2)
        {
            if ((object)iconRect1 == null)
                return (object)iconRect2 == null;
            return iconRect1.Equals(iconRect2);
        }

        public static bool operator !=(MemberIconRect iconRect1, MemberIconRect iconRect2)
        {
            return !(iconRect1 == iconRect2);
        }
    }
}
