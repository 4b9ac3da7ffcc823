/*
 * Builds the trace group for the configured trace: an HW trace, an N4915A, an M8048A, or a pick-up
 * tee when there is no trace. Get handles every value and falls back to the pick-up tee.
 * GetGen4Trace uses the configuration's Gen4 trace choice instead and returns null for anything
 * other than M8048A or an HW trace.
 */
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public static class TraceGroupFactory
    {
        public static TraceGroup Get(PCIeConnectionConfiguration config)
        {
            switch (config.Trace)
            {
                case PCIeAllTracesE.HW_Trace:
                    {
                        return HWTraceGroup.GetAsHardwareTraceGroup(config.PCIe45HwIsiTraceNumber, config.Version);
                    }

                case PCIeAllTracesE.N4915A_014:
                    {
                        return new N4915TraceGroup(config);
                    }

                case PCIeAllTracesE.M8048A_002:
                    {
                        return new M8048TraceGroup(config);
                    }

                case PCIeAllTracesE.No_Trace:
                    return new PickUpTeeTraceGroup();
            }

            // Any trace value without a case also gets the pick-up tee group.
            return new PickUpTeeTraceGroup();
        }

        public static TraceGroup GetGen4Trace(PCIeConnectionConfiguration config)
        {
            PCIeAllTracesE trace = config.GetGen4Trace();
            
            if (trace == PCIeAllTracesE.M8048A_002)
            {
                return new M8048TraceGroup(config);
            }

            if (trace == PCIeAllTracesE.HW_Trace)
            {
                // Non-ASIC DUTs and ASIC DUTs on a pogo-pin fixture get the variable ISI pair
                // group; other ASIC fixtures get the hardware trace group, which also takes the
                // version.
                if (!config.IsAsicDut)
                {
                    return HWTraceGroup.GetAsVarIsiPairGroup(config.PCIe45HwIsiTraceNumber);
                }

                if (config.PCIe45AsicFixture == PCIe4FixtureE.pogo_pin)
                {
                    return HWTraceGroup.GetAsVarIsiPairGroup(config.PCIe45HwIsiTraceNumber);
                }
                return HWTraceGroup.GetAsHardwareTraceGroup(config.PCIe45HwIsiTraceNumber, config.Version);
            }

            // Callers must handle a null result.
            return null;
        }
    }
}
