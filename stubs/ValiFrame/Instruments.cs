// Stand-in for the framework's instrument base classes, interfaces and exceptions.
using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>A named setting of a component; the instrument base keeps its identity in these.</summary>
    public class VFParameter<T>
    {
        public T Value { get; set; }
    }

    public class VFAutomationException : Exception
    {
        public VFAutomationException(string message) : base(message) { }
        public VFAutomationException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFInstrument : IVFComponentClass
    {
        string Name { get; set; }
        bool Connected { get; }
        bool DoNotConnect { get; set; }
        void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset);
        void Disconnect();
    }

    public interface IVFPowerSwitch : IVFInstrument
    {
        int GetNumberOfChannels();
        void SetState(int channel, bool state);
        bool GetState(int channel);
    }

    public abstract partial class VFBaseInstrument : IVFInstrument
    {
        protected VFParameter<string> m_company = new VFParameter<string> { Value = "" };
        protected VFParameter<string> m_model = new VFParameter<string> { Value = "" };
        protected VFParameter<string> m_serialNumber = new VFParameter<string> { Value = "" };
        protected VFParameter<string> m_Revision = new VFParameter<string> { Value = "" };
        protected VFParameter<string> m_address = new VFParameter<string> { Value = "" };
        protected VFParameter<TimeSpan> m_timeOut = new VFParameter<TimeSpan> { Value = TimeSpan.FromSeconds(10) };
        private bool m_connected;

        protected VFBaseInstrument(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string Company { get { return m_company.Value; } }
        public string Model { get { return m_model.Value; } }
        public string SerialNumber { get { return m_serialNumber.Value; } }
        public string Revision { get { return m_Revision.Value; } }
        public string Address { get { return m_address.Value; } set { m_address.Value = value; } }
        public TimeSpan TimeOut { get { return m_timeOut.Value; } set { m_timeOut.Value = value; } }
        public virtual bool Connected { get { return m_connected; } }
        public virtual bool DoNotConnect { get; set; }
        public VFLogger Log { get { return VFLogger.Instance; } }

        public virtual void OnCreate() { }

        /// <summary>Runs the driver's ConnectSpecific, also under DoNotConnect; the drivers check it.</summary>
        public void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            ConnectSpecific(address, timeOut, queryIdentity, performReset);
            m_connected = true;
        }

        protected virtual void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            Address = address;
            TimeOut = timeOut;
        }

        public virtual void Disconnect()
        {
            m_connected = false;
        }
    }

    public class VFInstrumentException : VFAutomationException
    {
        public VFInstrumentException(string message) : base(message) { }
        public VFInstrumentException(string message, Exception inner) : base(message, inner) { }
    }

    public class VFInstrumentConnectionException : VFInstrumentException
    {
        public VFInstrumentConnectionException(string message) : base(message) { }
    }

    public class VFInstrumentCommandNotSupportedException : VFInstrumentException
    {
        public VFInstrumentCommandNotSupportedException() : base("The command is not supported.") { }
        public VFInstrumentCommandNotSupportedException(string message) : base(message) { }
    }
}

namespace TelbeRen.ValiFrame.Instruments.Base
{
    /// <summary>An earlier full type name under which stored data may still name the type.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FullyQualifiedLegacyTypeNameAttribute : Attribute
    {
        public FullyQualifiedLegacyTypeNameAttribute(string typeName) { TypeName = typeName; }
        public string TypeName { get; }
    }
}
