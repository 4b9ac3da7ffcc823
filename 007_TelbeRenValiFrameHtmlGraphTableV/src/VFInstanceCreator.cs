/*
 * Supplies the component framework with a new VFHtmlGraphTableViewerFactory, calling its OnCreate
 * before returning it so each caller receives an initialized instance.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    public class VFInstanceCreator : VFComponent
    {
        public override IVFComponentClass CreateInstance()
        {
            VFHtmlGraphTableViewerFactory newInstance = new VFHtmlGraphTableViewerFactory();
            ((IVFComponentClass)newInstance).OnCreate();
            return newInstance;
        }
    }
}
