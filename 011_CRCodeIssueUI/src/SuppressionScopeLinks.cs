/*
 * Collects ActionLink controls and hands them out as a control set, styling each link on the way.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI{
	class SuppressionScopeLinks : IActionControls {
		#region Constants

		private const int INT_XMargin = 10;
		private const int INT_YMargin = 5;
		private const string STR_FontName = "Arial";

		#endregion //Constants

		#region Instance Members

		private List<ActionLink> _Links;

		#endregion //Instance Members

		#region Constructors & Destructors

		public SuppressionScopeLinks() {
			_Links = new List<ActionLink>();
		}

		#endregion //Constructors & Destructors

		#region Properties

		public List<ActionLink> Links {
			get { return _Links; }
		}
		/// <summary>
		/// Every call restyles the same link objects with one shared 9 point Arial font and margins
		/// of 10 left and 5 top, keeping each link's right margin and setting the bottom to zero.
		/// </summary>
		public IEnumerable<Control> GetControls() {
			List<Control> Result = new List<Control>();
			Font LinkFont = new Font(STR_FontName, 9f);
			foreach (ActionLink link in Links) {
				link.Font = LinkFont;
				link.Margin = new Padding(INT_XMargin, INT_YMargin, link.Margin.Right, 0);
				Result.Add(link);
			}
			return Result;
		}

		#endregion //Properties
	}
}
