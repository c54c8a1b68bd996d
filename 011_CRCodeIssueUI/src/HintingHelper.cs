/*
 * Maps an issue type to the embedded PNG resource name for its icon and loads that image from the
 * assembly's resources next to CodeSmellEnginePlugIn. FileHint uses the name constants for its
 * metric rows. GetIssueImage and DrawHeaderIcon turn an issue type directly into a drawn image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.General;

namespace CR_CodeIssueUI{
	class HintingHelper {
		#region Constants

		public const string FileHasErrorsImage = "Images.FileHasErrors.png";
		public const string FileHasWarningsImage = "Images.FileHasWarnings.png";
		public const string FileHasHintsImage = "Images.FileHasHints.png";

		#endregion //Constants

		#region Methods

		/// <summary>
		/// Returns null for a type with no icon, for a missing resource, or for a load failure,
		/// which is logged.
		/// </summary>
		public static Image GetIssueImage(CodeIssueType issueType) {
			string iconPath = GetIconPath(issueType);
			if (string.IsNullOrEmpty(iconPath)) {
				return null;
			}

			try {
				return LoadIconFromResource(iconPath);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}

			return null;
		}
		public static void DrawHeaderIcon(Graphics g, CodeIssueType issueType, int iconSize, int iconOffset) {
			// The loaded image is disposed once drawn, and it is placed as a square at the same x
			// and y offset.
			using (Image issueImage = GetIssueImage(issueType)) {
				if (issueImage == null) {
					return;
				}

				try {
					Rectangle iconRect = new Rectangle(iconOffset, iconOffset, iconSize, iconSize);
					g.DrawImage(issueImage, iconRect);
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			}
		}
		/// <summary>
		/// Returns null when the resource name is not found.
		/// </summary>
		public static Bitmap LoadIconFromResource(string iconPath) {
			Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CodeSmellEnginePlugIn), iconPath);
			if (resourceStream != null) {
				return new Bitmap(resourceStream);
			}

			return null;
		}

		#endregion //Methods

		#region Helper Methods

		public static string GetIconPath(CodeIssueType issueType) {
			switch (issueType) {
				case CodeIssueType.FutureError:
					return FileHasHintsImage;
				case CodeIssueType.Warning:
					return FileHasWarningsImage;
				case CodeIssueType.Error:
					return FileHasErrorsImage;
				default:
					// Any other issue type has no icon, which GetIssueImage treats as no image.
					return string.Empty;
			}
		}

		#endregion //Helper Methods
	}
}
