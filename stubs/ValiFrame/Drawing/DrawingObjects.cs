// Stand-in for the framework's drawing library (TelbeRen.ValiFrame.Base.Drawing): drawing objects
// with a location and a uniform scale in their parent's frame, final (absolute) positions through
// all parent instruments and groups, bounds, lists of drawing objects and named connection points.
// The instruments' drawing files (.vfi/.vcd) are not in the repository: an instrument gets a
// default size for its file and its named points on its outline, created when first asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class VFDrawingObject
    {
        protected string m_Name = "";
        /// <summary>Own frame: final = parent's final of (m_Origin + m_Scale * point).</summary>
        internal PointF m_Origin;
        internal float m_Scale = 1f;
        private RectangleF? m_ExplicitBounds;
        /// <summary>Created at absolute coordinates (wires, symbols); moved into the frame of the
        /// list's owner when added to it.</summary>
        internal bool m_IsFree;

        public string Name { get { return m_Name; } set { m_Name = value; } }
        public int Zindex { get; set; }
        internal VFDrawingInstrument Parent { get; set; }

        /// <summary>Extent in the object's own frame; null when it has nothing to show.</summary>
        internal virtual RectangleF? Content { get { return m_ExplicitBounds; } }

        internal RectangleF? OwnContent { get { return m_ExplicitBounds ?? Content; } }

        public RectangleF Bounds
        {
            get
            {
                RectangleF c = OwnContent ?? RectangleF.Empty;
                return new RectangleF(m_Origin.X + m_Scale * c.X, m_Origin.Y + m_Scale * c.Y, m_Scale * c.Width, m_Scale * c.Height);
            }
        }
        public PointF Location { get { return Bounds.Location; } }
        public SizeF Size { get { return Bounds.Size; } }

        public RectangleF FinalBounds { get { return Parent == null ? Bounds : Parent.ToFinal(Bounds); } }
        public PointF FinalLocation { get { return FinalBounds.Location; } }
        public SizeF FinalSize { get { return FinalBounds.Size; } }

        internal float FinalScale { get { return (Parent == null ? 1f : Parent.FinalScale) * m_Scale; } }

        internal PointF ToFinal(PointF p)
        {
            var q = new PointF(m_Origin.X + m_Scale * p.X, m_Origin.Y + m_Scale * p.Y);
            return Parent == null ? q : Parent.ToFinal(q);
        }

        internal RectangleF ToFinal(RectangleF r)
        {
            PointF p = ToFinal(r.Location);
            float s = FinalScale;
            return new RectangleF(p.X, p.Y, r.Width * s, r.Height * s);
        }

        internal PointF FromFinal(PointF p)
        {
            PointF o = ToFinal(PointF.Empty);
            float s = FinalScale;
            return new PointF((p.X - o.X) / s, (p.Y - o.Y) / s);
        }

        /// <summary>Moves the object (with everything it holds) so that its bounds start at x, y.</summary>
        public void SetLocation(float x, float y)
        {
            PointF l = Location;
            m_Origin = new PointF(m_Origin.X + x - l.X, m_Origin.Y + y - l.Y);
        }

        public void SetLocation(PointF location)
        {
            SetLocation(location.X, location.Y);
        }

        /// <summary>Sets the bounds in the parent's frame; they win over the extent of the contents.</summary>
        public void SetBounds(RectangleF bounds)
        {
            m_ExplicitBounds = new RectangleF((bounds.X - m_Origin.X) / m_Scale, (bounds.Y - m_Origin.Y) / m_Scale, bounds.Width / m_Scale, bounds.Height / m_Scale);
        }

        public void SetBounds(float x, float y, float width, float height)
        {
            SetBounds(new RectangleF(x, y, width, height));
        }

        /// <summary>Multiplies the scale; the object's origin stays where it is.</summary>
        public void Scale(float factor)
        {
            m_Scale *= factor;
        }

        /// <summary>Scales uniformly to exactly this width; an object without width stays as it is.</summary>
        public void ScaleToWidth(float width)
        {
            if (Size.Width > 0)
                Scale(width / Size.Width);
        }
    }

    /// <summary>The drawing objects of an instrument or group (or of a setup).</summary>
    public class VFDrawingObjectList : IEnumerable<VFDrawingObject>
    {
        private readonly List<VFDrawingObject> m_Objects = new List<VFDrawingObject>();
        internal VFDrawingInstrument Owner;

        public VFDrawingObjectList()
        {
        }

        public void Add(VFDrawingObject drawingObject)
        {
            if (drawingObject == null)
                return;
            if (drawingObject.m_IsFree && Owner != null)
            {
                drawingObject.m_Origin = Owner.FromFinal(drawingObject.m_Origin);
                drawingObject.m_Scale /= Owner.FinalScale;
            }
            drawingObject.m_IsFree = false;
            drawingObject.Parent = Owner;
            m_Objects.Add(drawingObject);
        }

        public void AddObjects(IEnumerable<VFDrawingObject> drawingObjects)
        {
            foreach (VFDrawingObject drawingObject in drawingObjects)
                Add(drawingObject);
        }

        /// <summary>Adds the wires above every object already in the list.</summary>
        public void AddConnectionsOnTop(IEnumerable<VFConnection> connections)
        {
            int top = m_Objects.Count == 0 ? 0 : m_Objects.Max(o => o.Zindex) + 1;
            foreach (VFConnection connection in connections)
            {
                connection.Zindex = Math.Max(connection.Zindex, top);
                Add(connection);
            }
        }

        public void Remove(VFDrawingObject drawingObject)
        {
            m_Objects.Remove(drawingObject);
        }

        /// <summary>Scales the objects' positions and sizes about the origin of the list's frame.</summary>
        public void Scale(float factor)
        {
            foreach (VFDrawingObject drawingObject in m_Objects)
            {
                drawingObject.m_Origin = new PointF(drawingObject.m_Origin.X * factor, drawingObject.m_Origin.Y * factor);
                drawingObject.m_Scale *= factor;
            }
        }

        public IEnumerator<VFDrawingObject> GetEnumerator() { return m_Objects.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A named connector of an instrument, in the instrument's own frame.</summary>
    public class VFConnectionPoint
    {
        internal PointF m_Location;

        public VFConnectionPoint()
        {
        }

        public VFConnectionPoint(float x, float y, string name)
        {
            m_Location = new PointF(x, y);
            Name = name;
        }

        public string Name { get; set; }
        /// <summary>Direction in which a wire or symbol leaves the point: 0 right, 90 down, -90 up, 180 left.</summary>
        public float PreferredAngle { get; set; }
        public List<VFConnectionPoint> PossibleConnections { get; } = new List<VFConnectionPoint>();
        public VFDrawingInstrument Owner { get; internal set; }
        public PointF FinalLocation { get { return Owner == null ? m_Location : Owner.ToFinal(m_Location); } }
    }

    public class SmaDifferentialPair
    {
        public SmaDifferentialPair(VFConnectionPoint positive, VFConnectionPoint negative)
        {
            Positive = positive;
            Negative = negative;
        }

        public VFConnectionPoint Positive { get; }
        public VFConnectionPoint Negative { get; }
    }

    public interface ISmaDataTransmitter
    {
        SmaDifferentialPair DataOutputs { get; }
        string DataOutputsDescription { get; }
    }

    public interface ISmaDataReceiver
    {
        SmaDifferentialPair DataInputs { get; }
        string DataInputsDescription { get; }
    }

    public interface IDescribable
    {
        string Description { get; }
    }

    public interface ISinglePowerSource
    {
        VFConnectionPoint PowerOutput { get; }
    }

    public interface ISinglePowerSink
    {
        VFConnectionPoint PowerInput { get; }
    }

    /// <summary>
    /// An instrument drawing loaded from its file, or an empty one that holds other objects and
    /// points. Its named points are kept by the name first asked for, so renaming a point keeps it.
    /// </summary>
    public class VFDrawingInstrument : VFDrawingObject
    {
        protected readonly VFDrawingObjectList m_DrawingObjects = new VFDrawingObjectList();
        private readonly List<VFConnectionPoint> m_Points = new List<VFConnectionPoint>();
        private readonly Dictionary<string, VFConnectionPoint> m_PointsByName = new Dictionary<string, VFConnectionPoint>();
        private readonly SizeF? m_FileSize;
        private readonly bool m_HasFixedPoints;
        private readonly int[] m_PointsOnSide = new int[4];

        public VFDrawingInstrument()
        {
            m_DrawingObjects.Owner = this;
        }

        public VFDrawingInstrument(string file, string root) : this()
        {
            File = Path.Combine(root ?? "", file.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar));
            m_Name = Path.GetFileNameWithoutExtension(File);
            m_FileSize = DefaultSize(file);
            Match module = Regex.Match(file, @"SP(\d)T\w*Module", RegexOptions.IgnoreCase);
            if (module.Success)
            {
                GetPointFromName("i1");
                for (int i = 1; i <= int.Parse(module.Groups[1].Value); i++)
                    GetPointFromName("o" + i);
                m_HasFixedPoints = true;
            }
        }

        /// <summary>The drawing file the instrument stands for (never read: its format is the framework's).</summary>
        public string File { get; }
        public VFDrawingObjectList DrawingObjects { get { return m_DrawingObjects; } }
        public IEnumerable<VFConnectionPoint> ConnectionPoints { get { return m_Points; } }

        internal override RectangleF? Content
        {
            get
            {
                var rects = new List<RectangleF>();
                if (m_FileSize.HasValue)
                    rects.Add(new RectangleF(PointF.Empty, m_FileSize.Value));
                else
                    rects.AddRange(m_Points.Select(p => new RectangleF(p.m_Location, SizeF.Empty)));
                rects.AddRange(m_DrawingObjects.Where(o => o.OwnContent.HasValue).Select(o => o.Bounds));
                if (rects.Count == 0)
                    return null;
                float left = rects.Min(r => r.Left), top = rects.Min(r => r.Top);
                return RectangleF.FromLTRB(left, top, rects.Max(r => r.Right), rects.Max(r => r.Bottom));
            }
        }

        public void AddConnectionPoint(VFConnectionPoint point)
        {
            point.Owner = this;
            m_Points.Add(point);
            if (point.Name != null && !m_PointsByName.ContainsKey(point.Name))
                m_PointsByName.Add(point.Name, point);
        }

        /// <summary>
        /// The point of that name; a point not yet known is put on the outline, on the side its name
        /// suggests (inputs left, outputs right, clocks and triggers on top, power and switch outputs
        /// below), next to the points already on that side. A switch module has just its input i1
        /// and its outputs o1 to oN.
        /// </summary>
        public VFConnectionPoint GetPointFromName(string name)
        {
            VFConnectionPoint point;
            if (m_PointsByName.TryGetValue(name, out point))
                return point;
            if (m_HasFixedPoints)
                throw new ArgumentException("No connection point '" + name + "' in " + File);
            SizeF size = m_FileSize ?? (OwnContent ?? RectangleF.Empty).Size;
            int side = SideOf(name);
            int slots = side % 2 == 1 ? 17 : 7;
            float along = (m_PointsOnSide[side]++ % slots + 1f) / (slots + 1f);
            switch (side)
            {
                case 0: point = new VFConnectionPoint(0, along * size.Height, name) { PreferredAngle = 180 }; break;
                case 1: point = new VFConnectionPoint(along * size.Width, 0, name) { PreferredAngle = -90 }; break;
                case 2: point = new VFConnectionPoint(size.Width, along * size.Height, name) { PreferredAngle = 0 }; break;
                default: point = new VFConnectionPoint(along * size.Width, size.Height, name) { PreferredAngle = 90 }; break;
            }
            AddConnectionPoint(point);
            return point;
        }

        /// <summary>0 left, 1 top, 2 right, 3 bottom.</summary>
        private static int SideOf(string name)
        {
            string n = name.ToLowerInvariant();
            if (Regex.IsMatch(n, @"^(\d+|i\d+)$") || Regex.IsMatch(n, "clk|clock|trig|sys in|ctrl|link"))
                return 1;
            if (Regex.IsMatch(n, @"^(o\d+|datap|datan)$") || Regex.IsMatch(n, "power|dc in"))
                return 3;
            if (Regex.IsMatch(n, @"out|^tx|^d [+-]"))
                return 2;
            return 0;
        }

        /// <summary>Default sizes of the drawing files by kind.</summary>
        private static SizeF DefaultSize(string file)
        {
            string f = file.ToLowerInvariant();
            if (f.StartsWith("boards")) return new SizeF(300, 200);
            if (f.Contains("module_slot")) return new SizeF(120, 240);
            if (f.Contains("switchframe")) return new SizeF(520, 280);
            if (f.Contains("pcieswitchboard")) return new SizeF(120, 100);
            if (f.Contains("pcieswitch")) return new SizeF(120, 60);
            if (f.Contains("switch.vfi")) return new SizeF(160, 200);
            if (f.Contains("m8045a-803") || f.Contains("11636b") || f.Contains("biastee")) return new SizeF(60, 60);
            return new SizeF(400, 200);
        }
    }

    public abstract class Group : VFDrawingInstrument
    {
        protected static Font m_DefaultFont = new Font("Arial", 12);
        protected IDescriptionBuilder m_DescriptionBuilder = new DescriptionBuilder();

        protected Group()
        {
        }

        protected Group(string file, string root) : base(file, root)
        {
        }

        public abstract void PlaceElements();

        public virtual void AddConnections()
        {
        }

        public virtual VFConnection[] GetConnections()
        {
            return new VFConnection[0];
        }

        /// <summary>The instruction lines this group has written so far.</summary>
        public string ConnectionInstructions { get { return m_DescriptionBuilder.Body; } }
    }

    /// <summary>A text, measured with its font when created.</summary>
    public class VFText : VFDrawingObject
    {
        private static readonly Graphics s_Measure = Graphics.FromImage(new Bitmap(1, 1));
        private readonly SizeF m_TextSize;

        public VFText(string name, Font font, string text)
        {
            m_Name = name;
            Font = font;
            Text = text;
            m_TextSize = s_Measure.MeasureString(text, font);
        }

        public Font Font { get; }
        public string Text { get; }
        public StringAlignment Align { get; set; }

        internal override RectangleF? Content { get { return new RectangleF(PointF.Empty, m_TextSize); } }
    }

    public class VFRectangleOutline : VFDrawingObject
    {
        public Color LineColor { get; set; } = Color.Black;
    }
}
