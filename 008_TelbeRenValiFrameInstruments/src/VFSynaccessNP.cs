/*
 * Drives a network power switch through HTTP GET commands. ConnectSpecific reads an
 * "IP;username;password" address, logs in, then reads the channel state string to learn how many
 * channels exist. Every command becomes a cmd.cgi URL in GetCommandString and is sent by
 * HttpRequest, which applies credentials, proxy settings and the base timeout. A reply containing
 * "$AF" counts as failure. The connection fields are shared state: ConnectSpecific sets them, and
 * every later request reads them.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments {
    public class VFSynaccessNP : VFBaseInstrument, IVFPowerSwitch {
        /// <summary>
        /// Stays 1 until ConnectSpecific reads the state string; after that it holds that string's
        /// length, so "0101" gives 4.
        /// </summary>
        private int m_NumberOfChannels = 1;

        // Status Codes
        //
        //$A0 - All-Ok
        const string ResponseCodeOk = "$A0";  
        //$AF - General error
        const string ResponseCodeFailed = "$AF";  


        #region Fields

        private string m_IP;					// IP address
        private string m_Username;				// Username
        private string m_Password;				// Password
        private bool m_UseProxy;				// Use a proxy server?
        private bool m_DefaultProxy;			// Use the default (IE) proxy server?
        private string m_ProxyHost;				// Address of the custom proxy server
        private int m_ProxyPort;				// Port of the the proxy server

        #endregion

        #region Properties

        public string IP {
            get { return m_IP; }
            set { m_IP = value; }
        }

        public string Username {
            get { return m_Username; }
            set { m_Username = value; }
        }

        public string Password {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public bool UseProxy {
            get { return m_UseProxy; }
            set { m_UseProxy = value; }
        }

        public bool DefaultProxy {
            get { return m_DefaultProxy; }
            set { m_DefaultProxy = value; }
        }

        public string ProxyHost {
            get { return m_ProxyHost; }
            set { m_ProxyHost = value; }
        }

        public int ProxyPort {
            get { return m_ProxyPort; }
            set { m_ProxyPort = value; }
        }

        #endregion

        

        #region Constructor

        public VFSynaccessNP() : base("Synaccess NP") {
            m_IP = "";
            m_Username = "";
            m_Password = "";
            m_UseProxy = false;
            m_DefaultProxy = true;
            m_ProxyHost = "";
            // Used only when UseProxy is true and DefaultProxy is false.
            m_ProxyPort = 80;

            m_company.Value = "Synaccess"; //must not be empty
            m_model.Value = "NP-XX";  //must not be empty
        }

        #endregion

        #region Member methods

        protected override void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset) {
            // Returning early on repeated calls avoids parsing the address and logging in a second
            // time.
            if (Connected) return;
            if (DoNotConnect) return;
            if (String.IsNullOrEmpty(address)) throw new VFInstrumentConnectionException("Cannot connect to Synaccess NP because no address was set.");
            base.ConnectSpecific(address, timeOut, queryIdentity, performReset);

            // Reads Address after the base call rather than the parameter; any parts after the
            // third are ignored, so "host;user;pass;x" still connects.
            string[] parts = Address.Split(';');
            if (parts.Length < 3)
                throw new VFInstrumentConnectionException("Cannot connect to Synaccess NP because the address does not contain all the required parts (IP, username and password in that order, separated by ';'.");

            m_IP = parts[0];
            m_Username = parts[1];
            m_Password = parts[2];

            // Login and state-read failures, including the IOException from HttpRequest, surface
            // as one ApplicationException; the IP and credential fields have already been
            // overwritten by then.
            try {
                Login();
                var states = GetStates();
                var split = states.ToCharArray();
                this.m_NumberOfChannels = split.Length;
            } catch (Exception ex) {
                throw new System.ApplicationException("Could not connect to Synaccess NP. Details: " + ex.Message, ex);
            }
        }

        #region IVFPowerSwitch Members

        public int GetNumberOfChannels() {
            return this.m_NumberOfChannels;
        }

        public void SetState(int channel, bool state) {
            if (DoNotConnect) return;
            // Builds "$A3 <channel> <1|0>"; switching channel 2 on sends "$A3 2 1".
            string cmd = GetCommandString("$A3 " + channel.ToString() + " " + (state ? "1" : "0"));
            string result = HttpRequest(cmd);//this will throw if there was a connection error
            // Reads the states back after the command, so a channel that did not change throws
            // even when the device did not reply with "$AF"; each call therefore makes two
            // requests.
            if (result.Contains(ResponseCodeFailed) || GetState(channel) != state) {
                throw new System.ApplicationException("Setting channel " + channel.ToString() + " on Synaccess NP to " + (state ? "ON" : "OFF") + " failed.");
            }
        }

        public bool GetState(int channel) {
            // With DoNotConnect set, every channel reports as on and the device is not contacted.
            if (DoNotConnect) return true;
            var split = GetStates().ToCharArray();

            //the channel states are listed from right to left
            int pos = split.Length - channel;
            return split[pos] == '1';
        }

        public string GetStates() {
            string cmd = GetCommandString("$A5");

            string result = HttpRequest(cmd);//this will throw if there was a connection error
            if (result.Contains(ResponseCodeFailed)) {
                throw new System.ApplicationException("Getting channel states from Synaccess NP failed.");
            }

            // Splits on commas and spaces and drops empty entries. "$A0,0101" gives
            // ["$A0","0101"], so "0101" is returned. A reply without the "$A0" prefix, or with a
            // single word, returns its first word.
            string[] words = result.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (result.StartsWith(ResponseCodeOk) && words.Length > 1) {
                return words[1];
            } else {
                return words[0];
            }
        }

        #endregion

        /// <summary>
        /// Logs into the Synaccess NP
        /// </summary>
        /// <exception cref="ApplicationException">If the login fails</exception>
        public void Login() {
            // Sends the credentials as command arguments as "$A1 user pass"; HttpRequest also
            // attaches them as HTTP credentials.
            string cmd = GetCommandString("$A1 " + m_Username + " " + m_Password);
            string result = HttpRequest(cmd);//this will throw if there was a connection error
            if (result.Contains(ResponseCodeFailed)) {
                throw new System.ApplicationException("Login on Synaccess NP failed.");
            }
        }

        /// <summary>
        /// Sends an HTTP request to ths Synaccess NP and parses the response.
        /// </summary>
        /// <param name="urlAndCommand">The full string containing the URL and command to send.</param>
        /// <returns>The response text</returns>
        private string HttpRequest(string urlAndCommand) {
            try {
                HttpWebRequest webReq;
                webReq = (HttpWebRequest)WebRequest.Create(urlAndCommand);
                webReq.Credentials = new NetworkCredential(m_Username, m_Password);
                // Setting the proxy to null turns off any system proxy. DefaultProxy picks the
                // system proxy, and otherwise ProxyHost:ProxyPort is used.
                if (m_UseProxy) {
                    if (m_DefaultProxy) {
                        webReq.Proxy = WebRequest.GetSystemWebProxy();
                    } else {
                        webReq.Proxy = new WebProxy(m_ProxyHost, m_ProxyPort);
                    }
                } else {
                    webReq.Proxy = null;
                }
                // Takes the timeout from the base m_timeOut value; the int cast drops fractional
                // milliseconds.
                webReq.Timeout = (int)m_timeOut.Value.TotalMilliseconds;
                string result;
                using (HttpWebResponse webResp = (HttpWebResponse)webReq.GetResponse()) {
                    // Reads the whole body with the system default encoding; the using block
                    // disposes the response once it has been read.
                    result = new StreamReader(webResp.GetResponseStream(), Encoding.Default).ReadToEnd();
                }
                return result;
            } catch (Exception ex) {
                // Wraps every failure, including timeouts and bad URLs, in IOException, so callers
                // catch a single type.
                throw new System.IO.IOException("HTTP Query failed: " + ex.Message, ex);
            }
        }

        private string GetCommandString(string command) {
            string result = "http://" + m_IP + "/cmd.cgi?" + command;
            return result;
        }

        #endregion
    }
}
