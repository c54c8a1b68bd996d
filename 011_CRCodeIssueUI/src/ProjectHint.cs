/*
 * Shows the project name of a ProjectElement in a tooltip near the mouse, as an ICodeIssueHint.
 * Each ShowHint creates a new ToolTipWindow. Close hides the current tooltip and clears the stored
 * name.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.Utils.Win;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
	class ProjectHint : ICodeIssueHint
	{
        #region Constants

        const int HintXOffset = 11;
        const int HintYOffset = 16;
 
        #endregion

        #region Members

        private ToolTipWindow _ToolTip;
		private string _ProjectName; 

        #endregion

        #region Constructors

        public ProjectHint(ProjectElement project)
		{
			_ProjectName = project.Name;
		}

        #endregion

        #region Methods

        /// <summary>
        /// Moves a point 11 pixels right and 16 pixels down.
        /// </summary>
        private Point GetLocation(Point source)
        {
            source.Offset(ProjectHint.HintXOffset, ProjectHint.HintYOffset);

            return source;
        }

        #endregion

        #region ICodeIssueHint Members

        public void Close()
		{
			if(_ToolTip != null)
			{
				_ToolTip.HideTip();
				this._ToolTip = null;
			}
			_ProjectName = null;
		}

        public void ShowHint(TextView view)
		{
			_ToolTip = new ToolTipWindow();
			_ToolTip.ToolTip = _ProjectName;

            // Applying the offset twice gives two points. A cursor at (100,200) yields (111,216)
            // and (122,232) for ShowTip.
            Point location = GetLocation(Cursor.Position);
            Point point = GetLocation(location);

            _ToolTip.ShowTip(location, point);
		} 

        #endregion
    }
}
