/*
 * Holds a location, an issue array and a fade-in flag, the same values
 * DocumentBarZoomWindow.ShowWindow takes, as one read-only object.
 */
using System.Drawing;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
	internal class DocumentBarZoomWindowSettings
	{
		private Point _Location;
		private CodeIssue[] _Issues;
		private bool _DoFadeIn;

		public DocumentBarZoomWindowSettings(Point location, CodeIssue[] issues, bool doFadeIn)
		{
			_Location = location;
			_Issues = issues;
			_DoFadeIn = doFadeIn;
		}

		public Point Location
		{
			get { return _Location; }
		}
		public CodeIssue[] Issues
		{
			get { return _Issues; }
		}
		public bool DoFadeIn
		{
			get { return _DoFadeIn; }
		}
	}
}
