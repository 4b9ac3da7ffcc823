/*
 * Exposes a networked four-channel power switch as a framework instrument. Connecting splits a
 * semicolon-separated address into IP, user name and password, hands them to a VFNetIoDriver and
 * probes the device once. Switching and reading channels then go through that driver, converting
 * between bool and the driver's 0/1 port states. When DoNotConnect is set, connecting and
 * switching do nothing and every read reports on.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments {
    public class VFNetIo230B : VFBaseInstrument, IVFPowerSwitch {

        private String m_IP;
        private String m_Username;
        private String m_Password;

        private VFNetIoDriver m_Driver;

        public String IP {
            get { return m_IP; }
            set { m_IP = value; }
        }
        public String Username {
            get { return m_Username; }
            set { m_Username = value; }
        }
        public String Password {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public VFNetIo230B() : base("NetIo") {
            m_IP = "";
            m_Username = "";
            m_Password = "";

            // Company and model are taken from the driver's constants.
            m_company.Value = VFNetIoDriver.Company;
            m_model.Value = VFNetIoDriver.Model;

        }

        override protected void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset) {
            if (Connected) {
                return;
            }
            if (DoNotConnect) {
                return;
            }
            if (String.IsNullOrEmpty(address)) {
                throw new VFInstrumentConnectionException("Cannot connect to NETIO because no address was set.");
            }
            base.ConnectSpecific(address, timeOut, queryIdentity, performReset);
            //The address is IP;user name;password. Extraxt the three parts
            String[] parts = Address.Split(';');
            // Parts past the third are ignored; for example "host;admin;pw" gives IP host, user
            // admin and password pw, while "host;admin" is rejected here.
            if (parts.Length < 3) {
                throw new VFInstrumentConnectionException("Cannot connect to NETIO because the address does not contain all the required parts (IP, user name and password in that order, separated by ';'.");
            }
            m_IP = parts[0];
            m_Username = parts[1];
            m_Password = parts[2];
            m_Driver = new VFNetIoDriver();
            m_Driver.Init(m_IP, m_Username, m_Password, timeOut);
            // TestConnection reads channel 1, so a wrong IP or a rejected login fails during
            // connect rather than at the first switch.
            m_Driver.TestConnection();
        }

        public int GetNumberOfChannels() {
            return VFNetIoDriver.NumberOfChannels;
        }

        public void SetState(int channel, bool state) {
            if (DoNotConnect) {
                return;
            }
            // The driver call blocks until the device reports the new state or the polling gives
            // up.
            int portState = VFNetIoDriver.GetPortStateFromBool(state);
            m_Driver.SetState(channel, portState);
        }

        public bool GetState(int channel) {
            if (DoNotConnect) {
                return true;
            }
            return VFNetIoDriver.ConvertPortStateToBool(m_Driver.GetState(channel));
        }
    }
}
