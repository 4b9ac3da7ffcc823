/*
 * Builds a DUT fixture where a switch group sits between the instrument and a CLB, with a repeater
 * fed from the switch's main outputs. The constructor takes a connection version and decides once
 * which element provides the primary and which the optional data outputs, and whether the
 * switch-to-repeater link is optional; the properties return those stored choices. PlaceElements
 * lays out the parts left to right relative to each other's final bounds and then calls
 * AddConnections. AddConnections creates the cables and appends one instruction line per cable to
 * the shared description, in call order.
 */
using System.Collections.Generic;
using System.Drawing;

using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

using static TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct.PCIeConnections_VersionE;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    class DutGroupClbRepeaterWithSwitch : DutGroup
    {
        private readonly Board m_Repeater;
        private readonly VFText m_RepeaterLabel;
        private readonly SwitchGroup m_SwitchGroup;
        private readonly Board m_Clb;
        private readonly Board m_Dut;

        private readonly SmaDifferentialPair m_DataOutputs;
        private readonly SmaDifferentialPair m_OptionalDataOutputs;
        private readonly string m_DataOutputsDescription;
        /// <summary>
        /// True only for Gen2; GetConnectionsSwitchToRepeater reads it to dash the cables and add
        /// the optional note.
        /// </summary>
        private readonly bool m_IsInternalConnectionOptional;
        
        public DutGroupClbRepeaterWithSwitch(PCIeConnections_VersionE version)
        {
            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);

            m_Repeater = new Repeater(SetupCreator.RootFolder);

            // For Gen2, the switch outputs are primary, the repeater Tx is the optional
            // alternative, and the repeater label says optional. Gen3 swaps these so the primary
            // data leaves through the repeater. Any other version throws NotImplementedException,
            // and nothing after this branch is added to the drawing.
            if(Gen2 == version)
            {
                m_RepeaterLabel = new VFText("", m_DefaultFont, "Repeater (Optional)");

                m_Dut = new SystemDutGen2(SetupCreator.RootFolder);
                m_Clb = new CLBGen2(SetupCreator.RootFolder);
                m_DataOutputs = m_SwitchGroup.DataOutputs;
                m_DataOutputsDescription = m_SwitchGroup.DataOutputsDescription;
                m_OptionalDataOutputs = m_Repeater.Tx;
                m_IsInternalConnectionOptional = true;
            }
            else if (Gen3 == version)
            {
                m_RepeaterLabel = new VFText("", m_DefaultFont, "Repeater");
                m_Dut = new SystemDutGen3(SetupCreator.RootFolder);
                m_Clb = new CLBGen3(SetupCreator.RootFolder);
                m_DataOutputs = m_Repeater.Tx;
                m_DataOutputsDescription = m_Repeater.TxDescription;
                m_OptionalDataOutputs = m_SwitchGroup.DataOutputs;
                m_IsInternalConnectionOptional = false;
            }
            else
            {
                throw new System.NotImplementedException();
            }

            // Must follow the branch, because the label is only created inside it.
            m_RepeaterLabel.Align = StringAlignment.Center;

            // The repeater is created before the branch but only added to the drawing here, after
            // the label text is chosen.
            m_DrawingObjects.Add(m_Repeater);
            m_DrawingObjects.Add(m_RepeaterLabel);
            m_DrawingObjects.Add(m_Dut);
            m_DrawingObjects.Add(m_Clb);
        }

        public override SmaDifferentialPair DataOutputs
        {
            get
            {
                return m_DataOutputs;
            }
        }

        public override string DataOutputsDescription
        {
            get { return m_DataOutputsDescription; }
        }

        /// <summary>
        /// Holds the repeater Tx for Gen2 and the switch DataOutputs for Gen3, as stored by the
        /// constructor.
        /// </summary>
        public override SmaDifferentialPair OptionalDataOutputs
        {
            get
            {
                return m_OptionalDataOutputs;
            }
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

        public override VFConnectionPoint PowerInput
        {
            get { return m_Dut.PowerIn; }
        }

        public override string Description
        {
            get { return "test fixture"; }
        }

        public override string OptionalDataOuputsDescription
        {
            get { return "Optional Tx+ and Tx- of " + m_Repeater.Description; }
        }

        public override void PlaceElements()
        {
            // The label is placed at (25, 0) and the repeater at (0, 25), so the label sits above
            // the repeater.
            m_RepeaterLabel.SetLocation(25, 0);
            m_Repeater.SetLocation(0, 25);

            // The switch group is laid out internally before it is positioned. The CLB and DUT x
            // offsets below are taken from its FinalBounds.Right.
            m_SwitchGroup.PlaceElements();
            m_SwitchGroup.SetLocation(m_Repeater.FinalBounds.Right + 100, 0);

            // Example: if the switch group's right edge is 400, the CLB goes to (560, 0) and the
            // DUT to (410, 50).
            m_Clb.SetLocation(m_SwitchGroup.FinalBounds.Right + 160, 0);

            m_Dut.SetLocation(m_SwitchGroup.FinalBounds.Right + 10, 50);

            // Called last, so the cables are created after every element has its final location.
            AddConnections();
        }

        public override void AddConnections()
        {
            // Each helper appends its instruction line before returning its cables. So this call
            // order is the order of the lines in the description: switch to CLB, CLB to switch,
            // then switch to repeater.
            DrawingObjects.AddConnectionsOnTop(GetConnectionsSwitchToClb());
            DrawingObjects.AddConnectionsOnTop(GetConnectionsClbToSwitch());
            DrawingObjects.AddConnectionsOnTop(GetConnectionsSwitchToRepeater());
        }

        /// <summary>
        /// Routes the switch's secondary outputs into the CLB receiver.
        /// </summary>
        private VFConnection[] GetConnectionsSwitchToClb()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_Clb.RxDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_Clb.Rx);
        }

        private IEnumerable<VFConnection> GetConnectionsClbToSwitch()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_Clb.TxDescription, m_SwitchGroup.SecondaryDataInputsDescription);
            // The CLB transmitter returns into the switch's secondary inputs.
            return SmaDifferentialConnection.MakeAutoShaped(m_Clb.Tx, m_SwitchGroup.SecondaryDataInputs);
        }

        private IEnumerable<VFConnection> GetConnectionsSwitchToRepeater()
        {
            // The primary switch outputs feed the repeater receiver for both versions.
            VFConnection[] dataline = SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.DataOutputs, m_Repeater.Rx);

            string optionalDescription = null;
            if (m_IsInternalConnectionOptional)
            {
                // For Gen2, the first two connections returned for the pair are dashed, and the
                // instruction gets a note that this link replaces wiring the switch outputs
                // straight to the error detector. For Gen3 the note stays null.
                dataline[0].DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                dataline[1].DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                optionalDescription = "(Optional, instead of connecting " + m_SwitchGroup.DataOutputsDescription + " directly to the error detector)";
            }

            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.DataOutputsDescription, m_Repeater.RxDescription, optionalDescription);
            return dataline;
        }
    }
}
