/*
 * Represents one table's page in the HTML viewer. Init stores the table, builds a VFHtmlBuilder
 * for it with the viewer's shared file lock and hands the builder's temporary file to the parent
 * viewer. Every data call then refreshes the page by stopping the browser, reloading the builder
 * and refreshing the form, in that order, and returns true. AddEntry calls pass through the
 * transfer mode, so row mode refreshes once per completed row while other modes refresh on each
 * entry.
 */
using System;
using System.Drawing;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    internal class VFHtmlGraphTableView : VFObject, IVFGraphTableView
    {
        private readonly VFHtmlGraphTableViewer m_Viewer;

        private readonly object m_FileLock;

        public VFHtmlBuilder HtmlBuilder { get; private set; }
        public VFTableData TableData { get; private set; }
        public Rectangle WindowPosition { get; set; }
        public DataTransferModeType DataTransferMode { get; set; }

        /// <summary>
        /// Counts entries received since the last refresh in row mode and is reset to 0 when a row
        /// completes.
        /// </summary>
        private int m_ColumnEntryCounter = 0;

        public VFHtmlGraphTableView(int tableNo, VFHtmlGraphTableViewer parent, Object fileLock)
            : base("Sheet")
        {
            m_Viewer = parent;
            m_FileLock = fileLock;
        }

        /// <summary>
        /// Must run before any Add or Set call, since HtmlBuilder and TableData stay null until
        /// here. The viewer files the path under this view's position in its view list.
        /// </summary>
        public Boolean Init(VFTableData table, Boolean importColumnData)
        {
            TableData = table;
            HtmlBuilder = new VFHtmlBuilder(TableData, m_FileLock);
            m_Viewer.LoadHtml(HtmlBuilder.TempFileLocation, this);

            return true;
        }

        public Boolean Print(Boolean printGraph, Boolean printTable)
        {
            return true;
        }

        public Boolean AddEntry(Int64 columnID, String entry)
        {
            UpdatePageContentUsingTransferMode();

            return true;
        }

        public bool AddEntry(long columnID, string entry, VFColor color)
        {
            UpdatePageContentUsingTransferMode();

            return true;
        }

        public Boolean AddEntry(Int64 columnID, VFValue entry)
        {
            UpdatePageContentUsingTransferMode();

            return true;
        }

        public Boolean SetEntry(Int64 columnID, Int32 rowNumber, String entry)
        {
            UpdatePageContent();

            return true;
        }

        public Boolean SetEntry(Int64 columnID, Int32 rowNumber, VFValue entry)
        {
            UpdatePageContent();

            return true;
        }

        public Boolean SetX(VFValue x)
        {
            UpdatePageContent();

            return true;
        }

        public Boolean AddY(Int64 plotID, VFValue y)
        {
            UpdatePageContent();

            return true;
        }

        public Boolean AddYdY(Int64 plotID, VFUncertainValue y)
        {
            UpdatePageContent();

            return true;
        }

        public Boolean AddXY(Int64 plotID, VFValue x, VFValue y)
        {
            UpdatePageContent();

            return true;
        }

        public Boolean AddXYdY(Int64 plotID, VFValue x, VFUncertainValue y)
        {
            UpdatePageContent();
            
            return true;
        }

        public Boolean SetParameter(String parameterName, String parameterValue)
        {
            UpdatePageContent();

            return true;
        }

        private void UpdatePageContentUsingTransferMode()
        {
            if (DataTransferMode == DataTransferModeType.Row)
            {
                // In row mode the page is rebuilt once per row: the entry that completes the row
                // refreshes and resets the counter, e.g. 3 columns refresh on every third call.
                if (m_ColumnEntryCounter == TableData.ColumnHashTable.Count - 1)
                {
                    UpdatePageContent();
                    m_ColumnEntryCounter = 0;
                    return;
                }

                m_ColumnEntryCounter++;
            }
            else
            {
                UpdatePageContent();
            }
        }

        /// <summary>
        /// StopWebBrowser and RefreshContent do nothing while the form thread is not running, so
        /// the builder still reloads before the viewer is shown.
        /// </summary>
        private void UpdatePageContent()
        {
            m_Viewer.StopWebBrowser();

            HtmlBuilder.Reload();

            m_Viewer.RefreshContent();
        }

    }
}
