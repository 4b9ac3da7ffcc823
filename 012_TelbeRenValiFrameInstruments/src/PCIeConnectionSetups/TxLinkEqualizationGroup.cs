/*
 * Lays out and wires a Tx link equalization diagram: a BERT, a DUT, an oscilloscope, a power
 * supply and two power dividers, plus attenuators and blocking capacitors on the Rx path. The
 * constructor builds each instrument group from the configuration. Through the two Create methods
 * it also records which connector pair of each divider acts as input, scope output and DUT or BERT
 * output. PlaceElements positions the groups around the BERT and then creates the attenuators and
 * capacitors at the placed Rx divider outputs, so it must run before AddConnections.
 * AddConnections draws each cable and appends the matching instruction line to the description in
 * the same order.
 */
using System;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using PCIeProduct = TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
	public class TxLinkEqualizationGroup : Group
	{
		/// <summary>
		/// Image of the coupler, used as the divider image in both dividers when the generator is
		/// JBERT_M8040A.
		/// </summary>
		private const string m_CouplerPath = "Instruments\\Photographic\\M8045A-803.vfi";
		private readonly CaptionGroup m_CaptionGroup;
		protected PowerSupplyGroup m_PowerSupplyGroup;
		protected DsoGroup m_DsoGroup;
		protected Attenuator m_AttenuatorPositive;
		protected Attenuator m_AttenuatorNegative;
		protected BlockingCapacitor m_BlockingCapacitorPositive;
		protected BlockingCapacitor m_BlockingCapacitorNegative;
		protected PowerDividerGroup m_PowerDividerRx;
		protected PowerDividerGroup m_PowerDividerTx;
		protected BertGroup m_BertGroup;
		protected DutGroup m_DutGroup;
		/// <summary>
		/// Set by CreateRxPowerDivider: the pair fed by the BERT, the pair cabled to the scope, and
		/// the pair that leads through attenuators and capacitors to the DUT.
		/// </summary>
		private SmaDifferentialPair m_RxPowerDividerInput;
		private SmaDifferentialPair m_RxPowerDividerScopeOutput;
		private SmaDifferentialPair m_RxPowerDividerDutOutput;
		/// <summary>
		/// Set by CreateTxPowerDivider: the pair fed by the DUT, the pair cabled to the scope, and
		/// the pair returned to the BERT data inputs.
		/// </summary>
		private SmaDifferentialPair m_TxPowerDividerInput;
		private SmaDifferentialPair m_TxPowerDividerScopeOutput;
		private SmaDifferentialPair m_TxPowerDividerBertOutput;
		/// <summary>
		/// True only for the GenericEndPoint product type; it selects which reference clock wiring
		/// AddConnections draws.
		/// </summary>
		private readonly bool m_DutIsEndPoint;
		/// <summary>
		/// When false, the clock instructions add a note on when the -6dB attenuators may be left
		/// out.
		/// </summary>
		private readonly bool m_IsCem;
		/// <summary>
		/// Adds every group here to m_DrawingObjects once. The attenuators and blocking capacitors
		/// are not made here, because they depend on where the Rx divider ends up after placement.
		/// </summary>
		public TxLinkEqualizationGroup(PCIeConnectionConfiguration config)
		{
			m_IsCem = config.Cem;

			m_CaptionGroup = new CaptionGroup(new CaptionLineBlockingCapacitor(), new CaptionLineAttenuator(), new CaptionLineTermination());
			m_DrawingObjects.Add(m_CaptionGroup);

			m_BertGroup = GeneratorGroupFactory.Get(config);
			m_DrawingObjects.Add(m_BertGroup);

			m_DutIsEndPoint = config.PCIeProductType == PCIeProduct.PCIeProductTypeE.GenericEndPoint;
			m_DutGroup = DutGroupFactory.Get(config);
			m_DrawingObjects.Add(m_DutGroup);

			m_PowerSupplyGroup = PowerSupplyGroupFactory.Get(config.UsePowerSwitch, config.PowerSwitchChannel);
			m_DrawingObjects.Add(m_PowerSupplyGroup);

			m_DsoGroup = DsoFactory.Get(config.DsoMode, config.IsUxr, config.ProbeHead);
			m_DrawingObjects.Add(m_DsoGroup);

			// The divider factories throw NotImplementedException for any generator other than
			// JBERT_M8020A or JBERT_M8040A, so construction fails for those.
			m_PowerDividerRx = CreateRxPowerDivider(config.DataGeneratorType);
			m_DrawingObjects.Add(m_PowerDividerRx);

			m_PowerDividerTx = CreateTxPowerDivider(config.DataGeneratorType);
			m_DrawingObjects.Add(m_PowerDividerTx);
		}
		/// <summary>
		/// For JBERT_M8020A the image path becomes "Rx 11636B"; for JBERT_M8040A it becomes "Rx
		/// M8045A-803" with the coupler image, and the input and scope roles move to
		/// SecondaryDataOutputs and DataInputs. Every stored pair is polarity-swapped.
		/// </summary>
		private PowerDividerGroup CreateRxPowerDivider(PCIeProduct.DataGeneratorE generator)
		{
			string powerDividerPath = "Rx";
			string root = SetupCreator.RootFolder;
			PowerDividerGroup result;
			switch (generator)
      {
				case PCIeProduct.DataGeneratorE.JBERT_M8020A:
					powerDividerPath += " 11636B";
					result = PowerDividerGroup.Make(root, powerDividerPath);
					m_RxPowerDividerInput = SwitchPositiveNegative(result.DataInputs);
					m_RxPowerDividerScopeOutput = SwitchPositiveNegative(result.SecondaryDataOutputs);
					m_RxPowerDividerDutOutput = SwitchPositiveNegative(result.DataOutputs);
					break;
				case PCIeProduct.DataGeneratorE.JBERT_M8040A:
					powerDividerPath += " M8045A-803";
					result = PowerDividerGroup.Make(root, m_CouplerPath, powerDividerPath);
					m_RxPowerDividerInput = SwitchPositiveNegative(result.SecondaryDataOutputs);
					m_RxPowerDividerScopeOutput = SwitchPositiveNegative(result.DataInputs);
					m_RxPowerDividerDutOutput = SwitchPositiveNegative(result.DataOutputs);
					break;
				default:
					throw new NotImplementedException($"{generator}");
      }
			return result;
		}
		/// <summary>
		/// For JBERT_M8020A only the input, taken from BottomConnectors, is swapped, while the
		/// scope and BERT outputs keep their polarity. For JBERT_M8040A the divider is made rotated
		/// 270 degrees, then rotated and mirrored again, and all three pairs are swapped.
		/// </summary>
		private PowerDividerGroup CreateTxPowerDivider(PCIeProduct.DataGeneratorE generator)
		{
			string powerDividerPath = "Tx";
			string root = SetupCreator.RootFolder;
			PowerDividerGroup result;
			switch (generator)
			{
				case PCIeProduct.DataGeneratorE.JBERT_M8020A:
					powerDividerPath += " 11636B or M8045A-803";
					result = PowerDividerGroup.Make(root, powerDividerPath);
					m_TxPowerDividerInput = SwitchPositiveNegative(result.BottomConnectors);
					m_TxPowerDividerScopeOutput = result.SecondaryDataOutputs;
					m_TxPowerDividerBertOutput = result.DataOutputs;
					break;
				case PCIeProduct.DataGeneratorE.JBERT_M8040A:
					powerDividerPath += " M8045A-803";
					result = PowerDividerGroup.Make(VFRotateAction.Rotate270, root, m_CouplerPath, powerDividerPath);
					result.TransformPowerDividers(new VFTransformActions(VFRotateAction.Rotate270, VFMirrorAction.MirrorBoth));
					m_TxPowerDividerInput = SwitchPositiveNegative(result.SecondaryDataOutputs);
					m_TxPowerDividerScopeOutput = SwitchPositiveNegative(result.DataInputs);
					m_TxPowerDividerBertOutput = SwitchPositiveNegative(result.DataOutputs);
					break;
				default:
					throw new NotImplementedException($"{generator}");
			}
			return result;
		}
		/// <summary>
		/// Returns a new pair with Positive and Negative exchanged; for example, (A, B) becomes (B,
		/// A).
		/// </summary>
		private SmaDifferentialPair SwitchPositiveNegative(SmaDifferentialPair input)
		{
			return new SmaDifferentialPair(input.Negative, input.Positive);
		}
		public override void PlaceElements()
		{
			// Each group lays out its own children first, so its Size is known before it is
			// positioned.
			m_CaptionGroup.PlaceElements();
			m_BertGroup.PlaceElements();
			m_DutGroup.PlaceElements();
			m_PowerSupplyGroup.PlaceElements();
			m_DsoGroup.PlaceElements();

			m_CaptionGroup.SetLocation(0.0f, 0.0f);

			// Keeps the BERT at least 20 below the caption, and keeps the DSO top from going above
			// zero once its bottom is aligned with the BERT bottom. For example, caption 60, DSO
			// 500 and BERT 300 give y = max(80, 200) = 200 and a DSO top of 200 + 300 - 500 = 0.
			float y = VFMath.Max(new float[] { m_CaptionGroup.Size.Height + 20.0f, m_DsoGroup.Size.Height - m_BertGroup.Size.Height });
			m_BertGroup.SetLocation(0.0f, y);

			m_DsoGroup.SetLocation(m_BertGroup.FinalBounds.Right + 100.0f, m_BertGroup.FinalBounds.Bottom - m_DsoGroup.Size.Height);

			// Both dividers are scaled to a fifth of the BERT width, for example 100 for a BERT
			// 500 wide.
			m_PowerDividerTx.ScaleToWidth(m_BertGroup.FinalSize.Width / 5);
			m_PowerDividerTx.SetLocation(m_BertGroup.FinalBounds.Right - 25.0f, m_DsoGroup.FinalBounds.Bottom + 50.0f);

			m_PowerDividerRx.ScaleToWidth(m_BertGroup.FinalSize.Width / 5);
			// The Rx divider is rotated 270 degrees before SetLocation puts it 45 below the BERT's
			// bottom at the BERT's left edge.
			m_PowerDividerRx.TransformPowerDividers(new VFTransformActions(VFRotateAction.Rotate270, VFMirrorAction.NoMirror));
			m_PowerDividerRx.SetLocation(m_BertGroup.FinalBounds.Left, m_BertGroup.FinalBounds.Bottom + 45.0f);
			m_PowerDividerRx.LeftConnectors.Positive.PreferredAngle = 90;
			m_PowerDividerRx.LeftConnectors.Negative.PreferredAngle = 90;

			// The DUT's top clears the BERT, the Rx divider's height and a 100 gap; its x is fixed
			// at 200.
			m_DutGroup.SetLocation(200.0f, m_BertGroup.FinalBounds.Bottom + m_PowerDividerRx.FinalSize.Height + 100.0f);
			// Right-aligns the power supply with the DSO and rests its bottom on the DUT's top.
			m_PowerSupplyGroup.SetLocation(m_DsoGroup.FinalBounds.Right - m_PowerSupplyGroup.FinalSize.Width, m_DutGroup.FinalBounds.Top - m_PowerSupplyGroup.FinalSize.Height);


			// Each attenuator hangs from the final location of an Rx divider DUT output. Every
			// call to PlaceElements creates and adds a new set, and AddConnections reads the
			// capacitor fields, so it needs PlaceElements to have run.
			m_AttenuatorPositive = Attenuator.CreateVerticalTopConnected(m_RxPowerDividerDutOutput.Positive);
			m_DrawingObjects.Add(m_AttenuatorPositive);
			m_AttenuatorNegative = Attenuator.CreateVerticalTopConnected(m_RxPowerDividerDutOutput.Negative);
			m_DrawingObjects.Add(m_AttenuatorNegative);

			// Each capacitor's top midpoint sits at its attenuator's output, forming a vertical
			// chain: divider, attenuator, capacitor.
			m_BlockingCapacitorPositive = BlockingCapacitor.CreateVerticalFromTopMidPoint(m_AttenuatorPositive.Output.FinalLocation.X, m_AttenuatorPositive.Output.FinalLocation.Y);
			m_DrawingObjects.Add(m_BlockingCapacitorPositive);
			m_BlockingCapacitorNegative = BlockingCapacitor.CreateVerticalFromTopMidPoint(m_AttenuatorNegative.Output.FinalLocation.X, m_AttenuatorNegative.Output.FinalLocation.Y);
			m_DrawingObjects.Add(m_BlockingCapacitorNegative);

		}
		public override void AddConnections()
		{
			// The BERT's own connections come first, and its instructions lead the description,
			// followed by the DUT's.
			m_BertGroup.AddConnections();

			m_DescriptionBuilder.Append(m_BertGroup.ConnectionInstructions);
			m_DescriptionBuilder.Append(m_DutGroup.ConnectionInstructions);
			DrawingObjects.AddObjects(GetConnectionFromBertToPowerDivider());
			DrawingObjects.AddObjects(GetConnectionFromDutToPowerDividerTx());
			DrawingObjects.AddObjects(GetConnectionFromPowerDividerRxToDso());
			DrawingObjects.AddObjects(GetConnectionFromPowerDividerTxToDso());

			// The DSO description follows the two scope cable lines.
			m_DescriptionBuilder.AppendLine(m_DsoGroup.Description);

			DrawingObjects.AddObjects(GetConnectionFromPowerDividerTxToBert());
			DrawingObjects.AddObjects(GetConnectionFromBlockingCapacitorToDut());
			DrawingObjects.Add(GetPowerConnection());
			m_DescriptionBuilder.Append(m_PowerSupplyGroup.ConnectionInstructions);
			

			// An end point DUT takes its reference clock from the BERT trigger outputs; any other
			// DUT sends its reference clock output to the BERT RefClk input.
			if (m_DutIsEndPoint)
			{
				DrawingObjects.AddObjects(GetClkConnectionFromBertToDut());
			}
			else
			{
				DrawingObjects.Add(GetClkConnectionFromDutToBert());
			}
			// The CtrlA to aux trigger cable is drawn last in both clock branches.
			DrawingObjects.Add(GetConnectionFromBertToDso());
		}
		protected virtual VFConnection[] GetConnectionFromDutToPowerDividerTx()
		{
			m_DescriptionBuilder.AppendDifferentialConnection(m_DutGroup, m_PowerDividerTx);
			// Targets the stored Tx divider input pair rather than a fixed divider property, so
			// the generator-specific connector choice and swap apply.
			VFConnection[] result = SmaDifferentialConnection.MakeAutoShaped(m_DutGroup.DataOutputs, m_TxPowerDividerInput);
			SmaDifferentialConnection.CorrectZindexIfDataOuputsAreBehindSender(m_DutGroup.DataOutputs, m_DutGroup, m_PowerDividerTx, result);
			return result;
		}
		protected virtual VFConnection[] GetConnectionFromBlockingCapacitorToDut()
		{
			m_DescriptionBuilder.AppendLineDifferential("- Mount -3dB Attenuators to " + m_PowerDividerRx.DataOutputsDescription + ".");
			m_DescriptionBuilder.AppendLineDifferential("- Mount Blocking Capacitors to the -3dB Attenuators");
			m_DescriptionBuilder.AppendLineDifferential("- Connect the Blocking Capacitors to " + m_DutGroup.DataInputsDescription + ".");
			// Relies on the capacitor fields set by PlaceElements; the three lines describe the
			// attenuator and capacitor chain built there.
			return SmaDifferentialConnection.MakeAutoShaped(new SmaDifferentialPair(m_BlockingCapacitorPositive.Output, m_BlockingCapacitorNegative.Output), m_DutGroup.DataInputs);
		}

		private VFConnection[] GetConnectionFromBertToPowerDivider()
		{
			m_DescriptionBuilder.AppendDifferentialConnection(m_BertGroup, m_PowerDividerRx);
			return SmaDifferentialConnection.MakeAutoShaped(m_BertGroup.DataOutputs, m_RxPowerDividerInput);
		}
		private VFConnection[] GetConnectionFromPowerDividerTxToDso()
		{
			m_DescriptionBuilder.AppendDifferentialConnection(m_PowerDividerTx.SecondaryDataOutputsDescription, m_DsoGroup.SecondaryDataInputsDescription);
			// Uses the DSO's second input pair (index 1) while the Rx path uses index 0, so the
			// DSO group must expose at least two pairs.
			return SmaDifferentialConnection.MakeAutoShaped(m_TxPowerDividerScopeOutput, m_DsoGroup.AllDataInputs[1]);
		}
		private VFConnection[] GetConnectionFromPowerDividerRxToDso()
		{
			m_DescriptionBuilder.AppendDifferentialConnection(m_PowerDividerRx.SecondaryDataOutputsDescription, m_DsoGroup.DataInputsDescription);
			return SmaDifferentialConnection.MakeAutoShaped(m_RxPowerDividerScopeOutput, m_DsoGroup.AllDataInputs[0]);
		}
	
		private VFConnection GetPowerConnection()
		{
			return PowerConnection.MakeSingleAutoShaped(m_PowerSupplyGroup, m_DutGroup);
		}
		private VFConnection[] GetConnectionFromPowerDividerTxToBert()
		{
			m_DescriptionBuilder.AppendDifferentialConnection(m_PowerDividerTx.DataOutputsDescription, m_BertGroup.DataInputsDescription);
			// Closes the loop from the DUT transmitter through the Tx divider back to the BERT
			// data inputs.
			return SmaDifferentialConnection.MakeAutoShaped(m_TxPowerDividerBertOutput, m_BertGroup.DataInputs);
		}
		
		private VFConnection GetClkConnectionFromDutToBert()
		{
			m_DescriptionBuilder.AppendLineNeutral("- Set the RefClk Selector switch on the " + m_DutGroup.Description + " to the correct position in order to choose X1 or X6 as the RefClk source");
			m_DescriptionBuilder.AppendLineNeutral("- Set the COMP MODE SEL/REF CLK MEAS switch on the " + m_DutGroup.Description + " in the REF CLK MEAS position.");

			// Terminates the DUT's negative reference clock input; the termination goes straight
			// into the drawing objects.
			var termination = Termination.CreateConnectedAt(m_DutGroup.RefClockInputs.Negative);
			m_DrawingObjects.Add(termination);
			 
			// One cable in the clock color from the DUT reference clock output to the BERT RefClk
			// input, with one corner point added.
			VFConnection result = new VFConnection(m_DutGroup.RefClockOutput, m_BertGroup.RefClkInput) { LineColor = ConnectionColors.DutClockCableColor };
			result.AddCornerPointTopRight();
			return result;
		}

		private VFConnection[] GetClkConnectionFromBertToDut()
		{

			m_DescriptionBuilder.AppendLineTrigger("- Mount the -6dB Attenuators to " + m_BertGroup.TriggerOutputsDescription);
			if( !m_IsCem)
      {
				m_DescriptionBuilder.AppendLineTrigger("- The -6dB Attenuators are only required if the test board reference clock inputs are high impedance inputs. If the reference clock inputs are 50 Ohm inputs the Attenuators must not be used.");
			}
			m_DescriptionBuilder.AppendLineTrigger("- Connect the -6dB Attenuators to the " + m_DutGroup.Description + " reference clock input pins.");
			// These attenuators are local and are built at the BERT trigger outputs when this
			// runs, so they are added to m_DrawingObjects here.
			var attenuatorPositive = Attenuator.CreateVerticalTopConnected(m_BertGroup.TriggerOutputs.Positive);
			var attenuatorNegative = Attenuator.CreateVerticalTopConnected(m_BertGroup.TriggerOutputs.Negative);
			m_DrawingObjects.Add(attenuatorPositive);
			m_DrawingObjects.Add(attenuatorNegative);
			return SmaDifferentialConnection.MakeAutoShaped(new SmaDifferentialPair(attenuatorPositive.Output, attenuatorNegative.Output), m_DutGroup.RefClockInputs, ConnectionColors.DutClockCableColor);
		}
		private VFConnection GetConnectionFromBertToDso()
		{

			// In RTF, \b and \b0 switch bold on and off, so this instruction line is emphasized.
			m_DescriptionBuilder.AppendLineTrigger("\\b - Connect the " + m_BertGroup.CtrlAOutputDescription + " to the " + m_DsoGroup.AuxTriggerDescription + ".\\b0");
			var result = new VFConnection(m_BertGroup.CtrlAOutput, m_DsoGroup.AuxTrigger);
			result.LineColor = ConnectionColors.DutClockCableColor;
			// Draws the trigger cable at five times its default width, with horizontal bend points
			// and smoothing.
			result.LineWidth *= 5f;
			result.AddBendPointsHorizontal();
			result.Smooth = true;
			return result;
		}
	}
}
