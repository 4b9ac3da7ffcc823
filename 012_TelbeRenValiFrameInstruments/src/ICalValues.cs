using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A calibration or result record listed as named columns.
    /// </summary>
    public interface ICalValues
    {
        IEnumerable<string> ColumnNames { get; }
        double GetValue(string name);
    }
}
