// Stand-in for the framework's interface of a variable ISI channel instrument.
namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>A variable ISI channel: sets the inter-symbol interference it adds and switches it on or off.</summary>
    public interface IVFArtekIsi : IVFInstrument
    {
        double MaxIsiSeconds { get; }
        void SetIsi(double isiValue);
        void SetDefaultEngine();
        void SetOutput(bool state);
    }
}
