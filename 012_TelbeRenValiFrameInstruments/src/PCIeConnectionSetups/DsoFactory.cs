/*
 * Turns the oscilloscope mode chosen in the connection configuration into a DsoGroup for the
 * diagram. Get maps each supported mode one to one onto the differential connection value of the
 * same name. It then builds the group with the UXR flag, the probe head and the root folder from
 * SetupCreator.
 */
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public static class DsoFactory
    {
        /// <summary>
        /// probeHead defaults to None, so callers without a probe head can leave it out. The
        /// mapping is an explicit switch, so each new mode needs its own case or it falls through
        /// to the throwing default.
        /// </summary>
        public static DsoGroup Get(PCIeConnections_DsoModeE dsoMode, bool isUxr, ProbeHeadE probeHead = ProbeHeadE.None)
        {
            DsoDiffConnectionE dsoDiffConnections;
            switch (dsoMode)
            {
                case PCIeConnections_DsoModeE.Direct_1:
                    dsoDiffConnections = DsoDiffConnectionE.Direct_1;
                    break;
                case PCIeConnections_DsoModeE.Direct_1_2ChDso:
                    dsoDiffConnections = DsoDiffConnectionE.Direct_1_2ChDso;
                    break;
                case PCIeConnections_DsoModeE.Direct_2:
                    dsoDiffConnections = DsoDiffConnectionE.Direct_2;
                    break;
                case PCIeConnections_DsoModeE.Direct_1AndDirect_2:
                    dsoDiffConnections = DsoDiffConnectionE.Direct_1AndDirect_2;
                    break;
                case PCIeConnections_DsoModeE.Differential_1:
                    dsoDiffConnections = DsoDiffConnectionE.Differential_1;
                    break;
                case PCIeConnections_DsoModeE.Differential_2:
                    dsoDiffConnections = DsoDiffConnectionE.Differential_2;
                    break;
                case PCIeConnections_DsoModeE.Differential_3:
                    dsoDiffConnections = DsoDiffConnectionE.Differential_3;
                    break;
                case PCIeConnections_DsoModeE.Differential_4:
                    dsoDiffConnections = DsoDiffConnectionE.Differential_4;
                    break;
                case PCIeConnections_DsoModeE.Differential_1AndDifferential_3:
                    dsoDiffConnections = DsoDiffConnectionE.Differential_1AndDifferential_3;
                    break;
                case PCIeConnections_DsoModeE.Differential_1AndDifferential_2:
                    dsoDiffConnections = DsoDiffConnectionE.Differential_1AndDifferential_2;
                    break;
                case PCIeConnections_DsoModeE.Differential_2AndDifferential_4:
                    dsoDiffConnections = DsoDiffConnectionE.Differential_2AndDifferential_4;
                    break;
                case PCIeConnections_DsoModeE.RealEdge:
                    dsoDiffConnections = DsoDiffConnectionE.RealEdge;
                    break;
                // No_DSO and any value without a case throw NotSupportedException, so callers
                // should only ask for a group when the setup includes an oscilloscope.
                case PCIeConnections_DsoModeE.No_DSO:
                default:
                    throw new NotSupportedException();
            }
            // The root folder is read from SetupCreator's static property when the call runs, not
            // passed in by the caller.
            return new DsoGroup(dsoDiffConnections, isUxr, probeHead, SetupCreator.RootFolder);
        }
    }
}
