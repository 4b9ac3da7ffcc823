using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
  /// <summary>
  /// A receiver test procedure: converts jitter settings to seconds and gives the largest
  /// sinusoidal jitter allowed at a frequency next to the other jitter sources.
  /// </summary>
  public interface IRxTestProcedure
  {
    double GetJitterValueInSeconds(VFValue jitter);
    double GetMaxSinusoidalJitterInSeconds(double frequency, double rj, double sjSecondTone, double spur, double sscDeviation);
  }
}
