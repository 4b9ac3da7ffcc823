/*
 * Creates connection setups. The constructor stores the root folder statically, and the instrument
 * classes read it when they load their drawing files. Each create method gets a group from a
 * factory, places its elements, adds its connections, and gathers the group's instructions into
 * the description. It then wraps the drawing objects and the text in a VFConnectionSetup.
 */
using System.Drawing;
using System.Runtime;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class SetupCreator
    {
        /// <summary>
        /// This is static, so each new SetupCreator overwrites the folder used by every instrument
        /// created afterwards.
        /// </summary>
        public static string RootFolder;
        public static readonly Font SmallFont = new Font(new Font("Arial", 12), FontStyle.Bold);
        public static readonly Font BigFont = new Font(new Font("Arial", 17), FontStyle.Bold);

        private readonly IDescriptionBuilder m_DescriptionBuilder = new DescriptionBuilder();

        public SetupCreator(string rootFolder)
        {
            RootFolder = rootFolder;
        }

        public VFConnectionSetup CreateSwitchConnectionSetup(PCIeConnectionConfiguration config)
        {
            var group = SwitchConnectionFactory.Get(config);
            // The elements are placed before the connections are added, so every endpoint already
            // has its location when the connections are made.
            group.PlaceElements();
            group.AddConnections();
            m_DescriptionBuilder.Append(group.ConnectionInstructions);
            var setup = new VFConnectionSetup();
            setup.ImageName = "";
            setup.SetObjects(group.DrawingObjects);
            setup.Description = m_DescriptionBuilder.ToString();
            return setup;
        }

        public VFConnectionSetup CreateConnectionSetup(PCIeConnectionConfiguration config)
        {
            var group = SetupGroupFactory.Get(config);
            group.PlaceElements();
            group.AddConnections();
            m_DescriptionBuilder.Append(group.ConnectionInstructions);
            // Only the general setup adds the termination instruction; the switch setup does not.
            m_DescriptionBuilder.AppendLineTermination("- Terminate all connectors as indicated.");
            var setup = new VFConnectionSetup();
            setup.ImageName = "";
            setup.SetObjects(group.DrawingObjects);
            setup.Description = m_DescriptionBuilder.ToString();
            return setup;
        }
    }
}
