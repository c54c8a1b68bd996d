/*
 * Describes the custom text-marker types the editor draws for this package. The abstract base
 * implements the three COM interfaces Visual Studio queries for a marker type. Each interface
 * method forwards to a protected virtual that returns a neutral default, then reports S_OK.
 * Subclasses override only what differs, such as names, squiggle line style, classic color index
 * and a high-color RGB. Package.GetTextMarkerType creates one of the seven subclasses per request,
 * chosen by the marker GUID.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.Shell
{
	/// <summary>
	/// Subclasses must supply GetVisualStyle; every other value falls back to the virtual defaults
	/// below.
	/// </summary>
	abstract class MarkerType : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsHiColorItem
	{
		#region Constants

		private const int S_OK = 0;
		private const int E_INVALIDARG = unchecked((int)0x80070057);
		/// <summary>
		/// GetColorData ORs this flag onto the COLORINDEX when a marker has no high color, so the
		/// returned value is distinguishable from a plain Win32 RGB value.
		/// </summary>
		private const int ColorIndexFlag = 0x01000000;

		#endregion
		#region IVsPackageDefinedTextMarkerType Implementation

		int IVsPackageDefinedTextMarkerType.DrawGlyphWithColors(IntPtr hdc, Microsoft.VisualStudio.OLE.Interop.RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
		{
			// The result is S_OK whether or not an override draws anything; the default draws
			// nothing.
			DrawGlyphWithColors(hdc, pRect, iMarkerType, pMarkerColors, dwGlyphDrawFlags, iLineHeight);
			return S_OK;
		}

		int IVsPackageDefinedTextMarkerType.GetBehaviorFlags(out uint pdwFlags)
		{
			pdwFlags = GetBehaviorFlags();
			return S_OK;
		}
		
		int IVsPackageDefinedTextMarkerType.GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
		{
			// A null or empty array is skipped rather than indexed, so no index exception reaches
			// the COM caller.
			if (!IsNullOrEmpty(piForeground))
				piForeground[0] = GetForegroundColor();
			if (!IsNullOrEmpty(piBackground))
				piBackground[0] = GetBackgroundColor();
			return S_OK;
		}

		int IVsPackageDefinedTextMarkerType.GetDefaultFontFlags(out uint pdwFontFlags)
		{
			pdwFontFlags = GetFontFlags();
			return S_OK;
		}

		int IVsPackageDefinedTextMarkerType.GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
		{
			if (!IsNullOrEmpty(piLineColor))
				piLineColor[0] = GetLineColor();
			if (!IsNullOrEmpty(piLineIndex))
				piLineIndex[0] = GetLineStyle();
			return S_OK;
		}

		int IVsPackageDefinedTextMarkerType.GetPriorityIndex(out int piPriorityIndex)
		{
			piPriorityIndex = GetPriorityIndex();
			return S_OK;
		}

		int IVsPackageDefinedTextMarkerType.GetVisualStyle(out uint pdwVisualFlags)
		{
			pdwVisualFlags = GetVisualStyle();
			return S_OK;
		}

		#endregion
		#region IVsMergeableUIItem Implementation

		public int GetCanonicalName(out string pbstrNonLocalizeName)
		{
			pbstrNonLocalizeName = GetCanonoicalName();
			return S_OK;
		}

		public int GetDescription(out string pbstrDesc)
		{
			pbstrDesc = GetDescription();
			return S_OK;
		}

		public int GetDisplayName(out string pbstrDisplayName)
		{
			pbstrDisplayName = GetDisplayName();
			return S_OK;
		}

		public int GetMergingPriority(out int piMergingPriority)
		{
			piMergingPriority = GetMergingPriority();
			return S_OK;
		}

		#endregion
		#region IVsHiColorItem Implementation

		/// <summary>
		/// Picks a high color and a fallback index for the requested element; any element other
		/// than background, foreground or line color yields 0 and E_INVALIDARG.
		/// </summary>
		int IVsHiColorItem.GetColorData(int cdElement, out uint pcrColor)
		{
			System.Drawing.Color hiColor;
			COLORINDEX colorIndex;
			switch ((__tagVSCOLORDATA)cdElement)
			{
				case __tagVSCOLORDATA.CD_BACKGROUND:
					hiColor = GetHiBackgroundColor();
					colorIndex = GetBackgroundColor();
					break;
				case __tagVSCOLORDATA.CD_FOREGROUND:
					hiColor = GetHiForegroundColor();
					colorIndex = GetForegroundColor();
					break;
				case __tagVSCOLORDATA.CD_LINECOLOR:
					hiColor = GetHiLineColor();
					colorIndex = GetLineColor();
					break;
				default:
					pcrColor = 0;
					return E_INVALIDARG;
			}
			// An empty high color falls back to the flagged index; otherwise ToWin32 packs red in
			// the low byte, then green, then blue, so the error line color (231, 1, 116) becomes
			// 0x007401E7.
			pcrColor = hiColor.IsEmpty ? (uint)(ColorIndexFlag | (int)colorIndex)
				: (uint)System.Drawing.ColorTranslator.ToWin32(hiColor);
			return S_OK;
		}

		#endregion
		#region Static Methods

		private static bool IsNullOrEmpty(Array array)
		{
			return (array == null || array.Length == 0);
		}

		#endregion
		#region Abstract Methods

		protected abstract uint GetVisualStyle();

		#endregion
		#region Virtual Methods

		protected virtual void DrawGlyphWithColors(IntPtr hdc, Microsoft.VisualStudio.OLE.Interop.RECT[] pRect, 
			int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, 
			int iLineHeight)
		{
		}

		protected virtual uint GetBehaviorFlags()
		{
			return 0;
		}

		/// <summary>
		/// Default priority index; DeadCodeMarkerType lowers it to 100.
		/// </summary>
		protected virtual int GetPriorityIndex()
		{
			return 10000;
		}

		/// <summary>
		/// Default colors are the editor's user-text indexes, so a marker that overrides nothing
		/// takes the ordinary text colors.
		/// </summary>
		protected virtual COLORINDEX GetForegroundColor()
		{
			return COLORINDEX.CI_USERTEXT_FG;
		}

		protected virtual COLORINDEX GetBackgroundColor()
		{
			return COLORINDEX.CI_USERTEXT_BK;
		}

		protected virtual uint GetFontFlags()
		{
			return 0;
		}

		protected virtual COLORINDEX GetLineColor()
		{
			return COLORINDEX.CI_USERTEXT_FG;
		}

		/// <summary>
		/// No underline by default; every subclass except DeadCodeMarkerType overrides this with a
		/// squiggle.
		/// </summary>
		protected virtual LINESTYLE GetLineStyle()
		{
			return LINESTYLE.LI_NONE;
		}

		/// <summary>
		/// Empty names by default; each subclass returns the same text for its canonical and
		/// display name.
		/// </summary>
		protected virtual string GetCanonoicalName()
		{
			return string.Empty;
		}

		protected virtual string GetDescription()
		{
			return string.Empty;
		}

		protected virtual string GetDisplayName()
		{
			return string.Empty;
		}

		/// <summary>
		/// Default merging priority reported through IVsMergeableUIItem; no subclass overrides it.
		/// </summary>
		protected virtual int GetMergingPriority()
		{
			return 8192;
		}

		/// <summary>
		/// Color.Empty means no high color, which sends GetColorData to the COLORINDEX fallback.
		/// </summary>
		protected virtual System.Drawing.Color GetHiForegroundColor()
		{
			return System.Drawing.Color.Empty;
		}

		protected virtual System.Drawing.Color GetHiBackgroundColor()
		{
			return System.Drawing.Color.Empty;
		}

		protected virtual System.Drawing.Color GetHiLineColor()
		{
			return System.Drawing.Color.Empty;
		}

		#endregion
	}
	/// <summary>
	/// Blue squiggle with a SteelBlue high color, and visual style 24 as in every squiggle marker
	/// here.
	/// </summary>
	class OnTheFlyHintMarkerType : MarkerType
	{
		protected override string GetCanonoicalName()
		{
			return "On-the-fly Hint";
		}

		protected override string GetDisplayName()
		{
			return "On-the-fly Hint";
		}

		protected override System.Drawing.Color GetHiLineColor()
		{
			return System.Drawing.Color.SteelBlue;
		}

		protected override COLORINDEX GetLineColor()
		{
			return COLORINDEX.CI_BLUE;
		}

		protected override LINESTYLE GetLineStyle()
		{
			return LINESTYLE.LI_SQUIGGLY;
		}

		protected override uint GetVisualStyle()
		{
			return 24;
		}
	}
	/// <summary>
	/// Greys text instead of underlining it: light-gray foreground, high color (160, 160, 160),
	/// which ToWin32 turns into 0x00A0A0A0, priority 100 and visual style 18.
	/// </summary>
	class DeadCodeMarkerType : MarkerType
	{
		protected override string GetCanonoicalName()
		{
			return "Dead Code";
		}

		protected override string GetDisplayName()
		{
			return "Dead Code";
		}

		protected override COLORINDEX GetForegroundColor()
		{
			return COLORINDEX.CI_LIGHTGRAY;
		}

		protected override System.Drawing.Color GetHiForegroundColor()
		{
			return System.Drawing.Color.FromArgb(160, 160, 160);
		}

		protected override int GetPriorityIndex()
		{
			return 100;
		}

		protected override uint GetVisualStyle()
		{
			return 18;
		}
	}
	/// <summary>
	/// The three code-smell levels share dark green as their index color and differ only in their
	/// high line color, from light (202, 234, 130) to severe (87, 136, 0).
	/// </summary>
	class LightCodeSmellMarkerType : MarkerType
	{
		protected override string GetCanonoicalName()
		{
			return "Code Smell (light)";
		}

		protected override string GetDisplayName()
		{
			return "Code Smell (light)";
		}

		protected override System.Drawing.Color GetHiLineColor()
		{
			return System.Drawing.Color.FromArgb(202, 234, 130);
		}

		protected override COLORINDEX GetLineColor()
		{
			return COLORINDEX.CI_DARKGREEN;
		}

		protected override LINESTYLE GetLineStyle()
		{
			return LINESTYLE.LI_SQUIGGLY;
		}

		protected override uint GetVisualStyle()
		{
			return 24;
		}
	}
	class ModerateCodeSmellMarkerType : MarkerType
	{
		protected override string GetCanonoicalName()
		{
			return "Code Smell (moderate)";
		}

		protected override string GetDisplayName()
		{
			return "Code Smell (moderate)";
		}

		protected override System.Drawing.Color GetHiLineColor()
		{
			return System.Drawing.Color.FromArgb(137, 183, 45);
		}

		protected override COLORINDEX GetLineColor()
		{
			return COLORINDEX.CI_DARKGREEN;
		}

		protected override LINESTYLE GetLineStyle()
		{
			return LINESTYLE.LI_SQUIGGLY;
		}

		protected override uint GetVisualStyle()
		{
			return 24;
		}
	}
	/// <summary>
	/// Red index color with high color (231, 1, 116).
	/// </summary>
	class OnTheFlyErrorMarkerType : MarkerType
	{
		protected override string GetCanonoicalName()
		{
			return "On-the-fly Error";
		}

		protected override string GetDisplayName()
		{
			return "On-the-fly Error";
		}

		protected override System.Drawing.Color GetHiLineColor()
		{
			return System.Drawing.Color.FromArgb(231, 1, 116);
		}

		protected override COLORINDEX GetLineColor()
		{
			return COLORINDEX.CI_RED;
		}

		protected override LINESTYLE GetLineStyle()
		{
			return LINESTYLE.LI_SQUIGGLY;
		}

		protected override uint GetVisualStyle()
		{
			return 24;
		}
	}
	/// <summary>
	/// Shares CI_BLUE with the hint marker as its index color; only its high color (238, 172, 0)
	/// tells them apart in color.
	/// </summary>
	class OnTheFlyWarningMarkerType : MarkerType
	{
		protected override string GetCanonoicalName()
		{
			return "On-the-fly Warning";
		}

		protected override string GetDisplayName()
		{
			return "On-the-fly Warning";
		}

		protected override System.Drawing.Color GetHiLineColor()
		{
			return System.Drawing.Color.FromArgb(238, 172, 0);
		}

		protected override COLORINDEX GetLineColor()
		{
			return COLORINDEX.CI_BLUE;
		}

		protected override LINESTYLE GetLineStyle()
		{
			return LINESTYLE.LI_SQUIGGLY;
		}

		protected override uint GetVisualStyle()
		{
			return 24;
		}
	}
	class SevereCodeSmellMarkerType : MarkerType
	{
		protected override string GetCanonoicalName()
		{
			return "Code Smell (severe)";
		}

		protected override string GetDisplayName()
		{
			return "Code Smell (severe)";
		}

		protected override System.Drawing.Color GetHiLineColor()
		{
			return System.Drawing.Color.FromArgb(87, 136, 0);
		}

		protected override COLORINDEX GetLineColor()
		{
			return COLORINDEX.CI_DARKGREEN;
		}

		protected override LINESTYLE GetLineStyle()
		{
			return LINESTYLE.LI_SQUIGGLY;
		}

		protected override uint GetVisualStyle()
		{
			return 24;
		}
	}
}
