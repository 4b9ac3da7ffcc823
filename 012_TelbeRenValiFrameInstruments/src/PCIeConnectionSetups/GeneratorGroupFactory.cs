/*
 * Chooses the generator group. An external reference clock source outside calibration gets
 * GeneratorWithExternalClockGroup; calibration gets the plain GeneratorGroup even when an external
 * source is configured.
 */
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public abstract class GeneratorGroupFactory
    {
        /// <summary>Static factory method for GeneratorGroups.</summary>
        /// <param name="config">Generator Configuration.</param>
        /// <returns>Generator Group.</returns>
        public static GeneratorGroup Get(PCIeConnectionConfiguration config)
        {
            if (config.UseExtRefClkSource && !config.IsCalibration)
                return new GeneratorWithExternalClockGroup(config);

            return new GeneratorGroup(config);
        }
    }
}
