/*
 * Describes the tooltip-hiding text marker type that `Package.GetTextMarkerType` hands out. It
 * reports no behavior or font flags, default colors that forbid customization, a priority index of
 * 10000 and a visual style that changes the line text. Glyph drawing and line style return
 * `E_NOTIMPL`.
 */
using System;
using Microsoft.Win32;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Win32;
namespace DevExpress.Refactor.Shell {
	internal class ToolTipHidingMarkerType : IVsPackageDefinedTextMarkerType {
		int IVsPackageDefinedTextMarkerType.DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight) {
			return HResult.E_NOTIMPL;
		}
		int IVsPackageDefinedTextMarkerType.GetBehaviorFlags(out uint pdwFlags) {
			pdwFlags	= 0;
			return HResult.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground) {
			// Only element 0 of each caller-supplied array is written, so each array must have at
			// least one slot.
			piForeground[0]	= COLORINDEX.CI_FORBIDCUSTOMIZATION;
			piBackground[0]	= COLORINDEX.CI_FORBIDCUSTOMIZATION;
			return HResult.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetDefaultFontFlags(out uint pdwFontFlags) {
			pdwFontFlags	= 0;
			return HResult.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex) {
			return HResult.E_NOTIMPL;
		}
		int IVsPackageDefinedTextMarkerType.GetPriorityIndex(out int piPriorityIndex) {
			piPriorityIndex	= 10000;
			return HResult.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetVisualStyle(out uint pdwVisualFlags) {
			pdwVisualFlags	= (uint)MARKERVISUAL.MV_CHANGE_LINETEXT;
			return HResult.S_OK;
		}
	}
}
