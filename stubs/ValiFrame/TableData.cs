// Stand-in for the framework's table and graph data: a table of columns with parameters,
// cell colours and images, and the graph drawn from its columns.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace TelbeRen.ValiFrame.Data
{
    public enum ColumnEntryType { String, Number, Mixed, Numeric = Number }

    public enum UnitType { None, kg }

    public class VFColumnData
    {
        public string Label = "";
        /// <summary>Boxed doubles for numeric columns, strings otherwise.</summary>
        public IList EntryList = new ArrayList();
        public ColumnEntryType EntryType = ColumnEntryType.Number;
        public double Multiplier = 1;
        public int DisplayedPrecision = 2;
        public int DisplayedCharactersLimit = 10;
        public UnitType Unit = UnitType.None;
    }

    public class VFTableData
    {
        public string Name = "";
        public string Title;
        public string SubTitle;
        public bool UseGraph;
        public bool IsSummary;
        public VFGraphData Graph;
        /// <summary>Parameter values by name; "&lt;Header&gt;" and "&lt;Footer&gt;" make the header line.</summary>
        public Hashtable ParameterHashTable = new Hashtable();
        public List<string> ParameterNameList = new List<string>();
        public ArrayList ColumnList = new ArrayList();
        /// <summary>The columns by their id, the index in ColumnList.</summary>
        public Hashtable ColumnHashTable = new Hashtable();
        /// <summary>One VFColor per cell, row by row.</summary>
        public ArrayList ColourList = new ArrayList();
        public List<string> ImageFilePaths = new List<string>();

        public string NameForExport { get { return Name; } }
        public string NameForExportWithoutSpecialChars { get { return Regex.Replace(Name, "[^A-Za-z0-9_]", "_"); } }

        public void AddColumn(VFColumnData column)
        {
            ColumnHashTable[(long)ColumnList.Count] = column;
            ColumnList.Add(column);
        }
    }

    public enum ScaleType { Linear, Logarithmic }

    public enum MarkerType { None, Circle, Cross, HorizontalDash, Plus, Square, TriangleUp }

    public enum LineStyleType { Solid, DashDot, Dashed, Dotted, NoLine }

    public enum LineThicknessType { Thin, Normal, Bold, Strong }

    public class VFAxisData
    {
        public string Label = "";
        public double? MinStart;
        public double? MaxEnd;
        public double Multiplier = 1;
        public ScaleType Scale = ScaleType.Linear;
    }

    public class VFPlotData
    {
        public string Name = "";
        public MarkerType Marker = MarkerType.Circle;
        public Color PlotColor = Color.Red;
        public LineThicknessType LineThickness = LineThicknessType.Normal;
        public LineStyleType LineStyle = LineStyleType.Solid;
        public VFColumnData XColumn;
        public VFColumnData YColumn;
    }

    public class VFGraphData
    {
        public VFAxisData XAxis = new VFAxisData();
        public VFAxisData Y1Axis = new VFAxisData();
        /// <summary>Null when the graph has no second Y axis.</summary>
        public VFAxisData Y2Axis;
        public List<VFPlotData> Y1PlotList = new List<VFPlotData>();
        public List<VFPlotData> Y2PlotList = new List<VFPlotData>();
    }
}
