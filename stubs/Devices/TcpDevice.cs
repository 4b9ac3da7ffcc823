// Part of the device stand-ins: the loopback TCP listener that the network devices share; each
// connection runs the device's Session on a thread of its own.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TelbeRen.ValiFrame.Devices
{
    public abstract class TcpDevice : IDisposable
    {
        private readonly TcpListener m_listener;

        protected TcpDevice(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

        public void Dispose()
        {
            m_listener.Stop();
        }

        protected abstract void Session(TcpClient client);

        private void Serve()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    new Thread(() => Session(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }
    }
}
