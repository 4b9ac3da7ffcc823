/*
 * Models a calibration channel as a single ASIC replica-channel board, and uses that board's
 * replica channel inputs and outputs as the channel's data ports.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class CalibrationChannelAsicGen3AndOlder : CalibrationChannel
    {
        private readonly AsicDutCal m_ReplicaChannelBoard;

        public CalibrationChannelAsicGen3AndOlder()
        {
            // The constructor adds the board to the drawing objects, so PlaceElements has no
            // positioning step of its own.
            m_ReplicaChannelBoard = new AsicDutCal(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_ReplicaChannelBoard);
        }

        public override SmaDifferentialPair DataInputs => m_ReplicaChannelBoard.ReplicaChannelInputs;
        public override SmaDifferentialPair DataOutputs => m_ReplicaChannelBoard.ReplicaChannelOutputs;
        public override string Description => "the test fixture";

        public override void PlaceElements()
        {
            AddConnections();
        }
    }
}
