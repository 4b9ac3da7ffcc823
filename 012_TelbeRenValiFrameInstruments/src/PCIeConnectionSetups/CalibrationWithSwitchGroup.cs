/*
 * Extends the direct calibration setup with a switch placed below the scope, so the generator's
 * outputs reach the scope through the switch's secondary outputs.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;

using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    #region Classes

    /// <summary>
    /// Calibration with a switch between generator and oscilloscope
    /// </summary>
    public class CalibrationWithSwitchGroup : CalibrationDirectGroup
    {
        #region Constructors

        public CalibrationWithSwitchGroup(PCIeConnectionConfiguration config)
            : base(config)
        {
            // This cable type text is named in the switch-to-scope instruction.
            m_CableType = CableType.GetCableType(config.DataGeneratorType);

            m_SwitchGroup = new SwitchGroup(SetupCreator.RootFolder);
            m_DrawingObjects.Add(m_SwitchGroup);
        }

        #endregion Constructors

        #region Public Members

        public override void PlaceElements()
        {
            base.PlaceElements();
            m_SwitchGroup.PlaceElements();
            // Runs after the base placement, so the generator and scope bounds are final. The
            // switch's right edge lines up with the generator's right edge, 50 below the scope.
            m_SwitchGroup.SetLocation(m_BertGroup.FinalBounds.Right - m_SwitchGroup.FinalSize.Width, m_DsoGroup.FinalBounds.Bottom + 50);
        }

        #endregion Public Members

        #region Protected Functions

        /// <summary>
        /// Replaces the direct generator-to-scope cabling with two hops: generator to switch, then
        /// switch secondary outputs to scope inputs. One instruction is written per hop, and the
        /// returned list keeps that order.
        /// </summary>
        protected override IEnumerable<VFDrawingObject> GetConnectionsFromBertGroupToDso()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_BertGroup, m_SwitchGroup, null);
            m_DescriptionBuilder.AppendDifferentialConnection(m_SwitchGroup.SecondaryDataOutputsDescription, m_DsoGroup.DataInputsDescription, "Use the same " + m_CableType + " cable pair (or equivalent) that will be connected to the Rx lanes in the RX tests.");

            var tapConnections = new List<VFDrawingObject>();
            tapConnections.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_BertGroup, m_SwitchGroup));
            tapConnections.AddRange(SmaDifferentialConnection.MakeAutoShaped(m_SwitchGroup.SecondaryDataOutputs, m_DsoGroup.DataInputs));
            return tapConnections;
        }

        #endregion Protected Functions

        #region Private Members

        private readonly SwitchGroup m_SwitchGroup;
        private readonly string m_CableType;
        #endregion Private Members
    }

    #endregion Classes
}
