/*
 * Groups two bias tees, one per leg of a differential pair, and exposes their RF inputs, RF
 * outputs and DC inputs as pairs. Instances come from Make, which builds the tees, places them and
 * stores a name-based text. The Description property returns the positive tee's description, and
 * the three description strings extend it.
 */
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class PickOffTeeGroup : Group, ISmaDataTransmitter, ISmaDataReceiver
    {
        private readonly BiasTee m_Positive;
        private readonly BiasTee m_Negative;

        private string m_Description;

        public static PickOffTeeGroup Make(string name = "")
        {
            PickOffTeeGroup group = new PickOffTeeGroup();
            group.PlaceElements();

            group.m_Description = "the " + name + " PickupTees";
            return group;
        }

        /// <summary>
        /// Private, so callers go through Make, which also places the tees.
        /// </summary>
        private PickOffTeeGroup()
        {
            m_Positive = new BiasTee(SetupCreator.RootFolder);
            m_Negative = new BiasTee(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_Positive);
            m_DrawingObjects.Add(m_Negative);
        }

        public SmaDifferentialPair DataOutputs
        {
            get
            {
                // Each access builds a new pair, with the positive tee first and the negative tee
                // second; the input pairs below follow the same order.
                return new SmaDifferentialPair(m_Positive.Output, m_Negative.Output);
            }
        }

        public string DataOutputsDescription
        {
            get
            {
                return "RF Outputs of " + Description;
            }
        }

        public SmaDifferentialPair DataInputs
        {
            get { return new SmaDifferentialPair(m_Positive.RfInput, m_Negative.RfInput); }
        }

        public string DataInputsDescription
        {
            get
            {
                return "Rf Inputs of " + Description;
            }
        }

        public SmaDifferentialPair DcInputs
        {
            get { return new SmaDifferentialPair(m_Positive.DcInput, m_Negative.DcInput); }
        }

        public string DcInputsDescription
        {
            get
            {
                return "DC Inputs of " + Description;
            }
        }

        public string Description
        {
            get { return m_Positive.Description; }
        }

        public override void PlaceElements()
        {
            // The positive tee is offset by one and a half times its own size, so a 40 by 20 tee
            // goes to (60, 30). The negative tee stays at the origin.
            m_Positive.SetLocation(new PointF(1.5f * m_Positive.Size.Width, 1.5f * m_Positive.Size.Height));
            m_Negative.SetLocation(new PointF(0, 0));
        }
    }
}
