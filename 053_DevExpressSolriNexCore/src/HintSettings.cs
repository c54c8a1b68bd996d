/*
 * Holds hint appearance and timing settings as plain public fields, plus four tooltip delays
 * exposed as properties. Setting ToolTipAutomaticDelay derives the initial, auto-pop and reshow
 * delays from it. The other three setters change only their own value.
 */
using DevExpress.SolriNex.Common;
using System.Drawing;

namespace DevExpress.SolriNex.Core {
  public class HintSettings {
    /// <summary>
    /// These have no initializer, so they start at FontStyle.Regular, the enum's zero value.
    /// </summary>
    public FontStyle ToolTipFontStyle;
    public FontStyle FeedbackFontStyle;
    public FontStyle BehaviorFontStyle;

    private int _ToolTipAutomaticDelay = 500;
    /// <summary>
    /// A changed value overwrites the other three delays: initial equals it, auto-pop is ten times
    /// it, and reshow is a fifth of it with integer division. For 800 that gives 800, 8000 and 160;
    /// for 7, reshow becomes 1. The field defaults match the result for 500. Setting an equal value
    /// changes nothing, so direct edits to the other delays survive.
    /// </summary>
    public int ToolTipAutomaticDelay {
      get { return _ToolTipAutomaticDelay; }
      set {
        if (_ToolTipAutomaticDelay == value)
          return;
        _ToolTipAutomaticDelay = value;
        _ToolTipInitialDelay = _ToolTipAutomaticDelay;
        _ToolTipAutoPopDelay = 10 * _ToolTipAutomaticDelay;
        _ToolTipReshowDelay = _ToolTipAutomaticDelay / 5;
      }
    }

    private int _ToolTipAutoPopDelay = 5000;
    /// <summary>
    /// Setting this directly does not touch the automatic delay, but a later change to
    /// ToolTipAutomaticDelay overwrites it. HintServices uses it as the hide timer interval.
    /// </summary>
    public int ToolTipAutoPopDelay {
      get { return _ToolTipAutoPopDelay; }
      set {
        if (_ToolTipAutoPopDelay == value)
          return;
        _ToolTipAutoPopDelay = value;
      }
    }

    private int _ToolTipInitialDelay = 500;
    /// <summary>
    /// HintServices uses this as the show timer interval, the wait before a tooltip appears.
    /// </summary>
    public int ToolTipInitialDelay {
      get { return _ToolTipInitialDelay; }
      set {
        if (_ToolTipInitialDelay == value)
          return;
        _ToolTipInitialDelay = value;
      }
    }

    private int _ToolTipReshowDelay = 100;
    public int ToolTipReshowDelay {
      get { return _ToolTipReshowDelay; }
      set {
        if (_ToolTipReshowDelay == value)
          return;
        _ToolTipReshowDelay = value;
      }
    }

    public string ToolTipFontName = "Arial";
    public int ToolTipFontSize = 9;

    public bool BigFeedbackEnabled = true;
    public bool ShortcutsHintsEnabled = true;

    public int FeedbackMaxHeight = 400;
    public int FeedbackMaxWidth = 600;
    public int FeedbackRotationAngle = -10;
    public double FeedbackOpacity = 40;
    public int FeedbackDisplayTime = 3800;
    public Color FeedbackFillColor = Color.FromArgb(182, 252, 182);
    public Color FeedbackBorderColor = Color.FromArgb(0, 100, 0);
    public string FeedbackFontName = "Impact";

    public string TitleFontName = "Arial";
    public int TitleFontSize = 10;
    public FontStyle TitleFontStyle = FontStyle.Bold;

    public string LegendFontName = "Arial";
    public int LegendFontSize = 10;
    public FontStyle LegendFontStyle = FontStyle.Bold;

    public string KeyFontName = "Arial";
    public int KeyFontSize = 10;
    public FontStyle KeyFontStyle = FontStyle.Bold;

    public string BehaviorFontName = "Times New Roman";
    public int BehaviorFontSize = 12;

    public string BehaviorEmphasisFontName = "Times New Roman";
    public int BehaviorEmphasisFontSize = 12;
    public FontStyle BehaviorEmphasisFontStyle = FontStyle.Bold;

    public Color TitleBackgroundColor = Color.FromArgb(233, 235, 243);
    public Color LegendBackgroundColor = Color.FromArgb(172, 181, 212);
    public Color DataBackgroundColor = Color.FromArgb(251, 252, 255);
    public Color TitleColor = Color.FromArgb(50, 67, 132);
    public Color KeyTextColor = Color.FromArgb(63, 82, 143);
    public Color LegendTextColor = Color.White;
    public Color BehaviorTextColor = Color.FromArgb(42, 66, 146);
    public Color HorizontalLineColor = Color.FromArgb(213, 219, 229);
    public Color VerticalLineColor = Color.FromArgb(187, 194, 221);
    public Color KeyVerticalHighlightColor = Color.FromArgb(194, 201, 224);
    public Color KeyVerticalShadowColor = Color.FromArgb(169, 176, 203);
    public Color BehaviorVerticalHighlightColor = Color.FromArgb(208, 214, 234);
    public Color LegendHorizontalHighlightColor = Color.FromArgb(179, 188, 217);
    public Color LegendHorizontalShadowColor = Color.FromArgb(162, 170, 198);
    public Color TitleOutlineColor = Color.FromArgb(177, 190, 209);
    public Color TitleHighlightColor = Color.FromArgb(241, 241, 242);
    public Color TitleDiagonalHighlightColor = Color.FromArgb(214, 220, 226);
    public Color FormOutlineColor = Color.FromArgb(131, 155, 191);
    public Color FormTopLineColor = Color.FromArgb(157, 168, 205);
    public Color FormInsideLowerRightShadowColor = Color.FromArgb(225, 231, 247);
    public Color GroupSeparatorColor = Color.FromArgb(181, 189, 217);
  }
}
