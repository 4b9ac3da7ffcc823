// Stand-in for the framework's VISA instrument base: SCPI over a TCP socket resource
// "TCPIP0::HOST::PORT::SOCKET", lines ending in a line feed, definite-length blocks (#NLEN...)
// both ways, and the framework's error check with :SYST:ERR? after each command.
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
    public abstract class VFVisaInstrument : VFBaseInstrument
    {
        private TcpClient m_client;
        private Stream m_in;

        protected VFVisaInstrument(string name) : base(name) { }

        public override bool Connected { get { return m_client != null; } }

        /// <summary>Opens the socket resource unless DoNotConnect; reads the identity and resets when asked.</summary>
        protected override void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            base.ConnectSpecific(address, timeOut, queryIdentity, performReset);
            if (DoNotConnect)
                return;
            string[] parts = address.Split(new[] { "::" }, StringSplitOptions.None);
            int port;
            if (parts.Length != 4 || !parts[3].Equals("SOCKET", StringComparison.OrdinalIgnoreCase) || !int.TryParse(parts[2], out port))
                throw new VFInstrumentConnectionException("Not a socket resource (TCPIP0::HOST::PORT::SOCKET): " + address);
            try
            {
                m_client = new TcpClient(parts[1], port);
            }
            catch (SocketException e)
            {
                throw new VFInstrumentConnectionException("Cannot open " + address + ": " + e.Message);
            }
            m_in = new BufferedStream(m_client.GetStream());
            if (queryIdentity)
            {
                string[] identity = QueryString("*IDN?").Split(',');
                m_company.Value = identity[0];
                if (identity.Length == 4)
                {
                    m_model.Value = identity[1];
                    m_serialNumber.Value = identity[2];
                    m_Revision.Value = identity[3];
                }
            }
            if (performReset)
                SendCommand("*RST");
        }

        public override void Disconnect()
        {
            if (m_client != null)
                m_client.Close();
            m_client = null;
            base.Disconnect();
        }

        /// <summary>Sends a command, then reads :SYST:ERR? and throws the instrument's error.</summary>
        public void SendCommand(string command)
        {
            Write(Encoding.ASCII.GetBytes(command + "\n"));
            CheckError(command);
        }

        /// <summary>Sends the header followed by the data as a definite-length block, then checks for an error.</summary>
        public void SendBlock(string header, byte[] data)
        {
            string length = data.Length.ToString(CultureInfo.InvariantCulture);
            MemoryStream message = new MemoryStream();
            byte[] head = Encoding.ASCII.GetBytes(header + "#" + length.Length + length);
            message.Write(head, 0, head.Length);
            message.Write(data, 0, data.Length);
            message.WriteByte((byte)'\n');
            Write(message.ToArray());
            CheckError(header);
        }

        public string QueryString(string query)
        {
            Write(Encoding.ASCII.GetBytes(query + "\n"));
            StringBuilder reply = new StringBuilder();
            int c;
            while ((c = ReadByte()) != '\n')
                reply.Append((char)c);
            return reply.ToString().TrimEnd('\r');
        }

        /// <summary>The reply is read up to its line feed, whatever the buffer size.</summary>
        public string QueryString(string query, int bufferSize)
        {
            return QueryString(query);
        }

        public int QueryInt(string what, string query)
        {
            string reply = QueryString(query);
            int value;
            if (!int.TryParse(reply, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw new VFInstrumentException(what + ": not an integer: '" + reply + "'");
            return value;
        }

        public double QueryDouble(string what, string query)
        {
            string reply = QueryString(query);
            double value;
            if (!double.TryParse(reply, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new VFInstrumentException(what + ": not a number: '" + reply + "'");
            return value;
        }

        /// <summary>Reads the reply as a definite-length block (#NLEN followed by the bytes).</summary>
        public byte[] QueryUInt8Array(string what, string query)
        {
            Write(Encoding.ASCII.GetBytes(query + "\n"));
            int digits = ReadByte() == '#' ? ReadByte() - '0' : -1;
            if (digits < 1 || digits > 9)
                throw new VFInstrumentException(what + ": the reply is not a definite-length block");
            int length = 0;
            for (int i = 0; i < digits; i++)
                length = length * 10 + ReadByte() - '0';
            byte[] data = new byte[length];
            for (int read = 0; read < length; )
            {
                m_client.GetStream().ReadTimeout = (int)TimeOut.TotalMilliseconds;
                int n = m_in.Read(data, read, length - read);
                if (n <= 0)
                    throw new VFInstrumentException(what + ": connection closed");
                read += n;
            }
            if (ReadByte() != '\n')
                throw new VFInstrumentException(what + ": no line feed after the block");
            return data;
        }

        private void CheckError(string command)
        {
            string error = QueryString(":SYST:ERR?");
            if (!error.StartsWith("+0,") && !error.StartsWith("0,"))
                throw new VFInstrumentException(Name + ": " + error + " after '" + command + "'");
        }

        private void Write(byte[] data)
        {
            if (m_client == null)
                throw new VFInstrumentConnectionException(Name + " is not connected");
            m_client.GetStream().WriteTimeout = (int)TimeOut.TotalMilliseconds;
            m_client.GetStream().Write(data, 0, data.Length);
        }

        private int ReadByte()
        {
            m_client.GetStream().ReadTimeout = (int)TimeOut.TotalMilliseconds;
            int c = m_in.ReadByte();
            if (c < 0)
                throw new VFInstrumentException(Name + ": connection closed");
            return c;
        }
    }

    public static class VFScpiExtensions
    {
        /// <summary>The values as a SCPI list, e.g. {1, 3} gives "1,3".</summary>
        public static string ToScpiString(this int[] values)
        {
            return string.Join(",", values);
        }
    }
}
