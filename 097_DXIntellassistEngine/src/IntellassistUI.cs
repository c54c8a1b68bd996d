/*
 * Manages two popups stacked below the caret in the active text view: a status bar, shown when
 * there are at least two suggestions, and a hint window, shown when the current suggestion has a
 * non-empty hint. Show and Update create, refill or close these windows and set pending-show
 * flags. A new window appears only on a later Paint of an active text view, which calls
 * Reposition(true) to place it, show it and clear its flag. Hide closes both windows and drops
 * their references.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using MessageBox = System.Windows.Forms.MessageBox;

namespace DX_IntellassistEngine
{
	public class IntellassistUI
	{
			public void Paint(EditorPaintEventArgs e)
			{
				if (!e.TextViewIsActive)
					return;
				if (!_NeedToShowStatusBar && !_NeedToShowHint)
					return;
				else
				{
					bool probablyShowStatusBar = _NeedToShowStatusBar && StatusBarExists;
					bool probablyShowHint = _NeedToShowHint && HintExists;
					if (probablyShowStatusBar || probablyShowHint)
						Reposition(true);
				}
			}
				
			public void Hide()
			{
				HideStatusBar();
				HideHint();
			}

			/// <summary>
			/// With showFirstTime true, only windows still waiting to be shown are placed, shown
			/// and have their flags cleared; with false, every existing window is just moved.
			/// </summary>
			public void Reposition(bool showFirstTime)
			{
				bool statusBarPresent = StatusBarExists;
				if (showFirstTime)
					statusBarPresent = statusBarPresent && _NeedToShowStatusBar;
				bool hintPresent = HintExists;
				if (showFirstTime)
					hintPresent = hintPresent && _NeedToShowHint;
				if (statusBarPresent || hintPresent)
				{
					TextView textView = SolriNex.TextViews.Active;
					if (textView == null)
						return;
					Point sourcePoint = textView.GetPoint(textView.Caret.SourcePoint);
					// The stack starts one pixel below the caret line; with no tip window, the tip
					// span collapses to the single pixel above it, so RangesOverlap finds no
					// overlap.
					int spareFromTop = sourcePoint.Y + textView.LineHeight + 1;
					int pointFromBottom = spareFromTop - 1;
					int pointFromTop = spareFromTop - 1;

					#region Check tip window position
					if (SolriNex.Windows.IsTipWindowActive)
					{
						// The tip window's screen rectangle is converted to text view client
						// coordinates to get its vertical span.
						Rectangle rectTipPos = (Rectangle)NativeMethods.GetWindowRect(SolriNex.Windows.TipWindowHandle);
						POINT tipPoint = new POINT(rectTipPos.X, rectTipPos.Y);
						pointFromTop = tipPoint.ScreenToClient(textView).Y;
						pointFromBottom = pointFromTop + rectTipPos.Height;
					}
					#endregion
					int numBottom;
					int numTop;
					if (statusBarPresent)
					{
						if (showFirstTime)
							_NeedToShowStatusBar = false;
						numBottom = _StatusBar.Height;
						numTop = spareFromTop + numBottom;
						// A window whose vertical span crosses the tip window's span is pushed
						// down to start at the tip's bottom edge.
						if (RangesOverlap(spareFromTop, numTop, pointFromTop, pointFromBottom))
							spareFromTop = pointFromBottom;
						_StatusBar.PositionInTextView(textView, new System.Drawing.Point(sourcePoint.X, spareFromTop));
						if (showFirstTime)
							_StatusBar.Show();
						// The hint is placed directly under the status bar.
						spareFromTop = spareFromTop + _StatusBar.Height;
					}
					int num;
					if (hintPresent)
					{
						if (showFirstTime)
							_NeedToShowHint = false;
						num = spareFromTop + _Hint.Height;
						if (RangesOverlap(spareFromTop, num, pointFromTop, pointFromBottom))
							spareFromTop = pointFromBottom;
						if (showFirstTime)
						{
							_Hint.Update(false);
							_Hint.PositionInTextView(textView, new System.Drawing.Point(sourcePoint.X, spareFromTop));
							_Hint.Show();
						}
						else
							_Hint.PositionInTextView(textView, new System.Drawing.Point(sourcePoint.X, spareFromTop));
					}
				}
			}
			public void Show(IntellassistSuggestions suggestions)
			{
				ShowStatusBar(suggestions);
				ShowHint(suggestions);
			}
			public void Update(IntellassistSuggestions suggestions)
			{
				if (suggestions == null)
					throw new ArgumentNullException("suggestions");
				// The status bar needs at least two suggestions; the hint needs only one.
				if (suggestions.Count <= 1)
					HideStatusBar();
				else
					ShowStatusBar(suggestions);
				if (StatusBarExists)
					_StatusBar.Update(suggestions);
				if (suggestions.Count <= 0)
					HideHint();
				else
					ShowHint(suggestions);
				if (HintExists)
					_Hint.Update(suggestions.Current, true);
			}

			/// <summary>
			/// Combined height of whichever windows exist, or 0 when neither does.
			/// </summary>
			public int Height
			{
				get
				{
					int num = 0;
					if (StatusBarExists)
						num = num + _StatusBar.Height;
					if (HintExists)
						num = num + _Hint.Height;
					return num;
				}
			}

			private void HideHint()
			{
				if (!HintExists)
					return;
				_Hint.Close();
				// Clearing the reference makes HintExists false, so the next ShowHint builds a new
				// window.
				_Hint = null;
			}
			private void HideStatusBar()
			{
				if (!StatusBarExists)
					return;
				_StatusBar.Close();
				_StatusBar = null;
			}
			/// <summary>
			/// True when either end of the first range lies inside the second, inclusive, or the
			/// first range encloses it: (10,20,15,30) and (10,40,15,30) overlap, while (0,5,15,30)
			/// does not.
			/// </summary>
			private bool RangesOverlap(int start1, int stop1, int start2, int stop2)
			{
				if ((start1 < start2 || start1 > stop2 )&&
				    ( stop1 < start2 || stop1 > stop2) )
					return start1 < start2 && stop1 > stop2;
				return true;
			}
			private void ShowHint(IntellassistSuggestions suggestions)
			{
				if (suggestions == null)
					throw new ArgumentNullException("suggestions");
				if (suggestions.Count <= 0)
				{
					HideHint();
				}
				else
				{
					IntellassistSuggestion current = suggestions.Current;
					// Null and empty hints both close the hint window.
					if ((current.Hint ?? "") == "")
					{
						HideHint();
					}
					else
					{
						// An existing window is reused; only its text and image change.
						if (!HintExists)
							_Hint = new IntellassistHintWindow();
						_Hint.Text = current.Hint;
						_Hint.ImageIndex = current.ImageIndex;
						// Showing is deferred until the next Paint calls Reposition(true).
						_NeedToShowHint = true;
					}
				}
			}

			private void ShowStatusBar(IntellassistSuggestions suggestions)
			{
				if (suggestions == null)
					throw new ArgumentNullException("suggestions");
				if (suggestions.Count <= 1)
				{
					HideStatusBar();
				}
				else
				{
					if (!StatusBarExists)
						_StatusBar = new IntellassistStatusBar();
					_StatusBar.Update(suggestions);
					_NeedToShowStatusBar = true;
				}
			}
			private bool _NeedToShowStatusBar;
			private bool _NeedToShowHint;
			private IntellassistHintWindow _Hint;
			private IntellassistStatusBar _StatusBar;

			private bool HintExists
			{
				get
				{
					return _Hint != null;
				}
			}
			
			private bool StatusBarExists
			{
				get
				{
					return _StatusBar != null;
				}
			}
	}
}
