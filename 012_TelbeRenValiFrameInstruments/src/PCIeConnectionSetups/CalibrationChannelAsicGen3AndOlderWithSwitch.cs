/*
 * Models a calibration channel in which a switch group feeds a replica channel board. Inputs come
 * from the switch and outputs from the board. The constructor adds both parts to the drawing
 * objects. PlaceElements puts the switch at the origin and the board to its right, then calls
 * AddConnections. AddConnections draws the link from the switch's secondary outputs to the board's
 * replica inputs and appends the matching cabling instruction.
 */
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
	public class CalibrationChannelAsicGen3AndOlderWithSwitch : CalibrationChannel
	{
		private readonly SwitchGroup m_SwitchGroup;
		private readonly AsicDutCal m_ReplicaChannelBoard;

		public CalibrationChannelAsicGen3AndOlderWithSwitch()
		{
			m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
			m_DrawingObjects.Add(m_SwitchGroup);

			m_ReplicaChannelBoard = new AsicDutCal(SetupCreator.RootFolder);
			m_DrawingObjects.Add(m_ReplicaChannelBoard);
		}

		public override SmaDifferentialPair DataInputs
		{
			get
			{
				return m_SwitchGroup.DataInputs;
			}
		}

		public override string DataInputsDescription
		{
			get
			{
				return m_SwitchGroup.DataInputsDescription;
			}
		}

		public override SmaDifferentialPair DataOutputs
		{
			get { return m_ReplicaChannelBoard.ReplicaChannelOutputs; }
		}

		public override string DataOutputsDescription
		{
			get
			{
				return "Replica Channel Output of " + m_ReplicaChannelBoard.Description;
			}
		}

		public override string Description
		{
			get { return "the test fixture"; }
		}

		public override void PlaceElements()
		{
			m_SwitchGroup.PlaceElements();
			m_SwitchGroup.SetLocation(0, 0);

			// The board's x comes from the switch bounds, so the switch must be placed and located
			// first; a switch ending at x 300 puts the board at 340.
			m_ReplicaChannelBoard.SetLocation(m_SwitchGroup.Bounds.Right + 40, 0);

			AddConnections();
		}

		public override void AddConnections()
		{
			this.DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(
				m_SwitchGroup.SecondaryDataOutputs,
				m_ReplicaChannelBoard.ReplicaChannelInputs));

			m_DescriptionBuilder.AppendLineDifferential("- Connect " + m_SwitchGroup.SecondaryDataOutputsDescription + " to " + m_ReplicaChannelBoard.ReplicaChannelInputsDescription + " using phase matched cable pairs");
		}
	}
}
