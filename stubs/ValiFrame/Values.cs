// Stand-in for the framework's values and connection setups.
namespace TelbeRen.ValiFrame.Base
{
    public partial class VFValue
    {
        public VFValue() { }
        public VFValue(double value) { Value = value; }
        public double Value { get; set; }
        public override string ToString() { return Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    /// <summary>A named drawing of how instruments and the device under test are wired.</summary>
    public partial class VFConnectionSetup
    {
    }
}
