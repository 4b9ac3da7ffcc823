/*
 * Draws a receiver test for a root complex: a caption, the data generator, the DUT group below it
 * and a power supply to its right, along with the matching cabling instructions. The constructor
 * takes the generator, DUT and power supply from their factories and records whether a DUT clock
 * cable is needed. PlaceElements must run before AddConnections, since cable shapes follow final
 * positions. AddConnections adds the clock cable, then generator data to DUT, DUT data back to the
 * generator, and finally power.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;

using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    #region Classes

    /// <summary>
    /// Group to combine the drawing elements for a receiver test
    /// (Bert - DUT - PowerSupply)
    /// </summary>
    internal class RxRootComplexTestGroup : Group
    {
        #region Public Functions

        internal RxRootComplexTestGroup(PCIeConnectionConfiguration config)
        {
            m_CaptionGroup = new CaptionGroup
                (
                new CaptionLineBlockingCapacitor(),
                new CaptionLineAttenuator(),
                new CaptionLineTermination()
                );
            m_DrawingObjects.Add(m_CaptionGroup);

            m_BertGroup = GeneratorGroupFactory.Get(config);
            m_DrawingObjects.Add(m_BertGroup);

            m_DutGroup = DutGroupFactory.Get(config);
            m_DrawingObjects.Add(m_DutGroup);

            m_PowerSupplyGroup = PowerSupplyGroupFactory.Get(config.UsePowerSwitch, config.PowerSwitchChannel);
            m_DrawingObjects.Add(m_PowerSupplyGroup);

            // A clock cable is drawn only when the clock mode is not NoClock.
            m_NeedClockConnection = config.ClockMode != TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct.PCIeConnections_ClockModeE.NoClock;
        }

        /// <summary>
        /// Each child is laid out internally before any positions are read, because the offsets
        /// below use their final sizes and bounds.
        /// </summary>
        public override void PlaceElements()
        {
            m_CaptionGroup.PlaceElements();
            m_BertGroup.PlaceElements();
            m_DutGroup.PlaceElements();
            m_PowerSupplyGroup.PlaceElements();

            m_CaptionGroup.SetLocation(0, 0);

            m_BertGroup.SetLocation(0, m_CaptionGroup.FinalBounds.Bottom + 20);

            // The DUT is centered on the generator's right edge, 50 below it. For example, a right
            // edge of 400 and a DUT width of 200 put the DUT's left edge at 300.
            m_DutGroup.SetLocation(m_BertGroup.FinalBounds.Right - m_DutGroup.FinalSize.Width / 2, m_BertGroup.FinalBounds.Bottom + 50);

            // The power supply is top-aligned with the generator, 40 to its right.
            m_PowerSupplyGroup.SetLocation(m_BertGroup.FinalBounds.Right + 40, m_BertGroup.FinalBounds.Top);
        }

        public override void AddConnections()
        {
            // The clock cable and its instruction are added before any data cables.
            if (m_NeedClockConnection)
            {
                if (m_BertGroup.RefClkInput == null)
                {
                    // Without a reference clock input, the DUT clock is connected to the trigger input
                    DrawingObjects.AddConnectionsOnTop(GetConnectionFromDutRefClkToTriggerIn());
                }
                else
                {
                    DrawingObjects.AddConnectionsOnTop(GetConnectionsFromBertToDutRefClock());
                }
            }

            // The generator adds its own internal cables before the external ones. Each group's
            // instructions are appended between the cables they describe, so the text follows the
            // signal path.
            m_BertGroup.AddConnections();
            m_DescriptionBuilder.Append(m_BertGroup.ConnectionInstructions);
            DrawingObjects.AddConnectionsOnTop(GetConnectionsFromBertToDut());
            m_DescriptionBuilder.Append(m_DutGroup.ConnectionInstructions);
            DrawingObjects.AddConnectionsOnTop(GetConnectionsFromDutToBert());

            DrawingObjects.AddConnectionsOnTop(GetConnectionsFromPowerSupplyToDut());
            m_DescriptionBuilder.Append(m_PowerSupplyGroup.ConnectionInstructions);
        }

        #endregion Public Functions

        #region Private Functions

        private IEnumerable<VFConnection> GetConnectionsFromBertToDut()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_BertGroup.DataOutputsDescription, m_DutGroup.DataInputsDescription, null);
            return SmaDifferentialConnection.MakeAutoShaped(m_BertGroup, m_DutGroup);
        }

        private IEnumerable<VFConnection> GetConnectionsFromDutToBert()
        {
            var dataOuputsToBertConnections = new List<VFConnection>();

            m_DescriptionBuilder.AppendDifferentialConnection(m_DutGroup.DataOutputsDescription, m_BertGroup.DataInputsDescription, null);
            dataOuputsToBertConnections.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_DutGroup, m_BertGroup));
            // Corrects the drawing order when the DUT's data outputs lie behind the DUT group.
            SmaDifferentialConnection.CorrectZindexIfDataOuputsAreBehindSender(m_DutGroup.DataOutputs, m_DutGroup, m_BertGroup, dataOuputsToBertConnections);

            // Groups with an optional output pair, such as the CLB-with-repeater group, get a
            // second, dashed cable to the same generator inputs.
            if (m_DutGroup.OptionalDataOutputs != null)
            {
                var conn = SmaDifferentialConnection.MakeAutoShaped(m_DutGroup.OptionalDataOutputs, m_BertGroup.DataInputs);
                conn[0].DashStyle = m_OptionalDashStyle;
                conn[1].DashStyle = m_OptionalDashStyle;
                dataOuputsToBertConnections.AddRange(conn);
            }

            return dataOuputsToBertConnections;
        }

        private IEnumerable<VFConnection> GetConnectionsFromBertToDutRefClock()
        {
            m_DescriptionBuilder.AppendLineTrigger("- Connect the clock output pin of " + m_DutGroup.Description + " to the " + m_BertGroup.RefClkInputDescription + ".");
            // Only the positive clock input is cabled. The negative input gets a termination,
            // which is added straight to this group's drawing objects rather than to the returned
            // list.
            var terminationRefClock = Termination.CreateConnectedAt(m_DutGroup.RefClockInputs.Negative);
            m_DrawingObjects.Add(terminationRefClock);

            var refClockConnection = new VFConnection(m_BertGroup.RefClkInput, m_DutGroup.RefClockInputs.Positive);
            // The clock cable is drawn unsmoothed, in the DUT clock color, with vertical bend
            // points.
            refClockConnection.Smooth = false;
            refClockConnection.LineColor = ConnectionColors.DutClockCableColor;
            refClockConnection.AddBendPointsVertical();
            return new List<VFConnection>()
            {
                refClockConnection,
                new VFConnection()
            };
        }


        /// <summary>
        /// Cables the DUT's reference clock pair to the generator's trigger outputs as a
        /// differential pair and writes its instruction line.
        /// </summary>
        private IEnumerable<VFConnection> GetConnectionFromDutRefClkToTriggerIn()
        {
            m_DescriptionBuilder.AppendLineTrigger("- Connect the " + m_DutGroup.RefClockInputsDescription + " to the " + m_BertGroup.TriggerOutputsDescription + ".");
            return SmaDifferentialConnection.MakeAutoShaped(m_DutGroup.RefClockInputs, m_BertGroup.TriggerOutputs);
        }

        /// <summary>
        /// Makes one power cable from the supply to the DUT. No instruction is written here; the
        /// supply group's own instructions follow in AddConnections.
        /// </summary>
        private IEnumerable<VFConnection> GetConnectionsFromPowerSupplyToDut()
        {
            return new List<VFConnection>()
            {
                PowerConnection.MakeSingleAutoShaped(m_PowerSupplyGroup, m_DutGroup)
            };
        }
        #endregion Private Functions

        #region Private Members

        private readonly CaptionGroup m_CaptionGroup;
        private readonly BertGroup m_BertGroup;
        private readonly DutGroup m_DutGroup;
        private readonly PowerSupplyGroup m_PowerSupplyGroup;
        private readonly bool m_NeedClockConnection;

        /// <summary>
        /// Shared by all instances and used to dash the optional output cables.
        /// </summary>
        private static readonly DashStyle m_OptionalDashStyle = DashStyle.Dash;
        #endregion Private Members
    }

    #endregion Classes
}
