// Stand-in for the framework's remote instruments server: publishes VFSerialPortRemoteServer over
// .NET remoting (TCP on 127.0.0.1) under its type's name, where VFRemoting.GetRemoteObject finds it.
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Devices
{
    public static class RemoteServerDevice
    {
        /// <summary>Serves on the port (0: a free one) and returns the port it serves on.</summary>
        public static int Start(int port)
        {
            TcpServerChannel channel = new TcpServerChannel(new Hashtable { { "name", "tcp-server" }, { "port", port }, { "bindTo", "127.0.0.1" } }, null);
            ChannelServices.RegisterChannel(channel, false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(VFSerialPortRemoteServer), typeof(VFSerialPortRemoteServer).Name, WellKnownObjectMode.Singleton);
            return new Uri(channel.GetChannelUri()).Port;
        }

        /// <summary>devices remoteserver [PORT]: the port VFRemoting uses by default.</summary>
        public static void Run(string[] args)
        {
            int port = Start(args.Length > 0 ? int.Parse(args[0]) : VFRemoting.Port);
            Console.WriteLine("Remote instruments server on 127.0.0.1:" + port);
        }
    }
}
