/*
 * Enumerations shared by the PCIe product: DUT and interface types, spec versions and data rates,
 * per-generation channels and fixtures, instrument, switch and connection choices, BER and
 * link-training options, and calibration patterns. Many members carry EnumDisplayName for the text
 * shown to users. EnumLegacyValue, EnumLegacyDisplayName and FullyQualifiedLegacyTypeName record
 * older member names, display texts or type names next to the current ones. Where no value is
 * written, a member's number is its position, so inserting or reordering members changes the
 * numbers of those after it.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct
{
  public enum PCIeProductTypeE
  {
    GenericEndPoint = 0,
    GenericRootComplex = 1,
  }

  /// <summary>
  /// No explicit values, so AddInCard is 0 through Host at 5, and default(PCIeDutTypeE) is
  /// AddInCard.
  /// </summary>
  public enum PCIeDutTypeE
  {
    [EnumDisplayName("Add-In Card")]
    AddInCard,

    [EnumDisplayName("System")]
    System,

    [EnumDisplayName("End Point")]
    EndPoint,

    [EnumDisplayName("Root Complex")]
    RootComplex,

    [EnumDisplayName("Device")]
    Device,

    [EnumDisplayName("Host")]
    Host,
  }

  public enum SensitivityModeE
  {
    GeneratorLaunchVoltage,
    DifferentialModeInterference,
  }

  public enum PCIeInterfaceTypeE
  {
    [EnumDisplayName("CEM")]
    Cem,

    [EnumDisplayName("ASIC")]
    Asic,

    [EnumDisplayName("U.2")]
    U2,

    [EnumDisplayName("M.2")]
    M2
  }

  public enum TestTypeE
  {
    StressedVoltage,
    StressedJitter,
  }

  /// <summary>
  /// Explicit values; RxSetup is 4 although it is listed after TxTest at 3.
  /// </summary>
  public enum ProcedureTypeE
  {
    RxCal = 0,
    RxTest = 1,
    Custom = 2,
    TxTest = 3,
    RxSetup = 4,
  }

  public enum SpecType
  {
    Min = 0,
    Max = 1,
    Mean = 2,
    Default = 3,
  }

  #region Instrument Enumerations
  public enum RefClockSourceE
  {
    None,
    /// <summary>
    /// The leading underscore is needed because a C# identifier cannot begin with a digit; the same
    /// holds for the other underscore-prefixed members in this file.
    /// </summary>
    _N4880A,
    Direct
  }

  /// <summary>
  /// Obsolete makes the compiler warn wherever JBERT_B or JBERT_N4903B is referenced. They still
  /// occupy positions 0 and 1, so JBERT_M8020A is 2 and JBERT_M8040A is 3.
  /// </summary>
  public enum DataGeneratorE
  {
    [Obsolete] JBERT_B,
    [Obsolete] JBERT_N4903B,
    JBERT_M8020A,
    JBERT_M8040A,
  };

  public enum ClockMultTypeE
  {
    Internal,
    _N4880A,
  };

  /// <summary>
  /// Each value equals the number in its member name: None is 0 and SP4T, SP6T and SP8T are 4, 6
  /// and 8, so an int cast yields that number.
  /// </summary>
  public enum PCIeSwitchTypeE
  {
    None = 0,
    SP4T = 4,
    SP6T = 6,
    SP8T = 8,
  };
  #endregion

  #region PCIe Version Enumerations
  /// <summary>
  /// The display names are version strings, while the member names follow two patterns (V1_0a,
  /// V1_1, V2_0 and then V_3_0 onward). The values run from 0 for V1_0a to 6 for V_6_0.
  /// </summary>
  public enum PCIeSpecVersionE
  {
    [EnumDisplayName("1.0")]
    V1_0a,

    [EnumDisplayName("1.1")]
    V1_1,

    [EnumDisplayName("2.0")]
    V2_0,

    [EnumDisplayName("3.0")]
    V_3_0,

    [EnumDisplayName("4.0")]
    V_4_0,

    [EnumDisplayName("5.0")]
    V_5_0,

    [EnumDisplayName("6.0")]
    V_6_0,
  }
  #endregion

  #region PCIe Board DataRate Enumerations
  /// <summary>
  /// Positions rise with the rate, from _2_5G at 0 to _64_0G at 5.
  /// </summary>
  public enum DataRateE
  {
    _2_5G,
    _5_0G,
    _8_0G,
    _16_0G,
    _32_0G,
    _64_0G,
  }
  #endregion

  #region PCIe1 Product Enumerations
  #endregion

  #region PCIe 2 Product Enumerations
  #endregion

  #region PCIe 3 Product Enumerations
  public enum PCIe3CemChannelE
  {
    CBB2,
    CBB3
  }

  public enum PCIe3AsicChannelE
  {
    NoChannel,
    ShortChannel,
    LongChannel,
  }

  public enum PCIe3AsicIsiTraceE
  {
    N4915A_014,
    M8048A_002,
    M8041A_0G5,
  }

  /// <summary>
  /// The hex values cover all sixteen four-bit codes: P0 to P10 are 0 to 10, and codes 11 to 15 are
  /// named reserved.
  /// </summary>
  public enum PCIeTransmitterPresetE
  {
    P0 = 0x0,
    P1 = 0x1,
    P2 = 0x2,
    P3 = 0x3,
    P4 = 0x4,
    P5 = 0x5,
    P6 = 0x6,
    P7 = 0x7,
    P8 = 0x8,
    P9 = 0x9,
    P10 = 0xA,
    P11reserved = 0xB,
    P12reserved = 0xC,
    P13reserved = 0xD,
    P14reserved = 0xE,
    P15reserved = 0xF,
  }

  // for starting a eval/sweebe.
  [FullyQualifiedLegacyTypeName("AsicSSCModeE")]
  public enum SSCModeE
  {
    Off,
    SSC,
    SinScc,
  }

  // for starting a eval/sweebe
  public enum JitterAdjustmentModeE
  {
    CEM,
    Asic
  }

  // for the eval/sweebe
  public enum Gen3AsicSpecParameter
  {
    StrVolt_EyeHeight,
    StrVolt_EyeWidth,
    StrVolt_CM_SI,
    StrJit_EyeHeight,
    StrJit_EyeWidth
  }

  public enum Gen3CemSpecParameter
  {
    EyeHeight,
    EyeWidth
  }


  #endregion

  #region PCIe 4 Product Enumerations
  /// <summary>
  /// NotSet sits at position 3, not 0, so a default-initialized value is SigPCIe4Cem. Generic,
  /// NotSet and pogo_pin have no display name.
  /// </summary>
  public enum PCIe4FixtureE
  {
    [EnumDisplayName("PCI Express 4.0 CEM Fixture Kit")]
    SigPCIe4Cem,

    Generic,

    [EnumDisplayName("BIT CEM Connector + M8048A")]
    BitCemConnM8048A,

    NotSet,

    pogo_pin,
  }

  public enum PCIe4AsicChannelE
  {
    NoChannel,
    LongChannel,
  }
  #endregion

  #region PCIe 5 Product Enumerations
  /// <summary>
  /// The attribute records the older full name Gen3CtleDcGainE for this type. The members are seven
  /// 1 dB steps from 6 to 12 dB at values 0 to 6.
  /// </summary>
  [FullyQualifiedLegacyTypeName("TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct.Gen3CtleDcGainE")]
  public enum CtleDcGainE
  {
    _6dB,
    _7dB,
    _8dB,
    _9dB,
    _10dB,
    _11dB,
    _12dB,
  };

  public enum Gen4AsicSpecParameter
  {
    Str_EyeHeight,
    Str_EyeWidth,
    Str_CM_SI
  }

  /// <summary>
  /// Fr4Base and Meg6Base each list two legacy values, so two older names lead to the same current
  /// member.
  /// </summary>
  public enum Gen5CalibrationFixture
  {
    [EnumLegacyValue("FR4_292")]
    [EnumLegacyValue("FR4_MMPX")]
    [EnumDisplayName("PCIe 5.0 FR4 Base Fixture")]
    Fr4Base,

    [EnumLegacyValue("Meg6_292")]
    [EnumLegacyValue("Meg6_MMPX")]
    [EnumDisplayName("PCIe 5.0 MEG6 Base Fixture")]
    Meg6Base,

    [EnumDisplayName("PCIe 5.0 CEM Fixture Kit")]
    SigPCIe5Cem
  }
  #endregion

  #region PCIe 6 Product Enumerations
  public enum SigTestEyeHeightResultE
  {
    [EnumDisplayName("Composite Eye Height")]
    Composite,

    [EnumDisplayName("Extrapolated Eye Height")]
    Extrapolated
  }
  #endregion

  public enum PCIeAllTracesE
  {
    No_Trace,
    N4915A_014,
    M8048A_002,
    M8041A_0G5,
    HW_Trace,
  }

  /// <summary>
  /// The first four members display as Off and negative dB. The three Obsolete members follow at
  /// values 4 to 6.
  /// </summary>
  public enum PCIeAnalyzerEqualizationE
  {
    [EnumDisplayName("Off")]
    Off,

    [EnumDisplayName("-6 dB")]
    _6dB,

    [EnumDisplayName("-9 dB")]
    _9dB,

    [EnumDisplayName("-12 dB")]
    _12dB,

    [Obsolete]
    Low,  //Sig Cal System Guidelines terms

    [Obsolete]
    Medium,

    [Obsolete]
    High,
  }

  #region PCIe Type Enumerations
  public enum PCIeTestTypeE
  {
    Cal,
    Rx,
    RxSetup,
    Eq,

    [Obsolete]
    Tx,
  }
  #endregion

  #region BER Measurement Enumerations
  public enum BerModeE
  {
    FixedTime,
    TargetBer
  };

  public enum PCIeBerMeasuremenetE
  {
    AllBits,
    IgnoreGen1Skp,
    IgnoreGen3Skp,
  }

  public enum PCIeBerReaderE
  {
    JBERT_Analyser,
    Offline_BER_Reader,
    Custom_BER_Reader,
  };
  #endregion

  #region UXR Enumerations
  public enum UxrCalModeE
  {
    [EnumDisplayName("Compliance")]
    Compliance,

    [EnumDisplayName("Low Noise")]
    LowNoise,

    [EnumDisplayName("Custom")]
    Custom,
  }

  /// <summary>
  /// Each value equals the rate in GSa/s, for example (int)UxrSamplingRateE._64G is 64. No member
  /// is 0, so default(UxrSamplingRateE) is not a named value.
  /// </summary>
  public enum UxrSamplingRateE
  {
    [EnumDisplayName("16 GSa/s")]
    _16G = 16,

    [EnumDisplayName("32 GSa/s")]
    _32G = 32,

    [EnumDisplayName("64 GSa/s")]
    _64G = 64,

    [EnumDisplayName("128 GSa/s")]
    _128G = 128,

    [EnumDisplayName("256 GSa/s")]
    _256G = 256,
  }
  #endregion

  #region PCIe Analyzer specific enumerations
  /// <summary>
  /// Numbering starts at 1, so the default value 0 is not a named member.
  /// </summary>
  public enum PCIeTrainingSequenceE
  {
    TS1 = 1,
    TS2 = 2,
  }

  public enum PCIeTrainingModeE
  {
    Fixed,
    Interactive,
  }

  public enum PCIeSpeedChangeControlE
  {
    [EnumDisplayName("DUT")]
    Dut,

    [EnumDisplayName("BERT")]
    Bert
  }

  public enum PCIeLinkEqModeE
  {
    Bypass = 0,
    PresetsOnly = 1,
    Full = 2
  }

  public enum PCIeCompliancePatternE
  {
    CompliancePattern,
    ModifiedCompliancePattern,
    CustomPattern,
  }

  /// <summary>
  /// Hints from 6 to 12 dB take codes 0x0 to 0x6 in 1 dB steps, with 0x7 reserved; all eight fit in
  /// three bits.
  /// </summary>
  public enum PCIeDutPresetHintE
  {
    _6dB = 0x0,
    _7dB = 0x1,
    _8dB = 0x2,
    _9dB = 0x3,
    _10dB = 0x4,
    _11dB = 0x5,
    _12dB = 0x6,
    Reserved = 0x7,
  }
  #endregion

  #region Analyer Procedures / Sequences

  // for LtssmProcedure
  public enum DefaultImpairmentsE
  {
    /// <summary>
    /// Each legacy value keeps the older spelling of the member name so that it still leads to the
    /// current member.
    /// </summary>
    [EnumLegacyValue("Use_Stressed_Voltage_Impaiments")]
    Use_Stressed_Voltage_Impairments,

    [EnumLegacyValue("Use_Stressed_Jitter_Impaiments")]
    Use_Stressed_Jitter_Impairments
  }

  // for LtssmProcedure
  public enum LtssmSequTypeE
  {
    NotSet = 0,
    Gen3RxTest = 1,
    Gen3EqRxTest = 2,
    Gen3EqTxInitialPresetTest = 3,
    Gen3EqTxResponseTest = 4
  }
  #endregion

  #region PCIe 8000 Analyzer/RT-BERT specific enums
  /// <summary>
  /// Lane0 to Lane15 take values 0 to 15, so a lane member equals its lane number; Auto comes after
  /// them at 16.
  /// </summary>
  public enum DefaultLinkTrainingLaneNumberE
  {
    Lane0,
    Lane1,
    Lane2,
    Lane3,
    Lane4,
    Lane5,
    Lane6,
    Lane7,
    Lane8,
    Lane9,
    Lane10,
    Lane11,
    Lane12,
    Lane13,
    Lane14,
    Lane15,
    Auto,
  }
  #endregion

  #region PCIe Board Enumerations
  public enum LoopbackModeE
  {
    [EnumDisplayName("Static Sequence")]
    JBERT_Link_Training,

    [EnumDisplayName("Interactive")]
    JBERT_Interactive_Link_Training,

    [EnumDisplayName("Vendor Specific")]
    Vendor_Specific,
  }

  /// <summary>
  /// Values match the generation number, Gen2 = 2 through Gen5 = 5, with VersionIndependent at 0;
  /// no member has the value 1.
  /// </summary>
  public enum PCIeConnections_VersionE
  {
    VersionIndependent = 0,
    Gen2 = 2,
    Gen3 = 3,
    Gen4 = 4,
    Gen5 = 5,
  }

  /// <summary>
  /// All nineteen setups have fixed values 0 to 18, so the numbers do not depend on the order in
  /// the list.
  /// </summary>
  public enum PCIeConnections_BoardSetupE
  {
    No_Board = 0,
    Generic_DUT = 1,
    Asic_DUT_Test = 2,
    Asic_DUT_Cal = 3,
    Asic_DUT_Cal_No_Replica = 4,
    CBBR_CBB_CLB = 5,
    CBB_CLB = 6,
    CBB_DUT = 7,
    CLB_DUT = 8,
    CBBR_CBB_DUT = 9,
    CBB_CLB_DUT = 10,
    U2_CBB_CLB = 11,
    U2_CBB_DUT = 12,
    U2_CLB_DUT = 13,
    M2_CBB_CLB = 14,
    M2_CLB_CBB = 15,
    M2_CBB_DUT = 16,
    M2_CLB_DUT = 17,
    Fixture_RootComplex = 18,
  }

  public enum PCIeConnections_CalibrationBoardTypeE
  {
    SystemBoard = 0,
    AddInCard = 1,
  }

  public enum PCIeConnections_ChannelModeE
  {
    No_Channel = 0,
    Short_Channel = 1,
    Long_Channel = 2,
    Calibration_Host = 3,
  }

  /// <summary>
  /// The value equals the channel number, Ch0_None = 0 through Ch8_34inch = 8.
  /// </summary>
  public enum PCIeConnections_M8048AIsiChannelE
  {
    Ch0_None = 0,
    Ch1_7inch = 1,
    Ch2_9inch = 2,
    Ch3_11inch = 3,
    Ch4_12inch = 4,
    Ch5_14inch = 5,
    Ch6_16inch = 6,
    Ch7_24inch = 7,
    Ch8_34inch = 8,
  }

  public enum PCIeConnections_ClockModeE
  {
    DataClock = 0,
    TrigRef = 1,
    PatGen = 2,
    JB_PatGen_N4880A = 3,
    External_100MHz_Clean_Clock = 4,
    External_100MHz_SSC_Clock = 5,
    NoClock = 6,
  }

  /// <summary>
  /// RealEdge is 11 here but 9 in ConnectionE, so a number from one of these enums cannot be cast
  /// to the other.
  /// </summary>
  public enum PCIeConnections_DsoModeE
  {
    No_DSO = 0,
    Differential_1 = 1,
    Differential_2 = 2,
    Differential_3 = 3,
    Differential_4 = 4,
    Direct_1 = 5,
    Direct_2 = 6,
    Direct_1AndDirect_2 = 7,
    Differential_1AndDifferential_3 = 8,
    Differential_1AndDifferential_2 = 9,
    Differential_2AndDifferential_4 = 10,
    RealEdge = 11,
    Direct_1_2ChDso = 12
  }

  public enum JitterUnitE
  {
    Time,
    UnitInterval,
  }

  public enum DmsiCalModeE
  {
    Vpp, // PEaks
    Vrms
  }

  public enum IsiAdjustmentE
  {
    [EnumDisplayName("Emulated ISI")]
    EmulatedIsi,

    [EnumDisplayName("Hardware Traces")]
    HwTrace
  }
  #endregion

  #region PCIe Board Equalization Tools Enumerations
  /// <summary>
  /// TxTest keeps its value 2 although it is Obsolete, so LinkEqTxTest stays at 3.
  /// </summary>
  public enum ConnectionDiagramTypeE
  {
    Calibration = 0,
    RxTest = 1,
    [Obsolete] TxTest = 2,
    LinkEqTxTest = 3
  }

  /// <summary>
  /// Values are not contiguous: 5 and 6 are skipped, and 9 and 10 follow the direct-connect pairs.
  /// </summary>
  public enum ConnectionE
  {
    Channel_1_Differential_Probe = 1,
    Channel_2_Differential_Probe = 2,
    Channel_3_Differential_Probe = 3,
    Channel_4_Differential_Probe = 4,
    Chan_1_3_Direct_Connect = 7,
    Chan_2_4_Direct_Connect = 8,
    RealEdge = 9,
    Chan_1_2_Direct_Connect = 10
  }

  public enum PCIeDropLinkMethod
  {
    [EnumDisplayName("Power Cycle")]
    Power_Cycle_DUT = 0,

    [EnumDisplayName("LTSSM")]
    JBERT_LTSSM = 1
  }

  public enum PCIeClkArchitectureE
  {
    [EnumDisplayName("Common Clock")]
    Common_Clk = 0,

    [EnumDisplayName("Separate Ref Clocks No SSC")]
    Separate_Ref_Clks_No_Ssc = 1,

    [EnumDisplayName("Separate Ref Clocks Independent SSC")]
    Separate_Ref_Clks_Independent_Ssc = 2
  }

  public enum LtssmClockArchitectureE
  {
    Common = 0,
    Separate = 1
  }

  #endregion

  #region LinkEq

  public enum LinkEqTxConnectionE
  {
    Chan_1_2_3_4_Direct_Connect = 1,
    Chan_1_3_Differential_Probe = 2,
    Chan_2_4_Differential_Probe = 3,
    Chan_1_2_Differential_Probe = 4
  }

  public enum EqualizationModeE
  {
    Presets = 0,
    CustomValues = 1,
    Cursors = 2
  }
  #endregion

  #region ASIC Tech Pubs Enumerations

  public enum EqOptimizationE
  {
    Fast = 0,
    Fine = 1
  }

  /// <summary>
  /// The same members and values as EqASICScanOrderE, so an int cast converts between the two.
  /// </summary>
  public enum EqScanOrderE
  {
    PreShoot_first = 0,
    DeEmphasis_first = 1
  }
  #endregion

  #region Tx EQ Calibration Enums
  public enum DeEmphasisModeE
  {
    _3_5_dB = 0,
    _6_0_dB = 1
  }

  public enum CalPatternE
  {
    [EnumDisplayName("Electrical Idle")]
    Idle,

    [EnumDisplayName("Clock Div 2")]
    ClockDiv2,

    [EnumDisplayName("Clock Div 256")]
    ClockDiv256,

    [EnumDisplayName("Clock Div 512")]
    ClockDiv512,

    [EnumDisplayName("Clock Div 1024")]
    ClockDiv1024,

    /// <summary>
    /// EnumLegacyDisplayName records the older display text alongside the current EnumDisplayName
    /// for the same member; the same pair appears on the next two members.
    /// </summary>
    [EnumLegacyDisplayName("EQ One Pattern, 64 zeros, 64 onces")]
    [EnumDisplayName("EQ One Pattern, 64 zeros, 64 ones")]
    Equalization,

    [EnumLegacyDisplayName("EQ Two Pattern, 16 zeros, 16 onces")]
    [EnumDisplayName("EQ Two Pattern, 16 zeros, 16 ones")]
    Equalization2Pattern16zeros16ones,

    [EnumLegacyDisplayName("EQ Two Pattern, 64 zeros, 64 onces")]
    [EnumDisplayName("EQ Two Pattern, 64 zeros, 64 ones")]
    Equalization2Pattern64zeros64ones,

    Compliance,
  }
  #endregion

  #region Procedure Capture Mode enum
  public enum ProcedureCaptureModeE
  {
    [EnumDisplayName("Do only local eye measurement")]
    OnlyMeasurement = 0,

    [EnumDisplayName("Only save waveform on the oscilloscope")]
    OnlyCapture = 1,

    [EnumDisplayName("Do local eye measurement and save waveform on the oscilloscope")]
    MeasurementAndCapture = 2
  }
  #endregion

  #region RxTests enums
  public enum GeneratorStartPresetSelectionEndPoint
  {
    [EnumDisplayName("User Defined")]
    User_Defined = 0,
    [EnumDisplayName("LTSSM Defined")]
    LTSSM_Defined = 1,
    [EnumDisplayName("LTSSM EQTS2 Defined")]
    LTSSMEQTS2_Defined = 2
  }

  /// <summary>
  /// The attribute records GeneratorStartPresetSelectionGen5 as an older name of this type.
  /// </summary>
  [FullyQualifiedLegacyTypeName("GeneratorStartPresetSelectionGen5")]
  public enum GeneratorStartPresetSelectionRootComplex
  {
    [EnumDisplayName("User Defined")]
    User_Defined = 0,
    [EnumDisplayName("System Board Defined")]
    SystemBoard_Defined = 1
  }

  /// <summary>
  /// Values follow list order, so PreShoot2 (2) comes before PreShoot1 (3). ISI is last at 16.
  /// </summary>
  public enum ScanParameterE
  {
    EqualizationPreset,
    PreShoot,
    PreShoot2,
    PreShoot1,
    DeEmphasis,
    PreCursor2,
    PreCursor1,
    PostCursor,
    GeneratorLaunchVoltage,
    DifferentialModeSinusoidalInterference,
    CommonModeSinusoidalInterference,
    RandomJitter,
    SinusoidalJitter,
    SinusoidalJitterFrequency,
    CTLE,
    Trace,
    ISI
  }

  public enum FrequencyModeE
  {
    Compliance_Frequencies,

    Equally_Spaced_Frequencies,

    User_Defined_Frequencies,

    Single_Frequency,
  }
  #endregion

  #region SwitchMatrixProperties
  public enum SwitchModelE
  {
    BIT_2100A,
    BIT_2100B,
  }

  public enum SwitchSlotNumberE
  {
    Slot_1,
    Slot_2,
    Slot_3,
    Slot_4,
    Slot_5
  }
  #endregion SwitchMatrixProperties

  #region PCIe 8000 M8000 enums
  public enum EyeCalMethodE
  {
    Seasim,
    SigTest
  }

  /// <summary>
  /// Same members in the same order as PCIeConnections_M8048AIsiChannelE, so both run 0 to 8 and an
  /// int cast converts between them. This enum adds display names.
  /// </summary>
  public enum M8048AIsiChannelE
  {
    [EnumDisplayName("Channel 0, None")]
    Ch0_None,

    [EnumDisplayName("Channel 1, 7 inch")]
    Ch1_7inch,

    [EnumDisplayName("Channel 2, 9 inch")]
    Ch2_9inch,

    [EnumDisplayName("Channel 3, 11 inch")]
    Ch3_11inch,

    [EnumDisplayName("Channel 4, 12 inch")]
    Ch4_12inch,

    [EnumDisplayName("Channel 5, 14 inch")]
    Ch5_14inch,

    [EnumDisplayName("Channel 6, 16 inch")]
    Ch6_16inch,

    [EnumDisplayName("Channel 7, 24 inch")]
    Ch7_24inch,

    [EnumDisplayName("Channel 8, 34 inch")]
    Ch8_34inch
  }

  /// <summary>
  /// No explicit values; L0 is 0 and RecoverySpeed is 6.
  /// </summary>
  public enum LtssmTriggerStateE
  {
    L0,
    LoopbackActive,
    RecoveryEqualizationPhase0,
    RecoveryEqualizationPhase1,
    RecoveryEqualizationPhase2,
    RecoveryEqualizationPhase3,
    RecoverySpeed,
  }

  /// <summary>
  /// Configuration is 0 and has no display name, unlike the three later paths.
  /// </summary>
  public enum LtssmTrainingPathE
  {
    Configuration = 0,
    [EnumDisplayName("L0-Recovery")]
    L0Recovery = 1,
    [EnumDisplayName("L0-Recovery with Speed Bypass")]
    L0RecoverySpeedBypass = 2,
    [EnumDisplayName("Configuration with Equalization")]
    ConfigurationEqualization = 3
  }

  public enum EqASICScanOrderE
  {
    PreShoot_first = 0,
    DeEmphasis_first = 1
  }

  /// <summary>
  /// The PAM4 counterpart of PCIeTransmitterPresetE, with the same layout: Q0 to Q10 are 0 to 10,
  /// and 11 to 15 are reserved.
  /// </summary>
  public enum PCIePam4TransmitterPresetE
  {
    Q0 = 0x0,
    Q1 = 0x1,
    Q2 = 0x2,
    Q3 = 0x3,
    Q4 = 0x4,
    Q5 = 0x5,
    Q6 = 0x6,
    Q7 = 0x7,
    Q8 = 0x8,
    Q9 = 0x9,
    Q10 = 0xA,
    Q11reserved = 0xB,
    Q12reserved = 0xC,
    Q13reserved = 0xD,
    Q14reserved = 0xE,
    Q15reserved = 0xF,
  }
  #endregion PCIe 8000 M8000 enums

  #region CustomCalibration enums
  public enum CustomCalSourceE
  {
    [EnumDisplayName("Custom Eye Calibration")]
    CustomEyeCal,

    [EnumDisplayName("Custom Eye Scan Calibration")]
    CustumEyeScanCal
  }
  #endregion CustomCalibration enums
}
