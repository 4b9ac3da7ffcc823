/*
 * Two ICalValues classes expose PCIe 6 compliance and pre-compliance settings by display name.
 * EqCoefficients is an immutable pre-cursor, cursor and post-cursor triple with value equality and
 * two text forms. DsoConnection turns a ConnectionE choice into the oscilloscope channel pair to
 * use and into the matching connection-diagram mode. Each GetValue resolves a name through a
 * switch on the same constants listed in ColumnNames and throws ArgumentException for any other
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct
{
    public class PCIe6ComplianceSetValues : ICalValues
    {
        [JsonIgnore]
        public const string TraceNoName = "Trace";

        [JsonIgnore]
        public const string LossName = "Loss";

        [JsonIgnore]
        public const string PreShoot2Name = "Pre-Shoot 2";

        [JsonIgnore]
        public const string PreShoot1Name = "Pre-Shoot 1";

        [JsonIgnore]
        public const string DeEmphasisName = "De-Emphasis";

        [JsonIgnore]
        public const string DmsiName = "DMSI";

        [JsonIgnore]
        public const string SJName = "SJ";

        [JsonIgnore]
        public const string VDiffName = "VDiff";

        /// <summary>
        /// Eight columns in the same order as the GetValue cases; note that "Loss" reads TraceLoss
        /// and "SJ" reads Sj.
        /// </summary>
        private static readonly IEnumerable<string> m_ColumnNames = new[]
        {
            TraceNoName,
            LossName,
            PreShoot2Name,
            PreShoot1Name,
            DeEmphasisName,
            DmsiName,
            SJName,
            VDiffName
        };

        public PCIe6ComplianceSetValues()
        {
            // TraceNo is an int, so it starts at 0 rather than NaN, and GetValue widens it to
            // double.
            TraceNo = 0;
            TraceLoss = double.NaN;
            PreShoot2 = double.NaN;
            PreShoot1 = double.NaN;
            DeEmphasis = double.NaN;
            Dmsi = double.NaN;
            Sj = double.NaN;
            VDiff = double.NaN;
        }

        [JsonIgnore]
        public IEnumerable<string> ColumnNames
        {
            get { return m_ColumnNames; }
        }

        public int TraceNo { get; set; }
        public double TraceLoss { get; set; }
        public double PreShoot2 { get; set; }
        public double PreShoot1 { get; set; }
        public double DeEmphasis { get; set; }
        public double Dmsi { get; set; }
        public double Sj { get; set; }
        public double VDiff { get; set; }

        public double GetValue(string name)
        {
            switch (name)
            {
                case TraceNoName: return TraceNo;
                case LossName: return TraceLoss;
                case PreShoot2Name: return PreShoot2;
                case PreShoot1Name: return PreShoot1;
                case DeEmphasisName: return DeEmphasis;
                case DmsiName: return Dmsi;
                case SJName: return Sj;
                case VDiffName: return VDiff;

                default:
                    throw new ArgumentException(name);
            }
        }
    }

    public class PCIe6PreComplianceSetValues : ICalValues
    {
        [JsonIgnore]
        public const string DmsiName = "DMSI";

        [JsonIgnore]
        public const string SJName = "SJ";

        [JsonIgnore]
        public const string VDiffName = "VDiff";

        private static readonly IEnumerable<string> m_ColumnNames = new[]
        {
            DmsiName,
            SJName,
            VDiffName
        };

        /// <summary>
        /// Sets all three values directly, while the parameterless constructor below fills them
        /// with NaN; Json.NET uses a public parameterless constructor when one exists.
        /// </summary>
        public PCIe6PreComplianceSetValues(double dmsi, double sj, double vdiff)
        {
            Dmsi = dmsi;
            Sj = sj;
            VDiff = vdiff;
        }

        public PCIe6PreComplianceSetValues()
        {
            Dmsi = double.NaN;
            Sj = double.NaN;
            VDiff = double.NaN;
        }

        [JsonIgnore]
        public IEnumerable<string> ColumnNames
        {
            get { return m_ColumnNames; }
        }

        public double Dmsi { get; set; }
        public double Sj { get; set; }
        public double VDiff { get; set; }

        public double GetValue(string name)
        {
            switch (name)
            {
                case DmsiName: return Dmsi;
                case SJName: return Sj;
                case VDiffName: return VDiff;
                default:
                    throw new ArgumentException(name);
            }
        }
    }

    /// <summary>
    /// The setters are private, so the three coefficients are fixed once the constructor has run.
    /// </summary>
    public class EqCoefficients
    {
        public EqCoefficients(uint preCursor, uint cursor, uint postCursor)
        {
            PreCursor = preCursor;
            Cursor = cursor;
            PostCursor = postCursor;
        }

        public uint PreCursor { get; private set; }
        public uint Cursor { get; private set; }
        public uint PostCursor { get; private set; }

        /// <summary>
        /// Sum of the three coefficients; for example, (4, 40, 8) gives 52.
        /// </summary>
        public uint Resolution { get { return PreCursor + Cursor + PostCursor; } }

        public override bool Equals(object obj)
        {
            // Compares exact runtime types, so an instance of a derived class never equals a base
            // instance, even when the coefficients match.
            if (obj == null || obj.GetType() != GetType())
                return false;

            var eq = (EqCoefficients) obj;

            return PreCursor == eq.PreCursor && Cursor == eq.Cursor && PostCursor == eq.PostCursor;
        }

        public override int GetHashCode()
        {
            // XOR ignores order, so permutations such as (1, 2, 3) and (3, 2, 1) get the same
            // hash; Equals still tells them apart.
            return PreCursor.GetHashCode() ^ Cursor.GetHashCode() ^ PostCursor.GetHashCode();
        }

        public override string ToString()
        {
            // Gives "(4, 40, 8)" for the coefficients 4, 40 and 8, while ToFileString gives
            // "C_4_40_8" for the same values.
            var parts = string.Join(", ", new[] { PreCursor.ToString(), Cursor.ToString(), PostCursor.ToString() });

            return "(" + parts + ")";
        }

        public string ToFileString()
        {
            return string.Join("_", new[] { "C", PreCursor.ToString(), Cursor.ToString(), PostCursor.ToString() });
        }
    }

    public static class DsoConnection
    {
        /// <summary>
        /// True for the three Chan_x_y_Direct_Connect values and for RealEdge; every other value,
        /// the probe values included, gives false.
        /// </summary>
        public static bool IsDirect(ConnectionE connection)
        {
            return connection ==
                   ConnectionE.Chan_1_3_Direct_Connect ||
                   connection ==
                   ConnectionE.Chan_2_4_Direct_Connect ||
                   connection == ConnectionE.RealEdge ||
                   connection ==
                   ConnectionE.Chan_1_2_Direct_Connect;
        }

        /// <summary>
        /// True only for the four single-channel differential probe values.
        /// </summary>
        public static bool IsDifferential(ConnectionE connection)
        {
            return connection == ConnectionE.Channel_1_Differential_Probe ||
                   connection == ConnectionE.Channel_2_Differential_Probe ||
                   connection == ConnectionE.Channel_3_Differential_Probe ||
                   connection == ConnectionE.Channel_4_Differential_Probe;
        }

        /// <summary>
        /// Returns a new two-element array with the primary channel first and its partner second:
        /// channel 1 pairs with 3 and channel 2 with 4, except Chan_1_2_Direct_Connect, which pairs
        /// 1 with 2. Probe 3 returns (3, 1) and probe 4 returns (4, 2), the reverse of the probe 1
        /// and 2 orders. RealEdge shares the probe 1 pair. Any other value throws a plain Exception
        /// that names it.
        /// </summary>
        public static IList<ScopeSourceE> ToScopeSourceEnums(ConnectionE connection)
        {
            switch (connection)
            {
                case ConnectionE.Channel_1_Differential_Probe:
                case ConnectionE.Chan_1_3_Direct_Connect:
                case ConnectionE.RealEdge:
                    return new[]
                        { ScopeSourceE.Channel1, ScopeSourceE.Channel3 };

                case ConnectionE.Chan_1_2_Direct_Connect:
                    return new[]
                        { ScopeSourceE.Channel1, ScopeSourceE.Channel2 };

                case ConnectionE.Channel_2_Differential_Probe:
                case ConnectionE.Chan_2_4_Direct_Connect:
                    return new[]
                        { ScopeSourceE.Channel2, ScopeSourceE.Channel4 };

                case ConnectionE.Channel_3_Differential_Probe:
                    return new[]
                        { ScopeSourceE.Channel3, ScopeSourceE.Channel1 };

                case ConnectionE.Channel_4_Differential_Probe:
                    return new[]
                        { ScopeSourceE.Channel4, ScopeSourceE.Channel2 };

                default:
                    throw new Exception("Unexpected ConnectionE value: " + connection);
            }
        }

        /// <summary>
        /// Gives each listed ConnectionE its own diagram mode, with Chan_1_3 mapping to Direct_1
        /// and Chan_2_4 to Direct_2; unlisted values throw a plain Exception that names the value.
        /// </summary>
        public static PCIeConnections_DsoModeE ToConnectionDiagramEnum(ConnectionE connection)
        {
            switch (connection)
            {
                case ConnectionE.Channel_1_Differential_Probe:
                    return PCIeConnections_DsoModeE.Differential_1;

                case ConnectionE.Channel_2_Differential_Probe:
                    return PCIeConnections_DsoModeE.Differential_2;

                case ConnectionE.Channel_3_Differential_Probe:
                    return PCIeConnections_DsoModeE.Differential_3;

                case ConnectionE.Channel_4_Differential_Probe:
                    return PCIeConnections_DsoModeE.Differential_4;

                case ConnectionE.Chan_1_3_Direct_Connect:
                    return PCIeConnections_DsoModeE.Direct_1;

                case ConnectionE.Chan_1_2_Direct_Connect:
                    return PCIeConnections_DsoModeE.Direct_1_2ChDso;

                case ConnectionE.Chan_2_4_Direct_Connect:
                    return PCIeConnections_DsoModeE.Direct_2;

                case ConnectionE.RealEdge:
                    return PCIeConnections_DsoModeE.RealEdge;

                default:
                    throw new Exception("Unexpected ConnectionE value: " + connection);
            }
        }
    }
}
