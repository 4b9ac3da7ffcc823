/*
 * Builds a VFNetIo230B for the component framework, runs its OnCreate hook through the interface,
 * and returns it.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments {
    class VFInstanceCreator : VFComponent {
        
        override public IVFComponentClass CreateInstance() {
            VFNetIo230B inst = new VFNetIo230B();
            ((IVFComponentClass)inst).OnCreate();

            return inst;
        }
    }
}
