/*
 * A variant of the CBB/CLB trace channel that inserts a switch group between the variable ISI
 * trace group and the board input, and is always built as a non-M2 setup. It reuses the base
 * layout. It only widens the gap before the CBB and replaces the step that wires the ISI group to
 * the boards.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class CalibrationChannelCbbClbGen4WithSwitch : CalibrationChannelCbbClbGenWithTrace
    {
        private readonly SwitchGroup m_SwitchGroup = null;

        /// <summary>
        /// Shifts the CBB right by one and a half switch widths to leave room for the switch. For
        /// example, an ISI group 200 wide and a switch 120 wide put the CBB at 380 instead of 200.
        /// </summary>
        protected override float CbbXPosition => m_VarIsiGroup.Size.Width +(1.5f * m_SwitchGroup.Size.Width);

        public CalibrationChannelCbbClbGen4WithSwitch(int varIsiTraceNumber, int mockTraceNumber, PCIeProductTypeE productType, PCIeConnections_VersionE version) :
            base(varIsiTraceNumber, mockTraceNumber, productType, version, false)
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
        }

        protected override void AddConnectionsFromVarIsiTraceToCbbClb()
        {
            // The base calls this after placement, so the switch is placed here, before it is
            // wired: it needs the scaled ISI group's right edge, including the half-scale pass.
            var switchX = m_VarIsiGroup.Bounds.Right + (m_SwitchGroup.Size.Width / 2f) + 10f;
            m_SwitchGroup.SetLocation(switchX, 0);
            // The ISI-to-switch run is added before the switch-to-board run, so the instructions
            // list the cables in signal order.
            AddConnectionsFromVarIsiTraceToSwitch();
            AddConnectionsFromSwitchToClbCbb();
        }

        private void AddConnectionsFromVarIsiTraceToSwitch()
        {
            m_DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_VarIsiGroup, m_SwitchGroup));
            m_DescriptionBuilder.AppendDifferentialConnection(m_VarIsiGroup, m_SwitchGroup);
        }

        private void AddConnectionsFromSwitchToClbCbb()
        {
            m_DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs,
                m_ClbCbbDataInputs));
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_ClbCbbDataInputsDescription);
        }
    }
}
