namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// The USB4/TBT3 frame generator that DisplayPortFrameGenerator derives from. Nothing calls
    /// frame generation, so only the class and its constructor are here.
    /// </summary>
    public class USB4_TBT3_FrameGenerator
    {
        public USB4_TBT3_FrameGenerator()
        {
        }
    }
}
