// The host's part for connection providers: loads the plug-in's IVFConnectionProvider with the
// instrument files folder, makes the setup for a connection string read from a file, prints its
// name, instructions and drawing objects, and draws it into a PNG (outlines and names, wires in
// their colours, texts).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Sequence;

static class Connections
{
    const string Usage = "usage: example connections PLUGIN.dll INSTRUMENT_FOLDER CONNECTION_STRING_FILE OUT.png";

    public static int Run(string[] args)
    {
        // Exit codes: 2 for wrong arguments, 1 for a failure inside the try, 0 when the picture is
        // written.
        if (args.Length != 4)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        // The first concrete type that implements IVFConnectionProvider is used, and it is built
        // with the instrument folder as its only constructor argument.
        Type type = Assembly.LoadFrom(Path.GetFullPath(args[0])).GetTypes()
            .First(t => typeof(IVFConnectionProvider).IsAssignableFrom(t) && !t.IsAbstract);
        var provider = (IVFConnectionProvider)Activator.CreateInstance(type, args[1]);
        try
        {
            // Trim drops the file's trailing newline and spaces, so the connection string reaches
            // the provider as it was written.
            VFConnectionSetup setup = provider.CreateConnectionSetup(File.ReadAllText(args[2]).Trim());
            Console.WriteLine("Setup: " + setup.Name);
            Console.WriteLine("Instructions:");
            foreach (string line in InstructionLines(setup.Description))
                Console.WriteLine("  " + line);
            Console.WriteLine("Drawing objects:");
            Print(setup.DrawingObjects, "  ");
            Draw(setup.DrawingObjects, args[3]);
            Console.WriteLine("Drawn into " + args[3]);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Error: " + e.GetType().Name + ": " + e.Message);
            return 1;
        }
    }

    /// <summary>The RTF instruction text as plain lines.</summary>
    public static IEnumerable<string> InstructionLines(string rtf)
    {
        // Everything up to the first CRLF (the RTF header) is skipped, and the closing braces are
        // cut off. The alternation lists b0 before b, so "\b0" is removed whole and no stray "0"
        // is left behind. For example, "\cf1\b Connect\b0 the cable\par" becomes "Connect the
        // cable".
        string body = rtf.Substring(rtf.IndexOf("\r\n") + 2).TrimEnd('}');
        return body.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
            .Select(l => Regex.Replace(l, @"\\(cf\d+|b0|b|par) ?", "").Trim());
    }

    static string Box(RectangleF r)
    {
        // Invariant culture with "0.#" gives a dot and at most one decimal: X 10.4, Y 3, size 40
        // by 12.5 prints "[10.4,3 40x12.5]".
        return string.Format(CultureInfo.InvariantCulture, "[{0:0.#},{1:0.#} {2:0.#}x{3:0.#}]", r.X, r.Y, r.Width, r.Height);
    }

