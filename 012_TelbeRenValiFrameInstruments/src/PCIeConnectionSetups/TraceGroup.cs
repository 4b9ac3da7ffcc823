/*
 * Base for the ISI trace groups that sit between generator and receiver, providing data input and
 * output pairs, a trace name and a description. The description properties build their text from
 * the abstract pairs and Description, so subclasses only supply connectors. By default there are
 * no unterminated connectors, and reading the interference inputs throws unless a subclass
 * overrides them.
 */
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public abstract class TraceGroup : Group, ISmaDataTransmitter, ISmaDataReceiver, IDescribable
    {
        public virtual string TraceName { get; protected set; }
        public abstract SmaDifferentialPair DataOutputs { get; }
        public abstract SmaDifferentialPair DataInputs { get; }
        public virtual List<VFConnectionPoint> UnterminatedConnectors
        {
            get { return new List<VFConnectionPoint>();}
        }

        public virtual SmaDifferentialPair InterferenceInputs {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public virtual string DataOutputsDescription
        {
            get
            {
                // Example: pins named P and N on an instrument described as X give "P and N of X".
                return this.DataOutputs.Positive.Name + " and " + this.DataOutputs.Negative.Name + " of " + this.Description;
            }
        }

        public virtual string DataInputsDescription
        {
            get
            {
                return this.DataInputs.Positive.Name + " and " + this.DataInputs.Negative.Name + " of " + this.Description;
            }
        }

        public virtual string InterferenceInputsDescription
        {
            get
            {
                return "Interference Input of " + this.Description;
            }
        }

        public abstract string Description { get; }
    }
}
