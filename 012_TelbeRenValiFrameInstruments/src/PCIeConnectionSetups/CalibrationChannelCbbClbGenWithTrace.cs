/*
 * Builds a calibration channel made of a variable ISI trace group, a CBB and CLB board pair and,
 * where present, a mock trace group. The constructors pick the boards, their relative offsets, and
 * which board receives data and which sends it. PlaceElements sizes and positions everything,
 * halves the whole drawing, then wires the ISI group to the board input and the board output to
 * the mock trace. Subclasses hook in through CbbXPosition and
 * AddConnectionsFromVarIsiTraceToCbbClb.
 */
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    internal class CalibrationChannelCbbClbGenWithTrace : CalibrationChannel
    {
        private readonly Board m_CBB = null;
        private readonly Board m_CLB = null;

        /// <summary>
        /// Offsets set by the constructor. The CBB offset is added to CbbXPosition, and the CLB x
        /// offset is measured from the CBB's left edge.
        /// </summary>
        private PointF m_CBBPosition;
        private PointF m_CLBPosition;

        protected HWTraceGroup m_VarIsiGroup;
        /// <summary>
        /// Stays null for an M2 setup unless it is Gen4 with a generic root complex. In that case
        /// placement and mock-trace wiring are skipped.
        /// </summary>
        private readonly HWTraceGroup m_MockTraceGroup;

        /// <summary>
        /// Filled by SetCbbClbDataInputsOutputs from whichever board receives data and whichever
        /// sends it, based on the product type.
        /// </summary>
        protected SmaDifferentialPair m_ClbCbbDataInputs = null;
        private SmaDifferentialPair m_ClbCbbDataOutputs = null;
        protected string m_ClbCbbDataInputsDescription = null;
        private string m_ClbCbbDataOutputsDescription = null;

        private readonly SmaDifferentialPair m_DataOutputs;
        private readonly string m_DataOutputsDescription;

        public override SmaDifferentialPair DataInputs => m_VarIsiGroup.DataInputs;
        public override SmaDifferentialPair DataOutputs => m_DataOutputs;

        public override string DataInputsDescription => m_VarIsiGroup.DataInputsDescription;
        public override string DataOutputsDescription => m_DataOutputsDescription;

        public override string Description => "the test fixture";
        protected virtual float CbbXPosition => m_VarIsiGroup.Size.Width;

        /// <summary>
        /// Runs the single-trace constructor first, then swaps its var ISI group for a Gen4
        /// two-trace group. The old group is removed from the drawing list, so only the replacement
        /// is drawn.
        /// </summary>
        public CalibrationChannelCbbClbGenWithTrace(int firstVarIsiTraceNumber, int secondVarIsiTraceNumber, int mockTraceNumber, PCIeProductTypeE productType, PCIeConnections_VersionE version, bool isM2 = false) :
            this(firstVarIsiTraceNumber, mockTraceNumber, productType, version, isM2)
        {
            m_DrawingObjects.Remove(m_VarIsiGroup);
            m_VarIsiGroup = HWTraceGroup.GetAsTwoHardwareTracesGroup(firstVarIsiTraceNumber, secondVarIsiTraceNumber, PCIeConnections_VersionE.Gen4);
            m_DrawingObjects.Add(m_VarIsiGroup);
        }
        public CalibrationChannelCbbClbGenWithTrace(int varIsiTraceNumber, int mockTraceNumber, PCIeProductTypeE productType, PCIeConnections_VersionE version, bool isM2 = false)
        {
            if (isM2)
            {
                m_CBB = new M2CBB(SetupCreator.RootFolder);
                m_CLB = new M2CLB(SetupCreator.RootFolder);
                m_CBBPosition = new PointF(0, 0);
                m_CLBPosition = new PointF(80, 130f);
                // Must run after both boards exist, since it reads their Rx and Tx pairs.
                SetCbbClbDataInputsOutputs(productType);

                if (version == PCIeConnections_VersionE.Gen4 && productType == PCIeProductTypeE.GenericRootComplex)
                {
                    m_MockTraceGroup = HWTraceGroup.GetAsVarIsiPairGroup(mockTraceNumber);
                    m_DataOutputs = m_MockTraceGroup.DataOutputs;
                    m_DataOutputsDescription = m_MockTraceGroup.DataOutputsDescription;
                }
                else
                {
                    // Without a mock trace, the channel ends at the board that sends data.
                    m_DataOutputs = m_ClbCbbDataOutputs;
                    m_DataOutputsDescription = m_ClbCbbDataOutputsDescription;
                }
            }
            else
            {
                if (version == PCIeConnections_VersionE.Gen4)
                {
                    m_CBB = new CBBGen4(SetupCreator.RootFolder);
                    m_CLB = new CLBGen4(SetupCreator.RootFolder);
                }
                else if (version == PCIeConnections_VersionE.Gen5)
                {
                    m_CBB = new CBBGen5(SetupCreator.RootFolder);
                    m_CLB = new CLBGen5(SetupCreator.RootFolder);
                }
                else
                {
                    // Non-M2 setups support only Gen4 and Gen5 boards.
                    throw new System.NotImplementedException();
                }
                m_CBBPosition = new PointF(0, 200);
                m_CLBPosition = new PointF(110, 0);
                SetCbbClbDataInputsOutputs(productType);
                m_MockTraceGroup = HWTraceGroup.GetAsVarIsiPairGroup(mockTraceNumber);
                m_DataOutputs = m_MockTraceGroup.DataOutputs;
                m_DataOutputsDescription = m_MockTraceGroup.DataOutputsDescription;
            }

            m_VarIsiGroup = HWTraceGroup.GetAsVarIsiPairGroup(varIsiTraceNumber);

            m_DrawingObjects.Add(m_CBB);
            m_DrawingObjects.Add(m_CLB);
            m_DrawingObjects.Add(m_VarIsiGroup);
            m_DrawingObjects.Add(m_MockTraceGroup);
        }

        /// <summary>
        /// For a generic root complex, data enters at the CLB receiver and leaves at the CBB
        /// transmitter. For any other product type the two roles are swapped.
        /// </summary>
        private void SetCbbClbDataInputsOutputs(PCIeProductTypeE productType)
        {
            if (productType == PCIeProductTypeE.GenericRootComplex)
            {
                m_ClbCbbDataInputs = m_CLB.Rx;
                m_ClbCbbDataInputsDescription = m_CLB.RxDescription;
                m_ClbCbbDataOutputs = m_CBB.Tx;
                m_ClbCbbDataOutputsDescription = m_CBB.TxDescription;
            }
            else
            {
                m_ClbCbbDataInputs = m_CBB.Rx;
                m_ClbCbbDataInputsDescription = m_CBB.RxDescription;
                m_ClbCbbDataOutputs = m_CLB.Tx;
                m_ClbCbbDataOutputsDescription = m_CLB.TxDescription;
            }

        }

        public override void PlaceElements()
        {
            m_VarIsiGroup.PlaceElements();
            // The ISI group is sized to half the CBB's width before CbbXPosition reads it. For
            // example, a CBB 400 wide with the group scaled to 200 puts a non-M2 CBB at x 200, y
            // 200 and the CLB at x 310, y 0.
            m_VarIsiGroup.ScaleToWidth(m_CBB.Size.Width / 2f);

            m_CBB.SetLocation(CbbXPosition + m_CBBPosition.X, m_CBBPosition.Y);
            m_CLB.SetLocation(m_CBB.Bounds.Left + m_CLBPosition.X, m_CLBPosition.Y);
            m_VarIsiGroup.SetLocation(0, 0);

            PlaceMockTraceGroup();

            // Scaling happens after every element is positioned and before any connection is made,
            // so the wiring steps work from the halved layout.
            DrawingObjects.Scale(0.5f);

            AddConnectionsFromVarIsiTraceToCbbClb();
            AddConnectionsFromCbbClbToMockTrace();
        }

        private void PlaceMockTraceGroup()
        {
            if (m_MockTraceGroup != null)
            {
                m_MockTraceGroup.PlaceElements();
                m_MockTraceGroup.ScaleToWidth(m_CBB.Size.Width / 2f);

                // Placed two thirds of the way across the CBB, at a quarter of the CLB's top. With
                // the CBB at x 200 and 400 wide, that gives x of about 466.7, and y 32.5 for an M2
                // CLB at y 130.
                var mockTraceX = m_CBB.Bounds.Left + (2f * m_CBB.Size.Width / 3f);
                m_MockTraceGroup.SetLocation(mockTraceX, m_CLB.Bounds.Top / 4f);
            }
        }

        /// <summary>
        /// Virtual so that a subclass can route the ISI outputs through another element before they
        /// reach the board input.
        /// </summary>
        protected virtual void AddConnectionsFromVarIsiTraceToCbbClb()
        {
            m_DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_VarIsiGroup.DataOutputs,
                m_ClbCbbDataInputs));
            m_DescriptionBuilder.AppendDifferentialConnection(m_VarIsiGroup.DataOutputsDescription, m_ClbCbbDataInputsDescription);
        }

        private void AddConnectionsFromCbbClbToMockTrace()
        {
            if (m_MockTraceGroup != null)
            {
                m_DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_ClbCbbDataOutputs,
                    m_MockTraceGroup.DataInputs));
                m_DescriptionBuilder.AppendDifferentialConnection(m_ClbCbbDataOutputsDescription, m_MockTraceGroup.DataInputsDescription);
            }
        }
    }
}
