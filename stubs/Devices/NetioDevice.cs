// Stand-in for a NETIO 230B power switch: its KShell dialogue on a TCP port, four outlets.
using System;
using System.Net.Sockets;
using System.Text;

namespace TelbeRen.ValiFrame.Devices
{
    public class NetioDevice : TcpDevice
    {
        public readonly bool[] Outlets = new bool[4];
        private readonly string m_user, m_password;

        public NetioDevice(int port, string user, string password) : base(port)
        {
            m_user = user;
            m_password = password;
        }

        /// <summary>devices netio [PORT [USER PASSWORD]]: defaults 1234 admin secret.</summary>
        public static void Run(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1234;
            new NetioDevice(port, args.Length > 2 ? args[1] : "admin", args.Length > 2 ? args[2] : "secret");
            Console.WriteLine("NETIO on 127.0.0.1:" + port);
        }

        protected override void Session(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                Action<string> send = text => { byte[] b = Encoding.ASCII.GetBytes(text + "\r\n"); stream.Write(b, 0, b.Length); };
                send("100 HELLO 0000 - KSHELL V1.5");
                bool loggedIn = false;
                StringBuilder line = new StringBuilder();
                int c;
                while ((c = stream.ReadByte()) >= 0)
                {
                    if (c != '\n')
                    {
                        line.Append((char)c);
                        continue;
                    }
                    string[] words = line.ToString().Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    line.Clear();
                    if (words.Length == 0)
                        continue;
                    switch (words[0])
                    {
                        case "login":
                            loggedIn = words.Length == 3 && words[1] == m_user && words[2] == m_password;
                            send(loggedIn ? "250 OK" : "504 INVALID LOGIN");
                            break;
                        case "quit":
                            send("110 BYE");
                            return;
                        case "port":
                            int outlet;
                            if (!loggedIn)
                                send("533 NOT LOGGED IN");
                            else if (words.Length < 2 || !int.TryParse(words[1], out outlet) || outlet < 1 || outlet > Outlets.Length)
                                send("503 INVALID PARAMETR");
                            else if (words.Length == 2)
                                send("250 " + (Outlets[outlet - 1] ? "1" : "0"));
                            else if (words[2] == "0" || words[2] == "1")
                            {
                                Outlets[outlet - 1] = words[2] == "1";
                                send("250 OK");
                            }
                            else
                                send("503 INVALID PARAMETR");
                            break;
                        default:
                            send("502 UNKNOWN COMMAND");
                            break;
                    }
                }
            }
        }
    }
}
