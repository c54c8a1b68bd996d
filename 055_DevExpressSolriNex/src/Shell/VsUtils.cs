/*
 * Converts between the editor's zero-based TextSpan and the one-based SourceRange, and finds the
 * text buffer of a document already open in the running document table. FindTextBuffer returns
 * null for an empty path, a missing service, a failed lookup, or document data that neither is nor
 * provides a buffer.
 */
namespace DevExpress.SolriNex.Shell
{
    using System;
    using Microsoft.VisualStudio.TextManager.Interop;
    using DevExpress.SolriNex.StructuralParser;
    using Microsoft.VisualStudio.Shell.Interop;
    using DevExpress.ZenmeRix.Win32;
    using DevExpress.SolriNex.Diagnostics.Core;
    using System.Runtime.InteropServices;

    public static class VsUtils
    {
        public static SourceRange ToSourceRange(TextSpan span)
        {
            return new SourceRange(span.iStartLine + 1, span.iStartIndex + 1, span.iEndLine + 1, span.iEndIndex + 1);
        }

        /// <summary>
        /// Exact inverse of ToSourceRange; a range with a line or offset of 0 yields -1 here.
        /// </summary>
        public static TextSpan ToTextSpan(SourceRange range)
        {
            return new TextSpan()
            {
                iStartLine = range.Start.Line - 1,
                iStartIndex = range.Start.Offset - 1,
                iEndLine = range.End.Line - 1,
                iEndIndex = range.End.Offset - 1
            };
        }

        public static IVsTextLines FindTextBuffer(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;

            var service = Services.GetService<SVsRunningDocumentTable, IVsRunningDocumentTable>();
            if (service == null)
                return null;

            IVsHierarchy _;
            uint __;
            IntPtr docData;
            uint cookie;
            // Only docData and the HRESULT are used; the hierarchy, item id and cookie are
            // discarded.
            var hr = service.FindAndLockDocument(0, filePath, out _, out __, out docData, out cookie);
            if (hr.Failed())
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsRunningDocumentTable.FindAndLockDocument().", hr);
                return null;
            }

            IVsTextLines textLines = null;

            if (docData != IntPtr.Zero)
            {
                object docDataObj = Marshal.GetObjectForIUnknown(docData);
                // The runtime wrapper created on the line above holds its own reference, so the
                // one handed out through docData is released here.
                Marshal.Release(docData);
                textLines = docDataObj as IVsTextLines;
                if (textLines == null)
                {
                    // Document data that is not itself a buffer may expose one through
                    // IVsTextBufferProvider; a failed GetTextBuffer leaves the result null.
                    var bufferProvider = docDataObj as IVsTextBufferProvider;
                    if (bufferProvider != null && bufferProvider.GetTextBuffer(out textLines).Failed())
                        textLines = null;
                }
            }

            return textLines;
        }
    }
}
