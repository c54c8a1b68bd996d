/*
 * Draws an underline just below a rectangle, as either a single line or a three-row glow, in a
 * colour derived from a given one. Paint converts the colour to hue/saturation/lightness and
 * clamps it on a 0–255 scale: lightness to 20–129 and saturation to at least 97. It then draws
 * rows one pixel apart, each row drawn several times with narrowing ends and its own colour
 * function. Every colour function snapshots the shared HueSatLight, adjusts it, converts it and
 * restores the snapshot in a finally block, so each pass starts from the same clamped colour. On
 * dark editor backgrounds, lightness is inverted just before conversion.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Common;
using System.Drawing;

namespace ElmeLix {
    public class GlowingUnderline
    {
        /// <summary>
        /// Signature shared by the top, middle and bottom row colour functions, so PaintLine can
        /// take any of them; the byte is the shift of the current pass.
        /// </summary>
        delegate Color ColorDefinitionHandler(HueSatLight light, byte shift);

        const int INT_FirstLineMaxShiftCount = 4;
        const int INT_SecondLineMaxShiftCount = 2;
        const int INT_ThirdLineMaxShiftCount = 2;
        const int INT_PositiveLightDistance = 126;
        const int INT_NegativeLightDistance = 20;
        const int INT_SatDistance = 97;
        const double MinLightOrSatValue = 0.0;
        const double MaxLightOrSatValue = 255.0;

        /// <summary>
        /// Clamps a 0–255 scaled value in place: below 0 becomes 0 and returns early, above 255
        /// becomes 255.
        /// </summary>
        static void ValidateValueBorders(ref double value)
        {
            if (value < MinLightOrSatValue)
            {
                value = MinLightOrSatValue;
                return;
            }
            if (value > MaxLightOrSatValue)
                value = MaxLightOrSatValue;
        }

        /// <summary>
        /// Treats Saturation as a 0–1 fraction: scales it to 0–255, adds value, clamps and scales
        /// back. For example, 0.4 gives 102, minus 97 gives 5, which is stored as about 0.02.
        /// </summary>
        static void IncreaseSaturation(HueSatLight light, double value)
        {
            double sat = (light.Saturation*MaxLightOrSatValue) + value;
            ValidateValueBorders(ref sat);
            light.Saturation = sat/MaxLightOrSatValue;
        }

        static void IncreaseLightness(HueSatLight light, double value)
        {
            double lightness = (light.Lightness*MaxLightOrSatValue) + value;
            ValidateValueBorders(ref lightness);
            light.Lightness = lightness/MaxLightOrSatValue;
        }

        /// <summary>
        /// Mutates light when inverting, so every caller takes a HueSatLightSettings snapshot first
        /// and restores it afterwards.
        /// </summary>
        static Color GetARGBColor(HueSatLight light)
        {
            // Invert lightness on dark editor backgrounds.
            if (!HasLightEditorBackground)
                light.Lightness = 1.0 - light.Lightness;
            return light.AsRGB;
        }

        /// <summary>
        /// Applies no adjustment of its own; the snapshot only undoes any inversion done by
        /// GetARGBColor.
        /// </summary>
        static Color GetBaseLineColor(HueSatLight light)
        {
            HueSatLightSettings state = new HueSatLightSettings(light);
            try
            {
                return GetARGBColor(light);                
            }
            finally
            {
                state.RestoreHueSatLighSettings(light);
            }
        }

        static Color GetTopLineColor(HueSatLight light, byte shift)
        {
            HueSatLightSettings state = new HueSatLightSettings(light);
            try
            {
                double lightening = 0.0, soft = 0.0;
                // Shifts 0–2 lighten by 87, 52 and 15 and cut saturation by 97; any later shift
                // darkens by 20 and keeps saturation. Because Paint holds saturation at 97 or more
                // and lightness at 20 or more, these subtractions stay at or above 0.
                switch (shift)
                {
                    case 0:
                        lightening = 00.0 + 87.0;
                        soft = -00.0 - 97.0;
                        break;
                    case 1:
                        lightening = 37.0 + 15.0;
                        soft = -00.0 - 97.0;
                        break;
                    case 2:
                        lightening = 37.0 - 22.0;
                        soft = -00.0 - 97.0;
                        break;
                    default:
                        lightening = 00.0 - 20.0;
                        break;
                }
                IncreaseLightness(light,  lightening);
                IncreaseSaturation(light,  soft);

                return GetARGBColor(light);
            }
            finally
            {
                state.RestoreHueSatLighSettings(light);
            }

        }

        static Color GetMiddleLineColor(HueSatLight light, byte shift)
        {
            HueSatLightSettings state = new HueSatLightSettings(light);
            try
            {
                double lightening = 0.0;
                // Shift 0, the outermost pass, lightens by 91; the inner pass lightens by 21.
                if (shift == 0)
                    lightening = 00.0 + 91.0;
                else
                    lightening = 00.0 + 21.0;

                IncreaseLightness(light,  lightening);
                return GetARGBColor(light);
            }
            finally
            {
                state.RestoreHueSatLighSettings(light);
            }
        }

        static Color GetBottomLineColor(HueSatLight light, byte shift)
        {
            HueSatLightSettings state = new HueSatLightSettings(light);
            try
            {
                double lightening = 0.0;
                // Shift 0 lightens by 126 and the inner pass by 103; with lightness capped at 129,
                // 129 + 126 reaches exactly 255.
                if (shift == 0)
                    lightening = 00.0 + 126.0;
                else
                    lightening = 00.0 + 103.0;

                IncreaseLightness(light,  lightening);

                return GetARGBColor(light);
            }
            finally
            {
                state.RestoreHueSatLighSettings(light);
            }
        }

        static void PaintLine(Graphics gr, HueSatLight light, 
                                             Point start, Point end, 
                                             byte shift, ColorDefinitionHandler colorFunc)
        {
            // Moves both ends inward by shift pixels, so 0–100 with shift 2 draws 2–98; end takes
            // start's Y, so the segment is always horizontal.
            start = new Point(start.X + shift, start.Y);
            end = new Point(end.X - shift, start.Y);
            Color targetColor = colorFunc(light, shift);
            using (Pen pen = new Pen(targetColor))
                gr.DrawLine(pen, start, end);
        }

        static void PaintGlowingLine(Graphics gr, HueSatLight light, 
                                                                Point start, Point end)
        {
            // Each pass is narrower and drawn over the previous one, so the outermost pixels keep
            // the shift-0 colour and the centre ends with the colour of the last shift.
            for (byte i = 0; i < INT_FirstLineMaxShiftCount; ++i)
                PaintLine(gr, light, start, end, i, GetTopLineColor);

            // Moves down one pixel for the next row; Point is a struct, so Offset changes only
            // these local copies.
            start.Offset(0, 1);
            end.Offset(0, 1);

            for (byte i = 0; i < INT_SecondLineMaxShiftCount; ++i)
                PaintLine(gr, light, start, end, i, GetMiddleLineColor);

            start.Offset(0, 1);
            end.Offset(0, 1);

            for (byte i = 0; i < INT_ThirdLineMaxShiftCount; ++i)
                PaintLine(gr, light, start, end, i, GetBottomLineColor);
        }

        static void PaintSingleLine(Graphics gr, HueSatLight light, Point start, Point end)
        {
            using (Pen pen = new Pen(GetBaseLineColor(light)))
                gr.DrawLine(pen, start, end);
        }

        /// <summary>
        /// Raises a 0–255 saturation below 97 to 97 (e.g. 51 becomes 97), then clamps to 0–255.
        /// </summary>
        static void AlineSaturationWithBorders(ref double saturation)
        {
            double offsetSatValueFromBorder = saturation - INT_SatDistance;
            if (offsetSatValueFromBorder < MinLightOrSatValue)
                saturation = INT_SatDistance;

            ValidateValueBorders(ref saturation);
        }

        static void AlineSaturationWithBorders(HueSatLight light)
        {
            double saturation = light.Saturation*MaxLightOrSatValue;
            AlineSaturationWithBorders(ref saturation);
            light.Saturation = saturation/MaxLightOrSatValue;
        }

        /// <summary>
        /// Caps lightness at 255 − 126 = 129 and floors it at 20, so 200 becomes 129 and 5 becomes
        /// 20. This keeps later additions of up to 126 and subtractions of 20 inside 0–255.
        /// </summary>
        static void AlineLightnessWithBorders(ref double lightness)
        {
            double offsetLightValueFromHighBorder = 
                        (MaxLightOrSatValue - (lightness + INT_PositiveLightDistance));
            if (offsetLightValueFromHighBorder < MinLightOrSatValue)
                lightness = MaxLightOrSatValue - INT_PositiveLightDistance;

            double offsetLightValueFromLowBorder = lightness - INT_NegativeLightDistance;
            if (offsetLightValueFromLowBorder < MinLightOrSatValue)
                lightness = INT_NegativeLightDistance;

            ValidateValueBorders(ref lightness);
        }

        static void AlineLightnessWithBorders(HueSatLight light)
        {
            double lightness = light.Lightness * MaxLightOrSatValue;
            AlineLightnessWithBorders(ref lightness);
            light.Lightness = lightness / MaxLightOrSatValue;
        }

        /// <summary>
        /// Reads the editor background colour on every call, so each computed colour follows the
        /// current setting.
        /// </summary>
        static bool HasLightEditorBackground
        {
            get
            {
                Color backgroundColor = SolriNex.VSSettings.BackgroundColor;
                HueSatLight light = new HueSatLight(backgroundColor);
                return light.IsLight;
            }
        }

        /// <summary>
        /// Draws the glowing variant.
        /// </summary>
        public static void Paint(Graphics gr, Color color, Rectangle rect)
        {
            Paint(gr,color,rect,true);
        }

        public static void Paint(Graphics gr, Color color, Rectangle rect, bool useGlowing)
        {
            HueSatLight light = new HueSatLight(color);

            AlineLightnessWithBorders(light);
            AlineSaturationWithBorders(light);

            // Rectangle.Bottom is Y + Height, so the first row lies just below the rectangle; the
            // glow adds two more rows beneath it.
            Point start = new Point(rect.Left, rect.Bottom);
            Point end = new Point(rect.Right, rect.Bottom);

            if (useGlowing)
                PaintGlowingLine(gr, light, start, end);
            else
                PaintSingleLine(gr, light, start, end);
        }        
    }
}
