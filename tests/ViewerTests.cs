/*
 * Tests the HTML graph-and-table viewer plug-in and its ZedGraph-based chart rendering. Each test
 * instance gets a fresh random directory under the temp path for saved pages, removed with its
 * contents in Dispose. Views are filled through AddRow, which updates the table data and the view
 * together; the live test reads private fields of the viewer and its form by reflection to find
 * the page file and the form's thread. The saving tests check the HTML for rows printed with two
 * decimals, escaped titles and an embedded base64 PNG graph.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.HtmlGraphTableViewer;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class ViewerTests : IDisposable
    {
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ViewerTests() { Directory.CreateDirectory(m_Dir); }

        public void Dispose() { Directory.Delete(m_Dir, true); }

        static IVFGraphTableViewerFactory Factory()
        {
            return Plugin.Create<IVFGraphTableViewerFactory>("007_TelbeRenValiFrameHtmlGraphTableV");
        }

        /// <summary>A table of Freq against Loss with its graph; the host adds the rows.</summary>
        static VFTableData Table(string name)
        {
            VFTableData table = new VFTableData { Name = name, Title = name, UseGraph = true };
            VFColumnData x = new VFColumnData { Label = "Freq" };
            VFColumnData y = new VFColumnData { Label = "Loss" };
            table.AddColumn(x);
            table.AddColumn(y);
            table.Graph = new VFGraphData
            {
                XAxis = new VFAxisData { Label = "Freq", MinStart = 1, MaxEnd = 5 },
                Y1Axis = new VFAxisData { Label = "Loss", MinStart = -10, MaxEnd = 0 },
            };
            table.Graph.Y1PlotList.Add(new VFPlotData { Name = "Loss", PlotColor = Color.Red, XColumn = x, YColumn = y });
            return table;
        }

        /// <summary>
        /// Adds the same point to the table's columns, to each column of the view and to plot 0, so
        /// the table data and the view hold the same rows.
        /// </summary>
        static void AddRow(VFTableData table, IVFGraphTableView view, double x, double y)
        {
            ((VFColumnData)table.ColumnList[0]).EntryList.Add(x);
            view.AddEntry(0, new VFValue(x));
            ((VFColumnData)table.ColumnList[1]).EntryList.Add(y);
            view.AddEntry(1, new VFValue(y));
            view.AddXY(0, new VFValue(x), new VFValue(y));
        }

        /// <summary>
        /// Reads a private instance field by name; an unknown name makes GetField return null, and
        /// the call then fails with NullReferenceException.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void LiveViewPaneShowsEveryRowAndClosesOnlyByProgram()
        {
            // CreateViewer(true) gives the live pane checked here; the rows run from (1, -2) to
            // (5, -10), and each must appear in the page written to the form's first file.
            IVFGraphTableViewer viewer = Factory().CreateViewer(true);
            VFTableData table = Table("Live");
            IVFGraphTableView view = viewer.CreateView();
            Assert.True(view.Init(table, false));
            Assert.True(viewer.Show());
            for (int i = 1; i <= 5; i++)
                AddRow(table, view, i, -2 * i);

            Form form = Field<Form>(viewer, "m_HtmlViewerForm");
            string page = File.ReadAllText(Field<string[]>(form, "m_Files")[0]);
            for (int i = 1; i <= 5; i++)
                Assert.Contains("<td>" + i + ".00</td><td>" + (-2 * i) + ".00</td>", page);
            Assert.Contains("<img src=\"data:image/png;base64,", page);

            // The user cannot close it; the program can.
            Thread thread = Field<Thread>(viewer, "m_HtmlFormThread");
            // Close runs on the form's own thread through Invoke; the thread is still alive 300 ms
            // later, whereas Hide and Close on the viewer end it within ten seconds, and a second
            // Close returns false.
            form.Invoke(new Action(form.Close));
            Assert.False(thread.Join(300));
            Assert.True(viewer.Hide());
            Assert.True(viewer.Close());
            Assert.True(thread.Join(10000));
            Assert.False(viewer.Close());
        }

        [Fact]
        public void SaveToWithOneViewWritesThePage()
        {
            IVFGraphTableViewer viewer = Factory().CreateViewer();
            VFTableData table = Table("Single <one>");
            IVFGraphTableView view = viewer.CreateView();
            view.Init(table, false);
            AddRow(table, view, 1, -3);

            // The path has no extension, so SaveTo adds .html, and the title text comes out
            // HTML-escaped.
            string path = Path.Combine(m_Dir, "single");
            Assert.True(viewer.SaveTo(path));
            string page = File.ReadAllText(path + ".html");
            Assert.Contains("<title>Single &lt;one&gt;</title>", page);
            Assert.Contains("<td>1.00</td><td>-3.00</td>", page);
            Assert.Contains("<img src=\"data:image/png;base64,", page);
            Assert.DoesNotContain("[", page.Replace("[i]", ""));
        }

        [Fact]
        public void SaveToWithTwoViewsWritesAWorkbookOpeningOnTheFirst()
        {
            IVFGraphTableViewer viewer = Factory().CreateViewer();
            foreach (string name in new[] { "Proc One", "Proc Two" })
            {
                VFTableData table = Table(name);
                IVFGraphTableView view = viewer.CreateView();
                view.Init(table, false);
                // Both names have eight characters, so each view gets the row (2, 8).
                AddRow(table, view, 2, name.Length);
            }

            // With two views SaveTo writes one workbook titled after the file name without
            // extension, opening on the first procedure; spaces in names become underscores in the
            // ids.
            string path = Path.Combine(m_Dir, "book.html");
            Assert.True(viewer.SaveTo(path));
            string book = File.ReadAllText(path);
            Assert.Contains("<title>book</title>", book);
            Assert.Contains("<body onload=\"ShowOnly('Proc_One');\">", book);
            Assert.Contains("<a href=\"javascript:void(0);\" onclick=\"ShowOnly('Proc_Two');\">Proc Two</a>", book);
            Assert.Contains("<div class=\"procedure\" id=\"Proc_One\">", book);
            Assert.Contains("<div class=\"procedure\" id=\"Proc_Two\">", book);
            Assert.Contains("<td>2.00</td><td>8.00</td>", book);
            Assert.DoesNotContain("[", book.Replace("[i]", ""));
        }

        static int RedPixels(VFTableData table, LineStyleType style)
        {
            table.Graph.Y1PlotList[0].LineStyle = style;
            // Sets the first plot's line style, renders the graph 500 pixels high and more than
            // 600 wide, and counts pure red pixels on every second column and row, a quarter of
            // the image.
            using (Bitmap image = (Bitmap)new VFGraphZedGraph(table.Graph).GetImage())
            {
                Assert.True(image.Width > 600);
                Assert.Equal(500, image.Height);
                int red = 0;
                for (int x = 0; x < image.Width; x += 2)
                    for (int y = 0; y < image.Height; y += 2)
                        if (image.GetPixel(x, y).ToArgb() == Color.Red.ToArgb())
                            red++;
                return red;
            }
        }

        [Fact]
        public void GraphIsDrawnWithZedGraph()
        {
            VFTableData table = Table("Graph");
            for (int i = 1; i <= 5; i++)
            {
                ((VFColumnData)table.ColumnList[0]).EntryList.Add((double)i);
                ((VFColumnData)table.ColumnList[1]).EntryList.Add(-2.0 * i);
            }
            int solid = RedPixels(table, LineStyleType.Solid);
            Assert.True(solid > 50);
            // Without the line far fewer red pixels remain: under half the solid count.
            Assert.True(RedPixels(table, LineStyleType.NoLine) < solid / 2);
            // Width 40.9 and height 30 give a 600 by 450 image; the string form returns base64
            // data whose first four bytes are the GIF signature.
            using (Image image = VFGraphZedGraph.GetChartAsImage(40.9f, 30, table.Graph, false, "", ""))
                Assert.Equal(new Size(600, 450), image.Size);
            byte[] gif = Convert.FromBase64String(VFGraphZedGraph.GetChartAsString(40, 30, table.Graph, false, false, "", ""));
            Assert.Equal("GIF8", System.Text.Encoding.ASCII.GetString(gif, 0, 4));
        }

        [Fact]
        public void ErrorsOfViewsWorkbooksAndGraphs()
        {
            IVFGraphTableViewer viewer = Factory().CreateViewer();
            // Three views are accepted and a fourth throws.
            for (int i = 0; i < 3; i++)
                viewer.CreateView();
            Assert.Throws<Exception>(() => viewer.CreateView());

            List<VFTableData> tables = new List<VFTableData> { Table("A") };
            // The workbook builder refuses an empty table list with ArgumentException and a path
            // of one space with DirectoryNotFoundException.
            Assert.Throws<ArgumentException>(() => new VFHtmlWorkBookBuilder(new List<VFTableData>(), Path.Combine(m_Dir, "b")));
            Assert.Throws<DirectoryNotFoundException>(() => new VFHtmlWorkBookBuilder(tables, " "));
            Assert.Equal("Null VFGraphData", Assert.Throws<Exception>(() => new VFGraphZedGraph(null)).Message);
        }
    }
}
