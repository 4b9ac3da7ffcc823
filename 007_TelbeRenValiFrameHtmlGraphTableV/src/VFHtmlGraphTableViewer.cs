/*
 * Hosts up to three table views in one HTML form that runs on its own STA thread. CreateView
 * registers each view, and each view's Init calls LoadHtml, which stores the file path in the slot
 * matching that view's position. Show then starts the form thread, which creates the form, loads
 * one to three files, reveals the extra browsers and signals waitThread before showing the form;
 * the caller blocks until that signal. StopWebBrowser, RefreshContent, Hide and Close reach the
 * form only while that thread is alive. SaveTo writes one table's page, or a workbook for several
 * tables, under an English culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Drawing;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    internal class VFHtmlGraphTableViewer : VFObject, IVFGraphTableViewer
    {
        /// <summary>
        /// One lock object for every viewer in the process, handed to each view's HTML builder and
        /// to the form.
        /// </summary>
        private static readonly Object m_FileLock = new Object();

        private ArrayList m_GraphTableViews;
        private VFHtmlForm m_HtmlViewerForm;
        private Thread m_HtmlFormThread;
        private VFHtmlGraphTableView m_View;
        private string m_HtmlFile;
        private string m_HtmlFile2;
        private string m_HtmlFile3;

        private Rectangle m_WindowPosition;

        private VFHtmlGraphTableViewerFactory m_factory;

        /// <summary>
        /// Set by the form thread once the files are loaded, just before ShowHtmlViewer runs. It
        /// resets automatically, so each Show or Print waits for a fresh signal.
        /// </summary>
        readonly EventWaitHandle waitThread = new EventWaitHandle(false, EventResetMode.AutoReset);
        private readonly bool DisableFormClosing;

        public Rectangle WindowPosition
        {
            get { return m_WindowPosition; }
            set { m_WindowPosition = value; }
        }

        public VFHtmlGraphTableViewerFactory Factory
        {
            get { return m_factory; }
            set { m_factory = value; }
        }

        public VFHtmlGraphTableViewer(VFHtmlGraphTableViewerFactory parent, bool disableFormClosing = false)
            : base("HTML Viewer")
        {
            Factory = parent;
            m_GraphTableViews = new ArrayList();
            DisableFormClosing = disableFormClosing;
        }

        public IVFGraphTableView CreateView()
        {
            // A fourth call throws, and the current count becomes the new view's table number.
            if (m_GraphTableViews.Count == 3)
            {
                throw new Exception("The HTML viewer cannot handle more than three VFTableData!");
            }

            // Holds the last view created.
            m_View = new VFHtmlGraphTableView(m_GraphTableViews.Count, this, m_FileLock);
            m_GraphTableViews.Add(m_View);

            return m_View;
        }

        /// <summary>
        /// Does nothing when the thread is missing or finished or the form is not yet created.
        /// Exceptions from the form are swallowed so that data updates carry on.
        /// </summary>
        public void StopWebBrowser()
        {
            try
            {
                if (m_HtmlFormThread != null && m_HtmlFormThread.IsAlive && m_HtmlViewerForm != null)
                {
                    m_HtmlViewerForm.StopRefresh();
                }
            }
            catch (Exception)
            {
            }
        }

        public void RefreshContent()
        {
            try
            {
                if (m_HtmlFormThread != null && m_HtmlFormThread.IsAlive && m_HtmlViewerForm != null)
                {
                    m_HtmlViewerForm.RefreshContent();
                }
            }
            catch (Exception)
            {
            }
        }

        public Boolean Show()
        {
            RunInSTAThread();

            return true;
        }

        /// <summary>
        /// WinForms browser controls need a single-threaded apartment, so the form gets its own STA
        /// thread with an invariant culture. The caller blocks until the form thread signals, and
        /// exceptions from creating or starting the thread are logged rather than thrown.
        /// </summary>
        private void RunInSTAThread()
        {
            try
            {
                m_HtmlFormThread = new Thread(CreateHtmlViewer) {Name = "Html Viewer Thread"};
                m_HtmlFormThread.SetApartmentState(ApartmentState.STA);
                VFCulture.SetCultureInvariant(m_HtmlFormThread);
                m_HtmlFormThread.Start();
                WaitHandle.WaitAny(new WaitHandle[] { waitThread });

            }
            catch (Exception e)
            {
                Log.Critical("Exception occurred during VFHtmlGraphTableViewer.RunInSTAThread().", e);
            }
        }

        /// <summary>
        /// Runs on the STA thread. File paths are read here, so every view's Init must have run
        /// before Show; with no views nothing is loaded, but the form is still shown.
        /// </summary>
        private void CreateHtmlViewer()
        {
            m_HtmlViewerForm = new VFHtmlForm(m_FileLock, DisableFormClosing);

            if (m_GraphTableViews.Count == 1)
            {
                m_HtmlViewerForm.LoadHtml(m_HtmlFile);
            }
            else if (m_GraphTableViews.Count == 2)
            {
                m_HtmlViewerForm.LoadHtml(m_HtmlFile);
                m_HtmlViewerForm.LoadHtmlSecondary(m_HtmlFile2);
                m_HtmlViewerForm.ShowSecondaryBrowser();
            }
            else if (m_GraphTableViews.Count == 3)
            {
                m_HtmlViewerForm.LoadHtml(m_HtmlFile);
                m_HtmlViewerForm.LoadHtmlSecondary(m_HtmlFile2);
                m_HtmlViewerForm.LoadHtmlTertiary(m_HtmlFile3);
                m_HtmlViewerForm.ShowSecondaryBrowser();
                m_HtmlViewerForm.ShowTertiaryBrowser();
            }
            else if (m_GraphTableViews.Count > 3)
            {
                throw new Exception("More than 3 views is not supported yet!");
            }

            // Releases the caller only after the files are loaded, so m_HtmlViewerForm is set when
            // Show returns.
            waitThread.Set();

            m_HtmlViewerForm.ShowHtmlViewer();
        }

        /// <summary>
        /// The slot follows the view's index in the list at call time. With a single view any
        /// caller fills the first slot, and a view not in the list changes nothing. Always returns
        /// true.
        /// </summary>
        public bool LoadHtml(string htmlFile, VFHtmlGraphTableView view)
        {
            if (m_GraphTableViews.Count == 1)
            {
                m_HtmlFile = htmlFile;
            }
            else if (m_GraphTableViews.Count == 2)
            {
                if (m_GraphTableViews[0].Equals(view))
                {
                    m_HtmlFile = htmlFile;
                }
                else if (m_GraphTableViews[1].Equals(view))
                {
                    m_HtmlFile2 = htmlFile;
                }
            }
            else if (m_GraphTableViews.Count == 3)
            {
                if (m_GraphTableViews[0].Equals(view))
                {
                    m_HtmlFile = htmlFile;
                }
                else if (m_GraphTableViews[1].Equals(view))
                {
                    m_HtmlFile2 = htmlFile;
                }
                else if (m_GraphTableViews[2].Equals(view))
                {
                    m_HtmlFile3 = htmlFile;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only while the form thread is alive, even if the form has not been created
        /// yet.
        /// </summary>
        public Boolean Hide()
        {
            if (m_HtmlFormThread != null)
            {
                if (m_HtmlFormThread.IsAlive)
                {
                    if (m_HtmlViewerForm != null)
                    {
                        m_HtmlViewerForm.HideHtmlViewer();
                    }

                    return true;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// If the thread is alive but the form is not yet created, the thread is aborted. A
        /// disposed form is left alone, but true is still returned.
        /// </summary>
        public Boolean Close()
        {
            if (m_HtmlFormThread != null)
            {
                if (m_HtmlFormThread.IsAlive)
                {
                    if (m_HtmlViewerForm == null)
                    {
                        m_HtmlFormThread.Abort();
                    }
                    else if (!m_HtmlViewerForm.IsDisposed)
                    {
                        m_HtmlViewerForm.CloseHtmlViewer();
                    }
                    return true;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Starts a new form thread, calls Print once the form exists, then blocks on Join until
        /// that thread ends, which happens only after ShowHtmlViewer returns.
        /// </summary>
        public bool Print(bool printGraphs, bool printTables)
        {
           
            RunInSTAThread();
            m_HtmlViewerForm.Print();
            m_HtmlFormThread.Join();

            return true;
        }

        /// <summary>
        /// With one view, the builder moves its page to fileName; with several, each view's table
        /// goes into a workbook in creation order. With none, nothing is written, and true is
        /// returned in every case.
        /// </summary>
        public override bool SaveTo(string fileName)
        {
            // The culture is changed for the calling thread and restored once the tables are saved.
            CultureInfo callersCulture = Thread.CurrentThread.CurrentCulture, callersUICulture = Thread.CurrentThread.CurrentUICulture;
            VFCulture.SetCultureEnglishOnCurrentThread();
            if (m_GraphTableViews.Count == 1)
            {
                foreach (VFHtmlGraphTableView view in m_GraphTableViews)
                {
                    view.HtmlBuilder.RelocateToStationTemp(fileName);
                }
            }
            else if (m_GraphTableViews.Count > 1)
            {
                List<VFTableData> tableDataList = new List<VFTableData>();
                foreach (VFHtmlGraphTableView view in m_GraphTableViews)
                {
                    tableDataList.Add(view.TableData);
                }

                VFHtmlWorkBookBuilder builder = new VFHtmlWorkBookBuilder(tableDataList, fileName);
                builder.SaveWorkBook();
            }
            Thread.CurrentThread.CurrentCulture = callersCulture;
            Thread.CurrentThread.CurrentUICulture = callersUICulture;
            
            return true;
        }
    }
}
