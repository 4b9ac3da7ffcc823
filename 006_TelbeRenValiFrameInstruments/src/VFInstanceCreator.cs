/*
 * Factory that creates the power-switch instrument and runs its OnCreate hook before returning it.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
  internal class VFInstanceCreator : VFComponent
  {
    public override IVFComponentClass CreateInstance()
    {
      VFAll4076 ret = new VFAll4076();
      ((IVFComponentClass)ret).OnCreate();
      return ret;
    }
  }
} 
