using System;
using System.Collections;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;

namespace CR_UnitTestRunner
{
    public class RemotingHelper
    {
        private static IChannel RegisterChannel(string name)
        {
            // Returning the already registered channel avoids a duplicate-name failure when the
            // same name is registered again.
            if (ChannelServices.GetChannel(name) != null) return ChannelServices.GetChannel(name);

            Hashtable props = new Hashtable();
            props.Add("name", name);
            props.Add("portName", name);
            // Full lets any serializable type cross the channel, and authorizedGroup restricts
            // pipe access to the current Windows account.
            props.Add("typeFilterLevel", "Full");
            props.Add("authorizedGroup", GetCurrentUserName());

            // The formatters get only the property that is theirs: Mono refuses the channel's.
            Hashtable formatterProps = new Hashtable();
            formatterProps.Add("typeFilterLevel", "Full");
            IpcChannel ipcChannel = new IpcChannel(
                                        props
                                        , new BinaryClientFormatterSinkProvider()
                                        , new BinaryServerFormatterSinkProvider(formatterProps, null));

            ChannelServices.RegisterChannel(ipcChannel, false);
            return ipcChannel;
        }

        private static string GetCurrentUserName()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return identity.Name;
            }
        }

        /// <summary>
        /// Generates a random and unique new channel name.
        /// </summary>
        /// <returns></returns>
        public static string GetChannelName()
        {
            // The GUID makes each name unique, giving names such as a GUID string followed by
            // "UnitTestRunnerServer".
            return Guid.NewGuid().ToString() + @"UnitTestRunnerServer";
        }

        /// <summary>
        /// Registers a server channel by constructing an instance of IpcChannel.
        /// </summary>
        /// <param name="type">The service type to register on the channel.</param>
        /// <param name="name">The name for the channel to be regestered.</param>
        /// <returns>The created channel instance.</returns>
        public static IChannel RegisterServerChannel(Type type, string name)
        {
            // The channel's name is also its pipe name, which the client must use in its URL.
            IChannel channel = RegisterChannel(name);
            // The service stays registered for the next run (Mono refuses its URI a second time).
            if (Array.Find(RemotingConfiguration.GetRegisteredWellKnownServiceTypes(), entry => entry.ObjectUri == "UnitTestRunner") == null)
                RemotingConfiguration.RegisterWellKnownServiceType(type, "UnitTestRunner", WellKnownObjectMode.SingleCall);
            return channel;
        }

        /// <summary>
        /// Stops listening to, and unregisters the provided remoting channel.
        /// </summary>
        /// <param name="channel">The channel to process.</param>
        public static void UnregisterServerChannel(IChannel channel)
        {
            // A null channel is ignored, so this can run even when registration never happened.
            if (channel == null) return;

            IChannelReceiver receiver = channel as IChannelReceiver;
            // Only receiver channels listen, so listening is stopped before the channel is removed
            // from ChannelServices.
            if (receiver != null) receiver.StopListening(null);
            ChannelServices.UnregisterChannel(channel);
        }

        /// <summary>
        /// Registers a client channel and attempts to acquire the singleton being remoted.
        /// </summary>
        /// <typeparam name="T">The singlton type to remote.</typeparam>
        /// <param name="serverChannelName">The name of the channel to retreive the singlteton from.</param>
        /// <returns>The singleton instance on the server channel.</returns>
        public T GetRemouteObject<T>(string serverChannelName)
        {
            // The fixed client name means later calls reuse this channel through the lookup in
            // RegisterChannel.
            IChannel clientChannel = RegisterChannel("UnitTestRunnerClient");
            Type type = typeof(T);
            // The URL combines the server's channel name with the fixed URI published by
            // RegisterServerChannel.
            string url = string.Format("ipc://{0}/UnitTestRunner", serverChannelName);
            return (T)RemotingServices.Connect(type, url);
        }
    }
}
