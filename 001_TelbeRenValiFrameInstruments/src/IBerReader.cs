namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A custom BER reader library that VFCustomDpAuxController loads: it takes the controller's
    /// commands as text through Init and hands back read data through GetCounter.
    /// </summary>
    public interface IBerReader
    {
        void Connect(string address);
        void Disconnect();
        void Start();
        void Init(string command);
        void GetCounter(ref double value1, ref double value2);
    }
}
