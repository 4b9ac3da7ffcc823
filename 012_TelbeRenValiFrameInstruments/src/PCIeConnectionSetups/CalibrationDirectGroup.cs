/*
 * Lays out a calibration diagram with a caption block, a generator group built from the
 * configuration and an oscilloscope group, then wires the generator straight to the oscilloscope.
 * The constructor builds and registers the three children, PlaceElements sizes and positions them,
 * and AddConnections adds the differential cable and the instruction text.
 */
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class CalibrationDirectGroup : Group
    {
        protected BertGroup m_BertGroup;
        protected DsoGroup m_DsoGroup;
        private readonly CaptionGroup m_CaptionGroup;
        private readonly string m_CableType;

        public CalibrationDirectGroup(PCIeConnectionConfiguration config) : base()
        {
            m_CableType = CableType.GetCableType(config.DataGeneratorType);

            m_CaptionGroup = new CaptionGroup(new CaptionLine[] { new CaptionLineBlockingCapacitor(), new CaptionLineTermination() });
            m_DrawingObjects.Add(m_CaptionGroup);

            m_BertGroup = GeneratorGroupFactory.Get(config);
            m_DrawingObjects.Add(m_BertGroup);

            m_DsoGroup = DsoFactory.Get(config.DsoMode, config.IsUxr, config.ProbeHead);
            m_DrawingObjects.Add(m_DsoGroup);
        }

        public override void PlaceElements()
        {
            m_CaptionGroup.PlaceElements();
            m_BertGroup.PlaceElements();
        
            m_DsoGroup.PlaceElements();

            m_CaptionGroup.SetLocation(0, 0);

            // The children are placed first so their sizes are known. The generator sits at least
            // 20 below the caption, or lower so that its bottom lines up with a taller
            // oscilloscope: caption 40, oscilloscope 300 and generator 200 give max(60, 100) =
            // 100.
            float bertGroupYMin = VFMath.Max(m_CaptionGroup.Size.Height + 20, (m_DsoGroup.Size.Height - m_BertGroup.Size.Height));
            m_BertGroup.SetLocation(0, bertGroupYMin);
            // The oscilloscope goes 100 to the right of the generator with the bottoms aligned; in
            // the example it lands at y = 300 - 300 = 0.
            m_DsoGroup.SetLocation(m_BertGroup.FinalBounds.Right + 100, m_BertGroup.FinalBounds.Bottom - m_DsoGroup.Size.Height);
        }

        public override void AddConnections()
        {
            m_BertGroup.AddConnections();
            m_DescriptionBuilder.Append(m_BertGroup.ConnectionInstructions);

            this.DrawingObjects.AddObjects(GetConnectionsFromBertGroupToDso());
            
            m_DescriptionBuilder.AppendLine(m_DsoGroup.Description);
        }

        /// <summary>
        /// Also appends the cable instruction to the description, so AddConnections calls it after
        /// the generator instructions and before the oscilloscope description.
        /// </summary>
        protected virtual IEnumerable<VFDrawingObject> GetConnectionsFromBertGroupToDso()
        {
            m_DescriptionBuilder.AppendDifferentialConnection(m_BertGroup, m_DsoGroup, "Use the same " + m_CableType + " cable pair (or equivalent) that will be connected to the Rx lanes in the Rx tests.");
          return SmaDifferentialConnection.MakeAutoShaped(m_BertGroup, m_DsoGroup, ConnectionColors.Tp1CableColor);
        }
    }
}
