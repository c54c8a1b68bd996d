using System.Drawing;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Controls
{
  /// <summary>
  /// A description hint placed beside text in a text view: the location is given in the view's
  /// client coordinates, and the hint stays up DisplayTime from its last placing.
  /// </summary>
  public class HintWindow : DescriptionHint
  {
    public void PositionInTextView(TextView textView, Point location)
    {
      Location = textView.ToScreenPoint(location);
      UpdateShadows();
    }

    /// <summary>
    /// Starts the display time again, so a hint that is moved does not hide on the old count.
    /// </summary>
    public void ResetTimer()
    {
      DoFadeIn();
    }
  }
}
