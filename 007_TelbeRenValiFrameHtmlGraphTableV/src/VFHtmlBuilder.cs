using System;
using System.IO;
using System.Web;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    /// <summary>
    /// Builds the page of one VFTableData from the ProcedureTemplate and keeps it in a temporary
    /// file that a browser pane shows; one converter serves every rebuild.
    /// </summary>
    internal class VFHtmlBuilder
    {
        private readonly VFTableData m_TableData;

        private readonly object m_FileLock;

        private readonly VFTableDataHtmlConverter m_Converter;

        public string TempFileLocation { get; }

        public VFHtmlBuilder(VFTableData tableData, object fileLock)
        {
            m_TableData = tableData;
            m_FileLock = fileLock;
            m_Converter = new VFTableDataHtmlConverter(tableData);
            TempFileLocation = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".html");

            // The page exists at once, so the form can load it when the viewer is shown.
            Reload();
        }

        /// <summary>
        /// Rebuilds the page from the table data and rewrites the temporary file.
        /// </summary>
        public void Reload()
        {
            lock (m_FileLock)
            {
                File.WriteAllText(TempFileLocation, BuildPage());
            }
        }

        /// <summary>
        /// Writes the page to <paramref name="fileName"/>, with ".html" added like a workbook's.
        /// </summary>
        public void RelocateToStationTemp(string fileName)
        {
            if (!fileName.EndsWith(".html"))
                fileName += ".html";

            lock (m_FileLock)
            {
                File.WriteAllText(fileName, BuildPage());
            }
        }

        private string BuildPage()
        {
            m_Converter.Render();

            string body = Properties.Resources.ProcedureBodyTemplate
                .Replace(VFTableDataHtmlConverter.Header, m_Converter.HeaderHtml)
                .Replace(VFTableDataHtmlConverter.Title, m_Converter.TitleHtml)
                .Replace(VFTableDataHtmlConverter.SubTitle, m_Converter.SubTitleHtml)
                .Replace(VFTableDataHtmlConverter.Graph, m_Converter.GraphHtml)
                .Replace(VFTableDataHtmlConverter.Images, m_Converter.ImagesHtml)
                .Replace(VFTableDataHtmlConverter.ParametersTable, m_Converter.ParamTableHtml)
                .Replace(VFTableDataHtmlConverter.ResultsTable, m_Converter.ResultsTableHtml);

            // The body goes in last, so text in the table cannot be taken for a placeholder.
            return Properties.Resources.ProcedureTemplate
                .Replace(VFTableDataHtmlConverter.HeadTitle, HttpUtility.HtmlEncode(m_TableData.Name))
                .Replace(VFTableDataHtmlConverter.Stylesheet, Properties.Resources.StyleSheet)
                .Replace(VFTableDataHtmlConverter.Logo1, Properties.Resources.logo1.CreateHtmlImageSource())
                .Replace(VFTableDataHtmlConverter.Logo2, Properties.Resources.logo2.CreateHtmlImageSource())
                .Replace(VFTableDataHtmlConverter.ProcedureBody, body);
        }
    }
}
