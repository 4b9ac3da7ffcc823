/*
 * Draws the N4915A ISI trace and picks its data and interference inputs for short or long channel
 * mode. In both modes the back right-side pair is the data output. UnterminatedConnectors reports
 * the interference pair of the mode in use, found by comparing the data input's name with each
 * mode's connector. The drawing is fixed, so placement does nothing.
 */
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class N4915TraceGroup : TraceGroup
    {
        private readonly N4915A m_N4915A;
        private readonly SmaDifferentialPair m_DataInputs;
        private readonly SmaDifferentialPair m_DataOutputs;
        private readonly SmaDifferentialPair m_InterferenceInputs;
        private readonly string m_Description;

        public N4915TraceGroup (PCIeConnectionConfiguration config)
            : base ()
        {
            // Only Short_Channel and Long_Channel are accepted; any other mode throws before an
            // instrument is created.
            if (config.ChannelMode == PCIeConnections_ChannelModeE.Short_Channel)
            {
                m_N4915A = new N4915A(SetupCreator.RootFolder);
                m_DataInputs = m_N4915A.ShortChannelDataIn;
                m_InterferenceInputs = m_N4915A.ShortChannelInterferenceIn;
            }
            else if (config.ChannelMode == PCIeConnections_ChannelModeE.Long_Channel)
            {
                m_N4915A = new N4915A(SetupCreator.RootFolder);
                m_DataInputs = m_N4915A.LongChannelDataIn;
                m_InterferenceInputs = m_N4915A.LongChannelInterferenceIn;
            }
            else
            {
                throw new VFInstrumentCommandNotSupportedException();
            }

            // Runs after the branch because both modes share this output and both need m_N4915A to
            // be set.
            m_DataOutputs = m_N4915A.Back_RightSide;
            this.m_DrawingObjects.Add(this.m_N4915A);
            this.m_Description = this.m_N4915A.Description;
        }

        public override SmaDifferentialPair DataOutputs
        {
            get
            {
                return m_DataOutputs;
            }
        }

        public override SmaDifferentialPair DataInputs
        {
            get { return m_DataInputs; }
        }

        public override SmaDifferentialPair InterferenceInputs
        {
            get
            {
                return this.m_InterferenceInputs;
            }
        }

        public override string Description
        {
            get
            {
                return this.m_Description;
            }
        }

        /// <summary>
        /// Replaces TraceGroup's empty default. The test compares positive connector names, not
        /// references. For example, a long channel setup matches the first test and returns the
        /// positive and negative long channel interference points.
        /// </summary>
        public override List<VFConnectionPoint> UnterminatedConnectors
        {
            get
            {
                if (this.DataInputs.Positive.Name == m_N4915A.LongChannelDataIn.Positive.Name)
                {
                    return new List<VFConnectionPoint> { this.m_N4915A.LongChannelInterferenceIn.Positive, this.m_N4915A.LongChannelInterferenceIn.Negative};
                }

                if (this.DataInputs.Positive.Name == m_N4915A.ShortChannelDataIn.Positive.Name)
                {
                    return new List<VFConnectionPoint> { this.m_N4915A.ShortChannelInterferenceIn.Positive, this.m_N4915A.ShortChannelInterferenceIn.Negative };
                }

                // Reached only if the data input name matches neither mode's connector.
                throw new VFInstrumentCommandNotSupportedException();

            }
        }

        public override void PlaceElements()
        {
            //N4915 drawing is fixed so nothing to do here
        }
    }
}
