/*
 * Extends the U2 CBB setup with a switch group in front. The instrument-facing data pair comes
 * from the switch, while the reference clock and power come from the CBB. PlaceElements offsets
 * the CBB and DUT by the switch's width, adds the plugging line and then calls AddConnections.
 * AddConnections cables the switch's secondary pair to the CBB in both directions and appends one
 * instruction per cable.
 */
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    class DutGroupU2CbbWithSwitch : DutGroup
    {
        private readonly SwitchGroup m_SwitchGroup;
        private readonly Board m_Cbb;
        private readonly Board m_Dut;

        public DutGroupU2CbbWithSwitch()
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);

            m_Cbb = new U2CBB(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Cbb);

            m_Dut = new U2DeviceDut(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Dut);
        }

        public override SmaDifferentialPair DataOutputs
        {
            get { return m_SwitchGroup.DataOutputs; }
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
            get { return m_Cbb.RefClkIn; }
        }

        public override VFConnectionPoint PowerInput
        {
            get { return m_Cbb.PowerIn; }
        }

        public override string Description
        {
            get { return "test fixture"; }
        }

        public override void PlaceElements()
        {
            m_SwitchGroup.SetLocation(0, 0);
            // This is the plain U2 CBB layout shifted right. With a switch width of 300, the CBB
            // lands at (350, 136) and the DUT at (490, 0), still 140 apart.
            m_Cbb.SetLocation(m_SwitchGroup.FinalSize.Width + 50, 136);
            m_Dut.SetLocation(m_SwitchGroup.FinalSize.Width + 190, 0);
            // Keeps the DUT drawn above the CBB.
            m_Dut.Zindex = m_Cbb.Zindex + 1;

            m_DescriptionBuilder.AppendLineNeutral("- Plug the " + m_Dut.Description + " (Device under Test) into the " + m_Cbb.Description + ".");
            
            // Called after placement, so the cables are made once the boards have their locations.
            AddConnections();
        }

        public override void AddConnections()
        {
            // Switch-to-CBB is built first, so its instruction line comes before the CBB-to-switch
            // line.
            DrawingObjects.AddObjects(GetConnectionFromSwitchToCbb());
            DrawingObjects.AddObjects(GetConnectionFromCbbToSwitch());
        }

        private VFConnection[] GetConnectionFromSwitchToCbb()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_Cbb.RxDescription);
            // The switch's secondary outputs drive the CBB receiver.
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_Cbb.Rx);
        }

        private VFConnection[] GetConnectionFromCbbToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_Cbb.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            // The CBB Tx feeds back into the switch's secondary inputs.
            return SmaDifferentialConnection.MakeAutoShaped(m_Cbb.Tx, m_SwitchGroup.SecondaryDataInputs);
        }
    }
}
