/*
 * Creates editor text markers for a document. A TextMarkerType is mapped to a marker type ID the
 * editor understands, the document's open text buffer is found by its full path, and both go to a
 * new TextMarker together with the range.
 */
namespace DevExpress.SolriNex.TextMarkers
{
    using System;
    using Microsoft.VisualStudio.TextManager.Interop;
    using Constants = DevExpress.SolriNex.Shell.Constants;
    using DevExpress.ZenmeRix.Win32;
    using DevExpress.SolriNex.Shell;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Diagnostics.Core;

    #region TextMarkerFactory class

    public static class TextMarkerFactory
    {
        /// <summary>
        /// Values not listed, Squiggle included, map to Guid.Empty; Squiggle never reaches this
        /// method because GetMarkerType handles it first.
        /// </summary>
        private static Guid TextMarkerTypeToGuid(TextMarkerType markerType)
        {
            switch (markerType)
            {
                case TextMarkerType.Hint:
                    return Constants.IID_OnTheFlyHintMarkerId;
                case TextMarkerType.Warning:
                    return Constants.IID_OnTheFlyWarningMarkerId;
                case TextMarkerType.DeadCode:
                    return Constants.IID_DeadCodeMarkerId;
                case TextMarkerType.Error:
                    return Constants.IID_OnTheFlyErrorMarkerId;
                case TextMarkerType.LightCodeSmell:
                    return Constants.IID_CodeSmellLightMarkerId;
                case TextMarkerType.ModerateCodeSmell:
                    return Constants.IID_CodeSmellModerateMarkerId;
                case TextMarkerType.SevereCodeSmell:
                    return Constants.IID_CodeSmellSevereMarkerId;
                default:
                    return Guid.Empty;
            }
        }

        private static int GetMarkerType(TextMarkerType markerType)
        {
            // A squiggle (the spell checker's) is the host's own squiggle marker, not one of ours.
            if (markerType == TextMarkerType.Squiggle)
                return (int)MARKERTYPE.MARKER_OTHER_ERROR;
            // Every other type needs the ID that the text manager assigned to the GUID registered
            // for it.
            var textManager = Services.GetService<SVsTextManager, IVsTextManager>();
            if (textManager == null)
            {
                Log.SendMsg("Can't get IVsTextManager instance, this happens when DevExpress.SolriNex.Library is not registered properly!");
                // Failures return 0 instead of throwing, and that 0 is then passed to
                // CreateLineMarker as the marker type.
                return 0;
            }

            Guid guid = TextMarkerTypeToGuid(markerType);

            int markerID;
            var hr = textManager.GetRegisteredMarkerTypeID(ref guid, out markerID);
            if (hr.Failed())
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextManager.GetRegisteredMarkerTypeID().", hr);
                return 0;
            }

            return markerID;   
        }

        public static ITextMarker CreateTextMarker(TextMarkerType markerType, TextDocument document, SourceRange range)
        {
            // If the document is not open, FindTextBuffer returns null and the TextMarker
            // constructor throws ArgumentNullException.
            IVsTextLines textLines = VsUtils.FindTextBuffer(document.FullName);
            int type = GetMarkerType(markerType);
            return new TextMarker(textLines, type, range);
        }
    }

    #endregion //TextMarkerFactory
}
