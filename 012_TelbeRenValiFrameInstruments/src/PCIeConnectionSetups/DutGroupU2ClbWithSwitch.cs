/*
 * Adds a switch group in front of the U2 host DUT with its plugged-in CLB. The instrument-facing
 * data pair comes from the switch, the reference clock from the CLB and power from the DUT.
 * PlaceElements shifts the DUT and CLB right by the switch width, appends the plugging line and
 * then calls AddConnections. AddConnections cables the switch's secondary pair to the CLB in both
 * directions, with one instruction line per cable.
 */
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    class DutGroupU2ClbWithSwitch : DutGroup
    {
        private readonly SwitchGroup m_SwitchGroup;
        private readonly Board m_Dut;
        private readonly Board m_Clb;

        public DutGroupU2ClbWithSwitch()
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);

            m_Dut = new U2HostDut(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Dut);

            m_Clb = new U2CLBHorizontal(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Clb);
            
        }
        public override SmaDifferentialPair DataOutputs
        {
            get
            {
                return m_SwitchGroup.DataOutputs;
            }
        }

        public override string DataOutputsDescription
        {
            get { return m_SwitchGroup.DataOutputsDescription; }
        }

        public override SmaDifferentialPair DataInputs
        {
            get { return m_SwitchGroup.DataInputs; }
        }

        public override string DataInputsDescription
        {
            get { return m_SwitchGroup.DataInputsDescription; }
        }

        public override SmaDifferentialPair RefClockInputs
        {
            get { return m_Clb.RefClkIn; }
        }

        public override VFConnectionPoint RefClockOutput
        {
            // The positive leg of the CLB reference clock pair, read through RefClockInputs.
            get { return RefClockInputs.Positive; }
        }

        public override VFConnectionPoint PowerInput
        {
            get { return m_Dut.PowerIn; }
        }

        public override string Description
        {
            get { return "test fixture"; }
        }

        public override void PlaceElements()
        {
            m_SwitchGroup.SetLocation(0, 0);
            // Keeps the 85 by 75 offset of the CLB over the DUT. With a switch width of 300, the
            // DUT is at (350, 0) and the CLB at (435, 75).
            m_Dut.SetLocation(m_SwitchGroup.FinalSize.Width + 50, 0);
            m_Clb.SetLocation(m_SwitchGroup.FinalSize.Width + 135, 75);
            // Draws the CLB over the DUT.
            m_Clb.Zindex = m_Dut.Zindex + 1;

            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Clb.Description + " into the " + m_Dut.Description + " (Device under Test).");
            
            // Called after placement, so the cables are made once the boards are positioned.
            AddConnections();
        }

        public override void AddConnections()
        {
            // Switch-to-CLB is built and described before CLB-to-switch.
            DrawingObjects.AddObjects(GetConnectionFromSwitchToClb());
            DrawingObjects.AddObjects(GetConnectionFromClbToSwitch());
        }

        private VFConnection[] GetConnectionFromSwitchToClb()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_Clb.RxDescription);
            // The switch's secondary outputs drive the CLB receiver.
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_Clb.Rx);
        }

        private VFConnection[] GetConnectionFromClbToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_Clb.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            // The CLB Tx returns to the switch's secondary inputs.
            return SmaDifferentialConnection.MakeAutoShaped(m_Clb.Tx, m_SwitchGroup.SecondaryDataInputs);
        }
    }
}
