// The host's part for a graph/table viewer plug-in: one view per CSV table, rows added one by one
// while the window shows them, then the tables saved as one page or workbook.
//
// A table file: the table's name on the first line, the column labels on the second, then one
// row per line. Columns whose entries are all numbers are numeric; when the first two are, the
// graph draws the second against the first.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

static class ViewerMode
{
    const string Usage = "usage: example viewer PLUGIN.dll OUT.html TABLE.csv [TABLE.csv...]";

    public static int Run(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        IVFComponentClass instance = Program.CreatePlugin(args[0]);
        if (instance == null)
            return 2;
        try
        {
            IVFGraphTableViewerFactory factory = (IVFGraphTableViewerFactory)instance;
            IVFGraphTableViewer viewer = factory.CreateViewer();
            List<string[][]> rows = new List<string[][]>();
            List<VFTableData> tables = new List<VFTableData>();
            List<IVFGraphTableView> views = new List<IVFGraphTableView>();
            foreach (string file in args.Skip(2))
            {
                string[][] lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToArray();
                VFTableData table = CreateTable(lines);
                IVFGraphTableView view = viewer.CreateView();
                view.DataTransferMode = DataTransferModeType.Row;
                view.Init(table, false);
                rows.Add(lines.Skip(2).ToArray());
                tables.Add(table);
                views.Add(view);
            }
            Console.WriteLine("Show -> " + viewer.Show());
            for (int r = 0; r < rows.Max(t => t.Length); r++)
            {
                for (int t = 0; t < tables.Count; t++)
                {
                    if (r < rows[t].Length)
                        AddRow(tables[t], views[t], rows[t][r]);
                }
            }
            foreach (VFTableData table in tables)
                Console.WriteLine(table.Name + ": " + ((VFColumnData)table.ColumnList[0]).EntryList.Count + " rows");
            Console.WriteLine("SaveTo " + args[1] + " -> " + viewer.SaveTo(args[1]));
            Console.WriteLine("Close -> " + viewer.Close());
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Error: " + e.GetType().Name + ": " + e.Message);
            return 1;
        }
    }

    /// <summary>The table with its columns (still empty) and a graph of column 2 against column 1.</summary>
    static VFTableData CreateTable(string[][] lines)
    {
        VFTableData table = new VFTableData { Name = lines[0][0].Trim(), Title = lines[0][0].Trim() };
        for (int c = 0; c < lines[1].Length; c++)
        {
            bool numeric = lines.Skip(2).All(l => c < l.Length && IsNumber(l[c]));
            table.AddColumn(new VFColumnData
            {
                Label = lines[1][c].Trim(),
                EntryType = numeric ? ColumnEntryType.Number : ColumnEntryType.String,
            });
        }
        VFColumnData x = (VFColumnData)table.ColumnList[0];
        VFColumnData y = table.ColumnList.Count > 1 ? (VFColumnData)table.ColumnList[1] : null;
        if (y == null || x.EntryType != ColumnEntryType.Number || y.EntryType != ColumnEntryType.Number)
            return table;
        table.UseGraph = true;
        table.Graph = new VFGraphData
        {
            XAxis = Axis(x.Label, lines.Skip(2).Select(l => Number(l[0]))),
            Y1Axis = Axis(y.Label, lines.Skip(2).Select(l => Number(l[1]))),
        };
        table.Graph.Y1PlotList.Add(new VFPlotData { Name = y.Label, PlotColor = Color.Red, XColumn = x, YColumn = y });
        return table;
    }

    static VFAxisData Axis(string label, IEnumerable<double> values)
    {
        double min = values.DefaultIfEmpty(0).Min();
        double max = values.DefaultIfEmpty(1).Max();
        return new VFAxisData { Label = label, MinStart = min, MaxEnd = max > min ? max : min + 1 };
    }

    /// <summary>Appends one row to the table as the host does, telling the view of each entry and of the graph's point.</summary>
    static void AddRow(VFTableData table, IVFGraphTableView view, string[] cells)
    {
        for (int c = 0; c < table.ColumnList.Count; c++)
        {
            VFColumnData column = (VFColumnData)table.ColumnList[c];
            string text = c < cells.Length ? cells[c].Trim() : "";
            if (column.EntryType == ColumnEntryType.Number)
            {
                column.EntryList.Add(Number(text));
                view.AddEntry(c, new VFValue(Number(text)));
            }
            else
            {
                column.EntryList.Add(text);
                view.AddEntry(c, text);
            }
        }
        if (table.UseGraph)
            view.AddXY(0, new VFValue(Number(cells[0])), new VFValue(Number(cells[1])));
    }

    static bool IsNumber(string text)
    {
        double value;
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static double Number(string text)
    {
        return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
