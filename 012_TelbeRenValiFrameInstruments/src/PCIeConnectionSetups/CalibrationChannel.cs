/*
 * Abstract base for a calibration channel drawn as a group. Subclasses supply the differential
 * data pairs and a description; the default input and output descriptions put an Rx or Tx label in
 * front of that description.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
	public abstract class CalibrationChannel : Group, ISmaDataReceiver, ISmaDataTransmitter, IDescribable
	{
		public abstract SmaDifferentialPair DataInputs { get; }
		public abstract SmaDifferentialPair DataOutputs { get; }
		public abstract string Description { get; }

		public virtual string DataOutputsDescription
		{
			get { return "Tx+ and Tx- of " + Description; }
		}

		public virtual string DataInputsDescription
		{
			get { return "Rx+ and Rx- of " + Description; }
		}
	}
}
