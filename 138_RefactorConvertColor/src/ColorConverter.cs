/*
 * Converts colours between hex strings, RGB components, System.Drawing Color values and known
 * colour names, and can also produce a CSS rgb() call. Hex input goes through GetEntireHEXCode to
 * expand three-digit codes, then GetRGBFromHex parses each pair of digits with GetRGB. Output runs
 * the other way: GetHexFromRGB splits each component into two digits with GetHexChar. All members
 * are static and share no state.
 */
using System;
using System.Text;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ConvertColor
{
    public class ColorConverter
    {
        /// <summary>
        /// Holds one colour's three components; a default value is 0, 0, 0.
        /// </summary>
        public struct RGBValue
        {
            private int iR;
            private int iG;
            private int iB;
            public int R
            {
                get { return iR; }
                set { iR = value; }
            }
            public int G
            {
                get { return iG; }
                set { iG = value; }
            }
            public int B
            {
                get { return iB; }
                set { iB = value; }
            }
        }

        public static Color GetColorFromHex(string HEXCode)
        {
            RGBValue rgb = GetRGBFromHex(HEXCode);
            // Color.FromArgb with three arguments gives an opaque colour.
            return Color.FromArgb(rgb.R, rgb.G, rgb.B);
        }
        public static Color GetColorFromRGB(int R, int G, int B)
        {
            return Color.FromArgb(R, G, B);
        }
        /// <summary>
        /// Returns the first KnownColor, in enum order, whose opaque, non-system colour matches the
        /// expanded hex value, or an empty string if none matches. For example, "#f00" expands to
        /// "#ff0000" and matches Red.
        /// </summary>
        public static string GetKnownColorNameFromHEX(string HEXCode)
        {
            string completeHEXCode = GetEntireHEXCode(HEXCode);
            RGBValue rgb = GetRGBFromHex(completeHEXCode);
            //Get list of Known Colors from System.Drawing
            Array arrKnownColors = Enum.GetValues(typeof(KnownColor));
            // Copies the untyped Array into a typed KnownColor array so the loop can index it.
            KnownColor[] Colors = new KnownColor[arrKnownColors.Length];
            Array.Copy(arrKnownColors, Colors, arrKnownColors.Length);
            for (int Cnt = 0;
                Cnt < Colors.Length;
                Cnt++)
            {//Check each color name against the HEX value
                Color compareToColor = Color.FromName(Colors[Cnt].ToString());
                // The alpha and IsSystemColor checks skip system colours that happen to share the
                // same RGB values as a named colour.
                if (compareToColor.R == rgb.R && compareToColor.G == rgb.G && compareToColor.B == rgb.B
                    && compareToColor.A == 255 && !compareToColor.IsSystemColor)
                {
                    return compareToColor.Name;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Same search as GetKnownColorNameFromHEX, but it takes the components directly and does
        /// no hex parsing.
        /// </summary>
        public static string GetKnownColorNameFromRGB(int R, int G, int B)
        {
            //Get list of Known Colors from System.Drawing
            Array arrKnownColors = Enum.GetValues(typeof(KnownColor));
            KnownColor[] Colors = new KnownColor[arrKnownColors.Length];
            Array.Copy(arrKnownColors, Colors, arrKnownColors.Length);
            for (int Cnt = 0;
                Cnt < Colors.Length;
                Cnt++)
            {//Check each color name against the RGB value
                Color compareToColor = Color.FromName(Colors[Cnt].ToString());
                if (compareToColor.R == R && compareToColor.G == G && compareToColor.B == B
                    && compareToColor.A == 255 && !compareToColor.IsSystemColor)
                {
                    return compareToColor.Name;
                }
            }
            return string.Empty;
        }
        public static string GetHexFromColor(Color color)
        {
            return GetHexFromRGB(color.R, color.G, color.B);
        }
        /// <summary>
        /// Produces six uppercase digits with no leading '#'. For example, R=171 gives 171/16=10 →
        /// "A" and 171%16=11 → "B", so the red pair is "AB".
        /// </summary>
        public static string GetHexFromRGB(int R, int G, int B)
        {
            StringBuilder HEXCode = new StringBuilder();
            // R / 16 is already integer division, so Floor leaves the value unchanged.
            HEXCode.Append(GetHexChar(Math.Floor(Convert.ToDouble(R / 16))));
            HEXCode.Append(GetHexChar(R % 16));
            HEXCode.Append(GetHexChar(Math.Floor(Convert.ToDouble(G / 16))));
            HEXCode.Append(GetHexChar(G % 16));
            HEXCode.Append(GetHexChar(Math.Floor(Convert.ToDouble(B / 16))));
            HEXCode.Append(GetHexChar(B % 16));
            return HEXCode.ToString();
        }
        /// <summary>
        /// Builds an rgb function element whose three number literals hold the parsed components,
        /// then renders it for the given language. Green and blue carry comma delimiters so the
        /// arguments are separated. The trailing line terminator that generation appends is
        /// removed.
        /// </summary>
        public static string GetRGBFunctionFromHex(string hexValue, string languageID)
        {
            RGBValue rgbVal = GetRGBFromHex(hexValue);
            AspElementBuilder builder = new AspElementBuilder();
            CssFunctionReference func = builder.BuildCssFunctionReference("rgb", ExpressionDelimiter.None, PrecedingSign.None);
            CssNumberLiteral red = new CssNumberLiteral();
            CssNumberLiteral green = new CssNumberLiteral();
            CssNumberLiteral blue = new CssNumberLiteral();
            red.Value = rgbVal.R.ToString();
            green.Value = rgbVal.G.ToString();
            blue.Value = rgbVal.B.ToString();
            green.Delimiter = ExpressionDelimiter.Comma;
            blue.Delimiter = ExpressionDelimiter.Comma;
            func.Parameters.Add(red); func.Parameters.Add(green); func.Parameters.Add(blue);
            string funcCode = SolriNex.Language.GenerateElement(func, languageID);
            return (SolriNex.StrUtil.RemoveLastLineTerminator(funcCode));
        }        
        /// <summary>
        /// Parses the expanded code pairwise: indexes 0, 2 and 4 each read their own digit and the
        /// next one. Input that does not expand, such as "#1234", gives an empty array and so
        /// returns 0, 0, 0.
        /// </summary>
        public static RGBValue GetRGBFromHex(string Hexidecimal)
        {
            string completeHEXCode = GetEntireHEXCode(Hexidecimal);
            char[] Chars = completeHEXCode.Replace("#", "").ToCharArray();
            RGBValue rgb = new RGBValue();
            for (int Cnt = 0; Cnt < Chars.Length; Cnt++)
            {
                switch (Cnt)
                {
                    case 0:
                        rgb.R = (GetRGB(Chars[Cnt]) * 16 + GetRGB(Chars[Cnt + 1]));
                        break;
                    case 2:
                        rgb.G = (GetRGB(Chars[Cnt]) * 16 + GetRGB(Chars[Cnt + 1]));
                        break;
                    case 4:
                        rgb.B = (GetRGB(Chars[Cnt]) * 16 + GetRGB(Chars[Cnt + 1]));
                        break;
                }
            }
            return rgb;
        }
        /// <summary>
        /// Any character other than 0-9 or A-F (in either case) reaches int.Parse and throws
        /// FormatException.
        /// </summary>
        private static int GetRGB(char HEXChar)
        {//accepts ONLY single char value (0-9,A-F)->(0-15)
            string hex = HEXChar.ToString().ToUpper();
            char[] ch = hex.ToCharArray();
            switch (ch[0])
            {
                case 'A':
                    return 10;
                case 'B':
                    return 11;
                case 'C':
                    return 12;
                case 'D':
                    return 13;
                case 'E':
                    return 14;
                case 'F':
                    return 15;
                default:
                    return int.Parse(ch[0].ToString());
            }
        }
        /// <summary>
        /// The default branch prints the digit value 0-9 from the double as text, e.g. 7 → "7".
        /// </summary>
        private static string GetHexChar(double Dec)
        {//accepts ONLY integer value, number between (0-15)
            int decVal = (int)Dec;
            switch (decVal)
            {
                case 10:
                    return ("A");
                case 11:
                    return ("B");
                case 12:
                    return ("C");
                case 13:
                    return ("D");
                case 14:
                    return ("E");
                case 15:
                    return ("F");
                default:
                    return ("" + Dec);
            }
        }
        /// <summary>
        /// Expands a three-digit code by doubling each digit, so "#abc" becomes "#aabbcc". Any
        /// length other than 3 or 6 digits, ignoring '#', gives an empty string.
        /// </summary>
        public static string GetEntireHEXCode(string HEXCode)
        {
            string stripPrefix = HEXCode.Replace("#", "");
            char[] Chars = stripPrefix.ToCharArray();
            if (Chars.Length == 6)
            {//HEXCode is already normal size, return it
                // This returns the input unchanged, so a six-digit code keeps or lacks its '#'
                // exactly as given.
                return HEXCode;
            }
            else if (Chars.Length == 3)
            {//HEXCode is the shortened version, convert it
                return string.Format("#{0}{0}{1}{1}{2}{2}", stripPrefix[0], stripPrefix[1], stripPrefix[2]);
            }
            else return string.Empty;
        }
    }
}
