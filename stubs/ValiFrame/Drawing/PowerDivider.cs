// Stand-in for the framework's power divider pair (TelbeRen.ValiFrame.Base.Drawing): two dividers,
// one per leg, each with a port on every side. The input is on the left, the output on the right,
// the secondary output on top (the bottom is the fourth port); turning and mirroring moves the
// ports (the same point objects) to other sides and gives them their new side's angle.
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>Member names as the callers spell them.</summary>
    public enum VFRotateAction
    {
        NONE,
        ROTATE_180,
        Rotate270,
    }

    public enum VFMirrorAction
    {
        NoMirror,
        MIRROR_VERTICAL,
        MirrorBoth,
    }

    public class VFTransformActions
    {
        public VFTransformActions(VFRotateAction rotate, VFMirrorAction mirror)
        {
            Rotate = rotate;
            Mirror = mirror;
        }

        public VFRotateAction Rotate { get; }
        public VFMirrorAction Mirror { get; }
    }

    public class PowerDividerGroup : Group, ISmaDataReceiver
    {
        private static readonly string[] s_PortNames = { "In", "Secondary Out", "Out", "Port 4" };
        private static readonly float[] s_SideAngles = { 180, -90, 0, 90 };
        private VFDrawingInstrument m_Positive;
        private VFDrawingInstrument m_Negative;
        private readonly string m_Description;
        /// <summary>Side (0 left, 1 top, 2 right, 3 bottom) of each port: input, secondary output, output, fourth.</summary>
        private readonly int[] m_SideOfPort = { 0, 1, 2, 3 };

        private PowerDividerGroup(string root, string file, string description)
        {
            m_Description = description;
            Name = Description;
            m_Positive = MakeDivider(root, file);
            m_Negative = MakeDivider(root, file);
            m_Negative.SetLocation(m_Positive.Size.Width + 10, m_Positive.Size.Height + 10);
            m_DrawingObjects.Add(m_Positive);
            m_DrawingObjects.Add(m_Negative);
        }

        private static VFDrawingInstrument MakeDivider(string root, string file)
        {
            var divider = new VFDrawingInstrument(file, root);
            for (int port = 0; port < 4; port++)
            {
                divider.AddConnectionPoint(new VFConnectionPoint(0, 0, s_PortNames[port]));
                PutOnSide(divider, port, port);
            }
            return divider;
        }

        private static void PutOnSide(VFDrawingInstrument divider, int port, int side)
        {
            SizeF size = divider.Size;
            float[] x = { 0, size.Width / 2, size.Width, size.Width / 2 }, y = { size.Height / 2, 0, size.Height / 2, size.Height };
            VFConnectionPoint point = divider.GetPointFromName(s_PortNames[port]);
            point.m_Location = new PointF(x[side], y[side]);
            point.PreferredAngle = s_SideAngles[side];
        }

        public static PowerDividerGroup Make(string root, string description)
        {
            return Make(root, "Instruments\\Photographic\\11636B.vfi", description);
        }

        public static PowerDividerGroup Make(string root, string file, string description)
        {
            return new PowerDividerGroup(root, file, description);
        }

        public static PowerDividerGroup Make(VFRotateAction rotate, string root, string file, string description)
        {
            PowerDividerGroup group = Make(root, file, description);
            group.TransformPowerDividers(new VFTransformActions(rotate, VFMirrorAction.NoMirror));
            return group;
        }

        /// <summary>Placed when made.</summary>
        public override void PlaceElements()
        {
        }

        /// <summary>Turns (counter-clockwise) and then mirrors the dividers.</summary>
        public void TransformPowerDividers(VFTransformActions actions)
        {
            int quarterTurnsClockwise = actions.Rotate == VFRotateAction.Rotate270 ? 1 : actions.Rotate == VFRotateAction.ROTATE_180 ? 2 : 0;
            for (int port = 0; port < 4; port++)
            {
                int side = (m_SideOfPort[port] + quarterTurnsClockwise) % 4;
                if (actions.Mirror == VFMirrorAction.MIRROR_VERTICAL && side % 2 == 1 || actions.Mirror == VFMirrorAction.MirrorBoth)
                    side = (side + 2) % 4;
                m_SideOfPort[port] = side;
                PutOnSide(m_Positive, port, side);
                PutOnSide(m_Negative, port, side);
            }
        }

        /// <summary>Exchanges the legs: every pair's positive connector becomes the negative one.</summary>
        public void SwitchPositiveAndNegative()
        {
            VFDrawingInstrument positive = m_Positive;
            m_Positive = m_Negative;
            m_Negative = positive;
        }

        private SmaDifferentialPair Port(int port)
        {
            return new SmaDifferentialPair(m_Positive.GetPointFromName(s_PortNames[port]), m_Negative.GetPointFromName(s_PortNames[port]));
        }

        private SmaDifferentialPair Side(int side)
        {
            return Port(System.Array.IndexOf(m_SideOfPort, side));
        }

        public SmaDifferentialPair LeftConnectors { get { return Side(0); } }
        public SmaDifferentialPair TopConnectors { get { return Side(1); } }
        public SmaDifferentialPair RightConnectors { get { return Side(2); } }
        public SmaDifferentialPair BottomConnectors { get { return Side(3); } }

        public SmaDifferentialPair DataInputs { get { return Port(0); } }
        public SmaDifferentialPair SecondaryDataOutputs { get { return Port(1); } }
        public SmaDifferentialPair DataOutputs { get { return Port(2); } }

        public string Description { get { return (m_Description + " Power Dividers").TrimStart(); } }
        public string DataInputsDescription { get { return "the inputs of the " + Description; } }
        public string DataOutputsDescription { get { return "the outputs of the " + Description; } }
        public string SecondaryDataOutputsDescription { get { return "the secondary outputs of the " + Description; } }
    }
}
