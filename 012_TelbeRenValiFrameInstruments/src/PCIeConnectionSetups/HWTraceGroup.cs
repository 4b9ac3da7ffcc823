/*
 * Represents a trace in a connection diagram as a hardware trace image with a caption centered on
 * it. The image's Tx and Rx pairs serve as the group's data outputs and inputs. The static
 * factories build the caption text and pass it to the private constructor, which also sets
 * TraceName to that caption.
 */
using System;
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
	public class HWTraceGroup : TraceGroup
	{
		static protected readonly Font m_DefaultFont = new Font(new Font("Arial", 30), FontStyle.Regular);
		private readonly HWTrace m_HWTrace;
		private readonly VFText m_Text;
		public static HWTraceGroup GetAsHardwareTraceGroup(int traceNumber, PCIeConnections_VersionE version)
		{
			return new HWTraceGroup(GetHardwareTraceName(traceNumber, version));
		}
		public static HWTraceGroup GetAsTwoHardwareTracesGroup(int firstTraceNumber, int secondTraceNumber, PCIeConnections_VersionE version = PCIeConnections_VersionE.Gen4)
		{
			// The two names are joined by " and " plus a line break, so the caption spans two
			// lines.
			return new HWTraceGroup(GetHardwareTraceName(firstTraceNumber, version) + " and " + Environment.NewLine + GetHardwareTraceName(secondTraceNumber, version));
		}
		static private string GetHardwareTraceName(int traceNumber, PCIeConnections_VersionE version = PCIeConnections_VersionE.Gen4)
		{
			// Gen4 gives, for example, "HW Trace No. 3"; any other version gives "Lane No. 3".
			string begin = version == PCIeConnections_VersionE.Gen4 ? "HW Trace" : "Lane";
			return $"{begin} No. {traceNumber}";
		}
		public static HWTraceGroup GetAsVarIsiPairGroup(int traceNumber)
		{
			return new HWTraceGroup($"Var. ISI Pair No. {traceNumber}");
		}
		private HWTraceGroup(string traceText)
		{
			m_HWTrace = new HWTrace(SetupCreator.RootFolder);
			m_Text = new VFText("Trace Description", m_DefaultFont, traceText);
			TraceName = Description;
		}
		public override SmaDifferentialPair DataOutputs => m_HWTrace.Tx;
		public override SmaDifferentialPair DataInputs => m_HWTrace.Rx;
		public override string Description => m_Text.Text;
		public override void PlaceElements()
		{
			m_DrawingObjects.Add(m_HWTrace);
			m_HWTrace.Zindex = 0;
			m_Text.Zindex = 5;
			// Halves the trace's Right and Bottom, which is the trace's center only while its left
			// and top lie at zero; for example, Right 400 and a text 100 wide give x = 200 - 50 =
			// 150.
			m_Text.SetLocation((m_HWTrace.FinalBounds.Right) * 0.5f - m_Text.FinalSize.Width * 0.5f , (m_HWTrace.FinalBounds.Bottom) * 0.5f - m_Text.FinalSize.Height * 0.5f);
			m_Text.Align = StringAlignment.Center;
			m_DrawingObjects.Add(m_Text);
		}
	}
}
