// Stand-in for the framework's parameter types: one-dimensional array parameters with their
// access rights, and the value types that only appear as property types.
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>A parameter a component exposes for saving, restoring and editing.</summary>
    public interface IVFParameter
    {
    }

    /// <summary>Who may see and change a parameter.</summary>
    public enum VFAccessRights
    {
        Visible,
        NotVisible,
    }

    /// <summary>The access rights held by one parameter.</summary>
    public class VFParameterAccessRights
    {
        public VFAccessRights Values { get; private set; } = VFAccessRights.Visible;

        public void SetValues(VFAccessRights rights)
        {
            Values = rights;
        }
    }

    /// <summary>A named list of values with a default the list resets to.</summary>
    public class VFArray1D<T> : IVFParameter
    {
        private readonly List<T> m_values = new List<T>();

        public VFArray1D(string name)
        {
            Name = name;
            Default = new T[0];
        }

        public string Name { get; }
        public VFParameterAccessRights AccessRights { get; } = new VFParameterAccessRights();
        public int Count { get { return m_values.Count; } }
        public T this[int index] { get { return m_values[index]; } }

        /// <summary>A copy of the current values; setting replaces them.</summary>
        public T[] Value
        {
            get { return m_values.ToArray(); }
            set { m_values.Clear(); m_values.AddRange(value); }
        }

        public T[] Default { get; set; }

        public void Add(T value) { m_values.Add(value); }
        public void Clear() { m_values.Clear(); }
    }

    public class VFNumberArray1D : VFArray1D<double>
    {
        public VFNumberArray1D(string name) : base(name) { }
    }

    public class VFStringArray1D : VFArray1D<string>
    {
        public VFStringArray1D(string name) : base(name) { }
    }

    /// <summary>A boolean setting.</summary>
    public class VFBoolean
    {
    }

    /// <summary>A setting holding one member of <typeparamref name="T"/>.</summary>
    public class VFEnum<T>
    {
    }

    /// <summary>The BER measurement settings of a receiver test.</summary>
    public class BerMeasurement
    {
    }
}
