namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Where a frame generator takes its clock from.
    /// </summary>
    public enum FrameGeneratorClockSource
    {
        Internal,
    }
}
