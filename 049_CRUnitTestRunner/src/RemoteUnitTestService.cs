/*
 * Remotable entry point that hands out UnitTestService.Instance to callers over a channel; the
 * null lifetime lease keeps the proxy from expiring.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace CR_UnitTestRunner
{
    public class RemoteUnitTestService : MarshalByRefObject 
    {
        public UnitTestService GetStaticInstance()
        {
            return UnitTestService.Instance;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
