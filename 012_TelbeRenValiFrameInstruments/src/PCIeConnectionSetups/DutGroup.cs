/*
 * Defines the common port and description surface of a device-under-test group. Subclasses supply
 * the data, reference clock and power connection points plus a Description. Every default
 * description string is built from that Description.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public abstract class DutGroup : Group, ISmaDataTransmitter, ISmaDataReceiver, ISinglePowerSink, IDescribable
    {
        public abstract SmaDifferentialPair DataOutputs { get; }
        public abstract SmaDifferentialPair DataInputs { get; }
        public abstract SmaDifferentialPair RefClockInputs { get; }
        public virtual SmaDifferentialPair OptionalDataOutputs => null;
        /// <summary>
        /// Each read returns a new, separate connection point, so two reads never yield the same
        /// object unless a subclass overrides this.
        /// </summary>
        public virtual VFConnectionPoint RefClockOutput => new VFConnectionPoint();
        public abstract VFConnectionPoint PowerInput { get; }

        public abstract string Description { get; }

        public virtual string DataOutputsDescription => "Tx+ and Tx- of " + Description;
        public virtual string OptionalDataOuputsDescription => "Optional Tx+ and Tx- of " + Description;
        public virtual string DataInputsDescription => "Rx+ and Rx- of " + Description;
        public virtual string RefClockInputsDescription => "reference clock input ports of " + Description;
        public virtual string RefClockOutputDescription => "reference clock output port of " + Description;
    }
}
