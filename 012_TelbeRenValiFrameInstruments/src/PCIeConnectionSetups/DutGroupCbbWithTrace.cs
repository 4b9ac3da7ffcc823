/*
 * Puts a trace group in front of a DutGroupCbb, so that signals entering the fixture's data inputs
 * pass through the trace before reaching the CBB group. The data inputs and their description come
 * from the trace; the data outputs, reference clock and power come from the inner CBB group.
 * PlaceElements lays out both sub-groups, scales the trace to half the CBB group's width, puts the
 * trace at the origin with the CBB group 10 units to its right, sets the bounds and adds the one
 * trace-to-CBB connection.
 */
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class DutGroupCbbWithTrace : DutGroup
    {
        private readonly DutGroupCbb m_DutCbbGroup;
        private readonly TraceGroup m_TraceGroup;

        public DutGroupCbbWithTrace(PCIeConnectionConfiguration config)
        {
            // The second argument is always false here, unlike the isM2-dependent choice in
            // DutGroupCemWithTrace.
            m_DutCbbGroup = new DutGroupCbb(config.Version, false);
            m_TraceGroup = TraceGroupFactory.GetGen4Trace(config);
            m_DrawingObjects.Add(m_DutCbbGroup);
            m_DrawingObjects.Add(m_TraceGroup);
        }

        public override SmaDifferentialPair DataOutputs => m_DutCbbGroup.DataOutputs;

        public override SmaDifferentialPair DataInputs => m_TraceGroup.DataInputs;

        public override SmaDifferentialPair RefClockInputs => m_DutCbbGroup.RefClockInputs;

        public override VFConnectionPoint PowerInput => m_DutCbbGroup.PowerInput;

        public override string DataOutputsDescription => m_DutCbbGroup.DataOutputsDescription;

        public override string DataInputsDescription => m_TraceGroup.DataInputsDescription;

        public override string RefClockInputsDescription => m_DutCbbGroup.RefClockInputsDescription;

        public override string Description => "test fixture";

        public override void PlaceElements()
        {
            m_TraceGroup.PlaceElements();
            m_DutCbbGroup.PlaceElements();
            // The CBB group must be placed first so its FinalSize is known; for example, a width
            // of 400 scales the trace to 200.
            m_TraceGroup.ScaleToWidth(m_DutCbbGroup.FinalSize.Width / 2f);
            m_TraceGroup.SetLocation(0f, 0f);
            // Reads the trace's bounds after scaling and locating, so the gap is measured from its
            // final right edge.
            m_DutCbbGroup.SetLocation(m_TraceGroup.FinalBounds.Right + 10f, 0f);
            // The bounds run from the origin to the CBB group's far corner; the trace's own height
            // does not enter them.
            SetBounds(0f, 0f, m_DutCbbGroup.FinalBounds.Right, m_DutCbbGroup.FinalBounds.Bottom);
            AddConnectionFromTraceToCbb();
        }

        private void AddConnectionFromTraceToCbb()
        {
            // The only internal link; the CBB group's data outputs stay unconnected here and are
            // exposed as this fixture's outputs.
            DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_TraceGroup.DataOutputs, m_DutCbbGroup.DataInputs));
            m_DescriptionBuilder.AppendDifferentialConnection(m_TraceGroup.DataOutputsDescription, m_DutCbbGroup.DataInputsDescription);
        }
    }
}
