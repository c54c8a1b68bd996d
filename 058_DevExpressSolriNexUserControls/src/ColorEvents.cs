using System;
using System.Drawing;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event delegate used by control events with Color parameters.
	/// </summary>
	/// <param name="aSender">Object reference.</param>
	/// <param name="aColor">Color parameter.</param>
	public delegate void ColorEventHandler(object aSender, Color aColor);
}
