using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    /// <summary>
    /// The viewer's window: up to three browser panes side by side, each showing one page file.
    /// The form lives on its own thread; the calls the viewer makes from other threads are passed
    /// to that thread. No browser event is awaited, since not every browser raises them.
    /// </summary>
    internal class VFHtmlForm : Form
    {
        private readonly object m_FileLock;

        private readonly bool m_DisableFormClosing;

        // Set when the program closes the window, which disableFormClosing does not prevent.
        private bool m_CloseRequested;

        private readonly TableLayoutPanel m_Layout;

        private readonly WebBrowser[] m_Browsers = new WebBrowser[3];

        private readonly string[] m_Files = new string[3];

        private readonly bool[] m_Shown = { true, false, false };

        public VFHtmlForm(object fileLock, bool disableFormClosing)
        {
            m_FileLock = fileLock;
            m_DisableFormClosing = disableFormClosing;

            Text = "HTML Viewer";
            Size = new Size(1200, 800);

            m_Layout = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 1, ColumnCount = 3 };
            m_Layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            for (int i = 0; i < m_Browsers.Length; i++)
            {
                m_Layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 0));
                m_Browsers[i] = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
                m_Layout.Controls.Add(m_Browsers[i], i, 0);
            }
            Controls.Add(m_Layout);
            ArrangePanes();

            // The handle is made here, on the form's thread, so other threads can pass calls to
            // the form as soon as the viewer has it.
            _ = Handle;
        }

        public void LoadHtml(string htmlFile)
        {
            LoadPane(0, htmlFile);
        }

        public void LoadHtmlSecondary(string htmlFile)
        {
            LoadPane(1, htmlFile);
        }

        public void LoadHtmlTertiary(string htmlFile)
        {
            LoadPane(2, htmlFile);
        }

        public void ShowSecondaryBrowser()
        {
            m_Shown[1] = true;
            ArrangePanes();
        }

        public void ShowTertiaryBrowser()
        {
            m_Shown[2] = true;
            ArrangePanes();
        }

        /// <summary>
        /// Shows the window and returns when it is closed.
        /// </summary>
        public void ShowHtmlViewer()
        {
            Application.Run(this);
        }

        public void HideHtmlViewer()
        {
            BeginInvoke(new Action(Hide));
        }

        public void CloseHtmlViewer()
        {
            BeginInvoke(new Action(CloseByProgram));
        }

        public void StopRefresh()
        {
            BeginInvoke(new Action(() =>
            {
                foreach (WebBrowser browser in m_Browsers)
                    browser.Stop();
            }));
        }

        /// <summary>
        /// Shows every pane's file again, read under the lock the builders write under.
        /// </summary>
        public void RefreshContent()
        {
            BeginInvoke(new Action(() =>
            {
                for (int i = 0; i < m_Browsers.Length; i++)
                    ShowFile(i);
            }));
        }

        /// <summary>
        /// Prints the shown panes, then closes the window.
        /// </summary>
        public void Print()
        {
            BeginInvoke(new Action(() =>
            {
                try
                {
                    for (int i = 0; i < m_Browsers.Length; i++)
                    {
                        if (m_Shown[i])
                            m_Browsers[i].Print();
                    }
                }
                catch (NotImplementedException)
                {
                    // Mono's browser cannot print; the window closes all the same.
                }
                CloseByProgram();
            }));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (m_DisableFormClosing && !m_CloseRequested && e.CloseReason == CloseReason.UserClosing)
                e.Cancel = true;

            base.OnFormClosing(e);
        }

        private void CloseByProgram()
        {
            m_CloseRequested = true;
            Close();
        }

        private void LoadPane(int pane, string htmlFile)
        {
            m_Files[pane] = htmlFile;
            ShowFile(pane);
        }

        private void ShowFile(int pane)
        {
            if (m_Files[pane] == null)
                return;

            lock (m_FileLock)
            {
                m_Browsers[pane].DocumentText = File.ReadAllText(m_Files[pane]);
            }
        }

        /// <summary>
        /// Gives the shown panes equal widths and the others none.
        /// </summary>
        private void ArrangePanes()
        {
            int shown = Array.FindAll(m_Shown, s => s).Length;
            for (int i = 0; i < m_Browsers.Length; i++)
            {
                m_Layout.ColumnStyles[i].Width = m_Shown[i] ? 100f / shown : 0;
                m_Browsers[i].Visible = m_Shown[i];
            }
        }
    }
}
