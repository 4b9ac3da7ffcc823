/*
 * Builds a VFSynaccessNP, calls OnCreate on it, and returns it as the component instance.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments {
    class VFInstanceCreator : VFComponent {
        override public IVFComponentClass CreateInstance() {
            VFSynaccessNP addOn = new VFSynaccessNP();
            addOn.OnCreate();
            return addOn;
        }
    }
}
