// Stand-in for the framework's named objects and component classes: a name, a log and a
// SaveTo that subclasses override.
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Base
{
    public class VFObject
    {
        public VFObject(string name) { Name = name; }
        public string Name { get; set; }
        public VFLogger Log { get { return VFLogger.Instance; } }

        /// <summary>Writes the object to <paramref name="fileName"/>; a plain object has nothing to write.</summary>
        public virtual bool SaveTo(string fileName) { return false; }
    }

    public class VFComponentClass : VFObject, IVFComponentClass
    {
        public VFComponentClass(string name) : base(name) { }

        public virtual void OnCreate() { }
    }
}
