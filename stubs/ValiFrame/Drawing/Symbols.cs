// Stand-in for the framework's drawing symbols (TelbeRen.ValiFrame.Base.Drawing): termination,
// attenuator, blocking capacitor and transition time converter, each attached at a point's final
// location along the point's preferred angle, with an output at its far end; and the caption that
// explains them.
using System;
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>A small part drawn from its input point along a direction; its output is the far end.</summary>
    public class VFSymbol : VFDrawingInstrument
    {
        internal VFSymbol(string name, PointF start, float angle, float length, Color color)
        {
            m_Name = name;
            m_IsFree = true;
            LineColor = color;
            double r = angle * Math.PI / 180;
            float dx = (float)Math.Round(Math.Cos(r), 6), dy = (float)Math.Round(Math.Sin(r), 6);
            var end = new PointF(start.X + dx * length, start.Y + dy * length);
            float half = 6f;
            m_Origin = new PointF(Math.Min(start.X, end.X) - Math.Abs(dy) * half, Math.Min(start.Y, end.Y) - Math.Abs(dx) * half);
            SetBounds(RectangleF.FromLTRB(m_Origin.X, m_Origin.Y, Math.Max(start.X, end.X) + Math.Abs(dy) * half, Math.Max(start.Y, end.Y) + Math.Abs(dx) * half));
            Input = new VFConnectionPoint(start.X - m_Origin.X, start.Y - m_Origin.Y, "In");
            Output = new VFConnectionPoint(end.X - m_Origin.X, end.Y - m_Origin.Y, "Out") { PreferredAngle = angle };
            AddConnectionPoint(Input);
            AddConnectionPoint(Output);
        }

        public Color LineColor { get; }
        public VFConnectionPoint Input { get; }
        public VFConnectionPoint Output { get; }
    }

    public class Termination : VFSymbol
    {
        private Termination(PointF start, float angle, Color color) : base("Termination", start, angle, 12f, color) { }

        public static Termination CreateConnectedAt(VFConnectionPoint point)
        {
            return CreateConnectedAt(point, Color.Black);
        }

        public static Termination CreateConnectedAt(VFConnectionPoint point, Color color)
        {
            return new Termination(point.FinalLocation, point.PreferredAngle, color);
        }
    }

    public class Attenuator : VFSymbol
    {
        private Attenuator(PointF start) : base("Attenuator", start, 90f, 30f, Color.Black) { }

        /// <summary>Hangs down from the point.</summary>
        public static Attenuator CreateVerticalTopConnected(VFConnectionPoint point)
        {
            return new Attenuator(point.FinalLocation);
        }
    }

    public class BlockingCapacitor : VFSymbol
    {
        private BlockingCapacitor(PointF start, float angle) : base("Blocking Capacitor", start, angle, 20f, Color.Black) { }

        /// <summary>In line with the point, along its preferred angle.</summary>
        public static BlockingCapacitor Create(VFConnectionPoint point)
        {
            return new BlockingCapacitor(point.FinalLocation, point.PreferredAngle);
        }

        /// <summary>Vertical, its top middle at x, y.</summary>
        public static BlockingCapacitor CreateVerticalFromTopMidPoint(float x, float y)
        {
            return new BlockingCapacitor(new PointF(x, y), 90f);
        }
    }

    public class GenericTTC : VFSymbol
    {
        private GenericTTC(PointF start, float angle) : base("TTC", start, angle, 24f, Color.Black) { }

        public static GenericTTC Create(VFConnectionPoint point)
        {
            return new GenericTTC(point.FinalLocation, point.PreferredAngle);
        }
    }

    public abstract class CaptionLine
    {
        internal abstract VFSymbol MakeSymbol(PointF start);
        internal abstract string Text { get; }
    }

    public class CaptionLineBlockingCapacitor : CaptionLine
    {
        internal override VFSymbol MakeSymbol(PointF start) { return BlockingCapacitor.Create(new VFConnectionPoint(start.X, start.Y, "")); }
        internal override string Text { get { return "Blocking Capacitor"; } }
    }

    public class CaptionLineAttenuator : CaptionLine
    {
        internal override VFSymbol MakeSymbol(PointF start) { return Attenuator.CreateVerticalTopConnected(new VFConnectionPoint(start.X + 10, start.Y - 15, "")); }
        internal override string Text { get { return "Attenuator"; } }
    }

    public class CaptionLineTermination : CaptionLine
    {
        internal override VFSymbol MakeSymbol(PointF start) { return Termination.CreateConnectedAt(new VFConnectionPoint(start.X, start.Y, "")); }
        internal override string Text { get { return "Termination"; } }
    }

    /// <summary>A legend: one symbol and its name per line, one line below the other.</summary>
    public class CaptionGroup : Group
    {
        private readonly CaptionLine[] m_Lines;

        public CaptionGroup(params CaptionLine[] lines)
        {
            Name = "Caption";
            m_Lines = lines;
        }

        public override void PlaceElements()
        {
            float y = 0;
            foreach (CaptionLine line in m_Lines)
            {
                var text = new VFText(line.Text, m_DefaultFont, line.Text);
                m_DrawingObjects.Add(line.MakeSymbol(new PointF(0, y + text.Size.Height / 2)));
                text.SetLocation(40, y);
                m_DrawingObjects.Add(text);
                y += text.Size.Height + 10;
            }
        }
    }
}
