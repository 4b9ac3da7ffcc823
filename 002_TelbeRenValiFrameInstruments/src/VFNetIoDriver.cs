/*
 * Talks to the switch through a plain-text TCP command protocol on port 1234. Each public SetState
 * or GetState call opens a fresh connection, discards the greeting, logs in, sends a port command
 * and quits. No session persists between calls, and m_TcpClient and m_ClientStream hold only the
 * socket of the current call. Each reply is read as a numeric code followed by a value, and only
 * code 250 counts as success.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments {
    public class VFNetIoDriver {

        public const string Company = "Koukaam";
        public const string Model = "NETIO";
        public const int NumberOfChannels = 4;
        const Int32 m_KShellPort = 1234;
        /// <summary>
        /// Polling in WaitUntilPortReachedIntendedState allows 16 retries with 500 ms sleeps, which
        /// gives 17 queries and about 8 s of sleep at most.
        /// </summary>
        const int MaxRetries = 16; //number of times retried before giving up..

        public VFNetIoDriver() {
            m_IP = "";
            m_Username = "";
            m_Password = "";
        }

        private string m_IP;
        private string m_Username;
        private string m_Password;
        private TimeSpan m_TimeOut;

        private NetworkStream m_ClientStream;
        private TcpClient m_TcpClient;

        /// <summary>
        /// Only stores the settings; no socket is opened until a command is sent.
        /// </summary>
        public void Init(string ipAddress, string userName, string password, TimeSpan timeOut) {
            m_IP = ipAddress;
            m_Username = userName;
            m_Password = password;
            m_TimeOut = timeOut;
        }

        public void TestConnection() {
            // Runs the full connect, login, query and quit round trip, and discards the state it
            // reads.
            GetState(1);
        }

        /// <summary>
        /// Each call opens its own TCP session, logs in, switches, polls and sends quit. Only
        /// SocketException is wrapped, so a bad reply or an unreached state escapes as a plain
        /// Exception; the socket is closed either way.
        /// </summary>
        public void SetState(int channel, int intendedState) {
            try {
                ConnectToNetIO();
                // The greeting sent on connect must be read first, or the login reply check would
                // read the greeting instead.
                ReadMessage();
                SendMessage("login " + m_Username + " " + m_Password + "\n");
                SendMessage("port " + channel.ToString() + " " + intendedState.ToString() + "\n");
                // The reply to the port command only confirms that it was accepted, so the actual
                // state is then polled until it matches.
                WaitUntilPortReachedIntendedState(channel, intendedState);
                CloseConnectionToNetIO();
            }
            catch (SocketException ex) {
                throw new VFInstrumentException("NetIO: " + ex);
            }
            finally {
                // After a normal close the field is null and this does nothing; after a failure it
                // releases the client that is still open.
                m_TcpClient?.Close();
            }
        }

        public int GetState(int channel) {
            int returnValue = -1;
            try {
                ConnectToNetIO();
                ReadMessage();
                SendMessage("login " + m_Username + " " + m_Password + "\n");
                // The reply value of the query is the port state, so "250 1" gives 1.
                returnValue = SendMessage("port " + channel.ToString() + "\n");
                CloseConnectionToNetIO();
            }
            catch (SocketException ex) {
                throw new VFInstrumentException("NetIO: " + ex);
            }
            finally {
                m_TcpClient?.Close();
            }
            return returnValue;
        }

        public static bool ConvertPortStateToBool(int portState) {
            bool retState = false;
            // Only 1 maps to true; 0, -1 or any other code reads as off.
            if (portState == 1)
                retState = true;
            return retState;
        }

        public static int GetPortStateFromBool(bool state) {
            if (!state)
                return 0;
            return 1;
        }

        private void ConnectToNetIO() {
            // Each call creates a new client and replaces any earlier reference.
            m_TcpClient = new TcpClient(m_IP, m_KShellPort);
            // A device that stops answering fails the read or write after the given timeout.
            m_TcpClient.ReceiveTimeout = (int)m_TimeOut.TotalMilliseconds;
            m_TcpClient.SendTimeout = (int)m_TimeOut.TotalMilliseconds;
            m_ClientStream = m_TcpClient.GetStream();
        }

        private void CloseConnectionToNetIO() {
            // The quit command is written without reading its reply. Both fields are then nulled
            // so the callers' finally blocks skip a second close.
            SendMessageNoResponse("quit\n");
            m_ClientStream.Close();
            m_ClientStream = null;
            m_TcpClient.Close();
            m_TcpClient = null;
        }

        private string ReadMessage() {
            Byte[] messageBuffer = new Byte[256];
            // The data from a single Read of at most 256 bytes is taken as the whole message. With
            // ReceiveTimeout set, a silent device makes this throw after the timeout instead of
            // blocking.
            int bytes = m_ClientStream.Read(messageBuffer, 0, messageBuffer.Length);
            return System.Text.Encoding.ASCII.GetString(messageBuffer, 0, bytes);
        }

        private void SendMessageNoResponse(string sendMessage) {
            Byte[] messageBuffer = System.Text.Encoding.ASCII.GetBytes(sendMessage);
            m_ClientStream.Write(messageBuffer, 0, messageBuffer.Length);
        }

        private int SendMessage(string sendMessage) {
            SendMessageNoResponse(sendMessage);

            Byte[] receiveBuffer = new Byte[256];
            int bytes = m_ClientStream.Read(receiveBuffer, 0, receiveBuffer.Length);
            string responseString = System.Text.Encoding.ASCII.GetString(receiveBuffer, 0, bytes);

            // For "250 1" the first token parses to 250 and passes. Any other code throws, and a
            // non-numeric first token makes int.Parse throw FormatException.
            if (GetReturnCodeFromResponse(responseString) != 250)
                throw new Exception("Send message failed with " + responseString);

            return GetReplyFromResponseAsInt(responseString);
        }

        private int GetReturnCodeFromResponse(string response) {
            string[] responseParts = response.Trim().Split(' ');
            return int.Parse(responseParts[0]);
        }

        private string GetReplyFromResponseAsString(string response) {
            string[] responseParts = response.Trim().Split(' ');
            return responseParts[1];
        }

        private int GetReplyFromResponseAsInt(string response) {
            int returnValue = -1;
            string[] responseParts = response.Trim().Split(' ');
            // The value "OK" stands for 0, so "250 OK" yields 0, while "250 0" and "250 1" are
            // parsed directly. A reply with a single token throws IndexOutOfRangeException.
            if (responseParts[1] == "OK")
                returnValue = 0;
            else
                returnValue = int.Parse(responseParts[1]);
            return returnValue;
        }

        private string SendMessageGetReply(string sendMessage) {
            SendMessageNoResponse(sendMessage);

            Byte[] receiveBuffer = new Byte[256];
            int bytes = m_ClientStream.Read(receiveBuffer, 0, receiveBuffer.Length);
            string responseString = System.Text.Encoding.ASCII.GetString(receiveBuffer, 0, bytes);

            if (!responseString.TrimStart().Contains("250 OK"))
                throw new Exception("Send Message failed with " + responseString);

            return responseString;
        }

        private void WaitUntilPortReachedIntendedState(int channel, int intendedState) {
            int retries = MaxRetries;
            int currentState;

            // The state is queried before each check, so the loop ends as soon as a query matches.
            // Once the retries are used up, one last query decides, and a mismatch then throws.
            while ((currentState = SendMessage("port " + channel.ToString() + "\n")) != intendedState &&
                   retries > 0) {
                Thread.Sleep(500);
                retries--;
            }
            if (currentState != intendedState)
                throw new Exception("Intended state (" + intendedState.ToString() + ") of channel " + channel.ToString() + " not reached.");
        }
    }
}
