/*
 * Wraps a pick-off tee group made with the name "PickUpTees" as a trace group, forwarding its data
 * pairs and using its DC inputs as interference inputs. PlaceElements adds the tee group and then
 * lets it lay out its own children.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
	public class PickUpTeeTraceGroup : TraceGroup
	{
		private readonly PickOffTeeGroup m_PickUpTeeGroup;
		public PickUpTeeTraceGroup()
		{
			m_PickUpTeeGroup = PickOffTeeGroup.Make("PickUpTees");
		}
		public override SmaDifferentialPair DataOutputs => m_PickUpTeeGroup.DataOutputs;
		public override SmaDifferentialPair DataInputs => m_PickUpTeeGroup.DataInputs;
		public override SmaDifferentialPair InterferenceInputs => m_PickUpTeeGroup.DcInputs;
		public override string Description => "Pick-Up Tees";
		public override void PlaceElements()
		{
			m_DrawingObjects.Add(m_PickUpTeeGroup);
			m_PickUpTeeGroup.PlaceElements();
		}
	}
}
