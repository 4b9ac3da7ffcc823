/*
 * Entry point that turns a connection string into a connection setup. CreateConnectionSetup parses
 * the string into a configuration and passes it to a new SetupCreator built on the instrument
 * files folder. It picks the switch or direct builder from the configuration's switch flag and
 * names the result after the string it was given.
 */
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    using Base = TelbeRen.ValiFrame.Base;

    public class PCIeConnections : IVFConnectionProvider
    {
        internal const float DefaultInstrumentWidth = 480f;
        private readonly string m_InstrumentFilesFolder;
        private readonly Base.Drawing.VFDrawingObjectList m_DrawingObjects;

        public PCIeConnections(string instrumentFilesFolder)
        {
            m_InstrumentFilesFolder = instrumentFilesFolder;
            m_DrawingObjects = new Base.Drawing.VFDrawingObjectList();
        }

        public Base.VFConnectionSetup CreateConnectionSetup(string connectionString)
        {
            var cfg = PCIeConnectionConfiguration.FromString(connectionString);

            Base.VFConnectionSetup connectionSetup = new Base.VFConnectionSetup();
            if(cfg.IsSwitchConnection)
            {
                connectionSetup = new SetupCreator(m_InstrumentFilesFolder).CreateSwitchConnectionSetup(cfg);
            }
            else
            {
                connectionSetup = new SetupCreator(m_InstrumentFilesFolder).CreateConnectionSetup(cfg);
            }

            // The setup is named with the unparsed input string, not with anything derived from
            // the configuration.
            connectionSetup.Name = connectionString;
            return connectionSetup;
        }
    }
}
