using System;
using System.IO.Ports;
using System.Management;
using TelbeRen.ValiFrame.Base;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFSerialPortInstrument : VFBaseInstrument
    {
        private string m_SerialPortDisplayName = "";  // a matching (partial) displayname (case insensitive)
        private int m_DeviceUsbVid = 0;  // the USB vendor id of the device
        private int m_DeviceUsbPid = 0;  // the USB product id of the device

        private SerialPort m_SerialPort = null;  // opend serial port, or null if none is opened
        private static readonly object m_SerialPortLock = new object();  // to lock access to m_SerialPort

        private const int m_BaudRate = 19200;  // 19,200bps

        // data bits
        private const int m_DataBits = 8;
        // stop bits
        private const StopBits m_StopBits = StopBits.One;
        // parity
        private const Parity m_Parity = Parity.None;
        // handshake
        private const Handshake m_Handshake = Handshake.None;

        private const int m_ReadBufferSize = 256;  // specify at least the size of the unit's serial number

        private VFSerialPortRemoteServer m_RemoteServer = null;

        /// <summary>
        /// The connected state of this instrument.
        /// </summary>
        public override bool Connected
        {
            get
            {
                // A local port counts as connected even when it has been closed after an error;
                // OpenPort relies on this to reopen it.
                return (m_RemoteServer != null && m_RemoteServer.Connected) || (m_SerialPort != null);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of instrument.</param>
        /// <param name="serialPortDisplayName">Use this serial port to communicate with the device. Only the displayname is checked by matching substrings (e.g. "serial" would match "USB Serial Port").</param>
        public VFSerialPortInstrument(string name, string serialPortDisplayName)
            : base(name)
        {
            m_SerialPortDisplayName = serialPortDisplayName;
            m_SerialPort = null;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of instrument.</param>
        /// <param name="serialPortDisplayName">Use this serial port to communicate with the device. Only the displayname is checked by matching substrings (e.g. "serial" would match "USB Serial Port").</param>
        /// <param name="vendorId">VID for USB VID\PID search (ignored if 0).</param>
        /// <param name="productId">PID for USB VID\PID search (ignored if 0).</param>
        public VFSerialPortInstrument(string name, string serialPortDisplayName, int vendorId, int productId)
            : base(name)
        {
            m_SerialPortDisplayName = serialPortDisplayName;
            m_DeviceUsbVid = vendorId;
            m_DeviceUsbPid = productId;
            m_SerialPort = null;
        }

        /// <summary>
        /// Connect to an instrument. Opens a serial port connection to the given port. If the string is empty or "autodetect",
        /// it tries to autodetect the serial port which has a correct instruments plugged in.
        /// If the address is to a remote machine, a RemoteInstrumentsServer is started on that machine 
        /// to connect to the special device.
        /// </summary>
        /// <param name="address">COM Port name or autodetect.</param>
        /// <param name="timeOut">Time in which the connect must succeed or otherwise an exception will e thrown.</param>
        /// <param name="queryIdentity">Check for correctly connected instrument.</param>
        /// <param name="performReset">If true, the instrument may be reset before checking for correct identity</param>
        protected override void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            if (DoNotConnect) return;
            if (Connected) throw new System.InvalidOperationException("Cannot connect while being already connected");

            // No local connection is established. Instead, we need to distinguish whether to use a RemoterInstrumentsServer (There will also be a connection)
            // or make a direct connection on this machine.
            base.ConnectSpecific(address, timeOut, queryIdentity, performReset);
                      
            // determine serial port and remote address from address given
            string serPort, remoteAddress;
            // Only the first two '@'-separated parts are used; anything after a second '@' is
            // ignored.
            if (address.Contains("@"))
            {
                // special remote address format e.g. <serialport>@<ipadress>
                serPort = address.Split('@')[0];
                remoteAddress = address.Split('@')[1];
            }
            else
            {
                // no special remote address format --> the whole address string may be an ipadress or serial port
                serPort = "autodetect";
                remoteAddress = address;
            }

            // if (remote) address seems valid --> try to connect to a remoting server at this IP
            if (VFRemoting.IsValidServerAddress(remoteAddress))
            {
                try
                {
                    // fire up RI server on remote machine; it is kept only once its connect succeeded
                    VFSerialPortRemoteServer remoteServer = VFRemoting.GetRemoteObject<VFSerialPortRemoteServer>(remoteAddress);
                    remoteServer.Connect(Name, m_SerialPortDisplayName, serPort, timeOut, queryIdentity, performReset);
                    m_RemoteServer = remoteServer;
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    // Socket error 10048 means the local address is already in use, so the hint
                    // about another server on this PC is added.
                    if (ex.ErrorCode == 10048) throw new Exception(ex.Message + "  (Maybe on this PC, another RemoteInstrumentsServer is running?)", ex);
                    else throw ex;
                }
                catch (Exception ex)
                {
                    // let the exception pass through.
                    throw ex;
                }
            }
            else
            {
                // it does not seem to be an address to a remoting server ==> either local port or erroneous entry
                lock (m_SerialPortLock)
                {
                    // Autodetection runs only for an exact "autodetect" or an empty string; any
                    // other text is used as the port name as it stands.
                    if (address.Equals("autodetect") || (address == ""))
                    {
                        //try to do autodetection
                        address = AutodetectPort();
                    }

                    try
                    {
                        // Address is set before the port opens so PortName can read it; the catch
                        // below clears it again so a failed open leaves no half-connected state.
                        Address = address;

                        // create serial port
                        m_SerialPort = new SerialPort();

                        // configure serial port:
                        m_SerialPort.PortName = Address;
                        m_SerialPort.BaudRate = m_BaudRate;
                        m_SerialPort.DataBits = m_DataBits;
                        m_SerialPort.StopBits = m_StopBits;
                        m_SerialPort.Parity = m_Parity;
                        m_SerialPort.Handshake = m_Handshake;

                        // Set the read/write timeouts
                        m_SerialPort.WriteTimeout = (int)TimeOut.TotalMilliseconds;
                        // TimeOut is cast to int milliseconds, so a span longer than about 24.8
                        // days overflows the cast.
                        m_SerialPort.ReadTimeout = (int)TimeOut.TotalMilliseconds;

                        // specify sufficiently sized read-buffer
                        m_SerialPort.ReadBufferSize = m_ReadBufferSize;

                        // open serial port
                        m_SerialPort.Open();
                        Log.Internal(m_SerialPort.PortName + ": connected");
                    }
                    catch
                    {
                        // Resetting m_SerialPort to null keeps Connected false after a failed
                        // open, so a later connect is not refused.
                        Address = null;
                        m_SerialPort = null;
                        throw;
                    }
                }
            }
        }

        public override void Disconnect()
        {
            if (!Connected) return;
            // The base disconnect runs before the remote or local link is released.
            base.Disconnect();

            // The remote server takes precedence; when it is set, m_SerialPort is never opened in
            // this instance.
            if (m_RemoteServer != null)
            {
                // disconnet from remote server
                m_RemoteServer.Disconnect();
                m_RemoteServer = null;
            }
            else
            {
                // disconnect locally from serial port
                lock (m_SerialPortLock)
                {
                    // close the serial port
                    m_SerialPort.Close();
                    // PortName is still read after Close, so the null assignment must stay after
                    // this log line.
                    Log.Internal(m_SerialPort.PortName + ": disconnected");

                    // and remove it
                    m_SerialPort = null;
                }
            }
        }

        /// <summary>
        /// Called when connecting - if used, it will search for any instruments matching the devices/parts names.
        /// If none are found, it will raise an Exception.
        /// </summary>
        /// <returns>The found serial port, e.g. "COM6"</returns>
        private string AutodetectPort()
        {
            string result = ""; // default: not suceeded

            // 1. first try to find the device by its USB Vendor- and Product-ID
            try
            {   // Search form COM ports with the insturments device ID
                // With the default VID and PID of 0 this search still runs; any exception falls
                // through to the display-name search.
                result = ComPort.Find(m_DeviceUsbVid, m_DeviceUsbPid);
                // An empty string is the "not found" result, not an error.
                if (result != "") return result;
            }
            catch
            {
                // If search failed, continue with next best solution below...
            }

            // 2. then search by the ports displayname
            try
            {   // Search form COM ports with the insturments display name
                // The display name is lower-cased before matching; a null display name throws here
                // and is not caught, since ToLower runs before the try's catch can wrap a Find
                // failure only.
                result = ComPort.Find(m_SerialPortDisplayName.ToLower());
                if (result != "") return result;
            }
            catch (Exception ex)
            {
                // A failing display-name search is wrapped with its message; a search that only
                // finds nothing falls through to the generic exception below.
                throw new Exception("Could not autodetect virtual serial port, please make sure the "
                    + Name + " is connected and the correct driver is installed (" + ex.Message
                    + ") If you connected the " + Name
                    + " to a different instrument, make sure that you are using the right IP address.", ex);
            }

            // 3. if nither VID/PID nor displayname matches any port, raise an exception
            throw new Exception("Could not autodetect virtual serial port, please make sure the "
                + Name + " is connected and the correct driver is installed."
                + " If you connected the " + Name
                + " to a different instrument, make sure that you are using the right IP address.");
        }


        /// <summary>
        /// Based on the portname of the connected serial port, the ports display name (as shown 
        /// in the device manager) is retrieved from the system using a WMI query.
        /// This is important, because endusers know how to select COM ports using the device manager.
        /// If the function fails to retrieve the ports name, it will simply return 
        /// the passed portname.
        /// </summary>
        /// <param name="portName">Portname as shown in device manager (e.g. COM10)</param>
        /// <returns>The full displayname as shown in device manager (e.g."USB Serial Port (COM10)"</returns>
        private string GetPortDisplayName(string portName)
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"\root\CIMV2",
                    "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");
                // Only devices with ConfigManagerErrorCode 0, i.e. working without a device error,
                // are enumerated.
                foreach (ManagementObject item in searcher.Get())
                {
                    // The first device whose caption contains the port name wins, so "COM1" can
                    // also match a caption containing "COM10".
                    if (item["Caption"].ToString().Contains(portName))
                    {
                        return item["Caption"].ToString();
                    }
                }
            }
            catch
            {} // ignore exceptions and return input

            return portName;
        }

        /// <summary>
        /// Flush input/output buffer of the serial port. Dircards any leftover content and resets the port.
        /// </summary>
        public void OpenPort()
        {
            // check if serial port is available
            if (!Connected) throw new InvalidOperationException("Cannot open port (not connected)");

            if (m_RemoteServer != null)
            {
                m_RemoteServer.OpenPort();
            }
            else
            {
                Log.Internal("Flushing serial port buffers");

                // flush serial port
                if (m_SerialPort.IsOpen)
                {
                    // Buffers are discarded before the pause so stale replies from earlier
                    // commands cannot be read as answers to the next one.
                    m_SerialPort.DiscardOutBuffer();
                    m_SerialPort.DiscardInBuffer();
                    System.Threading.Thread.Sleep(100);  // time to let the instrument recover
                }
                else
                {
                    // When the serialport has been closed due to an exception, we need to re-open it.
                    // So let's try to do this immediately and silently. Weh this fails we'll try again for the given timeout.
                    try
                    {
                        // First attempt reuses the existing SerialPort object and keeps its
                        // configured timeouts.
                        m_SerialPort.Open();
                        m_SerialPort.DiscardOutBuffer();
                        m_SerialPort.DiscardInBuffer();
                        System.Threading.Thread.Sleep(100);  // time to let the instrument recover
                    }
                    catch (Exception ex)
                    {
                        Log.Internal("Failed to open serial port, will now try to close and re-open it.", ex);

                        // try a simple open for a few seconds
                        DateTime start = DateTime.UtcNow;
                        // The loop is bounded by m_timeOut, not by the timeOut passed to
                        // ConnectSpecific; each pass sleeps 1000 ms first, so a 3 s timeout allows
                        // about three reopen attempts.
                        while ((DateTime.UtcNow.Subtract(start).TotalMilliseconds) <= (int)m_timeOut.Value.TotalMilliseconds)
                        {
                            try
                            {
                                m_SerialPort.Close();
                            }
                            catch (Exception ex2)
                            {
                                // do nothing here, maybe close fails because it is not open
                                Log.Internal("Failed to close port, ignoring.", ex2);
                            }

                            // wait a bit and then try to open
                            System.Threading.Thread.Sleep(1000);

                            try
                            {
                                // A fresh SerialPort gets the read/write timeouts and read buffer
                                // size that ConnectSpecific set on the first one.
                                m_SerialPort = new SerialPort(Address, m_BaudRate, m_Parity, m_DataBits, m_StopBits);
                                m_SerialPort.WriteTimeout = (int)TimeOut.TotalMilliseconds;
                                m_SerialPort.ReadTimeout = (int)TimeOut.TotalMilliseconds;
                                m_SerialPort.ReadBufferSize = m_ReadBufferSize;
                                m_SerialPort.Open();
                                m_SerialPort.DiscardOutBuffer();
                                m_SerialPort.DiscardInBuffer();
                            }
                            catch (Exception ex3)
                            {
                                Log.Internal("Failed to open port, will now try to close and re-open it.", ex3);
                                continue;  // when this fails continue in while loop
                            }

                            // Reached only when Open and both discards succeeded; any failure
                            // above jumps back to the loop through continue.
                            return;    // If we got to here, everything went well, so we may leave silently.
                        }
                        // Reached only after every attempt within the timeout failed; m_SerialPort
                        // then holds the last unopened SerialPort, so Connected still reports
                        // true.
                        throw new Exception("Cannot open port");
                    }
                }
            }
        }



        /// <summary>
        /// Reads single line from serial port. Also logs to logfile and
        /// returns content.
        /// </summary>
        /// <returns>The string to be read</returns>
        public string ReadLine()
        {
            if (m_RemoteServer != null)
            {
                return m_RemoteServer.ReadLine();
            }
            else
            {
                // ReadTo waits for the line break within the read timeout (a TimeoutException when
                // none comes); the text up to and including it is returned.
                string result = m_SerialPort.ReadTo("\n") + "\n";

                // The logged text includes the line terminator.
                Log.Internal(m_SerialPort.PortName + ": Read from " + Name + ": '" + result + "'");

                return result;
            }
        }

        /// <summary>
        /// Writes a line to connected serial port. Also logs to logfile.
        /// </summary>
        /// <param name="line">String to write to port.</param>
        public void WriteLine( string line )
        {
            if (m_RemoteServer != null)
            {
                m_RemoteServer.WriteLine( line );
            }
            else
            {
                // Logged before writing, so a write timeout still leaves the attempted line in the
                // log.
                Log.Internal(m_SerialPort.PortName + ": Writing to " + Name + ": '" + line + "'");
                // SerialPort.WriteLine appends its NewLine value, by default "\n", which ReadLine
                // on the other side waits for.
                m_SerialPort.WriteLine(line);
            }
        }
    }
}
