using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;

namespace PCIeShared
{
    /// <summary>
    /// Generic interface for a "PCI Express capable Frame Generator". The character generation functionality
    /// is defined in the <see cref="IFrameGenerator"/> interface along with any driver-specific functionality needed.
    /// This interface will not change a lot as new features are needed. It may only change when upgrading to a new VF-Base version
    /// in which a PCI Express feature that all frame generators must fulfill is added/modified/removed.
    /// </summary>
    public interface IPCIeFrameGenerator
    {
        /// <summary>
        /// This property is write-only, so callers cannot read the configuration back through this
        /// interface.
        /// </summary>
        PCIeLtssmConfiguration LtssmConfig { set; }
        /// <summary>
        /// The success and aborted outputs are separate, so a caller can tell a stop requested
        /// through abortFunc apart from an alignment that failed. abortFunc is optional and
        /// defaults to null.
        /// </summary>
        void AutoAlign(TimeSpan timeout, out bool success, out bool aborted, Func<bool> abortFunc = null);
        void TimeCenter(TimeSpan timeout, out bool success, out bool aborted, Func<bool> abortFunc = null);
        void DetermineAnalyzerFFECoefficients();
        string GetAnalyzerChannelIdentifierMappedToLane(int lane);
        string GetGeneratorChannelIdentifierMappedToLane(int lane);
        AnalyzerState GetAnalyzerState();
        void SetCalibratedEqualizationOnPresetRegistersIndividually();
        /// <summary>
        /// calibratedVoltage is returned alongside the coefficients, separately from the requested
        /// targetVoltage.
        /// </summary>
        CoefficientsFloat GetCalibratedEqualizationSettings(EqualizationSettings eqSettings, double targetVoltage, out double calibratedVoltage);
        void SetInputPolarity(SignalPolarityType polarity);
        int GetSequencerState();
        string GetSequencerStateName(int state);
        void BreakSequencerLoop();
        void SetScript(string script, string patternSubfolder = "");
        void EnableBerMeasurement(bool enable);
        void ResetBerMeasurement();
        ErrorRatioMeasurementResult GetErrorRatioMeasurement();
        void RestartSequencer();
        void EnableClockRecovery(bool enable);
        void InitializeDataOutClkChannel(int laneNumber);
        void SetCdrControl(M8000CdrControlE control);
        void EnableOutputs(bool enable);
        bool GetOverallOutputState();
        void SetOverallOutputState(bool state);
        /// <summary>
        /// The Store methods pair with SetStoredEqualization and SetStoredGeneratorVoltage, which
        /// put back what was stored.
        /// </summary>
        void StoreCurrentEqualization();
        void StoreCurrentEqualizationLtssm();
        void StoreCurrentGeneratorVoltage();
        void SetGeneratorVoltage(double voltage);
        void SetStoredEqualization();
        void SetStoredGeneratorVoltage();
        bool CanAdjustClkMultiplierBandwidth();
        /// <summary>
        /// The defaults are a 2.5e9 data rate with zero ppm deviation, a 100e6 reference clock, the
        /// internal clock source, and a multiplier and divider of 1. m8000ClkMultLoopBandwidth is
        /// nullable, so a caller can leave it unset.
        /// </summary>
        void SetDataRate(double dataRate = 2.5e9, double deviationPpm = 0, bool autoDataRate = true, double refClock = 100e6, FrameGeneratorClockSource clockSource = FrameGeneratorClockSource.Internal, int multiplier = 1, int divider = 1, bool useDeviatedDataRateOnAnalyzer = true, M8000ClkMultLoopBandwidthE? m8000ClkMultLoopBandwidth = null);
        double GetDataRate();
        bool IsAnalyzerPam4Enabled();
        bool IsGeneratorPam4Enabled();
    }   
}
