/*
 * Describes each test board as a drawing. Every subclass passes its own .vfi drawing path and a
 * root to VFDrawingInstrument, then sets m_Description in its constructor. Board builds its
 * connector pairs by looking up fixed point names in the loaded drawing. It builds the readable
 * connector texts from those names and the board description, so subclasses differ only in drawing
 * file and description. Several Gen5 classes load the same 4.0 drawing as their Gen4 counterparts
 * and change only the description.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Logging;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    /// <summary>
    /// Loads the 2.0 add-in card drawing and, like the other subclasses, adds no connectors of its
    /// own beyond those Board provides.
    /// </summary>
    class AddInCardGen2Dut : Board
    {
        public AddInCardGen2Dut(string root) : base("Boards\\2.0\\DUT_AddInCard.vfi", root)
        {
            m_Description = "AddIn Card DUT Gen.2";
        }
    }

    class AddInCardGen4Dut : Board
    {
        public AddInCardGen4Dut(string root) : base("Boards\\4.0\\DUT_AddInCard.vfi", root)
        {
            m_Description = "AddIn Card DUT Gen.4";
        }
    }

    class AddInCardGen3Dut : Board
    {
        public AddInCardGen3Dut(string root) : base("Boards\\3.0\\DUT_AddInCard.vfi", root)
        {
            m_Description = "AddIn Card DUT Gen.3";
        }
    }

    /// <summary>
    /// Loads the same 4.0 drawing as AddInCardGen4Dut, so its points and connectors match the Gen4
    /// card; only the description differs.
    /// </summary>
    class AddInCardGen5Dut : Board
    {
        public AddInCardGen5Dut(string root) : base("Boards\\4.0\\DUT_AddInCard.vfi", root)
        {
            m_Description = "AddIn Card DUT Gen.5";
        }
    }

    /// <summary>
    /// Adds the replica channel connectors to the usual Board ones.
    /// </summary>
    public class AsicDutCal : Board
    {
        public AsicDutCal(string root) : base("Boards\\AsicDUTCal.vfi", root)
        {
            m_Description = "ASIC replica channel";
            // These lookups run once, after the base constructor has loaded the drawing, and are
            // kept in readonly fields. Board's own connector properties instead look up their
            // points again on every read.
            m_ReplicaChannelInputs = new SmaDifferentialPair(GetPointFromName("Replica Channel In"), GetPointFromName("Replica Channel Inverted In"));
            m_ReplicaChannelOutputs = new SmaDifferentialPair(GetPointFromName("Replica Channel Out"), GetPointFromName("Replica Channel Inverted Out"));
        }
        public SmaDifferentialPair ReplicaChannelInputs { get { return m_ReplicaChannelInputs; } }

        public SmaDifferentialPair ReplicaChannelOutputs { get { return m_ReplicaChannelOutputs; } }
        private readonly SmaDifferentialPair m_ReplicaChannelInputs;
        private readonly SmaDifferentialPair m_ReplicaChannelOutputs;

        /// <summary>
        /// These texts are fixed and don't use Description, unlike Board's connector texts built by
        /// GetConnectorDescription.
        /// </summary>
        public string ReplicaChannelInputsDescription { get { return "Replica Channel Inputs"; } }

        public string ReplicaChannelOutputsDescription { get { return "Replica Channel Outputs"; } }
    }

    public class AsicDutTest : Board
    {
        public AsicDutTest(string root) : base("Boards\\AsicDUTTest.vfi", root)
        {
            m_Description = "ASIC test fixture";
        }
    }

    /// <summary>
    /// Subclasses pass their drawing path to this base and fill m_Description. Every property below
    /// then works on that drawing by point name.
    /// </summary>
    public abstract class Board : VFDrawingInstrument, IDescribable
    {
        public Board(string xml, string root) : base(xml, root)
        {
        }

        /// <summary>
        /// Each read builds a new pair from two name lookups, the positive point first.
        /// </summary>
        public SmaDifferentialPair Rx => new SmaDifferentialPair(GetPointFromName("Rx+"), GetPointFromName("Rx-"));
        public string RxDescription => GetConnectorDescription("Rx+", "Rx-");

        public SmaDifferentialPair Tx => new SmaDifferentialPair(GetPointFromName("Tx+"), GetPointFromName("Tx-"));
        public string TxDescription => GetConnectorDescription("Tx+", "Tx-");

        public SmaDifferentialPair RefClkIn => new SmaDifferentialPair(GetPointFromName("Ref Clk+"), GetPointFromName("Ref Clk-"));
        /// <summary>
        /// Example with a description of "CEM Connector Board": this gives "Ref Clk+ and Ref Clk-
        /// of CEM Connector Board".
        /// </summary>
        public string RefClkInxDescription => GetConnectorDescription("Ref Clk+", "Ref Clk-");

        /// <summary>
        /// Looks up the same "Ref Clk+" and "Ref Clk-" points as RefClkIn, so both properties build
        /// pairs from the same two points.
        /// </summary>
        public SmaDifferentialPair RefClkOut => new SmaDifferentialPair(GetPointFromName("Ref Clk+"), GetPointFromName("Ref Clk-"));

        public VFConnectionPoint PowerIn => GetPointFromName("Power");
        /// <summary>
        /// Built on each read, so it shows whatever m_Description holds at that moment.
        /// </summary>
        public string PowerInDescription => "Power input of " + Description;

        /// <summary>
        /// Starts empty, so a subclass that never sets it produces texts that end in " of ".
        /// </summary>
        protected string m_Description = "";
        public string Description => m_Description;

        /// <summary>
        /// Joins the two names and the board description. Example: "Rx+" and "Rx-" on "Generic DUT"
        /// give "Rx+ and Rx- of Generic DUT".
        /// </summary>
        public string GetConnectorDescription(string positiveName, string negativeName)
        {
            return positiveName + " and " + negativeName + " of " + Description;
        }

    }

    public class CBBGen2 : Board
    {
        public CBBGen2(string root) : base("Boards\\2.0\\CBB.vfi", root)
        {
            m_Description = "Compliance Base Board Gen.2";
        }
    }

    public class CBBGen4 : Board
    {
        public CBBGen4(string root) : base("Boards\\4.0\\CBB.vfi", root)
        {
            m_Description = "Compliance Base Board Gen.4";
        }
    }

    public class CBBGen3 : Board
    {
        public CBBGen3(string root) : base("Boards\\3.0\\CBB.vfi", root)
        {
            m_Description = "Compliance Base Board Gen.3";
        }
    }

    /// <summary>
    /// Loads the 4.0 CBB drawing, the same one as CBBGen4, and differs from it only in description.
    /// </summary>
    public class CBBGen5 : Board
    {
        public CBBGen5(string root) : base("Boards\\4.0\\CBB.vfi", root)
        {
            m_Description = "Compliance Base Board Gen.5";
        }
    }

    public class CBBRGen3 : Board
    {
        public CBBRGen3(string root) : base("Boards\\3.0\\CBBR.vfi", root)
        {
            m_Description = "Compliance Base Board Riser Gen.3";
        }
    }

    public class CEMConnectorBoard : Board
    {
        public CEMConnectorBoard(string root) : base("Boards\\4.0\\CEMConnectorBoard.vfi", root)
        {
            m_Description = "CEM Connector Board";
        }
    }

    class CLBGen2 : Board
    {
        public CLBGen2(string root) : base("Boards\\2.0\\CLB.vfi", root)
        {
            m_Description = "Compliance Load Board Gen.2";
        }
    }

    class CLBGen4 : Board
    {
        public CLBGen4(string root) : base("Boards\\4.0\\CLB.vfi", root)
        {
            m_Description = "Compliance Load Board Gen.4";
        }
    }

    class CLBGen3 : Board
    {
        public CLBGen3(string root) : base("Boards\\3.0\\CLB.vfi", root)
        {
            m_Description = "Compliance Load Board Gen.3";
        }
    }

    /// <summary>
    /// Loads the 4.0 CLB drawing, the same one as CLBGen4, and changes only the description.
    /// </summary>
    class CLBGen5 : Board
    {
        public CLBGen5(string root) : base("Boards\\4.0\\CLB.vfi", root)
        {
            m_Description = "Compliance Load Board Gen.5";
        }
    }

    public class GenericDut : Board
    {
        public GenericDut(string root) : base("Boards\\GenericDUT.vfi", root)
        {
            m_Description = "Generic DUT";
        }
    }

    public class HWTrace : Board
    {
        public HWTrace(string root) : base("Boards\\HWTrace.vfi", root)
        {
            m_Description = "Hardware Trace";
        }
    }

    public class M2CBB : Board
    {
        public M2CBB(string root) : base("Boards\\M.2\\M2CBB.vfi", root)
        {
            m_Description = "M.2 Compliance Base Board";
        }
    }

    public class M2CLB : Board
    {
        public M2CLB(string root) : base("Boards\\M.2\\M2CLB.vfi", root)
        {
            m_Description = "M.2 Compliance Load Board";
        }
    }

    public class M2Device : Board
    {
        public M2Device(string root) : base("Boards\\M.2\\M2Device.vfi", root)
        {
            m_Description = "M.2 Device DUT";
        }
    }

    public class M2Host : Board
    {
        public M2Host(string root) : base("Boards\\M.2\\M2Host.vfi", root)
        {
            m_Description = "M.2 Host DUT";
        }
    }

    public class SystemDutGen4 : Board
    {
        public SystemDutGen4(string root) : base("Boards\\4.0\\DUT_System.vfi", root)
        {
            m_Description = "System DUT Gen 4";
        }
    }

    /// <summary>
    /// Loads the same 4.0 system DUT drawing as SystemDutGen4, with its own description.
    /// </summary>
    public class SystemDutGen5 : Board
    {
        public SystemDutGen5(string root) : base("Boards\\4.0\\DUT_System.vfi", root)
        {
            m_Description = "System DUT Gen 5";
        }
    }

    /// <summary>
    /// Uses a separate drawing for the horizontal orientation, not the one U2CLB loads.
    /// </summary>
    class U2CLBHorizontal : Board
    {
        public U2CLBHorizontal(string root) : base("Boards\\3.0\\U2CLB_horizontal.vfi", root)
        {
            m_Description = "U.2 Compliance Load Board in horizontal orientation";
        }
    }

    class U2DeviceDut : Board
    {
        public U2DeviceDut(string root) : base("Boards\\3.0\\U2DUT_Device.vfi", root)
        {
            m_Description = "U.2 Device DUT";
        }
    }

    /// <summary>
    /// Describes the repeater board through its own drawing and a fixed description.
    /// </summary>
    public class Repeater : Board
    {
        public Repeater(string root) : base("Boards\\Repeater.vfi", root)
        {
            m_Description = "National Semiconductor DS80PCIEVK repeater board";
        }
    }

    public class SystemDutGen3 : Board
    {
        public SystemDutGen3(string root) : base("Boards\\3.0\\DUT_System.vfi", root)
        {
            m_Description = "System DUT Gen 3";
        }
    }

    /// <summary>
    /// Loads the 2.0 system DUT drawing; the Gen3 and Gen4 system DUTs each load their own folder's
    /// file.
    /// </summary>
    public class SystemDutGen2 : Board
    {

        public SystemDutGen2(string root) : base("Boards\\2.0\\DUT_System.vfi", root)
        {
            m_Description = "System DUT Gen 2";
        }
    }

    public class U2CBB : Board
    {
        public U2CBB(string root) : base("Boards\\3.0\\U2CBB.vfi", root)
        {
            m_Description = "U.2 Compliance Base Board";
        }
    }

    class U2CLB : Board
    {
        public U2CLB(string root) : base("Boards\\3.0\\U2CLB.vfi", root)
        {
            m_Description = "U.2 Compliance Load Board";
        }
    }

    /// <summary>
    /// Loads the 3.0 U.2 host drawing, alongside the U.2 device, base and load boards in the same
    /// folder.
    /// </summary>
    public class U2HostDut : Board
    {
        public U2HostDut(string root) : base("Boards\\3.0\\U2DUT_Host.vfi", root)
        {
            m_Description = "U.2 Host DUT";
        }
    }
}
