/*
 * Lays out and describes a calibration chain of an ASIC fixture, a switch group and a replica
 * channel board, placed left to right at y 0. PlaceElements sizes each part before positioning the
 * next, because each location is taken from the previous part's right edge. It ends by calling
 * AddConnections. The signal runs from the fixture outputs into the switch, out of the switch's
 * secondary outputs and into the replica board, whose outputs are the channel output.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class CalibrationChannelAsicGen45WithSwitch : CalibrationChannel
    {
        private readonly AsicFixtureCemConnector m_AsicFixture;
        private readonly SwitchGroup m_SwitchGroup;
        private readonly AsicDutCal m_ReplicaChannelBoard;
        
        public override SmaDifferentialPair DataInputs => m_AsicFixture.DataInputs;
        public override SmaDifferentialPair DataOutputs => m_ReplicaChannelBoard.ReplicaChannelOutputs;

        public override string Description => "the test fixture";

        public CalibrationChannelAsicGen45WithSwitch(PCIe4FixtureE fixtureSetup, PCIeConnectionConfiguration config)
        {
            m_AsicFixture = AsicFixtureFactory.Get(fixtureSetup, config);
            m_DrawingObjects.Add(m_AsicFixture);
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
            m_ReplicaChannelBoard = new AsicDutCal(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_ReplicaChannelBoard);
        }

        public override void PlaceElements()
        {
            m_AsicFixture.PlaceElements();
            // The fixture is matched to the replica board's width, so both boards appear at the
            // same scale in the drawing.
            m_AsicFixture.ScaleToWidth(m_ReplicaChannelBoard.FinalSize.Width);
            m_AsicFixture.SetLocation(0, 0);
            m_SwitchGroup.PlaceElements();
            // Gaps of 80 and then 50 units separate the fixture, the switch and the replica board.
            m_SwitchGroup.SetLocation(m_AsicFixture.Bounds.Right + 80, 0);
            m_ReplicaChannelBoard.SetLocation(m_SwitchGroup.Bounds.Right + 50, 0);
            AddConnections();
        }

        public override void AddConnections()
        {
            m_AsicFixture.AddConnections();
            m_DescriptionBuilder.Append(m_AsicFixture.ConnectionInstructions);
            DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_AsicFixture.DataOutputs,
                m_SwitchGroup.DataInputs));
            m_DescriptionBuilder.AppendDifferentialConnection(m_AsicFixture.Description, m_SwitchGroup.DataInputsDescription);

            // Only the switch's secondary outputs feed the replica board; this cable run is
            // described as phase matched pairs.
            var connections = SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_ReplicaChannelBoard.ReplicaChannelInputs);
            DrawingObjects.AddObjects(connections);
            m_DescriptionBuilder.AppendLineDifferential($"- Connect {m_SwitchGroup.SecondaryDataOutputsDescription} to {m_ReplicaChannelBoard.ReplicaChannelInputsDescription} using phase matched cable pairs");
        }
    }
}
