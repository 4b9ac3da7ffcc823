/*
 * Builds a new M8020A and runs its OnCreate through the interface before returning it.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInstanceCreator : VFComponent
    {
        public override IVFComponentClass CreateInstance()
        {
            var instance = new M8020A();
            ((IVFComponentClass)instance).OnCreate();
            return instance;
        }
    }
}
