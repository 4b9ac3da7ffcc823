// Stand-in for the framework's component loading: a plug-in assembly holds one VFComponent
// subclass (its VFInstanceCreator) that hands out the plug-in's instances.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TelbeRen.ValiFrame.Base
{
    public interface IVFComponentClass
    {
        void OnCreate();
    }

    public abstract class VFComponent
    {
        public abstract IVFComponentClass CreateInstance();
    }

    public class VFComponentLoader
    {
        /// <summary>
        /// Loads the assembly in <paramref name="file"/> and creates its first VFComponent subclass;
        /// false when the file is missing or holds none.
        /// </summary>
        public bool Load(string file, out VFComponent component)
        {
            component = null;
            string path = Path.GetFullPath(file);
            if (!File.Exists(path))
                return false;
            Type creator = Assembly.LoadFrom(path).GetTypes()
                .FirstOrDefault(t => typeof(VFComponent).IsAssignableFrom(t) && !t.IsAbstract);
            if (creator == null)
                return false;
            component = (VFComponent)Activator.CreateInstance(creator, true);
            return true;
        }
    }
}
