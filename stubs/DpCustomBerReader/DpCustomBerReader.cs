// Stand-in for the customer's DpCustomBerReader.dll, the custom BER reader behind folder 015's
// VFCustomDpAuxController, with the DisplayPort sink on its AUX channel: a DPCD register space kept
// in memory, driven by the controller's text commands.
using System;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Devices
{
    public class VFInstanceCreator : VFComponent
    {
        public override IVFComponentClass CreateInstance()
        {
            return new DpCustomBerReader();
        }
    }

    public class DpCustomBerReader : IBerReader, IVFComponentClass
    {
        /// <summary>The sink's DPCD registers (addresses 0x00000 to 0xFFFFF).</summary>
        public byte[] Dpcd = new byte[0x100000];
        public string Address;
        private readonly bool[] m_driven = new bool[4];
        private byte[] m_read = new byte[0];

        public void OnCreate() { }

        public void Connect(string address)
        {
            if (string.IsNullOrEmpty(address))
                throw new ArgumentException("No address for the custom BER reader");
            Address = address;
        }

        public void Disconnect()
        {
            Address = null;
        }

        /// <summary>Starts a new error count on every lane.</summary>
        public void Start()
        {
            Array.Clear(Dpcd, (int)DPCD_AddressE.SYMBOL_ERROR_COUNT_LANE0, 8);
        }

        /// <summary>"addr=hex-hex…" writes, "addr:len?" reads, "ResetErrorCounter_lane", "Init".</summary>
        public void Init(string command)
        {
            if (Address == null)
                throw new InvalidOperationException("Custom BER reader not connected");
            if (command == "Init")
            {
                Array.Clear(Dpcd, 0, Dpcd.Length);
                Array.Clear(m_driven, 0, m_driven.Length);
            }
            else if (command.StartsWith("ResetErrorCounter_"))
                Array.Clear(Dpcd, (int)DPCD_AddressE.SYMBOL_ERROR_COUNT_LANE0 + 2 * int.Parse(command.Substring(18)), 2);
            else if (command.EndsWith("?"))
            {
                string[] parts = command.TrimEnd('?').Split(':');
                m_read = Dpcd.Skip(int.Parse(parts[0])).Take(int.Parse(parts[1])).ToArray();
            }
            else if (command.Contains("="))
            {
                string[] parts = command.Split('=');
                byte[] data = parts[1].Split('-').Select(b => Convert.ToByte(b, 16)).ToArray();
                Write(int.Parse(parts[0]), data);
            }
            else
                throw new ArgumentException("Unknown command '" + command + "'");
        }

        /// <summary>The bytes of the last read, packed into value1.</summary>
        public void GetCounter(ref double value1, ref double value2)
        {
            byte[] packed = new byte[8];
            Array.Copy(m_read, packed, Math.Min(8, m_read.Length));
            value1 = BitConverter.ToDouble(packed, 0);
        }

        private void Write(int address, byte[] data)
        {
            data.CopyTo(Dpcd, address);
            int end = address + data.Length;
            // A new link configuration drops the link; the sink waits for training again.
            if (address <= (int)DPCD_AddressE.LANE_COUNT_SET && end > (int)DPCD_AddressE.LINK_BW_SET)
            {
                Array.Clear(m_driven, 0, m_driven.Length);
                Array.Clear(Dpcd, (int)DPCD_AddressE.LANE0_1_STATUS, 3);
            }
            for (int lane = 0; lane < 4; lane++)
                if (address <= (int)DPCD_AddressE.TRAINING_LANE0_SET + lane && end > (int)DPCD_AddressE.TRAINING_LANE0_SET + lane)
                    m_driven[lane] = true;
            Train();
        }

        /// <summary>
        /// With a training pattern set, each driven lane of the configured lane count reports clock
        /// recovery, equalization and symbol lock; with all of them locked the lanes are aligned.
        /// </summary>
        private void Train()
        {
            int laneCount = Dpcd[(int)DPCD_AddressE.LANE_COUNT_SET] & 0x1F;
            if ((Dpcd[(int)DPCD_AddressE.TRAINING_PATTERN_SET] & 0x03) == 0 || laneCount == 0)
                return;
            bool aligned = true;
            for (int lane = 0; lane < Math.Min(laneCount, 4); lane++)
            {
                if (m_driven[lane])
                    Dpcd[(int)DPCD_AddressE.LANE0_1_STATUS + lane / 2] |= (byte)(0x7 << (4 * (lane % 2)));
                aligned &= m_driven[lane];
            }
            if (aligned)
                Dpcd[(int)DPCD_AddressE.LANE_ALIGN_STATUS_UPDATED] |= 0x01;
        }
    }
}
