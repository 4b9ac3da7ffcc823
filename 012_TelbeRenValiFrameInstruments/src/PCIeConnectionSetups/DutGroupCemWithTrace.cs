/*
 * Pairs a DUT group, chosen by product type, with a trace group that is chosen by the M.2 flag and
 * feeds the DUT group's data inputs. Only GenericEndPoint (giving DutGroupCbb) and
 * GenericRootComplex (giving DutGroupClb) are accepted; any other type throws with the type's
 * name. Inputs enter through the trace, and every other connection point is forwarded from the DUT
 * group. PlaceElements runs three steps in a fixed order: place and scale the sub-groups, locate
 * them and set the bounds, then connect the trace to the DUT group. The first two steps are
 * protected and the DUT group's X position is virtual, so a subclass can move the DUT group while
 * reusing this sequence.
 */
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupCemWithTrace : DutGroup
    {
        protected DutGroup m_DutCemGroup;
        protected TraceGroup m_TraceGroup;

        /// <summary>
        /// isM2 reaches the DUT group's constructor and also decides which trace group is built
        /// below.
        /// </summary>
        public DutGroupCemWithTrace(PCIeConnectionConfiguration config, bool isM2 = false)
        {
            if (config.PCIeProductType == PCIeProductTypeE.GenericEndPoint)
            {
                m_DutCemGroup = new DutGroupCbb(config.Version, isM2);
            }
            else if (config.PCIeProductType == PCIeProductTypeE.GenericRootComplex)
            {
                m_DutCemGroup = new DutGroupClb(config.Version, isM2);
            }
            else
            {
                throw new NotImplementedException(config.PCIeProductType.ToString());
            }

            if (isM2)
            {
                // A second hardware trace number is optional; when present, both traces are
                // combined into one group.
                if (config.M2SecondHwIsiTraceNumber.HasValue)
                {
                    m_TraceGroup = HWTraceGroup.GetAsTwoHardwareTracesGroup(config.M2FirstHwIsiTraceNumber, config.M2SecondHwIsiTraceNumber.Value, config.Version);
                }
                else
                {
                    m_TraceGroup = HWTraceGroup.GetAsHardwareTraceGroup(config.M2FirstHwIsiTraceNumber, config.Version);
                }
            }
            else
            {
                m_TraceGroup = TraceGroupFactory.GetGen4Trace(config);
            }

            m_DrawingObjects.Add(m_DutCemGroup);
            m_DrawingObjects.Add(m_TraceGroup);
        }

        public override SmaDifferentialPair DataOutputs => m_DutCemGroup.DataOutputs;

        public override SmaDifferentialPair DataInputs => m_TraceGroup.DataInputs;

        public override VFConnectionPoint RefClockOutput => m_DutCemGroup.RefClockOutput;

        public override string RefClockOutputDescription => m_DutCemGroup.RefClockOutputDescription;

        public override SmaDifferentialPair RefClockInputs => m_DutCemGroup.RefClockInputs;

        public override VFConnectionPoint PowerInput => m_DutCemGroup.PowerInput;

        public override string DataOutputsDescription => m_DutCemGroup.DataOutputsDescription;

        public override string DataInputsDescription => m_TraceGroup.DataInputsDescription;

        public override string RefClockInputsDescription => m_DutCemGroup.RefClockInputsDescription;

        public override string Description => "test fixture";

        /// <summary>
        /// Read after the trace is located, because the default depends on the trace's final right
        /// edge.
        /// </summary>
        protected virtual float DutGroupXPosition => m_TraceGroup.FinalBounds.Right + 10f;

        public override void PlaceElements()
        {
            PlaceSubElementsAndScale();
            PlaceElementsAndSetBounds();
            AddConnectionFromTraceToCbb();
        }

        protected void PlaceSubElementsAndScale()
        {
            m_TraceGroup.PlaceElements();
            m_DutCemGroup.PlaceElements();
            // The DUT group's instructions are appended after it is placed, and before the trace
            // connection line added later.
            m_DescriptionBuilder.Append(m_DutCemGroup.ConnectionInstructions);
            // Needs the DUT group's final width; for example, a width of 500 scales the trace to
            // 250.
            m_TraceGroup.ScaleToWidth(m_DutCemGroup.FinalSize.Width / 2f);
        }

        protected void PlaceElementsAndSetBounds()
        {
            // Places the trace halfway down the DUT group; for example, a DUT group height of 300
            // puts the trace's top at Y 150.
            m_TraceGroup.SetLocation(0f, m_DutCemGroup.FinalSize.Height / 2f);
            m_DutCemGroup.SetLocation(DutGroupXPosition, 0f);
            // The bounds cover the origin to the DUT group's far corner; the trace is not part of
            // the calculation.
            base.SetBounds(0f, 0f, m_DutCemGroup.FinalBounds.Right, m_DutCemGroup.FinalBounds.Bottom);
        }

        private void AddConnectionFromTraceToCbb()
        {
            DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_TraceGroup.DataOutputs, m_DutCemGroup.DataInputs));
            m_DescriptionBuilder.AppendDifferentialConnection(m_TraceGroup.DataOutputsDescription, m_DutCemGroup.DataInputsDescription);
        }
    }
}
