/*
 * Holds the appearance and timing values that bubble hints share, and creates BubbleHintForm
 * instances aimed at a screen point, at a control's centre or at the cursor. Every PointTo
 * overload ends in the Point-based one, which builds the form and shows it only when asked. The
 * _Forms list tracks hint forms through AddForm and RemoveForm. When exactly one form is listed,
 * adding another hides that one first.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core.BubbleHints
{
    public sealed class BubbleHintManager
    {
        internal static void AddForm(BubbleHintForm form)
        {
            // Only a count of exactly one causes the hide. This method does not take the hidden
            // form out of the list.
            if(_Forms.Count == 1)
                ((BubbleHintForm)_Forms[0]).HideHint();
            _Forms.Add(form);
        }

        internal static void RemoveForm(BubbleHintForm form)
        {
            _Forms.Remove(form);
        }
        
        /// <summary>
        /// The list is untyped, so entries are cast back to BubbleHintForm when they are read.
        /// </summary>
        static ArrayList	_Forms		    = new ArrayList();
        private static	Color _BackColor		= SystemColors.Info;
        private static	Color _BorderColor		= SystemColors.WindowFrame;
        private static	Color _CaptionColor	    = SystemColors.InfoText;
        private static	Font _CaptionFont		= new Font("Microsoft Sans Serif", 9f, FontStyle.Bold);
        private static int _DisplayTime	    = 1000;
        private static	bool _FadeIn			= true;
        private static	bool _FadeOut			= true;
        private static int _MaxWidth		    = 240;
        private static	int _Opacity			= 100;
        private static Color _TextColor		= SystemColors.InfoText;
        private static Font _TextFont		    = new Font("Microsoft Sans Serif", 8.25f);
        private static int _VisibleTime		= 5000;
        internal static Color BackColor		{get{return _BackColor;}}
        internal static Color BorderColor	{get{return _BorderColor;}}
        internal static Color CaptionColor	{get{return _CaptionColor;}}
        internal static Font CaptionFont	{get{return _CaptionFont;}}
        internal static int DisplayTime	    {get{return _DisplayTime;}}
        internal static bool FadeIn			{get{return _FadeIn;}}
        internal static bool FadeOut		{get{return _FadeOut;}}
        internal static int MaxWidth		{get{return _MaxWidth;}}
        internal static int Opacity			{get{return _Opacity;}}
        internal static Color TextColor		{get{return _TextColor;}}
        internal static Font TextFont		{get{return _TextFont;}}
        internal static int VisibleTime		{get{return _VisibleTime;}}

        public static BubbleHintForm PointTo(Point aScreenPos, BubbleHintInfo aInfo, bool aShow)
        {
            BubbleHintForm hint = new BubbleHintForm(aInfo, aScreenPos);
            if (aShow)
                hint.Show();
            return hint;
        }

        public static BubbleHintForm PointTo(Point aScreenPos, BubbleHintInfo aInfo)
        {
            // Overloads without aShow only create the form, and the caller must call Show on the
            // returned form to display it.
            return PointTo(aScreenPos, aInfo, false);
        }

        public static BubbleHintForm PointTo(Control aControl, BubbleHintInfo aInfo, bool aShow)
        {
            // The control's client origin is converted to screen coordinates, and then half of its
            // width and height are added. For example, a 100x40 control whose origin is at screen
            // (200,300) gives the point (250,320).
            Point ptScreen = aControl.PointToScreen(Point.Empty);
            ptScreen.X += aControl.Width  / 2;
            ptScreen.Y += aControl.Height / 2;
            return PointTo(ptScreen, aInfo, aShow);
        }

        public static BubbleHintForm PointTo(Control aControl, BubbleHintInfo aInfo)
        {
            return PointTo(aControl, aInfo, false);
        }

        public static BubbleHintForm PointToCursor(BubbleHintInfo aInfo, bool aShow)
        {
            // Cursor.Position is already in screen coordinates, so it goes straight to the point
            // overload.
            return PointTo(Cursor.Position, aInfo, aShow);
        }

        public static BubbleHintForm PointToCursor(BubbleHintInfo aInfo)
        {
            return PointToCursor(aInfo, false);
        }
    }
}
