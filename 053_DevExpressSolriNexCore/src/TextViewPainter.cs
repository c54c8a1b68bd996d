/*
 * Paints a text view by collecting invalidated regions, clipping both a GDI+ Graphics and a raw
 * device context to their union, and raising layered paint events. The events fire in order:
 * background, general paint, per language element, per string literal, then foreground. A separate
 * pass lets handlers validate the clip region, per element when anyone listens. Counters keep
 * either pass from re-entering itself. Both passes share the lazily created Graphics and DC, which
 * InvalidateData releases.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

using DevExpress.SolriNex.Diagnostics.TextViews;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	internal class TextViewPainter : TextViewObject
	{
		/// <summary>
		/// Nesting depth of Lock calls. Only the last Unlock can trigger invalidation.
		/// </summary>
		private int _LockCount;
		private HDC _HDC;
		private int _PaintCount;
		private int _ValidateClipRegionCount;
		private Graphics _Graphics;
		/// <summary>
		/// Regions queued by DoPaint. They accumulate across skipped paints and are unioned and
		/// disposed on the next real paint.
		/// </summary>
		private ArrayList _PaintingRgns;

		internal TextViewPainter(TextView view)
			: base(view)
		{
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				InvalidateData();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Dispatches each visible node to the comment, XML doc comment or general element event.
		/// If the paint args are missing, iteration stops.
		/// </summary>
		private void ehPaintNode(NodeIterationEventArgs e)
		{
			EditorPaintLanguageElementEventArgs elementEA = (EditorPaintLanguageElementEventArgs)e;

			LanguageElement node = elementEA.LanguageElement;

			EditorPaintEventArgs paintEA = elementEA.PaintArgs;
			if (paintEA == null)
			{
				Log.SendStackTrace(ImageType.Error, "EditorPaintEventArgs became null while iterating all nodes in view.");
				e.StopIteration = true;
				return;
			}

			if (!paintEA.ElementIsVisible(node))
				return;

			switch (node.ElementType)
			{
				case LanguageElementType.Comment:
					EventNexus.OnEditorPaintComment(elementEA);
					break;
				case LanguageElementType.XmlDocComment:
				case LanguageElementType.XmlDocCommentParamTag:
				case LanguageElementType.XmlDocCommentReturnsTag:
				case LanguageElementType.XmlDocCommentValueTag:
					EventNexus.OnEditorPaintXmlDocComment(elementEA);
					break;
				default:
					EventNexus.OnEditorPaintLanguageElement(elementEA);
					break;
			}
		}

		private void ehValidateNode(NodeIterationEventArgs e)
		{
			EditorValidateLanguageElementClipRegionEventArgs elementEA = (EditorValidateLanguageElementClipRegionEventArgs)e;

			LanguageElement node = elementEA.LanguageElement;

			EditorValidateClipRegionEventArgs validateEA = elementEA.ValidateClipRegionArgs;
			if (validateEA == null)
			{
				Log.SendStackTrace(ImageType.Error, "EditorValidateClipRegionEventArgs became null while iterating all nodes in view.");
				e.StopIteration = true;
				return;
			}

			if (!validateEA.ElementIsVisible(node))
				return;

			EventNexus.OnEditorValidateLanguageElementClipRegion(elementEA);
		}

		/// <summary>
		/// SelectClipRgn selects a copy of the region, so the handle can be deleted at once.
		/// </summary>
		private void SetClipRect(RECT rect)
		{
			if (_Graphics != null)
				_Graphics.SetClip(rect);

			if (!_HDC.IsEmpty)
			{
				HRGN rgn = NativeMethods.CreateRectRgn(rect);
				try
				{
					NativeMethods.SelectClipRgn(_HDC, rgn);
				}
				finally
				{
					NativeMethods.DeleteObject(rgn);
				}
			}
		}

		/// <summary>
		/// Needs both a window handle and a device context; reading HDC acquires the DC. The clip
		/// is the client rect enlarged by the gutter width.
		/// </summary>
		private void CalcGraphics()
		{
			if (_Graphics != null)
				return;

			if (this.TextView.Handle == IntPtr.Zero)
				return;

			if (HDC.IsEmpty)
				return;

			_Graphics = Graphics.FromHwnd(this.TextView.Handle);

			RECT rect = NativeMethods.GetClientRect(this.TextView);
			rect.Inflate(this.TextView.GutterRect.Width, 0, 0, 0);
			SetClipRect(rect);
		}

		private void BeginValidateClipRegion()
		{
			Interlocked.Increment(ref _ValidateClipRegionCount);
		}

		private void EndValidateClipRegion()
		{
			Interlocked.Decrement(ref _ValidateClipRegionCount);
		}

		private void BeginPaint()
		{
			Interlocked.Increment(ref _PaintCount);
		}

		private void EndPaint()
		{
			Interlocked.Decrement(ref _PaintCount);
		}

		internal void SetFullClipRegion()
		{
			RECT rect = NativeMethods.GetClientRect(this.TextView);
			SetClipRect(rect);
		}

		/// <summary>
		/// Returns at once if a validation pass is already running, so handlers that trigger
		/// validation do not recurse.
		/// </summary>
		internal void DoValidateClipRegion(HRGN rgn)
		{
			if (IsValidatingClipRegion)
				return;

			BeginValidateClipRegion();
			try
			{
				EditorValidateClipRegionEventArgs e = new EditorValidateClipRegionEventArgs(this.TextView, rgn);
				OnEditorValidateClipRegion(e);

				e.ValidateAllAreas();
			}
			finally
			{
				EndValidateClipRegion();
			}
		}

		internal ArrayList PaintingRgns
		{
			get
			{
				if (_PaintingRgns == null)
					_PaintingRgns = new ArrayList();
				return _PaintingRgns;
			}
		}

		internal void DoPaint(HRGN rgn)
		{
			if (TextDocument == null)
				return;

			// The region is queued before the early returns, so areas from skipped paints are
			// still drawn on the next pass.
			PaintingRgns.Add(Region.FromHrgn(rgn));

			if (IsPainting || IsValidatingClipRegion)
				return;

			// Painting is skipped during text expansion, undo, or a line-map change.
			if (SolriNex.TextExpansions.IsExpanding || SolriNex.UndoStack.IsUndoing || this.TextView.Lines.LineMapChanging)
				return;

			BeginPaint();
			try
			{
				try
				{
					RectangleF bounds = RectangleF.Empty;
					using (Region unionRgn = new Region())
					{
						unionRgn.MakeEmpty();
						foreach (Region region in PaintingRgns)
						{
							unionRgn.Union(region);
							region.Dispose();
						}

						PaintingRgns.Clear();
						Rectangle invalidateRect = Rectangle.Empty;
						int lastVertPixelsScrolled = TextView._LastVertPixelsScrolled;
						// During EditLineDown after a downward scroll on VS2005 or later, the
						// middle band is excluded and bounds are forced to the bottom strip. For
						// example, with Height 600, LineHeight 15 and 15 pixels scrolled, the band
						// is y 15 to 585, and bounds become Y 570 with height 30.
						bool specialScrolledDown = (lastVertPixelsScrolled > 0 && SolriNex.TextViews.ExecutingEditLineDown && SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005));
						if (specialScrolledDown)
							invalidateRect = new Rectangle(0, TextView.LineHeight, TextView.Width, TextView.Height - lastVertPixelsScrolled - TextView.LineHeight);
						unionRgn.Exclude(invalidateRect);
						unionRgn.Exclude(TextView.GutterRect);
						bounds = unionRgn.GetBounds(Graphics);
						if (specialScrolledDown)
						{
							int topAreaHeight = lastVertPixelsScrolled + TextView.LineHeight;
							bounds.Y = TextView.Height - topAreaHeight;
							bounds.Height = topAreaHeight;
							// Reset so this adjustment applies to one paint only.
							SolriNex.TextViews.ExecutingEditLineDown = false;
						}

						Graphics.SetClip(unionRgn, CombineMode.Replace);
						// GetHrgn returns a new handle the caller must delete; the DC keeps its
						// own copy.
						HRGN hrgn = (HRGN)unionRgn.GetHrgn(Graphics);
						try
						{
							NativeMethods.SelectClipRgn(HDC, hrgn);
						}
						finally
						{
							NativeMethods.DeleteObject(hrgn);
						}
					
					}
					SourceRange paintRange = TextView.GetRangeFromRectangle(bounds);
					TextView._TileCollection.Clear();

					// The caret is hidden while handlers draw and restored even if they throw.
					NativeMethods.HideCaret(this.TextView);
					try
					{
						OnEditorPaint(new EditorPaintEventArgs(TextView, paintRange));
					}
					finally
					{
						NativeMethods.ShowCaret(this.TextView);
					}
				}
				catch (Exception ex)
				{
					Log.SendException("There was a problem painting this view.", ex);
				}
			}
			finally
			{
				EndPaint();
			}
		}

		public void Lock()
		{
			_LockCount++;
		}

		/// <summary>
		/// Only the outermost Unlock acts. With invalidate true, it drops the cached drawing
		/// objects and requests a repaint.
		/// </summary>
		public void Unlock(bool invalidate)
		{
			_LockCount--;

			if (_LockCount == 0)
			{
				if (invalidate)
				{
					InvalidateData();
					Repaint();
				}
			}
		}

		public void Repaint()
		{
			if (TextView.Handle == IntPtr.Zero)
				return;

			// Invalidate only queues a repaint; drawing happens on the window's next paint cycle.
			RedrawWindowFlags flags = RedrawWindowFlags.Invalidate;
			NativeMethods.RedrawWindow(this.TextView, flags);
		}

		/// <summary>
		/// Frees the cached Graphics and releases the DC, so the next access to Graphics or HDC
		/// recreates them.
		/// </summary>
		internal void InvalidateData()
		{
			if (_Graphics != null)
			{
				_Graphics.Dispose();
				_Graphics = null;
			}

			if (!_HDC.IsEmpty)
			{
				NativeMethods.ReleaseDC((DevExpress.SolriNex.Win32.HWND)this.TextView.Handle, _HDC);
				_HDC = (HDC)IntPtr.Zero;
			}
		}
		
		public Graphics Graphics
		{
			get
			{
				if (_Graphics == null)
					CalcGraphics();
				return _Graphics;
			}
		}

		public HDC HDC
		{
			get
			{
				// A host without user32's device contexts (Mono) leaves the view without one.
				try
				{
					// The DC is acquired once and cached until InvalidateData releases it.
					if (_HDC == IntPtr.Zero && this.TextView.Handle != IntPtr.Zero)
						_HDC = NativeMethods.GetDC((DevExpress.SolriNex.Win32.HWND)this.TextView.Handle);
				}
				catch (TypeLoadException)
				{
				}

				return _HDC;
			}
		}

		public bool IsPainting
		{
			get { return _PaintCount > 0; }
		}

		public bool IsValidatingClipRegion
		{
			get { return _ValidateClipRegionCount > 0; }
		}

		public bool Locked
		{
			get { return _LockCount > 0; }
		}

		// User Events
		private void OnEditorPaint(EditorPaintEventArgs e)
		{
			// Later events draw over earlier ones, so foreground handlers paint last.
			EventNexus.OnEditorPaintBackground(e);
			EventNexus.OnEditorPaint(e);
			OnEditorPaintLanguageElement(e);
			OnEditorPaintString(e);

			EventNexus.OnEditorPaintForeground(e);
		}

		private void OnEditorPaintLanguageElement(EditorPaintEventArgs e)
		{
			SolriNex.Source.IterateNodesInView(e, new NodeIterationEventHandler(ehPaintNode), new EditorPaintLanguageElementEventArgs(e));
		}

		private void OnEditorPaintString(EditorPaintEventArgs e)
		{
			if (!(e.FileNode is ITextStrings))
				return;

			TextStringCollection strings = ((ITextStrings)e.FileNode).TextStrings;
			// One args object is reused; its element is swapped for each string.
			EditorPaintLanguageElementEventArgs eventArgs = new EditorPaintLanguageElementEventArgs(e);
			for (int index = 0; index < strings.Count; index++)
			{
				TextString textString = strings[index];
				SourceRange textStringRange = textString.Range;
				// A string is painted if its first line is visible, or if it spans lines and its
				// last line is visible.
				if (e.LineIsVisible(textStringRange.Start.Line) || textStringRange.Start.Line != textStringRange.End.Line && e.LineIsVisible(textStringRange.End.Line))
				{
					eventArgs.SetLanguageElement(textString);
					EventNexus.OnEditorPaintString(eventArgs);
				}
			}
		}

		private void OnEditorValidateLanguageElementClipRegion(EditorValidateClipRegionEventArgs e)
		{
			SolriNex.Source.IterateNodesInView(e, new NodeIterationEventHandler(ehValidateNode), new EditorValidateLanguageElementClipRegionEventArgs(e));
		}

		private void OnEditorValidateClipRegion(EditorValidateClipRegionEventArgs e)
		{
			try
			{
				// Each stage's exceptions are logged separately, so a failing general handler does
				// not block the per-element pass.
				EventNexus.OnEditorValidateClipRegion(e);
			}
			catch (Exception ex)
			{
				Log.SendException("Exception in call to EventNexus.OnEditorValidateClipRegion(e) from TextViewPainter.OnEditorValidateClipRegion", ex);
			}

			// The per-element node walk runs only when someone handles it.
			if (EventNexus.EditorValidateLanguageElementClipRegionHasHandler)
			{
				try
				{
					OnEditorValidateLanguageElementClipRegion(e);
				}
				catch (Exception ex)
				{
					Log.SendException("Exception in call to OnEditorValidateLanguageElementClipRegion(e) from TextViewPainter.OnEditorValidateClipRegion", ex);
				}
			}
		}
	}
}
