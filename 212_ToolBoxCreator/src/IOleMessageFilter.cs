/*
 * Declares the COM message-filter interface as an IUnknown-based import, so its three callbacks
 * (incoming call, retry of a rejected call, pending message) can be implemented in managed code
 * and return raw int results to COM.
 */
using System;
using System.Runtime.InteropServices;

namespace ToolBoxCreator
{
    [ComImport(), Guid("00000016-0000-0000-C000-000000000046"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleMessageFilter
    {
        [PreserveSig]
        int HandleInComingCall(
            int dwCallType,
            IntPtr hTaskCaller,
            int dwTickCount,
            IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(
            IntPtr hTaskCallee,
            int dwTickCount,
            int dwRejectType);

        [PreserveSig]
        int MessagePending(
            IntPtr hTaskCallee,
            int dwTickCount,
            int dwPendingType);
    }
}
