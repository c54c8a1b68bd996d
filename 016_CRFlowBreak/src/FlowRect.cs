/*
 * Pairs a flow-break statement with the screen rectangle of its icon and draws the icon in three
 * styles. The normal and highlighted styles use the configured icon opacity, and the selected
 * style uses full opacity. Equality and hashing use only the rectangle, which is how the paint
 * handler recognizes that a newly built instance matches the one stored on the active tile.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_FlowBreak
{
    /// <summary>
    /// Use the FlowRect to contain a Rectangle and the LanguageElement that 'owns' that Rectangle.
    /// </summary>
    public class FlowRect
    {
        /// <summary>
        /// The plug-in can shift the icon past an overlapping tile after construction; changing it
        /// also changes equality and the hash.
        /// </summary>
        Rectangle editRect;
        FlowBreak element;

        #region Element
        public FlowBreak Element { get { return element; } }
        #endregion
        #region EditRect
        public Rectangle EditRect
        {
            get { return editRect; }
            set { editRect = value; }
        }
        #endregion

        /// <summary>
        /// Converts the 0–255 setting to a fraction; the default of 90 gives about 0.35.
        /// </summary>
        private double IconOpacity { get { return Settings.IconOpacity / 255.0; } }

        #region DrawOverlayTransparentRect
        private void DrawOverlayTransparentRect(Graphics graphics, Color color)
        {
            using (Brush brush = new SolidBrush(Color.FromArgb(Settings.IconOpacity, color)))
            {
                // The fill is inset by one pixel at the top, bottom and right.
                Rectangle tempRect = new Rectangle(editRect.Left, editRect.Top + 1, editRect.Width - 1, editRect.Height - 2);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                graphics.FillRectangle(brush, tempRect);
            }
        }
        #endregion

        #region Draw
        public void Draw(Graphics graphics, Color backgroundColor)
        {
            SolriNex.Resources.DrawSourceModelImage(graphics, editRect.X, editRect.Y, element.GetImageIndex(), IconOpacity);
        }
        #endregion
        #region HighlightDraw
        public void HighlightDraw(Graphics graphics, Color backgroundColor)
        {
            SolriNex.Resources.HighlightSourceModelImage(graphics, editRect.X, editRect.Y, element.GetImageIndex(), IconOpacity);
        }
        #endregion
        #region DrawSelected
        public void DrawSelected(Graphics graphics)
        {
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            // Opacity 1.0 draws the active icon fully opaque, so it stands out from the dimmer
            // icons.
            SolriNex.Resources.DrawSourceModelImage(graphics, editRect.X, editRect.Y, element.GetImageIndex(), 1.0);
        }
        #endregion


        #region Constructors
        public FlowRect(FlowBreak aElement, Rectangle aRectangle)
        {
            editRect = aRectangle;
            element = aElement;
        }

        #endregion

        #region GetHashCode
        public override int GetHashCode()
        {
            // Only the rectangle is hashed, matching Equals, which compares only the rectangle.
            return editRect.GetHashCode();
        }
        #endregion
        #region ToRectangle
        /// <summary>
        /// Lets a FlowRect be passed wherever a Rectangle is expected, by returning its stored
        /// rectangle.
        /// </summary>
        public static implicit operator Rectangle(FlowRect flowRect)
        {
            return flowRect.editRect;
        }
        #endregion
        #region Equals
        public override bool Equals(object aObj)
        {
            if (aObj == null)
                return false;
            if (!(aObj is FlowRect))
                return false;
            return Equals((FlowRect)aObj);
        }
        #endregion
        #region Equals
        public bool Equals(FlowRect flowRect)
        {
            if ((object)flowRect == null)
                return false;
            // Two different instances with the same rectangle count as equal even if they wrap
            // different flow breaks.
            if (flowRect.EditRect == this.EditRect)
                return true;
            if ((object)flowRect == (object)this)
                return true;
            return false;
        }
        #endregion
        #region op_Equality
        /// <summary>
        /// Two nulls are equal, while a null and a non-null are not; anything else defers to
        /// Equals.
        /// </summary>
        public static bool operator ==(FlowRect flowRect1, FlowRect flowRect2)
        {
            if ((object)flowRect1 == null)
                return (object)flowRect2 == null;
            return flowRect1.Equals(flowRect2);
        }
        #endregion
        #region op_Inequality
        public static bool operator !=(FlowRect flowRect1, FlowRect flowRect2)
        {
            return !(flowRect1 == flowRect2);
        }
        #endregion
    }
}
