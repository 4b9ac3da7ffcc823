/*
 * Builds the connection drawing and written cabling steps for a calibration channel made of an
 * ASIC fixture, optionally followed by a replica channel board. The constructor decides which
 * boards exist and which SMA pair is the channel output. PlaceElements then sizes and positions
 * the boards and calls AddConnections, which wires them and appends instructions to
 * m_DescriptionBuilder. Because AddConnections is reached through PlaceElements, placement always
 * happens before cabling.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class CalibrationChannelAsicGen45 : CalibrationChannel
    {
        private readonly AsicFixtureCemConnector m_AsicFixture;
        /// <summary>
        /// Null when the replica channel is not shown; the layout and wiring steps both check for
        /// that null before using it.
        /// </summary>
        private readonly AsicDutCal m_ReplicaChannelBoard;

        private readonly SmaDifferentialPair m_DataOutputs;
        private readonly string m_DataOutputsDescription;

        public override SmaDifferentialPair DataInputs => m_AsicFixture.DataInputs;
        public override string DataInputsDescription => m_AsicFixture.DataInputsDescription;

        public override SmaDifferentialPair DataOutputs => m_DataOutputs;
        public override string DataOutputsDescription => m_DataOutputsDescription;

        public override string Description => "the test fixture";

        /// <summary>
        /// With showReplicaChannel the channel ends at the replica board's outputs and is described
        /// as its output. Otherwise the fixture's own outputs and description serve as the channel
        /// output.
        /// </summary>
        public CalibrationChannelAsicGen45(PCIe4FixtureE fixtureSetup, PCIeConnectionConfiguration config, bool showReplicaChannel)
        {
            m_AsicFixture = AsicFixtureFactory.Get(fixtureSetup, config);
            m_DrawingObjects.Add(m_AsicFixture);
            if (showReplicaChannel)
            {
                m_ReplicaChannelBoard = new AsicDutCal(SetupCreator.RootFolder);
                m_DrawingObjects.Add(m_ReplicaChannelBoard);
                m_DataOutputs = m_ReplicaChannelBoard.ReplicaChannelOutputs;
                m_DataOutputsDescription = $"Output of {m_ReplicaChannelBoard.Description}";
            }
            else
            {
                m_DataOutputs = m_AsicFixture.DataOutputs;
                m_DataOutputsDescription = m_AsicFixture.DataOutputsDescription;
            }
        }

        public override void PlaceElements()
        {
            m_AsicFixture.PlaceElements();
            m_AsicFixture.SetLocation(0, 0);
            // With a replica board the fixture is scaled to that board's width. Without one the
            // fixture is scaled to half its own width, so a fixture 600 wide becomes 300.
            var fixtureWidth = m_ReplicaChannelBoard?.FinalSize.Width ?? 0.5f * m_AsicFixture.FinalSize.Width;
            m_AsicFixture.ScaleToWidth(fixtureWidth);
            if (m_ReplicaChannelBoard != null)
            {
                // Placed 30 units right of the fixture's right edge and top-aligned at y 0.
                m_ReplicaChannelBoard.SetLocation(m_AsicFixture.Bounds.Right + 30, 0);
            }

            AddConnections();
        }

        public override void AddConnections()
        {
            m_AsicFixture.AddConnections();            
            // The fixture's own instructions come first, so the fixture-to-replica cabling line
            // follows them in the text.
            m_DescriptionBuilder.Append(m_AsicFixture.ConnectionInstructions);

            if (m_ReplicaChannelBoard != null)
            {
                DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_AsicFixture.DataOutputs,
                    m_ReplicaChannelBoard.ReplicaChannelInputs));
                m_DescriptionBuilder.AppendDifferentialConnection(m_AsicFixture.Description, m_ReplicaChannelBoard.Description);
            }

        }
    }
}
