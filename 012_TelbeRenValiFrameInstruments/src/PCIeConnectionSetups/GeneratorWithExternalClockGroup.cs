/*
 * Extends the generator group with an external clock group that drives the BERT's reference clock
 * input. The clock runs either directly from its positive output or, when the configuration needs
 * a clock multiplier, through an N4880A. m_UseN4880A is set once in the constructor and selects
 * the path in AddConnections, PlaceElements and UnterminatedConnectors. PlaceElements stacks the
 * clock group below the BERT at half the BERT's width, puts the N4880A below the clock group at
 * the same width, and then terminates any unused output. Wiring reads m_BertGroup.RefClkInput
 * directly, because this group reports its own RefClkInput as null.
 */
using System.Collections.Generic;

using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class GeneratorWithExternalClockGroup : GeneratorGroup
    {
        private readonly ExternalClockGroup m_ExternalClockGroup;
        private readonly N4880A m_N4880A;
        /// <summary>
        /// When this is false, m_N4880A stays null; every use of it is inside a check of this flag.
        /// </summary>
        private readonly bool m_UseN4880A;

        public GeneratorWithExternalClockGroup(PCIeConnectionConfiguration config) : base(config)
        {
            m_ExternalClockGroup = new ExternalClockGroup();

            if (config.ClockMultiplierRequired)
            {
                m_UseN4880A = true;
                m_N4880A = new N4880A(SetupCreator.RootFolder);
                m_DrawingObjects.Add(m_N4880A);
            }

            m_DrawingObjects.Add(m_ExternalClockGroup);
        }

        public override void AddConnections()
        {
            // Both inner groups add their connections before any instructions are appended, and
            // the clock group's text comes first.
            m_ExternalClockGroup.AddConnections();
            m_BertGroup.AddConnections();
            m_DescriptionBuilder.Append(m_ExternalClockGroup.ConnectionInstructions);
            m_DescriptionBuilder.Append(m_BertGroup.ConnectionInstructions);

            if (m_UseN4880A)
            {
                // The full differential clock pair feeds the N4880A, so neither clock output is
                // left unterminated in this path.
                DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_ExternalClockGroup.ClkOutput,
                                                                                   m_N4880A.ClkInput));

                m_DescriptionBuilder.AppendDifferentialConnection("CLK OUT and CLK OUT BAR of " + m_ExternalClockGroup.Description,
                                       "CLK IN and CLK IN BAR of " + m_N4880A.Description);

                DrawingObjects.Add(SmaConnection.MakeAutoShaped(m_N4880A.ClkOutput,
                                                                m_BertGroup.RefClkInput));

                m_DescriptionBuilder.AppendLineNeutral("- Connect CLK OUT of " + m_N4880A.Description +
                                    " to " + m_BertGroup.RefClkInputDescription);
            }
            else
            {
                // Only the positive clock output is used. UnterminatedConnectors lists the
                // negative one so that PlaceElements terminates it.
                DrawingObjects.Add(SmaConnection.MakeAutoShaped(m_ExternalClockGroup.ClkOutput.Positive,
                                                                m_BertGroup.RefClkInput));

                // The text goes through TriggerOutputsDescription, which in this class is the
                // external clock group's OutputDescription.
                m_DescriptionBuilder.AppendLineTrigger("- Connect Positive " + TriggerOutputsDescription +
                                    " to " + m_BertGroup.RefClkInputDescription);
            }
        }

        public override void PlaceElements()
        {
            // The base lays out the BERT group first; the positions below depend on its
            // FinalBounds and FinalSize.
            base.PlaceElements();
            m_ExternalClockGroup.PlaceElements();
            // For example, a BERT 800 units wide gives a clock group 400 wide, placed at x 0 with
            // its top at the BERT's bottom edge.
            m_ExternalClockGroup.ScaleToWidth(m_BertGroup.FinalSize.Width * 0.5f);
            m_ExternalClockGroup.SetLocation(0f, m_BertGroup.FinalBounds.Bottom);

            if (m_UseN4880A)
            {
                m_N4880A.ScaleToWidth(m_ExternalClockGroup.FinalSize.Width);
                m_N4880A.SetLocation(m_ExternalClockGroup.FinalLocation.X,
                                     m_ExternalClockGroup.FinalBounds.Bottom);
            }

            // Runs last, after every position is set. It uses this class's UnterminatedConnectors,
            // not the inner group's list.
            PlaceTerminations();
        }

        public override SmaDifferentialPair TriggerOutputs
        {
            get
            {
                // Reports the external clock group's clock input as this group's trigger outputs,
                // so anything wired to TriggerOutputs lands on that input.
                return m_ExternalClockGroup.ClkInput;
            }
        }

        public override string TriggerOutputsDescription
        {
            get
            {
                return m_ExternalClockGroup.OutputDescription;
            }
        }

        public override string TriggerInputDescription
        {
            get
            {
                return "Clock Input of " + m_ExternalClockGroup.Description;
            }
        }

        public override VFConnectionPoint RefClkInput
        {
            get
            {
                return null;
            }
        }

        public override List<VFConnectionPoint> UnterminatedConnectors
        {
            get
            {
                var connections = new List<VFConnectionPoint>();

                // With the N4880A path both clock outputs are connected, so the list is empty.
                if (!m_UseN4880A)
                    connections.Add(m_ExternalClockGroup.ClkOutput.Negative);

                return connections;
            }
        }
    }
}
