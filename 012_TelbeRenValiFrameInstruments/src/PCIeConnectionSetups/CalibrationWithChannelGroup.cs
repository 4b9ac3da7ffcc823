/*
 * Draws the calibration setup in which the data generator feeds a calibration channel board, whose
 * outputs go to the oscilloscope, with a caption of symbols above. The constructor builds the four
 * child groups and registers each as a drawing object. PlaceElements must run before
 * AddConnections, because cable shapes follow the children's final positions. AddConnections
 * writes the cabling instructions in signal order (generator, then channel, then scope) and adds
 * the cables made by two virtual methods that derived groups may replace.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;


namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    #region Classes

    /// <summary>
    /// Calibration with TP1 calibration channel
    /// </summary>
    public class CalibrationWithChannelGroup : Group
    {
        #region Public Members

        /// <summary>
        /// Each child comes from a factory keyed on the configuration. The cable type text is
        /// resolved once here for the channel-to-scope instruction.
        /// </summary>
        public CalibrationWithChannelGroup(PCIeConnectionConfiguration config)
        {
            m_CableType = CableType.GetCableType(config.DataGeneratorType);

            m_CaptionGroup = new CaptionGroup
               (
               new CaptionLineBlockingCapacitor(),
               new CaptionLineTermination()
               );
            m_DrawingObjects.Add(m_CaptionGroup);

            m_BertGroup = GeneratorGroupFactory.Get(config);
            m_DrawingObjects.Add(m_BertGroup);

            m_DsoGroup = DsoFactory.Get(config.DsoMode, config.IsUxr, config.ProbeHead);
            m_DrawingObjects.Add(m_DsoGroup);

            m_CalibrationChannel = CalibrationChannelFactory.Get(config.BoardSetup, config.Version, config);
            m_DrawingObjects.Add(m_CalibrationChannel);
        }

        public override void PlaceElements()
        {
            m_CaptionGroup.PlaceElements();
            m_BertGroup.PlaceElements();
            m_DsoGroup.PlaceElements();
            m_CalibrationChannel.PlaceElements();

            m_CaptionGroup.SetLocation(0, 0);

            // The generator sits at least 20 below the caption, and low enough that the scope,
            // bottom-aligned with it, does not rise above zero. For example, caption height 60,
            // scope 300 and generator 200 give max(80, 100) = 100, so the generator spans 100 to
            // 300 and the scope spans 0 to 300.
            float bertGroupYMin = VFMath.Max(m_CaptionGroup.Size.Height + 20, m_DsoGroup.Size.Height - m_BertGroup.Size.Height);
            m_BertGroup.SetLocation(0, bertGroupYMin);

            m_DsoGroup.SetLocation(m_BertGroup.FinalBounds.Right + 100, m_BertGroup.FinalBounds.Bottom - m_DsoGroup.FinalSize.Height);

            // Centers the channel under the span from zero to the scope's right edge, 50 below the
            // generator's bottom.
            m_CalibrationChannel.SetLocation(m_DsoGroup.FinalBounds.Right / 2 - m_CalibrationChannel.FinalBounds.Width / 2, m_BertGroup.FinalBounds.Bottom + 50);
        }

        public override void AddConnections()
        {
            m_BertGroup.AddConnections();
            m_DescriptionBuilder.Append(m_BertGroup.ConnectionInstructions);
            DrawingObjects.AddObjects(GetConnectionsFromBertToCalibrationChannel());

            m_DescriptionBuilder.Append(m_CalibrationChannel.ConnectionInstructions);
            DrawingObjects.AddObjects(GetConnectionsFromCalibrationChannelToDso());

            m_DescriptionBuilder.AppendLine(m_DsoGroup.Description);
        }

        #endregion Public Members

        #region Protected Functions

        /// <summary>
        /// Appends the instruction text before building the differential pair in the TP1 cable
        /// color. The helper then fixes the drawing order when the channel's inputs lie behind it.
        /// </summary>
        protected virtual VFConnection[] GetConnectionsFromBertToCalibrationChannel()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_BertGroup.DataOutputsDescription, m_CalibrationChannel.DataInputsDescription, null);
            var conns = SmaDifferentialConnection.MakeAutoShaped(m_BertGroup, m_CalibrationChannel, ConnectionColors.Tp1CableColor);
            SmaDifferentialConnection.CorrectZindexIfDataInputsAreBehindReceiver(m_BertGroup, m_CalibrationChannel, conns);
            return conns;
        }

        /// <summary>
        /// The instruction names the cable type taken from the data generator, and these cables use
        /// the channel-to-scope color.
        /// </summary>
        protected virtual VFConnection[] GetConnectionsFromCalibrationChannelToDso()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_CalibrationChannel.DataOutputsDescription, m_DsoGroup.DataInputsDescription, "Use a " + m_CableType + " cable pair (or equivalent).");
            var conns = SmaDifferentialConnection.MakeAutoShaped(m_CalibrationChannel, m_DsoGroup, ConnectionColors.AsicReplicaToDso);
            SmaDifferentialConnection.CorrectZindexIfDataOuputsAreBehindSender(m_CalibrationChannel, m_DsoGroup, conns);
            return conns;
        }

        #endregion Protected Functions

        #region Protected Members

        /// <summary>
        /// Protected so that derived groups overriding the connection methods can reach the
        /// generator, scope and channel.
        /// </summary>
        protected BertGroup m_BertGroup;
        protected DsoGroup m_DsoGroup;
        protected CalibrationChannel m_CalibrationChannel;
        #endregion Protected Members

        #region Private Members

        private readonly CaptionGroup m_CaptionGroup;
        private readonly string m_CableType;
        #endregion Private Members
    }

    #endregion Classes
}
