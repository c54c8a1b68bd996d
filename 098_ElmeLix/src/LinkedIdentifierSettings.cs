/*
 * Holds the linked-identifier border and back colors plus an ambiguity-check preference, reading
 * and writing them through DecoupledStorage under fixed section and key names. Load falls back to
 * the DEFAULT colors and false. FillColor is derived lazily from BackColor, and the BackColor
 * setter drops that cache so the next read recomputes it.
 */
namespace ElmeLix
{
    using System.Drawing;
    using DevExpress.SolriNex.Core;

    public sealed class LinkedIdentifierSettings
    {
        const string SECTION_Colors = "Colors";
        const string KEY_BorderColor = "GradientBorder";
        const string KEY_BackColor = "BackLens";
        const string SECTION_CheckForAmbiguity = "CheckForAmbiguity";
        const string KEY_Preferences = "Preferences";
        
        Color _BorderColor;
        Color _BackColor;
        bool _CheckForDeclaredMembers;
        Color _FillColor = Color.Empty;
        public static readonly Color DEFAULT_BorderColor = Color.FromArgb(0, 217, 152);
        public static readonly Color DEFAULT_BackColor = Color.FromArgb(79, 255, 185);

        /// <summary>
        /// Keeps the color's red, green and blue but sets alpha to 37 out of 255;
        /// LinkedIdentifierList.Paint uses it for hint fill colors as well.
        /// </summary>
        internal static Color GetFillColor(Color color)
        {
            return Color.FromArgb(37, color);
        }

        public void Load(DecoupledStorage storage)
        {
            _BorderColor = storage.ReadColor(SECTION_Colors, KEY_BorderColor, DEFAULT_BorderColor);
            _BackColor = storage.ReadColor(SECTION_Colors, KEY_BackColor, DEFAULT_BackColor);
            // Store passes the preference with the same argument order, so a stored value reads
            // back here.
            _CheckForDeclaredMembers = storage.ReadBoolean(KEY_Preferences, SECTION_CheckForAmbiguity, false);
        }

        public void Store(DecoupledStorage storage)
        {
            storage.WriteColor(SECTION_Colors, KEY_BorderColor, _BorderColor);
            storage.WriteColor(SECTION_Colors, KEY_BackColor, _BackColor);
            storage.WriteBoolean(KEY_Preferences, SECTION_CheckForAmbiguity, _CheckForDeclaredMembers);
        }

        public Color BackColor
        {
            get { return _BackColor; }
            set
            {
                _FillColor = Color.Empty;
                _BackColor = value;
            }
        }

        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                if (_BorderColor == value)
                    return;
                _BorderColor = value;
            }
        }

        public bool CheckForDeclaredMembers
        {
            get { return _CheckForDeclaredMembers; }
            set { _CheckForDeclaredMembers = value; }
        }

        /// <summary>
        /// Computed on first read from BackColor and cached until BackColor is set again.
        /// </summary>
        public Color FillColor
        {
            get
            {
                if (_FillColor == Color.Empty)
                    _FillColor = GetFillColor(this.BackColor);
                return _FillColor;
            }
        }
    }
}
