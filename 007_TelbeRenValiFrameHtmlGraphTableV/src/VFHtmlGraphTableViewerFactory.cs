/*
 * Creates the HTML viewer and keeps the most recent one so that Close can close it; LoadViewer,
 * Show and Hide return true and Dispose returns, without further action.
 */
using System;
using System.Drawing;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    public class VFHtmlGraphTableViewerFactory : VFComponentClass, IVFGraphTableViewerFactory, IDisposable
    {
        public Rectangle WindowPosition { get; set; }

        private VFHtmlGraphTableViewer m_graphTableViewer;

        public VFHtmlGraphTableViewerFactory()
            : base("HTML Viewer Factory")
        {
            WindowPosition = new Rectangle();
        }

        /// <summary>
        /// Each call replaces the stored viewer, so Close reaches only the latest one.
        /// </summary>
        public IVFGraphTableViewer CreateViewer(bool disableClosing=false)
        {
            m_graphTableViewer = new VFHtmlGraphTableViewer(this, disableClosing);

            return m_graphTableViewer;
        }

        public Boolean LoadViewer(String fileName)
        {
            return true;
        }

        public Boolean Show()
        {
            return true;
        }

        public Boolean Hide()
        {
            return true;
        }

        public Boolean Close()
        {
            // Before any CreateViewer call the viewer is null, and Close just returns true.
            m_graphTableViewer?.Close();
            return true;
        }

        public void Dispose()
        {
        }
    }
}
