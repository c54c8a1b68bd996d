using System;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Provides access to color-related editor settings and colors.
	/// </summary>
	public sealed class ColorServices : Service
	{
		/// <summary>
		/// Created in the constructor and never replaced, so SyntaxHighlighting never returns null.
		/// </summary>
		SyntaxHighlighting _SyntaxHighlighting;
		internal ColorServices() : base()
		{
			_SyntaxHighlighting = new SyntaxHighlighting();
		}

		protected internal override void InitializeService(InitializeCause cause)
		{
			// Colours are loaded again every time the service initialises, so a theme changed
			// between sessions is picked up.
			ReloadColors();
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{ }

		protected internal override string Name
		{
			get { return "Color"; }
		}

		/// <summary>
		/// Clamps to the byte range 0..255 so that Color.FromArgb never throws. For example, 200 +
		/// 80 gives 255 and 30 - 50 gives 0.
		/// </summary>
		private int AdjustValue(int aValue, int aAmount)
		{
			aValue += aAmount;
			if (aValue < 0)
				aValue = 0;
			else if (aValue > 255)
				aValue = 255;
			return aValue;
		}

		/// <summary>
		/// Forces the service to reload the syntax-highlighting colors.
		/// </summary>
		public void ReloadColors()
		{  
			_SyntaxHighlighting.ReloadColors();
		}


		/// <summary>
		/// Returns a color that is in complete contrast to the supplied color.
		/// </summary>
		/// <param name="aColor">The base color of the contrast.</param>
		/// <returns>A Color object containing a color that is in complete contrast to the supplied color.</returns>
		public Color Invert(Color aColor)
		{
			int red = aColor.R;
			int green = aColor.G;
			int blue = aColor.B;
			// Alpha is dropped: Color.FromArgb with three values always returns an opaque colour.
			// For example, (10,200,255) becomes (245,55,0).
			return Color.FromArgb(255 - red, 255 - green, 255 - blue);
		}

		/// <summary>
		/// Returns a color that is a blend of the two colors specified
		/// according to the supplied percentage.  A 50% blend is the same
		/// as calling Blend(aColor1, aColor2) which returns a Color
		/// that is halfway between the two colors.
		/// </summary>
		/// <param name="aColor1">The first color to blend</param>
		/// <param name="aColor2">The second color to blend</param>
		/// <param name="aPercentOfColor1">The percentage of the first color that should be included in the blend</param>
		/// <returns>A Color object containing a blend of the supplied colors</returns>
		public Color Blend(Color aColor1, Color aColor2, byte aPercentOfColor1)
		{
			// The percentage is clamped so that percent2 never goes below zero. Integer division
			// truncates; for example, 50% of 255 and 50% of 0 gives 127.
			if (aPercentOfColor1 > 100)
				aPercentOfColor1 = 100;
			int red1 = aColor1.R;
			int green1 = aColor1.G;
			int blue1 = aColor1.B;

			int red2 = aColor2.R;
			int green2 = aColor2.G;
			int blue2 = aColor2.B;

			int percent2 = 100 - aPercentOfColor1;
			// The result is opaque, so the alpha of both inputs is ignored.
			return Color.FromArgb((aPercentOfColor1 * red1 + percent2 * red2) / 100,
					(aPercentOfColor1 * green1 + percent2 * green2) / 100,
					(aPercentOfColor1 * blue1 + percent2 * blue2) / 100);
		}

		/// <summary>
		/// Returns a color that is halfway between the two supplied colors.
		/// This is the same as calling Blend(aColor1, aColor2, 50);
		/// </summary>
		/// <param name="aColor1">The first color to blend</param>
		/// <param name="aColor2">The second color to blend</param>
		/// <returns>A Color object containing a blend of the supplied colors</returns>
		public Color Blend(Color aColor1, Color aColor2)
		{
			return Blend(aColor1, aColor2, 50);
		}

		/// <summary>
		/// Returns a lighter or darker color based on the value you
		/// supply.
		/// </summary>
		/// <param name="aColor">The base color</param>
		/// <param name="aAmount">
		/// The number of color units to lighten or darker the base color.
		/// Use a positive value to lighten the color and a negative value to
		/// darken it.
		/// </param>
		/// <returns>A Color object containing an RGB value lightened or darkened by the value supplied</returns>
		public Color AdjustBrightness(Color aColor, int aAmount)
		{
			int red = aColor.R;
			int green = aColor.G;
			int blue = aColor.B;
			// The same amount is added to each channel separately, and each one is clamped on its
			// own, so the hue can shift once a channel reaches its limit.
			red = AdjustValue(red, aAmount);
			green = AdjustValue(green, aAmount);
			blue = AdjustValue(blue, aAmount);

			return Color.FromArgb(red, green, blue);
		}

		/// <summary>
		/// Determines if two colors are exact matches
		/// </summary>
		/// <param name="aColor1">The first color to test</param>
		/// <param name="aColor2">The second color to test</param>
		/// <returns>True if the colors are exact matches, otherwise False</returns>
		public bool IsMatch(Color aColor1, Color aColor2)
		{
			// Color equality also compares alpha and name, so a named colour and the same ARGB
			// value built with FromArgb do not match. Use the tolerance overload with 0 to compare
			// RGB only.
			return (aColor1 == aColor2);
		}

		/// <summary>
		/// Determines if two colors match within a permitted deviation value (tolerance).
		/// </summary>
		/// <param name="aColor1">The first color in the comparison</param>
		/// <param name="aColor2">The second color in the comparison</param>
		/// <returns>True if the colors are within the tolerance, otherwise False</returns>
		public bool IsMatch(Color aColor1, Color aColor2, int aTolerance)
		{
			int red1 = aColor1.R;
			int green1 = aColor1.G;
			int blue1 = aColor1.B;

			int red2 = aColor2.R;
			int green2 = aColor2.G;
			int blue2 = aColor2.B;
			// Each channel must fall within the tolerance on its own, and alpha is ignored. A
			// negative tolerance never matches.
			return
				(Math.Abs(red1 - red2) <= aTolerance)
				&& (Math.Abs(green1 - green2) <= aTolerance)
				&& (Math.Abs(blue1 - blue2) <= aTolerance);
		}

		/// <summary>
		/// Gets the current Visual Studio 2005 'Light' color.
		/// </summary>
		public Color VSLight
		{
            get
            {
                DevExpress.SolriNex.Win32.HRESULT hr;
                uint dwColour;
                // The returned HRESULT is stored but never checked, so on failure dwColour goes
                // out without any check.
                hr = (DevExpress.SolriNex.Win32.HRESULT)DevExpress.ZenmeRix.Interop.VisualStudioServices.VsUIShell.GetVSSysColor(Microsoft.VisualStudio.Shell.Interop.VSSYSCOLOR.VSCOLOR_LIGHT, out dwColour);
                // The value is a Win32 COLORREF (0x00BBGGRR), which COLORREF.ToColor turns into a
                // Color.
                DevExpress.SolriNex.Win32.COLORREF cr = new DevExpress.SolriNex.Win32.COLORREF(dwColour);
                return cr.ToColor(); 
            }
		}

		/// <summary>
		/// Gets the current Visual Studio 2005 'Medium' color.
		/// </summary>
		public Color VSMedium
		{
            get
            {
                DevExpress.SolriNex.Win32.HRESULT hr;
                uint dwColour;
                hr = (DevExpress.SolriNex.Win32.HRESULT)DevExpress.ZenmeRix.Interop.VisualStudioServices.VsUIShell.GetVSSysColor(Microsoft.VisualStudio.Shell.Interop.VSSYSCOLOR.VSCOLOR_MEDIUM, out dwColour);
                DevExpress.SolriNex.Win32.COLORREF cr = new DevExpress.SolriNex.Win32.COLORREF(dwColour);
                return cr.ToColor();
            }
        }

		/// <summary>
		/// Gets the current Visual Studio 2005 'Dark' color.
		/// </summary>
		public Color VSDark
		{
            get
            {
                DevExpress.SolriNex.Win32.HRESULT hr;
                uint dwColour;
                hr = (DevExpress.SolriNex.Win32.HRESULT)DevExpress.ZenmeRix.Interop.VisualStudioServices.VsUIShell.GetVSSysColor(Microsoft.VisualStudio.Shell.Interop.VSSYSCOLOR.VSCOLOR_DARK, out dwColour);
                DevExpress.SolriNex.Win32.COLORREF cr = new DevExpress.SolriNex.Win32.COLORREF(dwColour);
                return cr.ToColor();
            }
        }

		/// <summary>
		/// Gets the current Visual Studio 2005 Light Caption text color.
		/// </summary>
		public Color VSLightCaption
		{
            get
            {
                DevExpress.SolriNex.Win32.HRESULT hr;
                uint dwColour;
                hr = (DevExpress.SolriNex.Win32.HRESULT)DevExpress.ZenmeRix.Interop.VisualStudioServices.VsUIShell.GetVSSysColor(Microsoft.VisualStudio.Shell.Interop.VSSYSCOLOR.VSCOLOR_LIGHTCAPTION, out dwColour);
                DevExpress.SolriNex.Win32.COLORREF cr = new DevExpress.SolriNex.Win32.COLORREF(dwColour);
                return cr.ToColor();
            }
        }

		/// <summary>
		/// Provides access to the user's selected syntax-highlighting color scheme.
		/// </summary>
		public SyntaxHighlighting SyntaxHighlighting
		{
			get { return _SyntaxHighlighting; }
		}
	}
}
