/*
 * Builds the DUT-side groups of the PCIe setup drawings, each made of boards, fixtures and switch
 * groups that are laid out in a row or stacked and then joined by differential cables. Each group
 * exposes the pairs of whichever part faces the outside as its own inputs and outputs. Where a
 * switch is present, the internal DUT loop runs through the switch's secondary ports.
 * PlaceElements sizes and positions the parts and then calls AddConnections, which adds the cable
 * drawings and appends wiring instructions. The order of calls inside AddConnections is therefore
 * the order of the written steps.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    /// <summary>
    /// ASIC DUT board behind a switch: the group's outside data ports are the switch's primary
    /// ports, and the DUT board sits in a loop on the switch's secondary ports.
    /// </summary>
    public class DutGroupAsicWithSwitch : DutGroup
    {
        private readonly SwitchGroup m_SwitchGroup;
        private readonly AsicDutTest m_DutBoard;

        public DutGroupAsicWithSwitch()
        {
            m_Name = "ASIC DUT Test Fixture";
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
            m_DutBoard = new AsicDutTest(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_DutBoard);
        }

        public override SmaDifferentialPair DataOutputs => m_SwitchGroup.DataOutputs;
        public override string DataOutputsDescription => m_SwitchGroup.DataOutputsDescription;
        public override SmaDifferentialPair DataInputs => m_SwitchGroup.DataInputs;
        public override string DataInputsDescription => m_SwitchGroup.DataInputsDescription;
        public override SmaDifferentialPair RefClockInputs => m_DutBoard.RefClkIn;
        public override VFConnectionPoint RefClockOutput => m_DutBoard.RefClkOut.Positive;
        public override VFConnectionPoint PowerInput => m_DutBoard.PowerIn;
        public override string Description => "the test fixture";

        public override void PlaceElements()
        {
            // The switch group is laid out before its FinalBounds is read, so the DUT board lands
            // 50 units right of the switch's laid-out right edge.
            m_SwitchGroup.PlaceElements();
            m_SwitchGroup.SetLocation(0, 0);
            m_DutBoard.SetLocation(m_SwitchGroup.FinalBounds.Right + 50, 0);
            AddConnections();
        }

        public override void AddConnections()
        {
            // Each helper appends its instruction before returning its cables, so the description
            // lists switch-to-DUT first and DUT-to-switch second.
            m_DrawingObjects.AddObjects(GetConnectionFromSwitchToDutBoard());
            m_DrawingObjects.AddObjects(GetConnectionFromDutBoardToSwitch());
        }

        private VFConnection[] GetConnectionFromSwitchToDutBoard()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_DutBoard.RxDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_DutBoard.Rx);
        }

        private VFConnection[] GetConnectionFromDutBoardToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_DutBoard.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_DutBoard.Tx, m_SwitchGroup.SecondaryDataInputs);
        }
    }

    /// <summary>
    /// ASIC DUT board fed from a CEM fixture chosen by AsicFixtureFactory, with no switch. The DUT
    /// board's Tx are the group outputs and the fixture's inputs are the group inputs.
    /// </summary>
    public class DutGroupAsicWithFixture : DutGroup
    {
        private readonly AsicFixtureCemConnector m_AsicFixture;
        private readonly AsicDutTest m_DutBoard;
        private readonly string m_CableType;

        public DutGroupAsicWithFixture(PCIe4FixtureE fixtureSetup, PCIeConnectionConfiguration config)
        {
            m_Name = "ASIC DUT Test Fixture";
            // Cable type name for the configured data generator, used only in the instruction
            // written for the fixture-to-board cable.
            m_CableType = CableType.GetCableType(config.DataGeneratorType);
            m_AsicFixture = AsicFixtureFactory.Get(fixtureSetup, config);
            m_DrawingObjects.Add(m_AsicFixture);
            m_DutBoard = new AsicDutTest(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_DutBoard);
        }

        public override SmaDifferentialPair DataOutputs => m_DutBoard.Tx;
        public override SmaDifferentialPair DataInputs => m_AsicFixture.DataInputs;
        public override SmaDifferentialPair RefClockInputs => m_DutBoard.RefClkIn;
        public override VFConnectionPoint RefClockOutput => m_DutBoard.RefClkOut.Positive;
        public override VFConnectionPoint PowerInput => m_DutBoard.PowerIn;
        public override string Description => "the test fixture";

        public override void PlaceElements()
        {
            m_AsicFixture.PlaceElements();
            // The fixture is scaled to the DUT board's width and then set below it. The board goes
            // at x = fixture right edge minus 50, y 0, and the fixture moves to x 0 at the board's
            // bottom edge.
            m_AsicFixture.ScaleToWidth(m_DutBoard.FinalSize.Width);
            m_DutBoard.SetLocation(m_AsicFixture.FinalBounds.Right - 50, 0);
            m_AsicFixture.SetLocation(0, m_DutBoard.FinalBounds.Bottom);
            AddConnections();
        }

        public override void AddConnections()
        {
            // The fixture adds its own connections first, and its ConnectionInstructions are
            // copied into this group's description ahead of the fixture-to-board text.
            m_AsicFixture.AddConnections();
            m_DescriptionBuilder.Append(m_AsicFixture.ConnectionInstructions);
            m_DrawingObjects.AddObjects(GetConnectionFromAsicFixtureToBoard());
        }

        private VFConnection[] GetConnectionFromAsicFixtureToBoard()
        {
            var ret = new List<VFConnection>();
            m_DescriptionBuilder.AppendDifferentialConnection(m_AsicFixture.Description, m_DutBoard.Description);
            m_DescriptionBuilder.AppendLine($"\\cf7- Include the same {m_CableType} cable pair (or equivalent) used between replica channel and scope for calibration into this connection");

            // The cable is split at a midpoint between the fixture outputs and the DUT Rx. Only
            // the second segment gets the AsicReplicaToDso color, which is where the instruction
            // above asks for the calibration cable pair to be included.
            var midpoint = new Midpoint(m_AsicFixture.DataOutputs, m_DutBoard.Rx);
            DrawingObjects.Add(midpoint);
            ret.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_AsicFixture.DataOutputs, midpoint.DataInputs));
            ret.AddRange(SmaDifferentialConnection.MakeAutoShaped(midpoint.DataOutputs, m_DutBoard.Rx, ConnectionColors.AsicReplicaToDso));
            return ret.ToArray();
        }
    }

    /// <summary>
    /// Fixture, switch and ASIC DUT board in a row. The fixture drives the switch's primary inputs,
    /// the DUT board loops on the switch's secondary ports, and the group's outputs are the
    /// switch's primary outputs.
    /// </summary>
    public class DutGroupAsicWithFixtureAndSwitch : DutGroup
    {
        private readonly SwitchGroup m_SwitchGroup;
        private readonly AsicFixtureCemConnector m_AsicFixture;
        private readonly AsicDutTest m_DutBoard;

        public DutGroupAsicWithFixtureAndSwitch(PCIe4FixtureE fixtureSetup, PCIeConnectionConfiguration config)
        {
            m_Name = "ASIC DUT Test Fixture";
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
            m_AsicFixture = AsicFixtureFactory.Get(fixtureSetup, config);
            m_DrawingObjects.Add(m_AsicFixture);
            m_DutBoard = new AsicDutTest(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_DutBoard);
        }

        public override SmaDifferentialPair DataOutputs => m_SwitchGroup.DataOutputs;
        public override string DataOutputsDescription => m_SwitchGroup.DataOutputsDescription;
        public override SmaDifferentialPair DataInputs => m_AsicFixture.DataInputs;
        public override string DataInputsDescription => m_AsicFixture.DataInputsDescription;
        public override SmaDifferentialPair RefClockInputs => m_DutBoard.RefClkIn;
        public override VFConnectionPoint RefClockOutput => m_DutBoard.RefClkOut.Positive;
        public override VFConnectionPoint PowerInput => m_DutBoard.PowerIn;
        public override string Description => "the test fixture";

        public override void PlaceElements()
        {
            // Fixture and switch are laid out first and the fixture is scaled to the DUT board's
            // width. The parts then go left to right at y 0, each 50 units past the previous one's
            // right edge.
            m_AsicFixture.PlaceElements();
            m_AsicFixture.ScaleToWidth(m_DutBoard.FinalSize.Width);
            m_SwitchGroup.PlaceElements();
            m_AsicFixture.SetLocation(0, 0);
            m_SwitchGroup.SetLocation(m_AsicFixture.FinalBounds.Right + 50, 0);
            m_DutBoard.SetLocation(m_SwitchGroup.FinalBounds.Right + 50, 0);
            AddConnections();
        }

        public override void AddConnections()
        {
            // The fixture instructions come first, then fixture to switch, switch to DUT and DUT
            // back to switch, in the order the text is appended.
            m_AsicFixture.AddConnections();
            m_DescriptionBuilder.Append(m_AsicFixture.ConnectionInstructions);
            m_DrawingObjects.AddObjects(GetConnectionFromAsicFixtureToSwitch());
            m_DrawingObjects.AddObjects(GetConnectionFromSwitchToDutBoard());
            m_DrawingObjects.AddObjects(GetConnectionFromDutBoardToSwitch());
        }

        private VFConnection[] GetConnectionFromAsicFixtureToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_AsicFixture.Description, m_SwitchGroup.DataInputsDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_AsicFixture.DataOutputs, m_SwitchGroup.DataInputs);
        }

        private VFConnection[] GetConnectionFromSwitchToDutBoard()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_DutBoard.RxDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_DutBoard.Rx);
        }

        private VFConnection[] GetConnectionFromDutBoardToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_DutBoard.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_DutBoard.Tx, m_SwitchGroup.SecondaryDataInputs);
        }
    }

    /// <summary>
    /// CEM DUT group with trace from the base class, with a switch inserted between the trace group
    /// and the DUT CEM group. The base is built with false, and the group's outputs become the
    /// switch's primary outputs.
    /// </summary>
    internal class DutGroupCemWithTraceWithSwitch : DutGroupCemWithTrace
    {
        private readonly SwitchGroup m_Switch;

        public override SmaDifferentialPair DataOutputs => m_Switch.DataOutputs;
        protected override float DutGroupXPosition => m_Switch.Bounds.Right;

        public DutGroupCemWithTraceWithSwitch(PCIeConnectionConfiguration config) : base(config, false)
        {
            m_Switch = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Switch);
        }

        public override void PlaceElements()
        {
            m_Switch.PlaceElements();
            // The base lays out and scales its sub-groups before the switch is scaled, so the DUT
            // CEM group's FinalSize read here reflects that step; the switch is scaled to half
            // that width.
            PlaceSubElementsAndScale();
            m_Switch.ScaleToWidth(m_DutCemGroup.FinalSize.Width / 2);
            // The switch goes 50 units right of the trace group, aligned with its top. It is
            // located before PlaceElementsAndSetBounds, so from then on DutGroupXPosition returns
            // its final right edge.
            m_Switch.SetLocation(m_TraceGroup.FinalBounds.Right + 50, m_TraceGroup.FinalBounds.Top);
            PlaceElementsAndSetBounds();
            AddConnections();
        }

        public override void AddConnections()
        {
            // Trace group to switch primary inputs, switch secondary outputs to DUT CEM inputs,
            // then DUT CEM outputs back to switch secondary inputs. Each step draws its cable and
            // then writes its instruction.
            AddConnectionsFromTraceToSwitch();
            AddConnectionsFromSwitchToDut();
            AddConnectionsFromDutToSwitch();
        }

        private void AddConnectionsFromTraceToSwitch()
        {
            m_DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_TraceGroup, m_Switch));
            m_DescriptionBuilder.AppendDifferentialConnection(m_TraceGroup.DataOutputsDescription, m_Switch.DataInputsDescription);
        }

        private void AddConnectionsFromSwitchToDut()
        {
            m_DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_Switch.SecondaryDataOutputs, m_DutCemGroup.DataInputs));
            m_DescriptionBuilder.AppendDifferentialConnection(m_Switch.SecondaryDataOutputsDescription, m_DutCemGroup.DataInputsDescription);
        }

        private void AddConnectionsFromDutToSwitch()
        {
            m_DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_DutCemGroup.DataOutputs, m_Switch.SecondaryDataInputs));
            m_DescriptionBuilder.AppendDifferentialConnection(m_DutCemGroup.DataOutputsDescription, m_Switch.SecondaryDataInputsDescription);
        }
    }
}
