/*
 * Builds the switch-module drawing. It holds a frame, Rx and Tx module pairs, Rx and Tx board
 * groups, and the switch input and output instruments. The constructor creates them through
 * virtual Make hooks that subclasses can empty or replace. PlaceElements positions the module
 * pairs and the frame first, then the instruments and board groups relative to them.
 * AddConnections links each enabled lane between the module pairs and the board groups, and writes
 * one instruction line per link.
 */
using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base.Drawing;
using PCIeProduct = TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    /// <summary>
    /// This class contains the drawing instruments necessary for the connection between the input and output switch modules. 
    /// The instruments include:
    ///     1) A PCIe switch modules (or two modules depending on the model and DIFF type)
    ///     2) Switch boards (which are connected either to the DUT or the PCIe boards)
    ///     3) Input OffsetSignalGenerator and a scope to sync the oscilloscope to the input switch module (to troubleshoot).
    ///     4) Output Scope (for troubleshooting).
    /// This class contains the common instrument placements and connections that are required for all the setups that use the switch board.
    /// After each connection is made, the logic that created the connection also updates the description string of all elements, see the 'Description' property.
    /// It is up to the user to hook up the connections.  Extraordinarily hard to get plots can be more easily taken using the Input and Output scopes on the switch instrument.
    /// </summary>
    public class SwitchConnection : Group
    {
        /// <summary>
        /// The frame is drawn behind the module pairs, and its bottom edge is the baseline for the
        /// board groups.
        /// </summary>
        protected Group m_Frame;
        protected SwitchModuleDifferentialPair m_RxSwitchModulePair, m_TxSwitchModulePair;
        protected PCIeSwitchBoardGroup m_RxSwitchBoardGroup, m_TxSwitchBoardGroup;
        /// <summary>
        /// Indexed by lane 0 to 15; the connection loops read 16 entries, so the array must hold at
        /// least 16.
        /// </summary>
        private readonly bool[] m_EnabledLanes;
        private string m_RxBoardName;
        private string m_TxBoardName;
        protected VFDrawingInstrument m_SwitchInputInstrument, m_SwitchOutputInstrument;
        /// <summary>
        /// A shared, zero-length result for overrides that add no connections.
        /// </summary>
        protected static readonly VFConnection[] m_EmptyConnectionArray = new VFConnection[0];

        public SwitchConnection(PCIeConnectionConfiguration config)
        {
            // The frame is picked by the Rx switch model through SwitchFrameFactory.
            m_Frame = SwitchFrameFactory.Get(config.RxSwitchModel, SetupCreator.RootFolder);
            m_RxSwitchModulePair = new SwitchModuleDifferentialPair(config.RxSwitchModuleType, config.RxSwitchModel, true, "Rx", 1);
            m_TxSwitchModulePair = new SwitchModuleDifferentialPair(config.TxSwitchModuleType, config.RxSwitchModel, false, "Tx", 3);
            // This must run before the board groups are made, because they read the resolved board
            // names.
            GetRxAndTxBoardNamesFromConfig(config);
            // These virtual calls run before any derived constructor body, so overrides can only
            // use state set by the base class.
            MakeRxSwitchBoardGroup();
            MakeTxSwitchBoardGroup();
            m_DrawingObjects.Add(m_Frame);
            m_DrawingObjects.Add(m_RxSwitchModulePair);
            m_DrawingObjects.Add(m_TxSwitchModulePair);
            m_EnabledLanes = config.EnabledLanes;
            MakeSwitchInputInstrument();
            MakeSwitchOutputInstrument();
        }

        protected virtual void MakeSwitchInputInstrument()
        {
            m_SwitchInputInstrument = new VFDrawingInstrument("Instruments/PCIeSwitchInputInstrument.vcd", SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchInputInstrument);
        }

        protected virtual void MakeRxSwitchBoardGroup()
        {
            m_RxSwitchBoardGroup = new PCIeSwitchBoardGroup(m_RxBoardName, "Rx");
            m_DrawingObjects.Add(m_RxSwitchBoardGroup);
        }

        protected virtual void MakeSwitchOutputInstrument()
        {
            m_SwitchOutputInstrument = new VFDrawingInstrument("Instruments/PCIeSwitchOutputInstrument.vcd", SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchOutputInstrument);
        }

        protected virtual void MakeTxSwitchBoardGroup()
        {
            m_TxSwitchBoardGroup = new PCIeSwitchBoardGroup(m_TxBoardName, "Tx");
            m_DrawingObjects.Add(m_TxSwitchBoardGroup);
        }

        /// <summary>
        /// Maps the board setup to the names shown on the Rx and Tx board groups. No_Board leaves
        /// both names unset. Any value not listed throws NotSupportedException with the text
        /// "SwitchConnection.GetRxAndTxBoardNamesFromConfig".
        /// </summary>
        private void GetRxAndTxBoardNamesFromConfig(PCIeConnectionConfiguration config)
        {
            switch (config.BoardSetup)
            {
                case PCIeProduct.PCIeConnections_BoardSetupE.Generic_DUT:
                case PCIeProduct.PCIeConnections_BoardSetupE.Asic_DUT_Test:
                    m_RxBoardName = "AsicDut";
                    m_TxBoardName = "AsicDut";
                    break;
                case PCIeProduct.PCIeConnections_BoardSetupE.Asic_DUT_Cal:
                    m_RxBoardName = "Replica Channel";
                    // The Tx name is empty here; the factory sends this setup to
                    // ScopeSwitchConnection, which builds no Tx group.
                    m_TxBoardName = "";
                    break;
                case PCIeProduct.PCIeConnections_BoardSetupE.CBB_CLB:
                case PCIeProduct.PCIeConnections_BoardSetupE.U2_CBB_CLB:
                    // An add-in card puts CBB on Rx and CLB on Tx; any other calibration board
                    // type swaps them.
                    if (config.CalibrationBoardType == PCIeProduct.PCIeConnections_CalibrationBoardTypeE.AddInCard)
                    {
                        m_RxBoardName = "CBB";
                        m_TxBoardName = "CLB";
                    }
                    else
                    {
                        m_RxBoardName = "CLB";
                        m_TxBoardName = "CBB";
                    }

                    break;
                case PCIeProduct.PCIeConnections_BoardSetupE.CBBR_CBB_CLB:
                    m_RxBoardName = "CBBR";
                    m_TxBoardName = "CLB";
                    break;
                case PCIeProduct.PCIeConnections_BoardSetupE.CBB_CLB_DUT:
                    m_RxBoardName = "CBB";
                    m_TxBoardName = "CLB";
                    break;
                case PCIeProduct.PCIeConnections_BoardSetupE.CBB_DUT:
                case PCIeProduct.PCIeConnections_BoardSetupE.U2_CBB_DUT:
                    m_RxBoardName = "CBB";
                    m_TxBoardName = "CBB";
                    break;
                case PCIeProduct.PCIeConnections_BoardSetupE.CBBR_CBB_DUT:
                    m_RxBoardName = "CBBR";
                    m_TxBoardName = "CBB";
                    break;
                case PCIeProduct.PCIeConnections_BoardSetupE.CLB_DUT:
                case PCIeProduct.PCIeConnections_BoardSetupE.U2_CLB_DUT:
                    m_RxBoardName = "DUT";
                    m_TxBoardName = "CLB";
                    break;
                default:
                    // The message names the declaring type and method, taken by reflection.
                    var method = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new NotSupportedException("Board setup '" + config.BoardSetup + "' is not supported in " + method.DeclaringType.Name + "." + method.Name);
                case PCIeProduct.PCIeConnections_BoardSetupE.No_Board:
                    break;
            }
        }

        /// <summary>
        /// Each module pair lays out its own parts first, so that its FinalSize and FinalBounds are
        /// valid for the steps below.
        /// </summary>
        public override void PlaceElements()
        {
            m_RxSwitchModulePair.PlaceElements();
            m_TxSwitchModulePair.PlaceElements();
            // A Zindex of -1 keeps the frame behind the modules.
            m_Frame.Zindex = -1;
            // The frame starts just below the switch input instrument, which occupies the top row.
            m_Frame.SetLocation(0, m_SwitchInputInstrument.FinalSize.Height);
            // The Rx pair is inset 9 units from the frame's top-left corner.
            m_RxSwitchModulePair.SetLocation(m_Frame.FinalLocation.X + 9, m_Frame.FinalLocation.Y + 9);
            // The Tx pair starts at the Rx pair's right edge, on the same Y.
            m_TxSwitchModulePair.SetLocation(m_RxSwitchModulePair.FinalBounds.Right, m_RxSwitchModulePair.FinalLocation.Y);
            SetSwitchInputInstrumentLocation();

            // The board groups come last because they are positioned from the frame's bottom,
            // which is only final after the steps above.
            PlaceAndSetRxSwitchBoardGroupLocation();
            PlaceAndSetTxSwitchBoardGroupLocation();
        }

        protected virtual void SetSwitchInputInstrumentLocation()
        {
            // The input instrument goes a quarter of the Rx pair's width from the left, at Y 0.
            m_SwitchInputInstrument.SetLocation(m_RxSwitchModulePair.FinalSize.Width * 0.25f, 0);
        }
        protected virtual void PlaceAndSetRxSwitchBoardGroupLocation()
        {
            m_RxSwitchBoardGroup.PlaceElements();
            // The Rx group is left-aligned with the Rx module pair and sits 5 units below the
            // frame.
            m_RxSwitchBoardGroup.SetLocation(m_RxSwitchModulePair.FinalBounds.Left, m_Frame.FinalBounds.Bottom + 5);
        }

        protected virtual void PlaceAndSetTxSwitchBoardGroupLocation()
        {
            m_TxSwitchBoardGroup.PlaceElements();
            // The Tx group starts where the Rx module pair ends. The output instrument sits a
            // quarter of the Tx pair's width into the Tx pair, on the top row.
            m_TxSwitchBoardGroup.SetLocation(m_RxSwitchModulePair.FinalBounds.Right, m_Frame.FinalBounds.Bottom + 5);
            m_SwitchOutputInstrument.SetLocation(m_TxSwitchModulePair.FinalLocation.X + m_TxSwitchModulePair.FinalSize.Width * 0.25f, 0);
        }

        public override void AddConnections()
        {
            // Rx links come before Tx links, which also sets the order of the instruction lines.
            DrawingObjects.AddObjects(GetRxConnections());
            DrawingObjects.AddObjects(GetTxConnections());
        }

        protected virtual VFConnection[] GetRxConnections()
        {
            var connections = new List<VFConnection>();

            // j counts the module connectors in use and i is the lane. For example, lanes 0, 2 and
            // 5 enabled map connectors 1, 2 and 3 to channels 0, 2 and 5.
            int j = 1;
            for (int i = 0; i < 16; i++)
            {
                if (m_EnabledLanes[i])
                {
                    connections.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_RxSwitchModulePair.DataOutput(j),
                        m_RxSwitchBoardGroup.DataConnection(i)));
                    m_DescriptionBuilder.AppendLineDifferential(
                        $"- Connect Connector {j} of {m_RxSwitchModulePair.Description} to Channel {i} of {m_RxSwitchBoardGroup.Description}.");
                    ++j;
                }
            }

            // After the lanes, the input instrument's Datap and Datan are linked to the Rx module
            // pair's input.
            connections.AddRange(SmaDifferentialConnection.MakeAutoShaped(new SmaDifferentialPair(m_SwitchInputInstrument.GetPointFromName("Datap"),
                m_SwitchInputInstrument.GetPointFromName("Datan")), m_RxSwitchModulePair.DataInput));
            m_DescriptionBuilder.AppendLineDifferential("- Connect Rx IN to Input of " +
                                                        m_RxSwitchModulePair.Description);

            return connections.ToArray();
        }

        protected virtual VFConnection[] GetTxConnections()
        {
            var connections = new List<VFConnection>();

            // This mirrors the Rx numbering, but each link runs from the board channel to the
            // module connector.
            var j = 1;
            for (var i = 0; i < 16; i++)
            {
                if (m_EnabledLanes[i])
                {
                    connections.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_TxSwitchBoardGroup.DataConnection(i),
                        m_TxSwitchModulePair.DataOutput(j)));
                    m_DescriptionBuilder.AppendLineDifferential(
                        $"- Connect Channel {i} of {m_TxSwitchBoardGroup.Description} to Connector {j} of {m_TxSwitchModulePair.Description}.");
                    ++j;
                }
            }

            // The Tx module pair's input is linked to the output instrument's Datap and Datan.
            connections.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_TxSwitchModulePair.DataInput,
                new SmaDifferentialPair(m_SwitchOutputInstrument.GetPointFromName("Datap"),
                    m_SwitchOutputInstrument.GetPointFromName("Datan"))));
            m_DescriptionBuilder.AppendLineDifferential("- Connect Output of " + m_TxSwitchModulePair.Description +
                                                        " to TX OUT");
            return connections.ToArray();
        }
    }
}
