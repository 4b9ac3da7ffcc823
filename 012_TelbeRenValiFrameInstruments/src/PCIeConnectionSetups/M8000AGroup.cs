/*
 * Builds the drawing and wiring instructions for a BERT setup around an M8020A or M8040A pattern
 * generator. The constructor reads the configuration to pick the generator model and the optional
 * parts: a trace group, a power divider for coupled AWG outputs, and a redriver with its own
 * divider. PlaceElements lays these parts out around the generator and fixes an accessories
 * connector. PlaceBlockingCaps then chains optional TTCs and blocking capacitors onto that
 * connector. AddConnections wires the resulting outputs onward and reads fields that PlaceElements
 * sets, so it must run after it.
 */
using System.Linq;

using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
	public class M8000AGroup : BertGroup
	{
		#region Member Fields

		/// <summary>
		/// The generator built by GetM8000; it is also added as a drawing object and reached
		/// through the M8000 cast for sizing.
		/// </summary>
		private readonly IM8000 m_M8000A;

		private BlockingCapacitor m_BlockCapPos;
		private BlockingCapacitor m_BlockCapNeg;
		private SmaDifferentialPair m_BlockCapOutputs;
		private readonly string m_BlockCapType;

		private BlockingCapacitor m_AwgBlockCapPos;
		private BlockingCapacitor m_AwgBlockCapNeg;
		private SmaDifferentialPair m_AwgBlockCapOutputs;
		private readonly bool m_AreAwgOutputsAvailable;
		private readonly bool m_RequireAwgBlockingCaps;

		private readonly PowerDividerGroup m_PowerDivider;

		private GenericTTC m_TtcPos;
		private GenericTTC m_TtcNeg;
		private readonly bool m_UseTtc;

		/// <summary>
		/// Set in PlaceElements to the pair that TTCs or blocking caps attach to: the power
		/// divider's right connectors when coupled AWG outputs exist, otherwise the generator's
		/// selected data output.
		/// </summary>
		private SmaDifferentialPair m_AccessoriesConnector;
		private string m_AccessoriesDescription;

		private readonly TraceGroup m_TraceGroup;
		private readonly bool m_UseTrace;
		private readonly bool m_IsEqTxTest;
		private readonly bool m_IsM8020A;
		/// <summary>
		/// Vertical offset of the trace group; it is set to 25 only in the trace-only layout and
		/// stays 0 after the power divider layout.
		/// </summary>
		private float m_TraceYPosition;
		
		private readonly bool m_NeedAnalyzer;

		private readonly string m_AwgFirstCoupledChannelIdentifier;

		private readonly M8047A m_Redriver;
		private readonly PowerDividerGroup m_RedriverPowerDivider;

		#endregion

		#region Constructor

		private VFDrawingInstrument M8000
		{
			get
			{
				return m_M8000A as VFDrawingInstrument;
			}
		}

		public M8000AGroup(PCIeConnectionConfiguration config)
		{
			m_M8000A = this.GetM8000(config);
			m_IsEqTxTest = config.IsEqTxTest;
			m_IsM8020A = config.DataGeneratorType == DataGeneratorE.JBERT_M8020A;
			m_BlockCapType = GetBlockCapType(config.DataGeneratorType);

			// No_Trace and M8041A_0G5 both leave m_UseTrace false and m_TraceGroup null, so every
			// later trace branch is skipped.
			if (config.Trace == PCIeAllTracesE.No_Trace ||
				config.Trace == PCIeAllTracesE.M8041A_0G5)
			{
				// Ignore unused traces.
			}
			else
			{
				m_UseTrace = true;
				m_TraceGroup = TraceGroupFactory.Get(config);
				m_DrawingObjects.Add(m_TraceGroup);
			}

			// Any coupled AWG channel adds a power divider; only the first identifier is kept, and
			// CoupledAwgOutputs uses it.
			if (config.CoupledAwgOutputChannelIdentifiers.Count > 0)
			{
				m_PowerDivider = PowerDividerGroup.Make(
					SetupCreator.RootFolder,
					"Instruments\\Photographic\\M8045A-803.vfi",
					"M8045A-803");
				m_DrawingObjects.Add(m_PowerDivider);
				m_AwgFirstCoupledChannelIdentifier = config.CoupledAwgOutputChannelIdentifiers.First().Item1;
			}

			// Calibration setups get neither the redriver nor the analyzer clock and link wiring
			// in AddConnections.
			m_NeedAnalyzer = !config.IsCalibration;
			if (m_NeedAnalyzer && config.UseRedriver)
			{
				m_Redriver = new M8047A(
					SetupCreator.RootFolder,
					config.RedriverIdentifier,
					"Instruments\\Photographic\\M8047A.vfi");
				this.DrawingObjects.Add(m_Redriver);

				// The redriver gets its own power divider only outside EqTx tests; the divider is
				// rotated 180 degrees and mirrored vertically after it is created.
				if(m_IsEqTxTest == false)
				{
					m_RedriverPowerDivider = PowerDividerGroup.Make(VFRotateAction.NONE, SetupCreator.RootFolder, "Instruments\\Photographic\\M8045A-803.vfi", "");
					m_RedriverPowerDivider.TransformPowerDividers(new VFTransformActions(VFRotateAction.ROTATE_180, VFMirrorAction.MIRROR_VERTICAL));
					this.DrawingObjects.Add(m_RedriverPowerDivider);
				}
			}

			m_UseTtc = config.UseM8040TransitionTimeConverter;
			m_AreAwgOutputsAvailable = config.CoupledAwgOutputChannelIdentifiers.Count > 0;
			m_RequireAwgBlockingCaps = config.DataGeneratorType == DataGeneratorE.JBERT_M8020A;
			m_DrawingObjects.Add((VFDrawingObject)m_M8000A);
		}

		/// <summary>
		/// Only the two JBERT generator types are supported; any other type throws
		/// NotSupportedException before anything else is built.
		/// </summary>
		private IM8000 GetM8000(PCIeConnectionConfiguration config)
		{
			if (config.DataGeneratorType == DataGeneratorE.JBERT_M8020A)
			{
				return GetM8020A(config);
			}
			else if (config.DataGeneratorType == DataGeneratorE.JBERT_M8040A)
			{
				return GetM8040A(config);
			}
			else
			{
				throw new System.NotSupportedException();
			}
		}

		/// <summary>
		/// With no coupled AWG channels a plain M8020A is built; otherwise the AWG variant receives
		/// the coupled identifiers.
		/// </summary>
		private IM8000 GetM8020A(PCIeConnectionConfiguration config)
		{
			if (config.CoupledAwgOutputChannelIdentifiers.Count == 0)
			{
				return new M8020A(
					SetupCreator.RootFolder,
					config.DataGeneratorOutputChannelName,
					config.DataGeneratorInputChannelName,
					false);
			}
			else
			{
				return new M8020AAwg(
					SetupCreator.RootFolder,
					config.DataGeneratorOutputChannelName,
					config.DataGeneratorInputChannelName,
					null,
					config.CoupledAwgOutputChannelIdentifiers,
					false);
			}
		}

		private IM8000 GetM8040A(PCIeConnectionConfiguration config)
		{
			return new M8040A(
				SetupCreator.RootFolder,
				config.DataGeneratorOutputChannelName,
				config.DataGeneratorInputChannelName,
				null,
				config.CoupledAwgOutputChannelIdentifiers,
				config.M8040ModuleConfiguration);
		}

		/// <summary>
		/// Gives the blocking capacitor model named in the instructions. Its default case cannot be
		/// reached from the constructor, because GetM8000 has already rejected other types.
		/// </summary>
		private string GetBlockCapType(DataGeneratorE generatorType)
		{
			switch (generatorType)
			{
				case DataGeneratorE.JBERT_M8020A:
					return "N9398C";
				case DataGeneratorE.JBERT_M8040A:
					return "N9398F/G";
				default:
					throw new System.NotImplementedException(string.Format("{0}", generatorType));
			}
		}

		#endregion Constructor

		public override void PlaceElements()
		{
			// The generator is placed and scaled first because every later position derives from
			// its size and its data output location.
			m_M8000A.PlaceElements();

			this.M8000.ScaleToWidth(PCIeConnections.DefaultInstrumentWidth);
			m_DescriptionBuilder.Append(m_M8000A.ConnectionInstructions);
			if (m_PowerDivider != null)
			{
				m_PowerDivider.SwitchPositiveAndNegative();

				// The scale factor is the divider width divided by the generator width, then by 3;
				// a 300-wide divider and a 900-wide generator give about 0.111.
				m_PowerDivider.Scale(m_PowerDivider.Bounds.Width / (this.M8000.Size.Width) / 3);
                // The divider is set at y 0, a ninth of the generator width left of the positive
                // data output; an output at x 500 on a 900-wide generator gives x 400.
                m_PowerDivider.SetLocation(m_M8000A.SelectedDataOutput.Positive.FinalLocation.X - this.M8000.Size.Width / 9, 0);
                m_PowerDivider.PlaceElements();

				m_M8000A.SelectedDataOutput.Negative.PreferredAngle = 0;
				m_M8000A.SelectedDataOutput.Positive.PreferredAngle = 0;

                DrawingObjects.AddObjects(
					SmaDifferentialConnection.MakeAutoShaped(
					m_M8000A.SelectedDataOutput,
					    m_PowerDivider.LeftConnectors));

				string leftConnectorNames = GetConnectorNames(m_M8000A.SelectedDataOutput) + " of the " + m_M8000A.Description;
				string powerDividerName = "the data input connectors of the " + m_PowerDivider.Description;
                m_DescriptionBuilder.AppendDifferentialConnection(leftConnectorNames, powerDividerName);

				// The coupled AWG outputs go to the divider's bottom connectors, and the divider's
				// right connectors then become the accessories connector.
				DrawingObjects.AddObjects(
					SmaDifferentialConnection.MakeAutoShaped(
						this.CoupledAwgOutputs,
					    m_PowerDivider.BottomConnectors));

				string interferenceLeftConnectorNames = GetConnectorNames(this.CoupledAwgOutputs) + " of the " + m_M8000A.Description;
				string interferenceInputName = "the interference input connectors of the " + m_PowerDivider.Description;
				m_DescriptionBuilder.AppendDifferentialConnection(interferenceLeftConnectorNames, interferenceInputName);

				m_AccessoriesConnector = m_PowerDivider.RightConnectors;
				m_AccessoriesDescription = "the output connectors of the " + m_PowerDivider.Description;

				// The generator is moved to 10 units below the divider's bottom edge.
				this.M8000.SetLocation(0, m_PowerDivider.Bounds.Bottom + 10);
			}
			else if (m_UseTrace)
			{
				m_AccessoriesConnector = m_M8000A.SelectedDataOutput;
				m_AccessoriesDescription = "DATA OUT and DATA OUT BAR of " + m_M8000A.Description;

				// This scaling fixes the trace group's height, which positions the generator below
				// it; the group is scaled again after its own PlaceElements further down.
				m_TraceGroup.ScaleToWidth(0.50f * (this.M8000.FinalSize.Width));
				m_TraceYPosition = 25;
				// An invisible zero-width rectangle from y 0 to 25 keeps the space above the trace
				// group inside the drawn objects.
				AddDummyRectangle(0, 0, 0, m_TraceYPosition);
				// For example, a trace group 120 high puts the generator's top at 145.
				this.M8000.SetLocation(0, m_TraceGroup.FinalSize.Height + m_TraceYPosition);
			}
			else
			{
				m_AccessoriesConnector = m_M8000A.SelectedDataOutput;
				m_AccessoriesDescription = "DATA OUT and DATA OUT BAR of " + m_M8000A.Description;

				this.M8000.SetLocation(0, 0);
			}

			if(m_Redriver != null)
			{
				// The redriver is a quarter of the generator width, starts 40% across it and sits
				// 10 below it; a generator at x 0 that is 800 wide gives a 200-wide redriver at x
				// 320.
				m_Redriver.ScaleToWidth(this.M8000.FinalSize.Width / 4);
				float redriverLeft = this.M8000.FinalLocation.X + this.M8000.FinalSize.Width * 0.4f;
				float redriverTop = this.M8000.FinalBounds.Bottom + 10;
				m_Redriver.SetLocation(redriverLeft, redriverTop);

				if(m_RedriverPowerDivider != null)
				{
					// The divider matches the redriver's width, and its left edge is 1.1 divider
					// widths left of the generator's right edge, level with the redriver's top.
					m_RedriverPowerDivider.ScaleToWidth(m_Redriver.FinalSize.Width);
					m_RedriverPowerDivider.SetLocation(
						this.M8000.FinalBounds.Right - 1.1f*m_RedriverPowerDivider.FinalSize.Width,
						m_Redriver.Bounds.Top);
				}
			}

			if (m_UseTrace)
			{
				// The group is placed only after the generator's location is final, so its right
				// edge lines up with the generator's right edge.
				m_TraceGroup.PlaceElements();
				m_TraceGroup.ScaleToWidth(0.50f * (this.M8000.FinalSize.Width));
				m_TraceGroup.SetLocation(
					this.M8000.FinalBounds.Right - m_TraceGroup.FinalSize.Width,
					m_TraceYPosition);
			}

			// PlaceBlockingCaps needs m_AccessoriesConnector, which was set in every branch above.
			PlaceBlockingCaps();
			PlaceTerminations();
		}

		private void AddDummyRectangle(float x, float y, float width, float height)
		{
			var rect = new VFRectangleOutline();
			rect.SetBounds(x, y, width, height);
			rect.LineColor = System.Drawing.Color.Transparent;
			this.DrawingObjects.Add(rect);
		}

		private string GetConnectorNames(SmaDifferentialPair connectionPoint)
		{
			return connectionPoint.Positive.Name + " and " + connectionPoint.Negative.Name;
		}

		/// <summary>
		/// Optional TTCs are mounted on the accessories connector, then blocking caps on whatever
		/// comes out of them. The last pair is stored in m_BlockCapOutputs for DataOutputs and
		/// AddConnections.
		/// </summary>
		private void PlaceBlockingCaps()
		{
			SmaDifferentialPair connector;
			string outputConnectorDescription;

			if (m_UseTtc == true)
			{
				m_TtcPos = GenericTTC.Create(m_AccessoriesConnector.Positive);
				m_TtcNeg = GenericTTC.Create(m_AccessoriesConnector.Negative);

				m_DrawingObjects.Add(m_TtcPos);
				m_DrawingObjects.Add(m_TtcNeg);

				m_DescriptionBuilder.AppendLineNeutral("- Mount the 21 ps K+L TTCs to " + m_AccessoriesDescription + ".");

				connector = new SmaDifferentialPair(m_TtcPos.Output, m_TtcNeg.Output);
				outputConnectorDescription = "data ouputs of the 21 ps K+L TTCs";
			}
			else
			{
				connector = m_AccessoriesConnector;
				outputConnectorDescription = m_AccessoriesDescription;
			}

			// Caps are mounted for the M8020A and for any non-EqTx test; only an M8040A EqTx test
			// skips them and passes the connector straight through.
			if(m_IsM8020A || !m_IsEqTxTest)
			{
				m_BlockCapPos = BlockingCapacitor.Create(connector.Positive);
				m_BlockCapNeg = BlockingCapacitor.Create(connector.Negative);

				m_DrawingObjects.Add(m_BlockCapPos);
				m_DrawingObjects.Add(m_BlockCapNeg);

				m_DescriptionBuilder.AppendLineNeutral("- Mount the " + m_BlockCapType + " blocking capacitors to " + outputConnectorDescription + ".");

				m_BlockCapOutputs = new SmaDifferentialPair(m_BlockCapPos.Output, m_BlockCapNeg.Output);
			}
			else
			{
				m_BlockCapOutputs = connector;
				m_DescriptionBuilder.AppendDifferentialConnection(m_AccessoriesDescription, "Rx M8045A-803 Power Dividers");
			}

			// The AWG outputs get their own caps only when coupled AWG channels exist and the
			// generator is an M8020A.
			if (m_AreAwgOutputsAvailable && m_RequireAwgBlockingCaps)
			{
				SmaDifferentialPair AwgConnector = this.CoupledAwgOutputs;

				m_AwgBlockCapPos = BlockingCapacitor.Create(AwgConnector.Positive);
				m_AwgBlockCapNeg = BlockingCapacitor.Create(AwgConnector.Negative);

				m_DrawingObjects.Add(m_AwgBlockCapPos);
				m_DrawingObjects.Add(m_AwgBlockCapNeg);

				m_DescriptionBuilder.AppendLineNeutral("- Mount the " + m_BlockCapType + " blocking capacitors to AWG Outputs.");

				m_AwgBlockCapOutputs = new SmaDifferentialPair(m_AwgBlockCapPos.Output, m_AwgBlockCapNeg.Output);
			}
		}

		public override void AddConnections()
		{
			if(m_UseTrace)
			{
				m_DescriptionBuilder.AppendDifferentialConnection("the " + m_BlockCapType + " blocking capacitors", m_TraceGroup.DataInputsDescription);
				this.DrawingObjects.AddConnectionsOnTop(SmaDifferentialConnection.MakeAutoShaped(m_BlockCapOutputs, m_TraceGroup.DataInputs));

				this.DrawingObjects.AddConnectionsOnTop(m_TraceGroup.GetConnections());
				m_DescriptionBuilder.Append(m_TraceGroup.ConnectionInstructions);
			}

			// The redriver chain runs from the divider outputs to the redriver inputs and on to
			// the generator's selected data input; DataInputs exposes the front of this chain.
			if(m_Redriver != null)
			{
				// The base description is used because this class's override would name the
				// redriver side instead of the generator.
				m_DescriptionBuilder.AppendDifferentialConnection(m_Redriver.DataOutputsDescription, base.DataInputsDescription);
				this.DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_Redriver.DataOutputs, m_M8000A.SelectedDataInput));

				if (m_RedriverPowerDivider != null)
				{
					m_DescriptionBuilder.AppendDifferentialConnection(m_RedriverPowerDivider.DataOutputsDescription, m_Redriver.DataInputsDescription);
					this.DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(
						m_RedriverPowerDivider.DataOutputs,
						m_Redriver.DataInputs));
				}
			}

			// Only an M8040A with an analyzer gets the clock and link trigger wiring.
			if (m_NeedAnalyzer && m_M8000A is M8040A)
			{
				var m8040 = m_M8000A as M8040A;
				m_DescriptionBuilder.AppendLineTrigger("- Connect Clk Output of output channel to Clk Input of M8046A.");
				DrawingObjects.Add(SmaConnection.MakeTriggerConnectionAutoShaped(
					m8040.SelectedDataClkOutput,
					m8040.AnalyzerClkInput));

				m_DescriptionBuilder.AppendLineTrigger("- Connect Link Output of output channel to Link Input of M8046A using the M8041-61601 cable.");
				DrawingObjects.Add(SmaConnection.MakeTriggerConnectionAutoShaped(
					m8040.SelectedDataLinkOutput,
					m8040.AnalyzerLinkInput));
			}
		}

		/// <summary>
		/// The trace group's outputs when traces are used; otherwise m_BlockCapOutputs, which is
		/// set only in PlaceBlockingCaps.
		/// </summary>
		public override SmaDifferentialPair DataOutputs
		{ get { return m_UseTrace ? m_TraceGroup.DataOutputs : m_BlockCapOutputs; } }
		/// <summary>
		/// The front of the input chain: the generator input without a redriver, the redriver input
		/// without its divider, otherwise the divider's right connectors.
		/// </summary>
		public override SmaDifferentialPair DataInputs
		{ get { return m_Redriver == null ? m_M8000A.SelectedDataInput : (m_RedriverPowerDivider == null ? m_Redriver.DataInputs : m_RedriverPowerDivider.RightConnectors); } }
		public override string DataInputsDescription
		{ get { return m_Redriver == null ? base.DataInputsDescription : (m_RedriverPowerDivider == null ? m_Redriver.DataInputsDescription : m_RedriverPowerDivider.SecondaryDataOutputsDescription); } }

		/// <summary>
		/// Pairs the positive connector of each of the two channels returned for the first coupled
		/// identifier, Item1 as positive and Item2 as negative. The identifier is set only when
		/// coupled AWG channels exist.
		/// </summary>
		public SmaDifferentialPair CoupledAwgOutputs
		{
			get
			{
				return new SmaDifferentialPair(
					m_M8000A.GetCoupledAwgChannel(m_AwgFirstCoupledChannelIdentifier).Item1.Positive,
					m_M8000A.GetCoupledAwgChannel(m_AwgFirstCoupledChannelIdentifier).Item2.Positive);
			}
		}

		public override SmaDifferentialPair TriggerOutputs
		{ get { return m_M8000A.TriggerOutputs; } }
		public override VFConnectionPoint FirstTriggerInput
        { get { return m_M8000A.SysInA; } }
		public override VFConnectionPoint RefClkInput
		{ get { return m_M8000A.RefClkInput; } }
		public override VFConnectionPoint RefClkOutput
		{ get { return m_M8000A.RefClkOutput; } }
		public override VFConnectionPoint CtrlAOutput
		{ get { return m_M8000A.CtrlAOutput; } }
		public override string DataOutputsDescription
		{ get { return m_UseTrace ? m_TraceGroup.DataOutputsDescription : "the " + m_BlockCapType + " blocking capacitors"; } }
        public override string TriggerInputDescription
        { get { return m_M8000A.Description + " SYS IN A"; } }
        public override string RefClkInputDescription
        { get { return m_M8000A.Description + " REF CLK IN"; } }

		/// <summary>
		/// Collects connectors that need termination: the unselected generator outputs, the trace
		/// group's open connectors, and the redriver divider's top pair, which this class never
		/// connects.
		/// </summary>
		public override System.Collections.Generic.List<VFConnectionPoint> UnterminatedConnectors
		{
			get
			{
				var ret = new System.Collections.Generic.List<VFConnectionPoint>();
				ret.AddRange(m_M8000A.UnselectedDataOutputs);
				if (m_UseTrace)
				{
					ret.AddRange(m_TraceGroup.UnterminatedConnectors);
				}

				if (m_RedriverPowerDivider != null)
				{
					ret.Add(m_RedriverPowerDivider.TopConnectors.Positive);
					ret.Add(m_RedriverPowerDivider.TopConnectors.Negative);
				}

				return ret;
			}
		}

		public override string BertDescription
		{
			get { return m_M8000A.Description; }
		}
	}
}
