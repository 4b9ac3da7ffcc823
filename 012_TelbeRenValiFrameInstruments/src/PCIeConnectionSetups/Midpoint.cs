/*
 * Builds a small drawing instrument that stands between two SMA differential pairs, with one input
 * pair and one output pair of connection points. The constructor reads the final locations of both
 * pairs, so they must already be placed when it is called. The positive points sit at the origin,
 * and each negative point is offset by the difference between the half-distances of the positive
 * and negative legs. PlaceElements does nothing.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    /// <summary>
    /// This class is used by PCIe boards and switch boards to define midpoints when calibrating the setups as required in the PCIe specification.
    /// </summary>
    public class Midpoint : VFDrawingInstrument, ISmaDataReceiver, ISmaDataTransmitter
    {
        private readonly string m_Description;
        private readonly SmaDifferentialPair m_DataInputs;
        private readonly SmaDifferentialPair m_DataOutputs;

        public Midpoint(SmaDifferentialPair pairFrom, SmaDifferentialPair pairTo)
        {
            float xMidOffset, yMidOffset;
            // Worked example: positive legs at X 0 and 100 and negative legs at X 10 and 110 give
            // xMid 50 and xMidOffset 50, so the negative point lands at X 0.
            var xMid = 0.5f * (pairTo.Positive.FinalLocation.X - pairFrom.Positive.FinalLocation.X);
            xMidOffset = 0.5f * (pairTo.Negative.FinalLocation.X - pairFrom.Negative.FinalLocation.X);
            var yMid = 0.5f * (pairTo.Positive.FinalLocation.Y - pairFrom.Positive.FinalLocation.Y);
            yMidOffset = 0.5f * (pairTo.Negative.FinalLocation.Y - pairFrom.Negative.FinalLocation.Y);
            var cpPositive = new VFConnectionPoint(0, 0, "Midpoint Positive");
            var cpNegative = new VFConnectionPoint(xMid - xMidOffset, yMid - yMidOffset, "Midpoint Negative");
            m_DataInputs = new SmaDifferentialPair(cpPositive, cpNegative);
            // The output side gets its own point objects at the same coordinates, so inputs and
            // outputs are separate points.
            cpPositive = new VFConnectionPoint(0, 0, "Midpoint Positive");
            cpNegative = new VFConnectionPoint(xMid - xMidOffset, yMid - yMidOffset, "Midpoint Negative");
            m_DataOutputs = new SmaDifferentialPair(cpPositive, cpNegative);

            // Inputs point up (-90) and outputs point down (90).
            m_DataInputs.Positive.PreferredAngle = m_DataInputs.Negative.PreferredAngle = -90;
            m_DataOutputs.Positive.PreferredAngle = m_DataOutputs.Negative.PreferredAngle = 90;
            m_Description = "Midpoint";
            AddConnectionPoint(m_DataInputs.Positive);
            AddConnectionPoint(m_DataInputs.Negative);
            AddConnectionPoint(m_DataOutputs.Positive);
            AddConnectionPoint(m_DataOutputs.Negative);
        }

        public void PlaceElements()
        {
        }

        public string Description => m_Description;
        public SmaDifferentialPair DataInputs => m_DataInputs;
        public string DataInputsDescription => Description;
        public SmaDifferentialPair DataOutputs => m_DataOutputs;
        public string DataOutputsDescription => Description;
    }
}
