using System.Drawing;

namespace CR_ClipboardHistory {
    /// <summary>
    /// The values the clipboard history options start with and return to on Restore Defaults.
    /// </summary>
    public static class Defaults {
        /// <summary>
        /// The color of the frame around the selected entry (the designer's color of the swatch).
        /// </summary>
        public static Color CursorColor {
            get { return Color.Red; }
        }
    }
}
