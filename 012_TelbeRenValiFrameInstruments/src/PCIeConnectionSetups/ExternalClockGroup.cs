/*
 * Draws an external clock source with a power divider group under its bottom-right corner. The
 * constructor creates both parts. PlaceElements lays out and scales the divider against the
 * source. AddConnections wires the source's clock output into the divider's left connectors.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public class ExternalClockGroup : Group
    {
        private readonly ExternalClockSource m_ExternalClockSource;
        private readonly PowerDividerGroup m_PowerDividerGroup;

        public ExternalClockGroup()
        {
            m_ExternalClockSource = new ExternalClockSource(SetupCreator.RootFolder);
            m_PowerDividerGroup = PowerDividerGroup.Make(SetupCreator.RootFolder, "");

            m_DrawingObjects.Add(m_ExternalClockSource);
            m_DrawingObjects.Add(m_PowerDividerGroup);
        }

        public override void PlaceElements()
        {
            m_PowerDividerGroup.PlaceElements();
            // The divider is placed before it is scaled, and scaled before it is positioned,
            // because its position uses its final width. For example, a 400-wide source scales the
            // divider to 100 wide, which puts it at the source's right edge minus 100.
            m_PowerDividerGroup.ScaleToWidth(m_ExternalClockSource.FinalSize.Width / 4);
            m_PowerDividerGroup.SetLocation(m_ExternalClockSource.FinalBounds.Right - m_PowerDividerGroup.FinalSize.Width, m_ExternalClockSource.FinalBounds.Bottom);
            // The group spans the source's width and the combined height of the source plus the
            // divider stacked below it.
            SetBounds(
                m_ExternalClockSource.FinalLocation.X,
                m_ExternalClockSource.FinalLocation.Y,
                m_ExternalClockSource.FinalSize.Width,
                m_ExternalClockSource.FinalSize.Height + m_PowerDividerGroup.FinalSize.Height);
            // Both right connectors, which ClkInput exposes, get a preferred angle of 90, set
            // after layout is done.
            m_PowerDividerGroup.RightConnectors.Negative.PreferredAngle = m_PowerDividerGroup.RightConnectors.Positive.PreferredAngle = 90;
        }

        public SmaDifferentialPair ClkInput => m_PowerDividerGroup.RightConnectors;
        public SmaDifferentialPair ClkOutput => m_PowerDividerGroup.BottomConnectors;

        public override void AddConnections()
        {
            m_DescriptionBuilder.AppendLineTrigger("- Connect CLK OUT and CLK OUT BAR of the " + m_ExternalClockSource.Description + " to the Power Dividers.");
            DrawingObjects.AddObjects(SmaDifferentialConnection.MakeAutoShaped(m_ExternalClockSource.ClkOutput, m_PowerDividerGroup.LeftConnectors));
        }
        public string Description => m_ExternalClockSource.Description;
        public string OutputDescription => "Output of the Power Dividers";
    }
}
