// Stand-in for the framework's connection setups and their providers, the XML helpers and the
// serialisable tuple that connection settings are stored with.
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;

namespace TelbeRen.ValiFrame.Base
{
    public partial class VFConnectionSetup
    {
        public string Name { get; set; }
        public string ImageName { get; set; }
        /// <summary>The wiring instructions (RTF).</summary>
        public string Description { get; set; }
        public VFDrawingObjectList DrawingObjects { get; private set; }

        public void SetObjects(VFDrawingObjectList drawingObjects)
        {
            DrawingObjects = drawingObjects;
        }
    }

    public static partial class VFUtilities
    {
        public static string XmlSerializeToString(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T XmlDeserializeFromString<T>(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}

namespace TelbeRen.ValiFrame.Base.Serialization
{
    public class SerializableTuple<T1, T2>
    {
        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }
    }
}

namespace TelbeRen.ValiFrame.Sequence
{
    /// <summary>Makes the connection setup a connection string describes.</summary>
    public interface IVFConnectionProvider
    {
        VFConnectionSetup CreateConnectionSetup(string connectionString);
    }
}

namespace TelbeRen.ValiFrame
{
    public static partial class VFMath
    {
        public static float Max(params float[] values)
        {
            float max = values[0];
            foreach (float value in values)
                if (value > max)
                    max = value;
            return max;
        }
    }
}
