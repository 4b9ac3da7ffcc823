// Stand-in for the framework's remoting: a server address is an IP address, and the framework's
// remote instruments server on that machine publishes its objects over .NET remoting (TCP) on
// Port, each under its type's name.
using System;
using System.Net;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace TelbeRen.ValiFrame.Base
{
    public static class VFRemoting
    {
        public static int Port { get; set; } = 8085;

        public static bool IsValidServerAddress(string address)
        {
            IPAddress ip;
            return IPAddress.TryParse(address, out ip);
        }

        public static T GetRemoteObject<T>(string address)
        {
            lock (typeof(VFRemoting))
                if (ChannelServices.GetChannel("tcp") == null)
                    ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            return (T)Activator.GetObject(typeof(T), "tcp://" + address + ":" + Port + "/" + typeof(T).Name);
        }
    }
}
