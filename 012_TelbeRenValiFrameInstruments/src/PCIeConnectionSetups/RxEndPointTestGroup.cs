/*
 * Draws the cabling diagram and writes the setup instructions for a PCIe receiver endpoint test.
 * The constructor builds caption, BERT, DUT and power supply groups from the configuration and
 * adds each to the drawing. PlaceElements sizes each group, then positions them relative to one
 * another. AddConnections adds the cables and appends instructions to the shared description
 * builder, so the order of its calls sets the order of the text. The reference clock path also
 * creates and draws two attenuators at that point.
 */
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using Math = System.Math;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class RxEndPointTestGroup : Group
    {
        private readonly CaptionGroup       m_CaptionGroup;
        private readonly BertGroup          m_BertGroup;
        private readonly DutGroup           m_DutGroup;
        private readonly PowerSupplyGroup   m_PowerSupplyGroup;
        private readonly bool               m_NeedClockConnection;
        private readonly bool               m_IsCem;

        public RxEndPointTestGroup(PCIeConnectionConfiguration config)
        {
            m_IsCem = config.Cem;

            m_CaptionGroup = new CaptionGroup(new CaptionLineBlockingCapacitor(), new CaptionLineAttenuator(), new CaptionLineTermination());
            m_DrawingObjects.Add(m_CaptionGroup);

            m_BertGroup = GeneratorGroupFactory.Get(config);
            m_DrawingObjects.Add(m_BertGroup);

            m_DutGroup = DutGroupFactory.Get(config);
            m_DrawingObjects.Add(m_DutGroup);

            m_PowerSupplyGroup = PowerSupplyGroupFactory.Get(config.UsePowerSwitch, config.PowerSwitchChannel);
            m_DrawingObjects.Add(m_PowerSupplyGroup);

            // The reference clock path is drawn for every clock mode except NoClock.
            m_NeedClockConnection = config.ClockMode != TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct.PCIeConnections_ClockModeE.NoClock;
        }

        public override void PlaceElements()
        {
            m_CaptionGroup.PlaceElements();
            m_BertGroup.PlaceElements();
            m_DutGroup.PlaceElements();
            m_PowerSupplyGroup.PlaceElements();

            m_CaptionGroup.SetLocation(0, 0);
            // The BERT sits 20 units below the caption's bottom edge.
            m_BertGroup.SetLocation(0, m_CaptionGroup.FinalBounds.Bottom + 20);
            // Centres the DUT on the BERT's right edge, 50 units below it. For example, a BERT
            // right edge of 300 and a DUT width of 200 give x = 200.
            m_DutGroup.SetLocation(m_BertGroup.FinalBounds.Right - m_DutGroup.FinalSize.Width / 2, m_BertGroup.FinalBounds.Bottom + 50);

            // Takes the larger of two x values: 40 units right of the BERT, or the value that puts
            // the supply's power output 50 units right of the DUT power input. For example, 340
            // versus 400 + 50 - 30 = 420 gives 420. The supply's top lines up with the BERT's top.
            m_PowerSupplyGroup.SetLocation(Math.Max(m_BertGroup.FinalBounds.Right + 40, m_DutGroup.PowerInput.FinalLocation.X + 50 - m_PowerSupplyGroup.PowerOutput.FinalLocation.X), m_BertGroup.FinalBounds.Top);

        }

        public override void AddConnections()
        {
            // The clock path is handled first, so its attenuator steps lead the instructions.
            if (m_NeedClockConnection)
                DrawingObjects.AddConnectionsOnTop(GetConnectionsFromBertToDutRefClock());

            m_BertGroup.AddConnections();
            m_DescriptionBuilder.Append(m_BertGroup.ConnectionInstructions);
            DrawingObjects.AddConnectionsOnTop(GetConnectionsFromBertToDut());

            // The DUT instructions come after the BERT-to-DUT data step and before the return
            // path.
            m_DescriptionBuilder.Append(m_DutGroup.ConnectionInstructions);
            DrawingObjects.AddConnectionsOnTop(GetConnectionsFromDutToBert());

            // Only the power cable is added here; its text comes from the supply group's own
            // instructions.
            DrawingObjects.AddConnectionsOnTop(GetConnectionsFromPowerSupplyToDut());
            m_DescriptionBuilder.Append(m_PowerSupplyGroup.ConnectionInstructions);
        }

        private System.Collections.Generic.IEnumerable<VFConnection> GetConnectionsFromBertToDut()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_BertGroup, m_DutGroup);
            // The outgoing data pair uses the TP1 cable colour; the return pair uses the default
            // colour.
            return SmaDifferentialConnection.MakeAutoShaped(m_BertGroup, m_DutGroup, ConnectionColors.Tp1CableColor);
        }

        private System.Collections.Generic.IEnumerable<VFConnection> GetConnectionsFromDutToBert()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_DutGroup.DataOutputsDescription, m_BertGroup.DataInputsDescription);
            return SmaDifferentialConnection.MakeAutoShaped(m_DutGroup, m_BertGroup);
        }

        private System.Collections.Generic.IEnumerable<VFConnection> GetConnectionsFromBertToDutRefClock()
        {
            m_DescriptionBuilder.AppendLineTrigger("- Mount -6dB Attenuators to " + m_BertGroup.TriggerOutputsDescription);

            // The note on high-impedance versus 50 Ohm inputs is left out for CEM setups.
            if (!m_IsCem)
            {
                m_DescriptionBuilder.AppendLineTrigger("- The -6dB Attenuators are only required if the test board reference clock inputs are high impedance inputs. If the reference clock inputs are 50 Ohm inputs the Attenuators must not be used.");
            }

            m_DescriptionBuilder.AppendLineTrigger("- Connect the -6dB attenuators to the " + m_DutGroup.Description + " reference clock input pins.");

            // Each attenuator hangs vertically from one BERT trigger output. The clock cables then
            // run from the attenuator outputs, not from the BERT directly.
            var attPos = Attenuator.CreateVerticalTopConnected(m_BertGroup.TriggerOutputs.Positive);
            var attNeg = Attenuator.CreateVerticalTopConnected(m_BertGroup.TriggerOutputs.Negative);

            m_DrawingObjects.Add(attPos);
            m_DrawingObjects.Add(attNeg);

            return SmaDifferentialConnection.MakeAutoShaped(new SmaDifferentialPair(attPos.Output, attNeg.Output), m_DutGroup.RefClockInputs, ConnectionColors.DutClockCableColor);
        }

        private System.Collections.Generic.IEnumerable<VFConnection> GetConnectionsFromPowerSupplyToDut()
        {
            // The list holds one auto-shaped cable from the supply to the DUT.
            return new System.Collections.Generic.List<PowerConnection>
            {
                PowerConnection.MakeSingleAutoShaped(m_PowerSupplyGroup, m_DutGroup)
            };
        }
    }
}
