/*
 * Drives a serial-port ISI channel instrument with text commands. Connecting can read identity
 * from `*IDN?` and then switches the instrument to remote mode. Disconnecting returns it to local
 * mode. After each write, `SendCommand` queries the error queue, and `QueryString` does the same
 * after each write and read. Both do this under one shared lock, so a command, its reply and the
 * error replies stay together. `QueryString` retries once after a failed check, and
 * `VFInstanceCreator` builds a default instance and calls `OnCreate` on it.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Threading;
    
    
    public class VFArtekVariableIsi : VFSerialPortInstrument, IVFArtekIsi
    {
        
        private const string m_DefaultDeviceName = "Artek Variable ISI Channel CLE1000";
        
        private const string m_DeviceName = "Variable ISI Channel";

        private const int m_DeviceUsbVid = 5993;
        
        private const int m_DeviceUsbPid = 0x2F93;

        /// <summary>
        /// A fixed 2E-10 s (200 ps), whether or not the instrument is connected.
        /// </summary>
        public double MaxIsiSeconds
        {
            get
            {
                return 2E-10;
            }
        }

        /// <summary>
        /// Taken by `SendCommand`, `QueryDouble` and `QueryString`. C# locks are re-entrant, so
        /// `QueryDouble` can hold it while calling `QueryString` on the same thread.
        /// </summary>
        private readonly object m_LockObject = new object();
        
        protected string m_LastErrorString = "NO ERROR";
        
        /// <summary>
        /// Error replies are tested with `Contains`, so any reply that includes this text counts as
        /// no error.
        /// </summary>
        protected string m_DefaultNoErrorString = "0,\"NO ERROR\"";
        
        protected string m_ErrorQueryString = "SYST:ERR?";
        
        /// <summary>
        /// Model and company start as fixed values; `ConnectSpecific` may overwrite them with the
        /// identity reply.
        /// </summary>
        public VFArtekVariableIsi() : 
                base(m_DefaultDeviceName, m_DeviceName, m_DeviceUsbVid, m_DeviceUsbPid)
        {
			m_model.Value = "CLE1000";
			m_company.Value = "Artek";
        }
        
        public VFArtekVariableIsi(string defaultDeviceName, string deviceName, int vid, int pid) : 
                base(defaultDeviceName, deviceName, vid, pid)
        {
			m_model.Value = "CLE1000";
			m_company.Value = "Artek";
        }
        
        public string ErrorQueryString
        {
            get
            {
                return this.m_ErrorQueryString;
            }
            set
            {
                this.m_ErrorQueryString = value;
            }
        }

        public string DefaultNoErrorString
        {
            get
            {
                return this.m_DefaultNoErrorString;
            }
            set
            {
                this.m_DefaultNoErrorString = value;
            }
        }
        
        /// <summary>
        /// With `DoNotConnect` set, nothing is opened or sent. The identity query must follow the
        /// base connect, because it needs the open port. `SYST:REM` goes through `SendCommand`, so
        /// an error-queue failure makes the connect throw.
        /// </summary>
        protected override void ConnectSpecific(string address, System.TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            if (this.DoNotConnect)
            {
                return;
            }
            base.ConnectSpecific(address, timeOut, queryIdentity, performReset);
            if (queryIdentity)
            {
                this.QueryInstrumentInfoFromIdn();
            }
            this.SendCommand("SYST:REM");
        }

        public override void Disconnect()
        {
            if (!this.Connected)
            {
                return;
            }
            // The instrument is returned to local mode while the port is still open; the port is
            // released even when that fails.
            try
            {
                this.SendCommand("SYST:LOC");
            }
            finally
            {
                base.Disconnect();
            }
        }
        
        /// <summary>
        /// Does nothing when disconnected. The invariant culture keeps a '.' decimal point, e.g.
        /// 1.5E-11 is sent as "OUTPut:ISI 1.5E-11".
        /// </summary>
        public void SetIsi(double isiValue)
        {
            if (!this.Connected)
            {
                return;
            }
            this.SendCommand("OUTPut:ISI " + isiValue.ToString(CultureInfo.InvariantCulture));
        }
        
        public void SetDefaultEngine()
        {
        }

        public void SetOutput(bool state)
        {
            if (!this.Connected)
            {
                return;
            }
            if (state)
            {
                this.SendCommand("OUTP:ISI:STAT ON");
                return;
            }
            this.SendCommand("OUTP:ISI:STAT OFF");
        }

        private void QueryInstrumentInfoFromIdn()
        {
            // Only a reply with exactly four comma-separated fields updates the info. A
            // disconnected `QueryString` returns "", which splits into one field and leaves the
            // defaults in place.
            string[] splitIdn = this.QueryString("*IDN?").Split(',');
            if (splitIdn.Length == 4)
            {
                m_company.Value = splitIdn[0].Trim();
                m_model.Value = splitIdn[1].Trim();
                m_serialNumber.Value = splitIdn[2].Trim();
                m_Revision.Value = splitIdn[3].Trim();
            }
        }

        /// <summary>
        /// Does nothing when disconnected and calls `OpenPort` before every write.
        /// </summary>
        protected void WriteString(string command)
        {
            if (!this.Connected)
            {
                return;
            }
            base.OpenPort();
            base.WriteLine(command);
        }
        
        public void SendCommand(string command)
        {
            // The measured time includes the error-queue round trip. The log shows at most the
            // first 50 characters of the command.
            Stopwatch timer = Stopwatch.StartNew();
            // Under the query lock, so a concurrent query cannot take the error query's reply.
            lock (this.m_LockObject)
            {
                this.WriteString(command);
                this.CheckForError();
            }
            timer.Stop();
            base.Log.Tracing(("Duration of sending command is: " + (command.Substring(0, Math.Min(command.Length, 50)) + (" to the instrument is: " + timer.Elapsed.ToString()))));
        }

        /// <summary>
        /// Returns 0 without sending when disconnected. Both parse failures and instrument
        /// exceptions come out as `ApplicationException`, with the parameter name in the message.
        /// </summary>
        public double QueryDouble(string parameter, string query)
        {
            double val = 0;
            if (this.Connected)
            {
                try
                {
                    lock (this.m_LockObject)
                    {
                        val = double.Parse(this.QueryString(query), CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception e)
                {
                    throw new ApplicationException((this.Name + (": Could not query " + (parameter + "."))), e);
                }
            }
            return val;
        }

        /// <summary>
        /// When disconnected, returns "" without sending anything.
        /// </summary>
        public string QueryString(string query)
        {
            if (this.Connected)
            {
                string result;
                lock (this.m_LockObject)
                {
                    this.WriteString(query);
                    result = base.ReadLine();
                    try
                    {
                        this.CheckForError();
                    }
                    catch
                    {
                        Thread.Sleep(500);
                        this.WriteString(query);
                        result = base.ReadLine();
                        try
                        {
                            this.CheckForError();
                        }
                        catch (VFInstrumentException exc)
                        {
                            throw new VFInstrumentException((exc.Message + (" from query \'" + (query + "\'"))), exc);
                        }
                    }
                }
                return result;
            }
             return "";
        }
        
        public override void CheckForError()
        {
            this.UpdateLastErrorString();
            // An error reply that contains code -113 gives
            // `VFInstrumentCommandNotSupportedException`. If the device has option attributes, the
            // message names the missing options; otherwise it quotes the error. Any other error
            // gives a plain `VFInstrumentException`.
            if (!this.m_LastErrorString.Contains(this.DefaultNoErrorString))
            {
                List<InstrumentOptionAttribute> options = this.GetInstrumentOptionAttributes();
                if ((options.Count > 0 && this.m_LastErrorString.Contains("-113")))
                {
                    throw new VFInstrumentCommandNotSupportedException((this.Name + (": \'The option(s) " + (base.ConvertOptionListToString(options) + " is missing.\'"))));
                }
                if (this.m_LastErrorString.Contains("-113"))
                {
                    throw new VFInstrumentCommandNotSupportedException((this.Name + (": \'Instrument Command Not Supported (" + (this.m_LastErrorString + ")\'"))));
                }
                throw new VFInstrumentException((this.Name + (": \'" + (this.m_LastErrorString + "\'"))));
            }
        }
        
        protected void UpdateLastErrorString()
        {
            if (!this.Connected)
            {
                return;
            }
            // The first reply is kept as the reported error. If it is not the no-error string, the
            // queue is read again until the no-error string comes or 100 more reads are done.
            // Example: replies "-113,…", "-222,…", then the no-error string take three reads in
            // all. `m_LastErrorString` stays "-113,…", nothing is thrown here, and `CheckForError`
            // then throws for -113.
            int nrOfTimesToTryToReceiveNoErrorString = 100;
            this.WriteString(this.m_ErrorQueryString);
            this.m_LastErrorString = base.ReadLine();
            if (!this.m_LastErrorString.Contains(this.DefaultNoErrorString))
            {
                string nextErrorString = "";
                do
                {
                    this.WriteString(this.m_ErrorQueryString);
                    nextErrorString = base.ReadLine();
                    // An empty first reply is replaced by the next one, so the first non-empty
                    // reply is the one reported.
                    if ((this.m_LastErrorString == ""))
                    {
                        this.m_LastErrorString = nextErrorString;
                    }
                    nrOfTimesToTryToReceiveNoErrorString--;
                }
                while (!(nextErrorString.Contains(this.DefaultNoErrorString) || (nrOfTimesToTryToReceiveNoErrorString <= 0)));
                // Thrown only when the last of the 100 extra reads still did not match.
                if (!nextErrorString.Contains(this.DefaultNoErrorString))
                {
                    throw new ApplicationException((("It was expected to receive " + (this.DefaultNoErrorString + " but the instrument ")) 
                                    + (this.Name + (" was sending " + (this.m_LastErrorString + "."))))); 
                }
            }
        }
    }

    public class VFInstanceCreator : TelbeRen.ValiFrame.Base.VFComponent
    {
        public override TelbeRen.ValiFrame.Base.IVFComponentClass CreateInstance()
        {
            VFArtekVariableIsi instance = new VFArtekVariableIsi();
            // `OnCreate` runs before the instance is handed out.
            instance.OnCreate();
            return instance;
        }
    }
}
