// Stand-in for the frame generators' clock source choice, as folder 012's connection settings store
// it.
namespace TelbeRen.ValiFrame.Instruments
{
    public enum FrameGeneratorClockSource
    {
        Internal,
    }
}
