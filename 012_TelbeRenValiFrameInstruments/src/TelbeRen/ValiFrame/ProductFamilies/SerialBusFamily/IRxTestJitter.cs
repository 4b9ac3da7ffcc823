/*
 * Read-only contract for the jitter settings of an Rx test: wrapped amplitude, frequency, RJ and
 * spur values, enum and boolean options, and a BER measurement object, plus initialization and a
 * handler for changes of the jitter adjustment mode.
 */
using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
  public interface IRxTestJitter
  {
    VFValue SinusoidalJitterAmplitude { get; }
    VFValue SinusoidalJitterFrequency { get; }
    VFValue SecondToneSinusoidalJitterAmplitude { get; }
    VFValue RandomJitter { get; }
    VFValue SinSpur { get; }
    BerMeasurement BerMeasurement { get; }
    VFEnum<Instruments.M8000RjLowPassFilterTypeE> RjLowPassFilter { get; }
    VFEnum<JitterAdjustmentModeE> JitterAdjustmentMode { get; }
    VFBoolean UseComplianceImpairments { get; }
    VFBoolean EnableImpairmentsDuringLoopbackTraining { get; }
    /// <summary>
    /// A plain double rather than a wrapped value; GetMaxSinusoidalJitterInSeconds passes it on
    /// unchanged as the SSC deviation argument.
    /// </summary>
    double SSCDeviation { get; }
    double GetMinSpecLimit(double xValue);
    void OnJitterAdjustmentModeChanged(object sender, EventArgs e);
    bool Initialize();
  }
}
