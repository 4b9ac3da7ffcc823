using System;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    public enum BitMaskE
    {
        /// <summary>
        /// Single-bit masks for testing and setting bits of one register byte; values run 1 to 128,
        /// so any combination fits in a byte.
        /// </summary>
        Bit0 = 1 << 0x0,
        Bit1 = 1 << 0x1,
        Bit2 = 1 << 0x2,
        Bit3 = 1 << 0x3,
        Bit4 = 1 << 0x4,
        Bit5 = 1 << 0x5,
        Bit6 = 1 << 0x6,
        Bit7 = 1 << 0x7
    } ;

    public static class BitMaskExtensions
    {
        /// <summary>
        /// The bit as a register byte.
        /// </summary>
        public static byte Mask(this BitMaskE bit)
        {
            return (byte)bit;
        }
    }

    /// <summary>
    /// Fields of the TRAINING_PATTERN_SET register (0x00102).
    /// </summary>
    public static class DPAuxTRAINING_PATTERN_SET
    {
        public const BitMaskE SCRAMBLING_DISABLE = BitMaskE.Bit5;
        public const byte LINK_QUAL_PATTERN_SET_mask = 0x0C;     //Bits 3:2
        public const int LINK_QUAL_PATTERN_SET_offset = 2;
    }

    public enum DPCD_DataRateIndicatorE
    {   
        /// <summary>
        /// The value is a code, not a rate; the per-lane rates in these comments do not follow the
        /// numeric order, e.g. 0x9 is 2.43 Gbps while 0x8 is 6.75 Gbps.
        /// </summary>
        RBR = 0x0,              //Default data rate indicator (1.62 Gbps per lane)
        Rate_2 = 0x1,           //Reserved. No assignments have been made for this value.
        Rate_3 = 0x2,           //Reserved. No assignments have been made for this value.
        HBR = 0x3,              //Data rate of 2.70 Gbps per lane.
        Rate_5 = 0x4,           //Reserved. No assignments have been made for this value.
        Rate_6 = 0x5,           //Valid DPCD value per Edp1.4x standard. Lane rate 3.24 Gbps)
        HBR2 = 0x6,             //Data rate of 5.40 Gbps per lane.
        HBR3 = 0x7,             //Data rate of 8.10 Gbps per lane.
        Custom_Rate_1 = 0x8,    //Valid DPCD value per Edp1.4x standard. 6.75 Gbps per lane.
        Custom_Rate_2 = 0x9,    //Valid DPCD value per Edp1.4x standard. 2.43 Gbps per lane.
        Custom_Rate_3 = 0xA,    //Valid DPCD value per Edp1.4x standard. 1.35 Gbps per lane.
        Custom_Rate_4 = 0xB,    //Valid DPCD value per Edp1.4x standard. 1.00 Gbps per lane.
        Custom_Rate_5 = 0xC,    //Valid DPCD value per Edp1.4x standard. 4.32 Gbps per lane.
        UHBR10 = 0xD,
        UHBR13_5 = 0xE,
        UHBR20 = 0xF
    } ;

    public enum DPCD_ChannelCodingIndicatorE
    {
        _8b10b = 0,
        _128b132b = 1
    }

    public enum DPCD_MaxDownspreadIndicatorE
    {
        _0pc = 0x0,             //No down-spreading is supported by the Sink device.
        _0_5pc = 0x1            //Down-spreading is supported by the Sink device with an amplitude of 0.5%
    } ;

    
	/// <summary>
	/// Old fully qualified type names are kept as attributes so data that stored the type under
	/// either earlier name still maps to this enum.
	/// </summary>
	[Base.FullyQualifiedLegacyTypeName("TelbeRen.ValiFrame.SerialBusProducts.DisplayPortProduct.VFDpcdRevision")]
	[Base.FullyQualifiedLegacyTypeName("TelbeRen.ValiFrame.SerialBusProducts.DisplayPortProduct.VFDpcdRevisionE")]
    public enum DPCD_RevisionE
    {
		/// <summary>
		/// Negative so it cannot be mistaken for any revision byte read from the sink, which starts
		/// at 0x0.
		/// </summary>
		undef = -1,		/* revision not yet read from DPCD register - initial value */
		Rev_10 = 0x0,	/* DisplayPort Revision 1.0 (CTS 1.1r3) */
		Rev_11 = 0x1,	/* DisplayPort Revision 1.1 (CTS 1.2r6) */
		Rev_12 = 0x2,	/* Displayport Revision 1.2 (CTS 2.0r1) */
		Rev_13 = 0x3,	/* Displayport Revision 1.3 (CTS 3.0r1) */
        Rev_14 = 0x4,   /* Displayport Revision 1.4 (CTS 4.0r1) */
	};

    public enum DPCD_AddressE
    {
        DPCD_REV = 0x00000,
        MAX_LINK_RATE = 0x00001,
        MAX_LANE_COUNT = 0x00002,
        EXTENDED_RECEIVER_CAPABILITY_FIELD_PRESENT = 0x0000E,
        /// <summary>
        /// Shares value 0x0000E with EXTENDED_RECEIVER_CAPABILITY_FIELD_PRESENT, so converting
        /// 0x0000E back to a name or calling ToString can yield either member; compare by value,
        /// not by name.
        /// </summary>
        _8b10b_TRAINING_AUX_RD_INTERVAL = 0x0000E,
        LINK_BW_SET = 0x00100,
        LANE_COUNT_SET = 0x00101,
        TRAINING_PATTERN_SET = 0x00102,
        TRAINING_LANE0_SET = 0x00103,
        TRAINING_LANE1_SET = 0x00104,
        TRAINING_LANE2_SET = 0x00105,
        TRAINING_LANE3_SET = 0x00106,
        DOWNSPREAD_CTRL = 0x00107,
        MAIN_LINK_CHANNEL_CODING_SET = 0x00108,
        eDP_CONFIGURATION_SET = 0x0010A,
        LINK_QUAL_LANE0_SET = 0x0010B,
        LINK_QUAL_LANE1_SET = 0x0010C,
        LINK_QUAL_LANE2_SET = 0x0010D,
        LINK_QUAL_LANE3_SET = 0x0010E,
        LINK_RATE_SET = 0x00115,
        FEC_CONFIGURATION = 0x00120,
        LANE0_1_STATUS = 0x00202,
        LANE2_3_STATUS = 0x00203,
        LANE_ALIGN_STATUS_UPDATED = 0x00204,
        SINK_STATUS = 0x00205,
        ADJUST_REQUEST_LANE0_1 = 0x00206,
        ADJUST_REQUEST_LANE2_3 = 0x00207,
        TRAINING_SCORE_LANE0 = 0x00208,
        TRAINING_SCORE_LANE1 = 0x00209,
        TRAINING_SCORE_LANE2 = 0x0020A,
        TRAINING_SCORE_LANE3 = 0x0020B,
        /// <summary>
        /// Each lane's counter takes two bytes, so the lane addresses step by 2 from 0x00210.
        /// </summary>
        SYMBOL_ERROR_COUNT_LANE0 = 0x00210,
        SYMBOL_ERROR_COUNT_LANE1 = 0x00212,
        SYMBOL_ERROR_COUNT_LANE2 = 0x00214,
        SYMBOL_ERROR_COUNT_LANE3 = 0x00216,
        TEST_REQUEST = 0x00218,
        TEST_LINK_RATE = 0x00219,
        TEST_LANE_COUNT = 0x00220,
        TEST_80BIT_CUSTOM_PATTERN = 0x00250,
        TEST_SINK = 0x00270,
        FEC_ERROR_COUNT = 0x00281,
        SET_POWER = 0x00600,
        DPCD_REV_EXT = 0x02200,
        MAIN_LINK_CHANNEL_CODING_CAP = 0x02206,
        SUPPORTED_LINK_RATES_128b_132b = 0x02215,
        _128b132b_TRAINING_AUX_RD_INTERVAL = 0x02216,
        PHY_REPEATER_CNT = 0xF0002,
        PHY_REPEATER_MODE = 0xF0003,
        TRAINING_LANE0_SET_PHY_REPEATER1 = 0xF0011,
        TRAINING_LANE1_SET_PHY_REPEATER1 = 0xF0012,
        TRAINING_LANE2_SET_PHY_REPEATER1 = 0xF0013,
        TRAINING_LANE3_SET_PHY_REPEATER1 = 0xF0014,
        LANE_ALIGN_STATUS_UPDATED_PHY_REPEATER1 = 0xF0032,
        ADJUST_REQUEST_LANE0_1_PHY_REPEATER5 = 0xF0033,
        ADJUST_REQUEST_LANE2_3_PHY_REPEATER5 = 0xF0034,
        /// <summary>
        /// Placed above the largest register address used here (0xF0034), so it cannot collide with
        /// any listed register.
        /// </summary>
        undefined = 0x080000
    } ;

    /// <summary>
    /// Backed by uint so values can be cast to a register byte without a sign change.
    /// </summary>
    public enum DPAuxTrainingPatternE : uint
    {
        Training_not_in_progress = 0x0,
        Training_Pattern_1_Frequency_Lock = 0x1,	/* DP 1.1 and higher feature */
        Training_Pattern_2_Symbol_Lock = 0x2,		/* DP 1.1 and higher feature */
        Training_Pattern_3 = 0x3,			/* DP 1.2 and higher feature */
        Training_Pattern_4 = 0x7, 

        /// <summary>
        /// These 128b/132b members reuse the raw values 0x1 to 0x3 of the 8b/10b patterns above, so
        /// the enum value alone does not say which coding is meant; the channel coding set on the
        /// link decides how the sink reads it.
        /// </summary>
        _128b132b_TPS1 = 0x1,			        /* DP 2.1 and higher feature */
        _128b132b_TPS2 = 0x2,		            /* DP 2.1 and higher feature */
        _128b132b_ClockAndDataSwitch = 0x3		/* DP 2.1 and higher feature */
    } ;

    public enum DPAuxLinkQualityPatternE : uint
    {
        Link_Quality_Pattern_not_transmitted    = 0x00,
        D10_2_Test_Pattern                      = 0x01,
        Symbol_Error_Rate_Pattern               = 0x02,
        PRBS7                                   = 0x03
    } ;

    public enum DPAuxLinkQualityPattern12E : uint
    {
        Link_Quality_Pattern_not_transmitted    = 0x00,
        D10_2_Test_Pattern                      = 0x01,
        Symbol_Error_Rate_Pattern               = 0x02,
        PRBS7                                   = 0x03,
        _80_bit_Custom_Pattern                  = 0x04,
        Hbr2_Compliance_Eye_Pattern             = 0x05,
        CP2520_2                                = 0x06,
        TPS4_Pattern                            = 0x07,
        /// <summary>
        /// From here on the values step by 0x08 rather than by one (0x08, 0x10, 0x18 ... 0x48), so
        /// members cannot be reached by incrementing the previous value.
        /// </summary>
        _128b132b_TPS1                          = 0x08,
        _128b132b_TPS2                          = 0x10,
        PRBS9                                   = 0x18,
        PRBS11                                  = 0x20,
        PRBS15                                  = 0x28,
        PRBS23                                  = 0x30,
        PRBS31                                  = 0x38,
        _264bit_Custom_Pattern                  = 0x40,
        SQnum                                   = 0x48
    } ;

    /// <summary>
    /// Per-lane training state; all three flags are false in the default value, meaning nothing has
    /// locked yet.
    /// </summary>
    public struct DPCD_LaneStateIndicator
    {
        public bool ClockRecoveryDone;
        public bool EqualizationDone;
        public bool SymbolLocked;

        /// <summary>
        /// Number of status bytes read: one holds lanes 0-1, two hold lanes 0-3.
        /// </summary>
        public enum LaneStateIndicatorSize
        {
            Half = 1,
            Full = 2
        }

        public DPCD_LaneStateIndicator(bool crState, bool eqState, bool slState)
        {
            ClockRecoveryDone = crState;
            EqualizationDone = eqState;
            SymbolLocked = slState;
        }
    }

    /// <summary>
    /// Sink capabilities collected before link training. The read intervals are how long to wait
    /// between training steps before polling status, kept separately for clock recovery and for
    /// equalization under each coding.
    /// </summary>
    public struct DPAuxSinkCapability
    {
        public DPCD_DataRateIndicatorE MaxDataRate;
        /// <summary>
        /// Kept as its own flag because MaxDataRate alone does not state whether this rate is
        /// supported.
        /// </summary>
        public bool SupportsUHBR13_5;
        public DPCD_ChannelCodingIndicatorE ChannelCodingCap;
        public int MaxLaneCount;
        public DPCD_MaxDownspreadIndicatorE MaxDownSpread;
        public DPCD_RevisionE DpcdRevision;
        public bool TPS3Supported;
        public bool TPS4Supported;
        public TimeSpan TrainingReadInterval_CR;
        public TimeSpan TrainingReadInterval_EQ_8b10b;
        public TimeSpan TrainingReadInterval_EQ_128b132b;
    }


    /// <summary>
    /// Controller that trains the link and reads or writes sink registers. Lane parameters count
    /// from 0 at lane 0.
    /// </summary>
    public interface IVFAuxController : IVFInstrument
    {
        bool GetFrequencyLockState(int lane);
        bool GetSymbolLockState(int lane);
        bool GetInterLaneAlignState();
        bool IntraHopAUXReplyIndication();
        /// <summary>
        /// The equalization read interval lives at a different register for each coding (0x0000E
        /// for 8b/10b, 0x02216 for 128b/132b), so the coding picks which one is read.
        /// </summary>
        TimeSpan GetDutTrainingReadInterval_EQ_FromDPCD(DPCD_ChannelCodingIndicatorE channelCodingCap);
        int ReadErrorCounter(int lane);
        void EnableErrorCounter(int lane);
        void ResetErrorCounter(int lane);
        bool ReadErrorCounterState();
        void InitAuxController();
        bool ReadErrorCounterState(bool showDialog);
        bool IsOffline();

        void SetTrainingPattern(DPAuxTrainingPatternE pattern, bool scramblingDiabled);
        void SetLinkQualityPattern(DPAuxLinkQualityPatternE pattern, bool scramblingDiabled);
        /// <summary>
        /// Overload with a lane applies the pattern to that lane only; the overload without one
        /// leaves the lane unchosen by the caller.
        /// </summary>
        void SetLinkQualityPattern12(DPAuxLinkQualityPattern12E pattern, int lane);
        void SetLinkQualityPattern12(DPAuxLinkQualityPattern12E pattern);
        bool GetEqualizationState(int lane);
        void SetLinkBwValueCustomRate1(byte value);
        void SetLinkBwValueCustomRate2(byte value);
        void SetLinkBwValueCustomRate3(byte value);
        void SetLinkBwValueCustomRate4(byte value);
        void SetLinkBwValueCustomRate5(byte value);
        void SetChannelEncoding(DPCD_ChannelCodingIndicatorE channelEncoding);

        /// <summary>
        /// Writes rate, lane count and coding as one group, so callers should not also set these
        /// registers one at a time in between.
        /// </summary>
        void WriteLinkConfiguration(DPCD_DataRateIndicatorE highestsupportedDatarate, int laneCount, DPCD_ChannelCodingIndicatorE channelCodingIndicator, bool eDp);
        void WriteTrainingLaneSet(int laneCount, int voltageLevel, int PreEmphasisLevel);
        void WriteTrainingLaneSet128b132b(DPAuxTrainingPatternE pattern, int laneCount , int txEqPreset);

        /// <summary>
        /// The address overloads take any raw 32-bit register address, including ones that have no
        /// name in DPCD_AddressE.
        /// </summary>
        void DpcdWrite(DPCD_AddressE address, byte[] buffer);
        void DpcdWrite(UInt32 address, byte[] buffer);
        byte[] DpcdRead(DPCD_AddressE address, UInt32 length);
        byte[] DpcdRead(UInt32 address, UInt32 length);
        byte[] EdidRead(UInt32 address, UInt32 length);
        void SetPhySinkTestState(bool state, int lane);

        void SetDownSpreadControlState(bool SscEnabled);

        /// <summary>
        /// Adjust requests pack two lanes per byte (registers 0x00206 and 0x00207), so laneCount
        /// decides how many bytes come back.
        /// </summary>
        byte[] ReadLaneAdjustRequest(int laneCount);
        byte[] ReadLinkDeviceStatusField128b132b();
        void SetDpPwrState(bool state);
        void SetDpPwr(UInt16 level);
        UInt16 GetDpPwr();
    }
}
