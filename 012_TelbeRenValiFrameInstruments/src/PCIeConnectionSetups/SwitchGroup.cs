/*
 * Models a switch drawn from the Switch.vfi image, scaled to 320 wide, as both a data receiver and
 * a transmitter. Each pair property builds a new SmaDifferentialPair from two named points of the
 * image on every read. Each description string starts with "Switch".
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
	public class SwitchGroup : Group, ISmaDataReceiver, ISmaDataTransmitter
	{
		public SwitchGroup(string root)
		: base("Instruments\\Switch.vfi", root)
		{
			ScaleToWidth(320);
		}
		/// <summary>
		/// Primary pairs use the "In" points and secondary pairs the "Out" points; the secondary
		/// outputs come from the Rx points and the secondary inputs from the Tx points.
		/// </summary>
		public SmaDifferentialPair DataOutputs => new SmaDifferentialPair(GetPointFromName("Tx+ In"), GetPointFromName("Tx- In"));
		public SmaDifferentialPair DataInputs => new SmaDifferentialPair(GetPointFromName("Rx+ In"), GetPointFromName("Rx- In"));
		public SmaDifferentialPair SecondaryDataOutputs => new SmaDifferentialPair(GetPointFromName("Rx+ Out"), GetPointFromName("Rx- Out"));
		public SmaDifferentialPair SecondaryDataInputs => new SmaDifferentialPair(GetPointFromName("Tx+ Out"), GetPointFromName("Tx- Out"));
		public string SwitchDescription => "Switch";
		public override void PlaceElements()
		{

		}
		public string DataOutputsDescription => SwitchDescription + " Tx+ and Tx- Outputs";
		public string DataInputsDescription => SwitchDescription + " Rx+ and Rx- Inputs";
		public string SecondaryDataInputsDescription => SwitchDescription + " Tx+ and Tx- Inputs";
		public string SecondaryDataOutputsDescription => SwitchDescription + " Rx+ and Rx- Outputs";
	}
}
