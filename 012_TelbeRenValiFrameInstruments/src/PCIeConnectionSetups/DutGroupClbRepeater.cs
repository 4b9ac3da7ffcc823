/*
 * Draws a test fixture made of a DUT system board, a CLB and a repeater fed by the CLB's Tx pair,
 * and exposes which SMA pairs outside groups should cable to. The PCIe generation picks the boards
 * and decides which Tx pair counts as the main data output. For Gen2 the CLB's own Tx is main and
 * the repeater's Tx is optional; for Gen3 the repeater's Tx is main and the CLB's Tx is optional.
 * PlaceElements positions the parts and then adds the internal CLB-to-repeater cable itself.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    #region Classes

    /// <summary>
    /// CLB with optional repeater
    /// For Gen2 and Gen3
    /// </summary>
    internal class DutGroupClbRepeater : DutGroup
    {
        #region Constructors

        public DutGroupClbRepeater(PCIeConnections_VersionE version)
        {
            m_Repeater = new Repeater(SetupCreator.RootFolder);
            // For Gen2 the repeater is optional, so its label says so and the internal cable is
            // later drawn dashed.
            if (PCIeConnections_VersionE.Gen2 == version)
            {
                m_RepeaterLabel = new VFText("", Group.m_DefaultFont, "Repeater (Optional)");
                m_Dut = new SystemDutGen2(SetupCreator.RootFolder);
                m_Clb = new CLBGen2(SetupCreator.RootFolder);
                m_DataOutputs = m_Clb.Tx;
                m_OptionalDataOutputs = m_Repeater.Tx;
                m_IsInternalConnectionOptional = true;
            }
            else if (PCIeConnections_VersionE.Gen3 == version)
            {
                m_RepeaterLabel = new VFText("", Group.m_DefaultFont, "Repeater");
                m_Dut = new SystemDutGen3(SetupCreator.RootFolder);
                m_Clb = new CLBGen3(SetupCreator.RootFolder);
                m_DataOutputs = m_Repeater.Tx;
                m_OptionalDataOutputs = m_Clb.Tx;
                m_IsInternalConnectionOptional = false;
            }
            else
            {
                // Any version other than Gen2 or Gen3 throws here.
                throw new System.NotImplementedException();
            }
            m_RepeaterLabel.Align = StringAlignment.Center;
            m_DrawingObjects.Add(m_Repeater);
            m_DrawingObjects.Add(m_RepeaterLabel);
            m_DrawingObjects.Add(m_Dut);
            m_DrawingObjects.Add(m_Clb);
        }

        #endregion Constructors

        #region Public Members

        public override SmaDifferentialPair DataOutputs => m_DataOutputs;

        /// <summary>
        /// Data always enters through the CLB's Rx pair, whichever generation is chosen.
        /// </summary>
        public override SmaDifferentialPair DataInputs => m_Clb.Rx;

        public override SmaDifferentialPair OptionalDataOutputs => m_OptionalDataOutputs;

        public override SmaDifferentialPair RefClockInputs => m_Clb.RefClkIn;

        public override VFConnectionPoint PowerInput => m_Dut.PowerIn;

        public override string Description => "test fixture";

        public override string OptionalDataOuputsDescription => "Optional Tx+ and Tx- of " + m_Repeater.Description;

        /// <summary>
        /// Offsets are relative to this group: the CLB sits 150 to the right, the label above the
        /// repeater and the DUT below it. Connections are added here, so a caller gets the internal
        /// cable from placement alone.
        /// </summary>
        public override void PlaceElements()
        {
            m_Repeater.SetLocation(0, 25);
            m_RepeaterLabel.SetLocation(10, 0);
            m_Dut.SetLocation(0, 50);
            m_Clb.SetLocation(150, 0);
            AddConnections();
        }

        public override void AddConnections()
        {
            DrawingObjects.AddConnectionsOnTop(GetConnectionsClbToRepeater());
        }

        #endregion Public Members

        #region Private Members

        private IEnumerable<VFConnection> GetConnectionsClbToRepeater()
        {
            // For Gen2, both lines of the pair are dashed and a note says that this cable replaces
            // the direct CLB-to-error-detector cable. For Gen3, the cable is solid and carries no
            // note.
            VFConnection[] conn = SmaDifferentialConnection.MakeAutoShaped(m_Clb.Tx, m_Repeater.Rx);
            string description = null;
            if(m_IsInternalConnectionOptional)
            {
                conn[0].DashStyle = DashStyle.Dash;
                conn[1].DashStyle = DashStyle.Dash;
                description = "(Optional, instead of connecting " + m_Clb.TxDescription + " directly to the error detector)";
            }
            m_DescriptionBuilder.AppendDifferentialConnection(m_Clb.TxDescription, m_Repeater.RxDescription, description);
            return conn;
        }
        private readonly Repeater m_Repeater;
        private readonly VFText m_RepeaterLabel;
        private readonly Board m_Dut;
        private readonly Board m_Clb;
        private readonly SmaDifferentialPair m_DataOutputs;
        private readonly SmaDifferentialPair m_OptionalDataOutputs;
        private readonly bool m_IsInternalConnectionOptional;
        #endregion Private Members
    }

    #endregion Classes
}
