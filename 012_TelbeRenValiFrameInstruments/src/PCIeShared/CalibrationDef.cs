/*
 * Two static classes of string constants that name calibrations. Code refers to a calibration
 * through a member name here instead of a literal. The PCIe5 class and the general PCIe class
 * share most member names, so the class a caller picks decides which string it gets. For the
 * stressed-eye group both classes hold the same strings. For every other PCIe5 entry the string
 * ends in "_v2".
 */
namespace TelbeRen.ValiFrame.Instruments.PCIeShared
{
    /// <summary>
    /// PCIe 5 set. The stressed-eye members repeat the exact strings of PCIeCalibrationNames. All
    /// later members add a "_v2" suffix, so for example ComplianceEye is "ComplianceEye_v2" here
    /// but "ComplianceEye" in the general class.
    /// </summary>
    public static class PCIe5CalibrationNames
    {
        #region Stressed Eye Calibrations
        public const string PulsewidthDdj = "PulsewidthDDJ";
        public const string PulsewidthRj = "PulsewidthRJ";
        public const string RandomJitter = "RandomJitter";
        public const string DeEmphasis = "DeEmphasis";
        public const string PreShoot = "PreShoot";
        /// <summary>
        /// The member is named Voltage but its value is "VDiff", and any comparison is made against
        /// that value.
        /// </summary>
        public const string Voltage = "VDiff";
        public const string TxEq = "TxEq";
        public const string SinusoidalJitterHighFrequency = "HfSinusoidalJitter";
        #endregion

        #region Test + Calibration
        /// <summary>
        /// This value uses a lowercase "_v2", while PCIeCalibrationNames.InsertionLossV2 uses
        /// "_V2", so the two strings are not equal under an ordinal, case-sensitive comparison.
        /// </summary>
        public const string InsertionLoss = "InsertionLoss_v2";
        #endregion

        public const string DifferentialModeInterference = "DMSI_v2";
        public const string CommonModeInterference = "CMSI_v2";
        public const string AwgAmplitudeCorrectionFactor = "AWGAmplitudeCorrectionFactor_v2";
        public const string PreComplianceEye = "PreComplianceEye_v2";
        #region Compliance Eye Calibration
        public const string ComplianceEye = "ComplianceEye_v2";
        #endregion
        #region Custom Eye Calibration
        public const string CustomEye = "CustomEye_v2";
        #endregion
        #region Custom Scan Eye Calibration
        public const string CustomScanEyeCal = "CustomScanEye_v2";
        #endregion
    }

    /// <summary>
    /// General set. It contains every member name of PCIe5CalibrationNames and adds Sndr, the
    /// second-tone sinusoidal jitter, the eye height and width preset and channel entries, and a
    /// second insertion-loss key. None of its values carry the "_v2" suffix.
    /// </summary>
    public static class PCIeCalibrationNames
    {
        #region Stressed Eye Calibrations 
        public const string PulsewidthDdj = "PulsewidthDDJ";
        public const string PulsewidthRj = "PulsewidthRJ";
        public const string Sndr = "SNDR";
        public const string RandomJitter = "RandomJitter";
        public const string DeEmphasis = "DeEmphasis";
        public const string PreShoot = "PreShoot";
        public const string Voltage = "VDiff";
        public const string TxEq = "TxEq";
        public const string SinusoidalJitterHighFrequency = "HfSinusoidalJitter";
        public const string SinusoidalJitterSecondToneHighFrequency = "HfSinusoidalJitterSecondTone";
        #endregion

        #region Test + Calibration
        public const string InsertionLoss = "InsertionLoss";
        /// <summary>
        /// Both insertion-loss keys exist side by side, so callers choose between the plain string
        /// and the "_V2" string by member.
        /// </summary>
        public const string InsertionLossV2 = "InsertionLoss_V2";
        #endregion

        public const string EyeHeightInitialPreset = "EyeHeightInitialPreset";
        public const string EyeWidthInitialPreset = "EyeWidthInitialPreset";
        public const string EyeHeightChannel = "EyeHeightChannel";
        public const string EyeWidthChannel = "EyeWidthChannel";
        public const string DifferentialModeInterference = "DMSI";
        public const string CommonModeInterference = "CMSI";
        public const string AwgAmplitudeCorrectionFactor = "AWGAmplitudeCorrectionFactor";
        public const string EyeHeightFinalPreset = "EyeHeightFinalPreset";
        public const string EyeWidthFinalPreset = "EyeWidthFinalPreset";
        public const string PreComplianceEye = "PreComplianceEye";
        #region Compliance Eye Calibration
        public const string ComplianceEye = "ComplianceEye";
        #endregion
        #region Custom Eye Calibration
        public const string CustomEye = "CustomEye";
        #endregion
        #region Custom Scan Eye Calibration
        public const string CustomScanEyeCal = "CustomScanEye";
        #endregion
    }
}
