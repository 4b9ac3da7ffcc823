/*
 * Puts a trace group in front of a DutGroupClb: data entering the fixture goes through the trace,
 * then on to the CLB group's data inputs. The data inputs come from the trace, while outputs, the
 * reference-clock input and output, power, and their descriptions are forwarded from the CLB
 * group. PlaceElements places both sub-groups and scales the trace to half the CLB group's width.
 * It then puts the trace at the origin and the CLB group 10 units past the trace's right edge,
 * sets the bounds, and adds the single connection.
 */
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupClbWithTrace : DutGroup
    {
        private readonly DutGroupClb m_DutClbGroup;
        private readonly TraceGroup m_TraceGroup;

        public DutGroupClbWithTrace(PCIeConnectionConfiguration config)
        {
            // The second argument is always false here, so this group is never built in its M.2
            // form.
            m_DutClbGroup = new DutGroupClb(config.Version, false);
            m_TraceGroup = TraceGroupFactory.GetGen4Trace(config);
            m_DrawingObjects.Add(m_DutClbGroup);
            m_DrawingObjects.Add(m_TraceGroup);
        }

        public override SmaDifferentialPair DataOutputs => m_DutClbGroup.DataOutputs;

        public override SmaDifferentialPair DataInputs => m_TraceGroup.DataInputs;

        public override SmaDifferentialPair RefClockInputs => m_DutClbGroup.RefClockInputs;

        public override VFConnectionPoint RefClockOutput => m_DutClbGroup.RefClockOutput;

        public override VFConnectionPoint PowerInput => m_DutClbGroup.PowerInput;

        public override string Description => "test fixture";

        public override string DataOutputsDescription => m_DutClbGroup.DataOutputsDescription;

        public override string DataInputsDescription => m_TraceGroup.DataInputsDescription;

        public override string RefClockInputsDescription => m_DutClbGroup.RefClockInputsDescription;

        public override string RefClockOutputDescription => m_DutClbGroup.RefClockOutputDescription;

        public override void PlaceElements()
        {
            m_TraceGroup.PlaceElements();
            m_DutClbGroup.PlaceElements();
            // The CLB group is placed before scaling so its FinalSize is known; a width of 600
            // scales the trace to 300.
            m_TraceGroup.ScaleToWidth(m_DutClbGroup.FinalSize.Width / 2f);
            m_TraceGroup.SetLocation(0f, 0f);
            // Uses the trace's bounds after scaling and locating, so the 10-unit gap is measured
            // from its final edge.
            m_DutClbGroup.SetLocation(m_TraceGroup.FinalBounds.Right + 10f, 0f);
            // The bounds span the origin to the CLB group's far corner; the trace's height is not
            // included.
            SetBounds(0f, 0f, m_DutClbGroup.FinalBounds.Right, m_DutClbGroup.FinalBounds.Bottom);
            AddConnectionFromTraceToClb();
        }

        private void AddConnectionFromTraceToClb()
        {
            // The CLB group's data inputs are consumed here, which is why DataInputs is exposed
            // from the trace instead.
            DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_TraceGroup.DataOutputs, m_DutClbGroup.DataInputs));
            m_DescriptionBuilder.AppendDifferentialConnection(m_TraceGroup.DataOutputsDescription, m_DutClbGroup.DataInputsDescription);
        }
    }
}
