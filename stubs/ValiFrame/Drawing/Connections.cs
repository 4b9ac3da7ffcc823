// Stand-in for the framework's wires (TelbeRen.ValiFrame.Base.Drawing): a wire keeps the two
// points it joins and a polyline frozen at the points' final locations when it is made; added to a
// group it moves with the group.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class VFConnection : VFDrawingObject
    {
        /// <summary>The polyline, in the wire's own frame.</summary>
        private readonly List<PointF> m_Points = new List<PointF>();

        /// <summary>An empty wire: it joins nothing and draws nothing.</summary>
        public VFConnection()
        {
            m_IsFree = true;
        }

        public VFConnection(VFConnectionPoint from, VFConnectionPoint to) : this()
        {
            From = from;
            To = to;
            m_Points.Add(from.FinalLocation);
            m_Points.Add(to.FinalLocation);
        }

        public VFConnection(VFDrawingObject fromObject, VFConnectionPoint from, VFDrawingObject toObject, VFConnectionPoint to) : this(from, to)
        {
        }

        public VFConnectionPoint From { get; private set; }
        public VFConnectionPoint To { get; private set; }
        public bool Smooth { get; set; }
        public Color LineColor { get; set; } = Color.Black;
        public float LineWidth { get; set; } = 2f;
        public DashStyle DashStyle { get; set; } = DashStyle.Solid;

        public PointF[] FinalPoints { get { return m_Points.Select(p => ToFinal(p)).ToArray(); } }

        internal override RectangleF? Content
        {
            get
            {
                if (m_Points.Count == 0)
                    return null;
                return RectangleF.FromLTRB(m_Points.Min(p => p.X), m_Points.Min(p => p.Y), m_Points.Max(p => p.X), m_Points.Max(p => p.Y));
            }
        }

        /// <summary>Vertical, horizontal, vertical: two bends at half height.</summary>
        public void AddBendPointsVertical()
        {
            PointF a = m_Points[0], b = m_Points[m_Points.Count - 1];
            float y = (a.Y + b.Y) / 2;
            m_Points.InsertRange(1, new[] { new PointF(a.X, y), new PointF(b.X, y) });
        }

        /// <summary>Horizontal, vertical, horizontal: two bends at half width.</summary>
        public void AddBendPointsHorizontal()
        {
            PointF a = m_Points[0], b = m_Points[m_Points.Count - 1];
            float x = (a.X + b.X) / 2;
            m_Points.InsertRange(1, new[] { new PointF(x, a.Y), new PointF(x, b.Y) });
        }

        /// <summary>Horizontal first, then vertical.</summary>
        public void AddEdgePointHorizontal()
        {
            PointF a = m_Points[0], b = m_Points[m_Points.Count - 1];
            m_Points.Insert(1, new PointF(b.X, a.Y));
        }

        /// <summary>Through the top right corner of the rectangle the two ends span.</summary>
        public void AddCornerPointTopRight()
        {
            PointF a = m_Points[0], b = m_Points[m_Points.Count - 1];
            m_Points.Insert(1, new PointF(Math.Max(a.X, b.X), Math.Min(a.Y, b.Y)));
        }

        /// <summary>Leaves each end along its point's preferred angle for a stub, then one corner.</summary>
        internal static VFConnection MakeAutoShaped(VFConnectionPoint from, VFConnectionPoint to, float stub)
        {
            var connection = new VFConnection(from, to);
            PointF a = from.FinalLocation, b = to.FinalLocation;
            PointF a1 = Step(a, from.PreferredAngle, stub), b1 = Step(b, to.PreferredAngle, stub);
            PointF corner = Math.Abs(Math.Cos(from.PreferredAngle * Math.PI / 180)) > 0.5 ? new PointF(b1.X, a1.Y) : new PointF(a1.X, b1.Y);
            connection.m_Points.InsertRange(1, new[] { a1, corner, b1 });
            return connection;
        }

        private static PointF Step(PointF p, float angle, float length)
        {
            double r = angle * Math.PI / 180;
            return new PointF(p.X + (float)Math.Round(Math.Cos(r), 6) * length, p.Y + (float)Math.Round(Math.Sin(r), 6) * length);
        }
    }

    public static class SmaConnection
    {
        public static VFConnection MakeAutoShaped(VFConnectionPoint from, VFConnectionPoint to)
        {
            return VFConnection.MakeAutoShaped(from, to, 20f);
        }

        /// <summary>A trigger or clock wire, drawn in orange.</summary>
        public static VFConnection MakeTriggerConnectionAutoShaped(VFConnectionPoint from, VFConnectionPoint to)
        {
            VFConnection connection = MakeAutoShaped(from, to);
            connection.LineColor = Color.Orange;
            return connection;
        }
    }

    /// <summary>The two wires of a differential link: [0] positive, [1] negative.</summary>
    public static class SmaDifferentialConnection
    {
        public static VFConnection[] MakeAutoShaped(SmaDifferentialPair from, SmaDifferentialPair to)
        {
            return MakeAutoShaped(from, to, 20f);
        }

        public static VFConnection[] MakeAutoShaped(SmaDifferentialPair from, SmaDifferentialPair to, Color color)
        {
            VFConnection[] connections = MakeAutoShaped(from, to);
            connections[0].LineColor = connections[1].LineColor = color;
            return connections;
        }

        /// <summary>The stub length with which the wires leave their points.</summary>
        public static VFConnection[] MakeAutoShaped(SmaDifferentialPair from, SmaDifferentialPair to, float loopOffset)
        {
            return new[]
            {
                VFConnection.MakeAutoShaped(from.Positive, to.Positive, loopOffset),
                VFConnection.MakeAutoShaped(from.Negative, to.Negative, loopOffset),
            };
        }

        public static VFConnection[] MakeAutoShaped(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver)
        {
            return MakeAutoShaped(transmitter.DataOutputs, receiver.DataInputs);
        }

        public static VFConnection[] MakeAutoShaped(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver, Color color)
        {
            return MakeAutoShaped(transmitter.DataOutputs, receiver.DataInputs, color);
        }

        /// <summary>Raises the wires above the receiver when its data inputs lie inside its drawing.</summary>
        public static void CorrectZindexIfDataInputsAreBehindReceiver(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver, VFConnection[] connections)
        {
            RaiseIfBehind(receiver.DataInputs, receiver as VFDrawingObject, connections);
        }

        /// <summary>Raises the wires above the sender when its data outputs lie inside its drawing.</summary>
        public static void CorrectZindexIfDataOuputsAreBehindSender(ISmaDataTransmitter transmitter, ISmaDataReceiver receiver, VFConnection[] connections)
        {
            RaiseIfBehind(transmitter.DataOutputs, transmitter as VFDrawingObject, connections);
        }

        public static void CorrectZindexIfDataOuputsAreBehindSender(SmaDifferentialPair dataOutputs, VFDrawingObject sender, VFDrawingObject receiver, IEnumerable<VFConnection> connections)
        {
            RaiseIfBehind(dataOutputs, sender, connections);
        }

        private static void RaiseIfBehind(SmaDifferentialPair pair, VFDrawingObject instrument, IEnumerable<VFConnection> connections)
        {
            RectangleF bounds = instrument.FinalBounds;
            bool behind = new[] { pair.Positive, pair.Negative }.Any(p =>
                p.FinalLocation.X > bounds.Left && p.FinalLocation.X < bounds.Right && p.FinalLocation.Y > bounds.Top && p.FinalLocation.Y < bounds.Bottom);
            if (!behind)
                return;
            foreach (VFConnection connection in connections)
                connection.Zindex = Math.Max(connection.Zindex, instrument.Zindex + 1);
        }
    }

    public class PowerConnection : VFConnection
    {
        private PowerConnection(VFConnectionPoint from, VFConnectionPoint to) : base(from, to)
        {
        }

        public static PowerConnection MakeSingleAutoShaped(ISinglePowerSource source, ISinglePowerSink sink)
        {
            var connection = new PowerConnection(source.PowerOutput, sink.PowerInput);
            connection.AddBendPointsVertical();
            return connection;
        }
    }
}
