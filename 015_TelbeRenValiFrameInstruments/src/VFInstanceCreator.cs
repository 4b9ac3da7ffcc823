using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Creates a new CustomBERAuxController instance
	/// </summary>
	public class VFInstanceCreator : VFComponent
	{
		/// <summary>
		/// CustomBER AuxController instance
		/// </summary>
		/// <returns>The new CustomBER AuxController instance</returns>
		public override IVFComponentClass CreateInstance()
		{
			VFCustomDpAuxController auxCtrl = new VFCustomDpAuxController();
			((IVFComponentClass)auxCtrl).OnCreate();
			return auxCtrl;
		}
	}
}
