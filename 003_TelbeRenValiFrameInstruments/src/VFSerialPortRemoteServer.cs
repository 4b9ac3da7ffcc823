using System;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// This class allows remoting of generic serial device access.
    /// </summary>
    public class VFSerialPortRemoteServer : MarshalByRefObject
    {
        private VFSerialPortInstrument m_SerialPortInstrument = null;

        /// <summary>
        /// Return whether the instrument is connected.
        /// </summary>
        public bool Connected
        {
            // False until Connect has created the instrument.
            get { return m_SerialPortInstrument != null && m_SerialPortInstrument.Connected; }
        }

        /// <summary>
        /// Remotely callable function to connect to a specific serial device.
        /// </summary>
        /// <param name="name">Device name only for logging.!</param>
        /// <param name="serialPortDisplayName">(Partial) display name of the serial port used for autodetection.</param>
        /// <param name="address">String for connecting, like serialport (eg. COM1) or "autodetect".</param>
        public void Connect(string name, string serialPortDisplayName, string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // The server uses only the display-name constructor, so USB VID/PID autodetection is
            // never tried for remote devices and falls back to name matching.
            m_SerialPortInstrument = new VFSerialPortInstrument(name, serialPortDisplayName);   
            // Without this the instrument's ConnectSpecific returns at once and no port would be
            // opened.
            m_SerialPortInstrument.DoNotConnect = false;    // to make connection possible
            // Each Connect replaces the previous instrument without disconnecting it, so a
            // repeated call can leave the old port open.
            m_SerialPortInstrument.Connect(address, timeOut, queryIdentity, performReset);
        }

        /// <summary>
        /// Remotely callable function to disconnect from a specific serial device.
        /// </summary>
        public void Disconnect()
        {
            // Disconnect, OpenPort, ReadLine and WriteLine all require a preceding Connect, or
            // they throw on the null instrument.
            m_SerialPortInstrument.Disconnect();
        }

        /// <summary>
        /// Calling this function will remotely call the actual VFSerialPortInstrument's OpenPort() method.
        /// </summary>
        public void OpenPort()
        {
            m_SerialPortInstrument.OpenPort();
        }

        /// <summary>
        /// Calling this function will remotely call the actual VFSerialPortInstrument's ReadLine() method.
        /// </summary>
        public string ReadLine()
        {
            return m_SerialPortInstrument.ReadLine();
        }

        /// <summary>
        /// Calling this function will remotely call the actual VFSerialPortInstrument's WriteLine() method.
        /// </summary>
        public void WriteLine( string command )
        {
            m_SerialPortInstrument.WriteLine(command);
        }

        /// <summary>
        /// Overriding this method allows for infinite lifetime of this object.
        /// This is necessary, since there are several marshalling events cached, where we rely on correct
        /// delivery. So we prefer to keep the objects alive...
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting infrastructure never collects this object, so it
            // stays alive for the whole server process.
            return null;    // this means that lifetime of this object is infinite.
        }
    }
}
