/*
 * Wraps an oscilloscope drawing in a group and forwards its data input, trigger and description
 * properties. The constructor picks the scope model from the connection type and the UXR flag. For
 * a differential probe it also attaches purple short terminations to any termination connectors.
 * It then scales the scope to the default instrument width. PlaceElements only adds the scope to
 * the group's drawing objects.
 */
using System.Drawing;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class DsoGroup : Group, ISmaDataReceiver
    {
        private readonly Dso m_Dso;

        public DsoGroup(DsoDiffConnectionE connection, bool isUxr, ProbeHeadE probeHead, string root)
        {
            // The differential-probe path covers the seven differential and common-mode
            // single-ended values listed in UseDifferentialProbe, and any other connection value
            // takes the plain path.
            if (UseDifferentialProbe(connection))
            {
                if (isUxr)
                {
                    m_Dso = DsoUxr.GetUxr(connection, root, probeHead);
                }
                else
                {
                    m_Dso = new DsoWithDifferentialProbe(connection, probeHead, root, "Instruments\\Photographic\\DSAZ634A.vfi");
                }
                AddShortIfNotNull(m_Dso.TerminationConnector);
                AddShortIfNotNull(m_Dso.SecondaryTerminationConnector);
                // Description is set only when at least one short was attached; otherwise it keeps
                // its default of null.
                if (m_Dso.TerminationConnector != null || m_Dso.SecondaryTerminationConnector != null)
                    Description = "- Add Short to Center Connector of the Differential Probehead.";
            }
            else
            {
                // Without a differential probe, a UXR is always requested with the InfinZRi50Ohm
                // probe head, whatever probeHead was passed.
                if (isUxr)
                    m_Dso = DsoUxr.GetUxr(connection, root, ProbeHeadE.InfinZRi50Ohm);
                else
                    m_Dso = new Dso(connection, root, "Instruments\\Photographic\\DSAZ634A.vfi");
            }

            m_Dso.ScaleToWidth(PCIeConnections.DefaultInstrumentWidth);
        }

        private bool UseDifferentialProbe(DsoDiffConnectionE connection)
        {
            return connection == DsoDiffConnectionE.DiffSingleEnded ||
                         connection == DsoDiffConnectionE.DiffSingleEndedHighPass ||
                         connection == DsoDiffConnectionE.DiffSingleEndedLowPass ||
                         connection == DsoDiffConnectionE.DiffSingleEndedBandPass ||
                         connection == DsoDiffConnectionE.CommonModeSingleEnded ||
                         connection == DsoDiffConnectionE.CommonModeSingleEndedHighPass ||
                         connection == DsoDiffConnectionE.CommonModeSingleEndedLowPass;
        }

        private void AddShortIfNotNull(VFConnectionPoint point)
        {
            // The short goes into the scope's own drawing objects, not the group's, so it belongs
            // to the scope drawing that PlaceElements adds.
            if (point != null)
                m_Dso.DrawingObjects.Add(
                    Termination.CreateConnectedAt(
                        point,
                        Color.Purple)
                    );
        }

        public SmaDifferentialPair DataInputs => m_Dso.DataInputs;
        public string DataInputsDescription => m_Dso.DataInputsDescription;
        public string SecondaryDataInputsDescription => m_Dso.SecondaryDataInputsDescription;
        public VFConnectionPoint AuxTrigger => m_Dso.AuxTrigger;
        public string AuxTriggerDescription => m_Dso.AuxTriggerDescription;
        public SmaDifferentialPair[] AllDataInputs => m_Dso.AllDataInputs;
        public override void PlaceElements()
        {
            m_DrawingObjects.Add(m_Dso);
        }
        public string Description { get; set; }
    }
}
