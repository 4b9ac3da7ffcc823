// Stand-in for two power switches driven over HTTP with basic authentication: an Allnet ALL4076
// (/xml/jsonswitch.php, JSON replies, six outlets) and a Synaccess NP (/cmd.cgi, $A replies,
// five outlets).
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace TelbeRen.ValiFrame.Devices
{
    public abstract class HttpSwitchDevice : TcpDevice
    {
        public readonly bool[] Outlets;
        private readonly string m_user, m_password;

        protected HttpSwitchDevice(int outlets, int port, string user, string password) : base(port)
        {
            Outlets = new bool[outlets];
            m_user = user;
            m_password = password;
        }

        /// <summary>The reply body to an authorised GET of <paramref name="path"/>; null when there is no such page.</summary>
        protected abstract string Answer(string path, string query);

        protected bool IsLogin(string user, string password)
        {
            return user == m_user && password == m_password;
        }

        /// <summary>One request, one reply, then the connection closes.</summary>
        protected override void Session(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                string authorization = null, header;
                while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    if (header.StartsWith("Authorization: Basic ", StringComparison.OrdinalIgnoreCase))
                        authorization = Encoding.Default.GetString(Convert.FromBase64String(header.Substring(21).Trim()));
                string status = "200 OK", body;
                string[] target = request.Length < 2 ? new[] { "" } : request[1].Split(new[] { '?' }, 2);
                if (authorization == null || !IsLogin(authorization.Split(':')[0], authorization.Substring(authorization.IndexOf(':') + 1)))
                {
                    status = "401 Unauthorized";
                    body = "Unauthorized";
                }
                else if ((body = Answer(target[0], Uri.UnescapeDataString(target.Length > 1 ? target[1] : ""))) == null)
                {
                    status = "404 Not Found";
                    body = "Not Found";
                }
                byte[] content = Encoding.ASCII.GetBytes(body);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\n" + (status.StartsWith("401") ? "WWW-Authenticate: Basic realm=\"switch\"\r\n" : "")
                    + "Content-Type: text/plain\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(content, 0, content.Length);
            }
        }
    }

    /// <summary>Allnet ALL4076: GET /xml/jsonswitch.php?id=N[&amp;set=0|1] gives the outlet's state.</summary>
    public class All4076Device : HttpSwitchDevice
    {
        public All4076Device(int port, string user, string password) : base(6, port, user, password) { }

        /// <summary>devices all4076 PORT USER PASSWORD</summary>
        public static void Run(string[] args)
        {
            All4076Device device = new All4076Device(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("ALL4076 on 127.0.0.1:" + device.Port);
        }

        protected override string Answer(string path, string query)
        {
            if (path != "/xml/jsonswitch.php")
                return null;
            ILookup<string, string> values = query.Split('&').Select(p => p.Split(new[] { '=' }, 2)).ToLookup(p => p[0], p => p.Length > 1 ? p[1] : "");
            int id;
            if (!int.TryParse(values["id"].FirstOrDefault(), out id) || id < 1 || id > Outlets.Length)
                return "{\"result\":{\"error\":\"1\",\"text\":\"invalid id\"}}";
            string set = values["set"].FirstOrDefault();
            if (set != null && set != "0" && set != "1")
                return "{\"result\":{\"error\":\"2\",\"text\":\"invalid value\"}}";
            if (set != null)
                Outlets[id - 1] = set == "1";
            return "{\"result\":{\"error\":\"0\",\"status\":\"" + (Outlets[id - 1] ? "1" : "0") + "\"}}";
        }
    }

    /// <summary>
    /// Synaccess NP: GET /cmd.cgi?CMD with $A1 USER PASSWORD (login), $A3 OUTLET 0|1 (switch) and
    /// $A5 (states, outlet 1 rightmost); $A0 is OK, $AF failed.
    /// </summary>
    public class SynaccessDevice : HttpSwitchDevice
    {
        public SynaccessDevice(int port, string user, string password) : base(5, port, user, password) { }

        /// <summary>devices synaccess PORT USER PASSWORD</summary>
        public static void Run(string[] args)
        {
            SynaccessDevice device = new SynaccessDevice(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Synaccess NP on 127.0.0.1:" + device.Port);
        }

        protected override string Answer(string path, string query)
        {
            if (path != "/cmd.cgi")
                return null;
            string[] words = query.Split(' ');
            int outlet;
            switch (words[0])
            {
                case "$A1":
                    return words.Length == 3 && IsLogin(words[1], words[2]) ? "$A0" : "$AF";
                case "$A3":
                    if (words.Length != 3 || !int.TryParse(words[1], out outlet) || outlet < 1 || outlet > Outlets.Length || (words[2] != "0" && words[2] != "1"))
                        return "$AF";
                    Outlets[outlet - 1] = words[2] == "1";
                    return "$A0";
                case "$A5":
                    return "$A0," + new string(Outlets.Reverse().Select(on => on ? '1' : '0').ToArray());
                default:
                    return "$AF";
            }
        }
    }
}
