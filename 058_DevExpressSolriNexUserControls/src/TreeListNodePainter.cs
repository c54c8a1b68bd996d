/*
 * Paints one tree-list node row: a white background, a selector when focused, an optional icon,
 * then the signature text, optionally framed by a gray "Qualifier." prefix and " [NodeInfo]"
 * suffix. Text is laid out left to right by passing a bounds rectangle by reference; each step
 * measures what it drew and moves the rectangle's left edge past it. When filtering is on, parts
 * of the signature are colored either from a regex MatchCollection or, if HasUpperCaseMatch is
 * set, from the uppercase-letter positions of Name that the UpperCaseLettersCache supplied at
 * construction. Draw is the entry point; the public properties only supply its state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace DevExpress.SolriNex.UserControls {
	public class TreeListNodePainter {
		private string _Name;
		private string _Qualifier;
		private string _NodeInfo;
		private string _Signature;
    /// <summary>
    /// Offset of Name inside Signature: regex match and uppercase positions are relative to Name
    /// and get this added to index into Signature.
    /// </summary>
    private int _NameIndex;
    private string _UpperCaseLetters;
    /// <summary>
    /// Positions in Name of its uppercase letters and digits, loaded once at construction; stays
    /// null when no cache was given, which makes camel-case drawing fall back to plain text.
    /// </summary>
    private int[] _UpperCaseCharIndexes;
		private int _IconIndex;
		private ImageList _Icons;
		private MatchCollection _MatchColl;
    /// <summary>
    /// When true, camel-case highlighting is used and _MatchColl is ignored.
    /// </summary>
    private bool _HasUpperCaseMatch;

		/// <summary>
		/// Shared by every instance; StringRectF copies it before changing it.
		/// </summary>
		private static StringFormat _StringFormat;
		private static Color _FocucedNodeColor = Color.Lavender;
		private static Color _NodeColor = Color.White;
		private static Color _FilterTextColor = Color.Red;
		private static Color _NodeTextColor = Color.Black;
		private static Color _NotExistsNodeTextColor = Color.Gray;
    /// <summary>
    /// Color for an uppercase letter or digit that the filter mask did not consume.
    /// </summary>
    private static Color _NotMatchedUpperCharColor = Color.FromArgb(0, 100, 242);
		/// <summary>
		/// No wrap and no clip keep each row on one line even past its rectangle, and vertical
		/// centering sets the text in the middle of the row.
		/// </summary>
		static TreeListNodePainter() {
			_StringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
			_StringFormat.Alignment = StringAlignment.Near; 
			_StringFormat.LineAlignment = StringAlignment.Center; 
		}

		/// <summary>
		/// Leaves Signature null and Icons null, so Draw paints only the background and selector
		/// until properties are set.
		/// </summary>
		public TreeListNodePainter() { 
		}

		public TreeListNodePainter(string name) : this(null, name) {
		}

    /// <summary>
    /// Signature starts equal to name with NameIndex 0, so highlight positions computed for name
    /// line up with Signature until both are changed together.
    /// </summary>
    public TreeListNodePainter(UpperCaseLettersCache cache, string name) {
      _Name = name;
      _Signature = name;
      _NameIndex = 0;
      _Qualifier = "";
      _NodeInfo = "";
      _Icons = null;
      _IconIndex = -1;
      LoadUpperCaseLetters(cache);
    }

		/// <summary>
		/// Draws the icon at the left edge, roughly centered vertically, and shifts bounds right by
		/// its width so the text starts after it.
		/// </summary>
		private void DrawIcon(Graphics gr, bool isFocused, ref Rectangle bounds) {
			if ((_Icons == null) || (_IconIndex < 0))
				return;

			ImageList l = _Icons;
			Size s = l.ImageSize;
			// Example: row height 20 with a 16-pixel icon gives (20 - 16 - 2) / 2 = 1, so the icon
			// is drawn one pixel below the top.
			float d = ((float)(bounds.Height - s.Height - 2)) / (float)2;
			l.Draw(gr, bounds.Left, bounds.Top + (int)d, s.Width, s.Height, _IconIndex);
			Rectangle r = new Rectangle(bounds.Left, bounds.Top + (int)d, s.Width, s.Height);
			// An unfocused row lays a half-transparent white over the icon, so icons look dimmed
			// except on the focused row.
			if (!isFocused) { 
				using(Brush b = new SolidBrush(Color.FromArgb(128, _NodeColor))) {
					gr.FillRectangle(b, r);
				}
			}
			bounds.Offset(s.Width, 0);
		}

    /// <summary>
    /// Returns the area that aStr takes when laid out in aRectangle by measuring one character
    /// range over the whole string; for an empty string it returns a zero-size rectangle at the
    /// layout origin.
    /// </summary>
    private RectangleF StringRectF(Graphics aGraphics, string aStr, Font aFont, Rectangle aRectangle, StringFormat aStringFormat) {
      RectangleF layoutRect = new RectangleF(aRectangle.X, aRectangle.Y, aRectangle.Width, aRectangle.Height);
      if (aStr == "") {
        layoutRect.Width = 0;
        layoutRect.Height = 0;
        return layoutRect;
      }
      CharacterRange[] characterRanges = { new CharacterRange(0, aStr.Length) };
      // A copy is needed because SetMeasurableCharacterRanges would otherwise change the shared
      // static format.
      StringFormat newStrFormat = new StringFormat(aStringFormat);
      newStrFormat.SetMeasurableCharacterRanges(characterRanges);
      Region[] allEnteredRegion = new Region[1];
      allEnteredRegion = aGraphics.MeasureCharacterRanges(aStr, aFont, layoutRect, newStrFormat);
      return allEnteredRegion[0].GetBounds(aGraphics);
    }

    /// <summary>
    /// Draws text at the rectangle's left edge, then advances the rectangle by the measured width
    /// so the next piece follows on the same line.
    /// </summary>
    private void DrawSubText(Graphics gr, string text, Font font, Brush brush, ref Rectangle rectangle) {
      if (string.IsNullOrEmpty(text))
        return;
      gr.DrawString(text, font, brush, rectangle, _StringFormat);
      RectangleF rectangleF = StringRectF(gr, text, font, rectangle, _StringFormat);
      // The width is cut to whole pixels, so each piece can begin up to one pixel inside the
      // previous one.
      int w = (int)rectangleF.Width;
      rectangle.X += w;
      rectangle.Width -= w;
    }

		/// <summary>
		/// The qualifier and its trailing dot are drawn in gray, only when CanDrawQualifier allows
		/// it.
		/// </summary>
		private void DrawQualifier(Graphics gr, Font font, ref Rectangle bounds) {
      if (!CanDrawQualifier()) 
				return; 
			string s = _Qualifier + ".";
			using(Brush b = new SolidBrush(Color.Gray)) {
        DrawSubText(gr, s, font, b, ref bounds);
			}
		}

    private void DrawNodeInfo(Graphics gr, Font font, ref Rectangle bounds) {
      if (!CanDrawNodeInfo())
				return; 
			string s = " [" + NodeInfo + "]";
			using(Brush b = new SolidBrush(Color.Gray)) {
        DrawSubText(gr, s, font, b, ref bounds);
			}
		}

    /// <summary>
    /// Alternates plain and red runs from the regex matches. Example: Signature "GetValue()" with
    /// NameIndex 0 and one match "Val" at Index 3 draws "Get" in black, "Val" in red and the tail
    /// "ue()" in black.
    /// </summary>
    private void DrawFilteredText(Graphics gr, Font font, MatchCollection matches, bool drawQualifier, ref Rectangle bounds) {
      if (drawQualifier) {
        DrawQualifier(gr, font, ref bounds);
      }
      string signature = _Signature;
      int nameIndex = _NameIndex;
      int position = 0;
      string str = "";
      using (Brush signatureBrush = new SolidBrush(_NodeTextColor))
      using (Brush filterBrush = new SolidBrush(_FilterTextColor)) {
        // Without usable matches the whole signature is drawn plain; the early return also skips
        // DrawNodeInfo.
        if (matches == null || matches.Count == 0 || matches[matches.Count - 1].Index > signature.Length) {
          DrawSubText(gr, signature, font, signatureBrush, ref bounds);
          return;
        } else {
          for (int i = 0, cnt = matches.Count; i < cnt; i++) {
            Match m = matches[i];
            string s = m.Value;
            int l = m.Index + nameIndex;
            // A match that starts before the end of the previous one moves position back, so the
            // plain slice before it is empty.
            if (l < position)
              position = l;   
            str = signature.Substring(position, l - position);
            if (str.Length > 0) 
              DrawSubText(gr, str, font, signatureBrush, ref bounds);
            if (s.Length > 0)
              DrawSubText(gr, s, font, filterBrush, ref bounds);
            position = l + s.Length;
          }
          str = signature.Substring(position, signature.Length - position);
          if (str.Length > 0) 
            DrawSubText(gr, str, font, signatureBrush, ref bounds);
        }
      }
      if (drawQualifier) {
        DrawNodeInfo(gr, font, ref bounds);
      }			
    }

    /// <summary>
    /// Colors each uppercase letter or digit of Name in order: red when it equals the next
    /// unconsumed mask character, blue otherwise, with the lowercase runs between them in black.
    /// Example: Name "GetValue", indexes [0, 3], mask "V": 'G' is blue, "et" black, 'V' red and
    /// consumes the mask, then "alue" black.
    /// </summary>
    private void DrawCamelCaseFilteredText(Graphics gr, Font font, string mask, bool drawQualifier, ref Rectangle bounds) {
      if (drawQualifier) {
        DrawQualifier(gr, font, ref bounds);
      }
      string signature = _Signature;
      int nameIndex = _NameIndex;
      int[] upperCaseCharIndexes = _UpperCaseCharIndexes;
      string converterMask = mask;
      using (Brush signatureBrush = new SolidBrush(_NodeTextColor))
      using (Brush filterBrush = new SolidBrush(_FilterTextColor))
      using (Brush notMatchedUpperCharBrush = new SolidBrush(_NotMatchedUpperCharColor)) {
        // Falls back to plain text when no positions are known or the last one lies beyond the
        // signature's end.
        if (upperCaseCharIndexes == null || upperCaseCharIndexes.Length == 0 || upperCaseCharIndexes[upperCaseCharIndexes.Length - 1] > _Signature.Length - 1) {
          DrawSubText(gr, signature, font, signatureBrush, ref bounds);
          return;
        } else {
          int cnt = upperCaseCharIndexes.Length;
          for (int i = 0; i < cnt; i++) {
            int index = upperCaseCharIndexes[i] + nameIndex;
            // Text before the first uppercase position is drawn once, in plain color.
            if (i == 0) {
              if (index > 0) {
                string sTmp = signature.Substring(0, index);
                DrawSubText(gr, sTmp, font, signatureBrush, ref bounds);
              }
            } 
            char currChar = signature[index];
            // The last uppercase letter's run extends to the end of the signature; every other run
            // stops just before the next uppercase position.
            int nextIndex = signature.Length - 1;
            if (i < cnt - 1) {
              nextIndex = upperCaseCharIndexes[i + 1] + nameIndex - 1;
            } 
            string nextSubStr = (nextIndex > index) ? signature.Substring(index + 1, nextIndex - index) : string.Empty;
            // The comparison is exact and case-sensitive, and a mask character not matched here
            // stays pending for the later uppercase letters.
            if (!string.IsNullOrEmpty(converterMask) && converterMask[0] == currChar) {
              DrawSubText(gr, char.ToString(currChar), font, filterBrush, ref bounds);
              converterMask = converterMask.Remove(0, 1);
            } else {
              DrawSubText(gr, char.ToString(currChar), font, notMatchedUpperCharBrush, ref bounds);
            }
            if (!string.IsNullOrEmpty(nextSubStr)) {
              DrawSubText(gr, nextSubStr, font, signatureBrush, ref bounds);
            }
          }
        }
      }
      if (drawQualifier) {
        DrawNodeInfo(gr, font, ref bounds);
      }			
    }

    /// <summary>
    /// True when either kind of highlight data is present.
    /// </summary>
    private bool HasMatchCollection() {
      return _MatchColl != null || _HasUpperCaseMatch;
    }

    private void DrawHighlightedSignature(Graphics gr, Rectangle bounds, Font font, string filterMask, bool drawQualifier) {
      if (gr == null || bounds.IsEmpty) 
				return;
      if (_Signature == null)
        _Signature = string.Empty;
      // Camel-case highlighting takes precedence over the regex matches.
      if (_HasUpperCaseMatch) {
        DrawCamelCaseFilteredText(gr, font, filterMask, drawQualifier, ref bounds);
      } else {
        DrawFilteredText(gr, font, _MatchColl, drawQualifier, ref bounds);
      }
    }


    /// <summary>
    /// Chooses highlighted or plain drawing in an 8-point Arial font; the plain path draws
    /// qualifier, signature and node info in sequence.
    /// </summary>
    private void DrawSignature(Graphics gr, Rectangle bounds, string filterMask, bool drawQualifier, bool isFiltered) {
      // Shrinks the area by one pixel at top and bottom, leaving a margin around the text.
      bounds.Inflate(0, -1);
      if (string.IsNullOrEmpty(_Signature))
        return;
      using (Font font = new Font("Arial", 8))
      using (Brush signatureBrush = new SolidBrush(_NodeTextColor)) {
        // Highlighting needs all three: filtering on, a non-negative NameIndex, and match data.
        if (isFiltered && _NameIndex >= 0 && HasMatchCollection()) {
          DrawHighlightedSignature(gr, bounds, font, filterMask, drawQualifier);
        } else {					
          if (drawQualifier) {
            DrawQualifier(gr, font, ref bounds);
          }
          DrawSubText(gr, _Signature, font, signatureBrush, ref bounds);
          if (drawQualifier) {
            DrawNodeInfo(gr, font, ref bounds);
          }			
        }
      }
    }

		/// <summary>
		/// Fills the row with the focus color and draws a light steel blue line along its top and
		/// bottom edges.
		/// </summary>
		private void DrawSelector(Graphics gr, Rectangle bounds) { 
			// Reducing the height puts the bottom line on the row's last pixel row instead of one
			// below it.
			bounds.Height -= 1;
			using (Brush brush = new SolidBrush(_FocucedNodeColor))
			using (Pen pen = new Pen(Color.LightSteelBlue, 1.0f)) {
				gr.FillRectangle(brush, bounds);
				gr.DrawLine(pen, bounds.Left, bounds.Top, bounds.Right, bounds.Top);
				gr.DrawLine(pen, bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
			}		
		} 
			
		/// <summary>
		/// Overridable; an empty or null qualifier suppresses the prefix.
		/// </summary>
		protected virtual bool CanDrawQualifier() { 
			return (_Qualifier != null) && (_Qualifier != "");
		}

		protected virtual bool CanDrawNodeInfo() {
			return (_NodeInfo != null) && (_NodeInfo != "");
		}

    /// <summary>
    /// Stores the cached uppercase letters and their positions for Name; with a null cache the
    /// letters become null and the positions stay as they were.
    /// </summary>
    protected virtual void LoadUpperCaseLetters(UpperCaseLettersCache cache) {
      _UpperCaseLetters = null;
      if (cache != null) {
        _UpperCaseLetters = cache.GetUpperCaseLetters(_Name, out _UpperCaseCharIndexes);
      }
    }

		/// <summary>
		/// The shorter overloads pass an empty mask, no qualifier and no filtering, in that order.
		/// </summary>
		public void Draw(Graphics gr, Rectangle bounds, bool isFocused) {
			Draw(gr, bounds, isFocused, false);
		}

    public void Draw(Graphics gr, Rectangle bounds, bool isFocused, bool isFiltered) {
      Draw(gr, bounds, "", false, isFocused, isFiltered);
		}

    /// <summary>
    /// Order matters: background, then selector, then icon (which moves bounds right), then
    /// signature in the remaining width.
    /// </summary>
    public void Draw(Graphics gr, Rectangle bounds, string filterMask,
                     bool drawQualifier, bool isFocused, bool isFiltered) {
			using(Brush backgroundBrush = new SolidBrush(_NodeColor)) {
				gr.FillRectangle(backgroundBrush, bounds);
			}
			if (isFocused)
				DrawSelector(gr, bounds);
			DrawIcon(gr, isFocused, ref bounds);
      DrawSignature(gr, bounds, filterMask, drawQualifier, isFiltered);
		}

		/// <summary>
		/// Setting Name does not reload UpperCaseLetters or the uppercase positions; they stay from
		/// construction.
		/// </summary>
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		public string Qualifier {
			get { return _Qualifier; }
			set { _Qualifier = value; }
		}
		public string NodeInfo {
			get { return _NodeInfo; }
			set { _NodeInfo = value; }
		}
		public ImageList Icons {
			get { return _Icons; }
			set { _Icons = value; }
		}
		public int IconIndex {
			get { return _IconIndex; }
			set { _IconIndex = value; }
		}
		public MatchCollection MatchColl {
			get { return _MatchColl; }
			set { _MatchColl = value; }
		}
    public bool HasUpperCaseMatch {
      get { return _HasUpperCaseMatch; }
      set { _HasUpperCaseMatch = value; }
    }
    public string UpperCaseLetters {
      get { return _UpperCaseLetters; }
    }
    public string Signature {
      get { return _Signature; }
      set { _Signature = value; }
    }
    public int NameIndex {
      get { return _NameIndex; }
      set { _NameIndex = value; }
    }
	}
}
