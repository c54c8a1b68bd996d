using System;
using System.Runtime.InteropServices;

namespace ToolBoxCreator
{
    // Registers itself as the thread's OLE message filter while the tool drives a DTE instance,
    // so calls that the busy IDE rejects are retried instead of failing.
    class MessageFilter : IOleMessageFilter
    {
        const int SERVERCALL_ISHANDLED = 0;
        const int SERVERCALL_RETRYLATER = 2;
        const int PENDINGMSG_WAITDEFPROCESS = 2;

        [DllImport("Ole32.dll")]
        static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);

        public static void Register() {
            IOleMessageFilter oldFilter;
            CoRegisterMessageFilter(new MessageFilter(), out oldFilter);
        }
        public static void Revoke() {
            IOleMessageFilter oldFilter;
            CoRegisterMessageFilter(null, out oldFilter);
        }

        int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo) {
            return SERVERCALL_ISHANDLED;
        }
        int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType) {
            // Retry at once while the callee answers "retry later"; cancel on any other rejection.
            return dwRejectType == SERVERCALL_RETRYLATER ? 99 : -1;
        }
        int IOleMessageFilter.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType) {
            return PENDINGMSG_WAITDEFPROCESS;
        }
    }
}