    static string Point(PointF p)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.#},{1:0.#})", p.X, p.Y);
    }

    static string PointName(VFConnectionPoint point)
    {
        // "-" stands for a missing point or a missing owner, so a wire with a loose end still
        // prints.
        return point == null ? "-" : "\"" + point.Name + "\" of " + (point.Owner == null ? "-" : point.Owner.Name);
    }

    static void Print(IEnumerable<VFDrawingObject> objects, string indent)
    {
        foreach (VFDrawingObject o in objects)
        {
            var connection = o as VFConnection;
            if (connection != null)
            {
                // Only the first and last of the final points are shown, which are the two ends of
                // the wire.
                PointF[] points = connection.FinalPoints;
                Console.WriteLine(indent + o.GetType().Name + " " + PointName(connection.From) + " -> " + PointName(connection.To) + " " + connection.LineColor.Name
                    + (points.Length == 0 ? "" : " " + Point(points[0]) + " -> " + Point(points[points.Length - 1])));
                continue;
            }
            var text = o as VFText;
            Console.WriteLine(indent + o.GetType().Name + " \"" + (text != null ? text.Text.Replace(Environment.NewLine, " ") : o.Name) + "\" " + Box(o.FinalBounds));
            var instrument = o as VFDrawingInstrument;
            // Symbols are instruments too, but their inner objects are not listed, so a symbol
            // prints as one line.
            if (instrument != null && !(o is VFSymbol))
                Print(instrument.DrawingObjects, indent + "  ");
        }
    }

    /// <summary>
    /// Depth-first walk that yields each object before its children, symbols' children included.
    /// </summary>
    static IEnumerable<VFDrawingObject> All(IEnumerable<VFDrawingObject> objects)
    {
        foreach (VFDrawingObject o in objects)
        {
            yield return o;
            var instrument = o as VFDrawingInstrument;
            if (instrument != null)
                foreach (VFDrawingObject child in All(instrument.DrawingObjects))
                    yield return child;
        }
    }

    static void Draw(VFDrawingObjectList objects, string file)
    {
        // Objects with neither width nor height are left out, so they don't widen the picture. If
        // nothing is left, Min throws, and Run reports exit code 1.
        List<RectangleF> bounds = All(objects).Select(o => o.FinalBounds).Where(b => b.Width > 0 || b.Height > 0).ToList();
        // Leaves a 20-unit margin on every side: bounds spanning x 100 to 300 give left 80 and
        // width 300 - 80 + 20 = 240.
        float left = bounds.Min(b => b.Left) - 20, top = bounds.Min(b => b.Top) - 20;
        int width = (int)(bounds.Max(b => b.Right) - left + 20), height = (int)(bounds.Max(b => b.Bottom) - top + 20);
        using (var bitmap = new Bitmap(width, height))
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.Clear(Color.White);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Shifting by -left and -top puts the margin's top-left corner at pixel 0,0.
            g.TranslateTransform(-left, -top);
            Draw(g, objects);
            bitmap.Save(file, ImageFormat.Png);
        }
    }

    static void Draw(Graphics g, IEnumerable<VFDrawingObject> objects)
    {
        // Each recursion level makes its own small font, which it uses for instrument names and
        // connection point labels.
        using (var small = new Font("Arial", 7))
            foreach (VFDrawingObject o in objects.OrderBy(o => o.Zindex))
            {
                RectangleF b = o.FinalBounds;
                var connection = o as VFConnection;
                var text = o as VFText;
                var outline = o as VFRectangleOutline;
                var symbol = o as VFSymbol;
                var instrument = o as VFDrawingInstrument;
                // DrawLines needs at least two points, so shorter wires draw nothing, and because
                // of the else-if chain they never reach the other branches. Objects are drawn in
                // Zindex order within their own list only.
                if (connection != null && connection.FinalPoints.Length > 1)
                    using (var pen = new Pen(connection.LineColor, connection.LineWidth) { DashStyle = connection.DashStyle })
                        g.DrawLines(pen, connection.FinalPoints);
                else if (text != null)
                {
                    // The font is scaled so the measured text height fills its box: text measuring
                    // 10 high in a box 15 high is drawn 1.5 times larger.
                    float scale = b.Height / g.MeasureString(text.Text, text.Font).Height;
                    using (var font = new Font(text.Font.FontFamily, text.Font.Size * scale, text.Font.Style))
                        g.DrawString(text.Text, font, Brushes.Black, b.Location);
                }
                else if (outline != null && outline.LineColor.A > 0)
                    using (var pen = new Pen(outline.LineColor))
                        g.DrawRectangle(pen, b.X, b.Y, b.Width, b.Height);
                else if (symbol != null)
                    using (var pen = new Pen(symbol.LineColor, 2))
                    {
                        // The white fill covers whatever was drawn under the symbol; a line then
                        // joins its input to its output.
                        g.FillRectangle(Brushes.White, b);
                        g.DrawRectangle(pen, b.X, b.Y, b.Width, b.Height);
                        g.DrawLine(pen, symbol.Input.FinalLocation, symbol.Output.FinalLocation);
                    }
                // This runs after the shape branches, so an instrument that also matched one of
                // them gets both. Symbols are left out because their box was already drawn.
                if (instrument != null && symbol == null)
                {
                    // Only instruments with a file get a grey box and a name; the others
                    // contribute just their children and points.
                    if (instrument.File != null)
                    {
                        g.FillRectangle(Brushes.WhiteSmoke, b);
                        g.DrawRectangle(Pens.Gray, b.X, b.Y, b.Width, b.Height);
                        g.DrawString(instrument.Name, small, Brushes.DimGray, b.X + 2, b.Y + 2);
                    }
                    // Children are drawn after the box and before the connection points, so the
                    // points stay on top.
                    Draw(g, instrument.DrawingObjects);
                    foreach (VFConnectionPoint point in instrument.ConnectionPoints)
                    {
                        PointF p = point.FinalLocation;
                        // A 4 by 4 dot centred on the point, with its name just to the right.
                        g.FillEllipse(Brushes.DarkRed, p.X - 2, p.Y - 2, 4, 4);
                        g.DrawString(point.Name, small, Brushes.DarkRed, p.X + 2, p.Y + 1);
                    }
                }
            }
    }
}
