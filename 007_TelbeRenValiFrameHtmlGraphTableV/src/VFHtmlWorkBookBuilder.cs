using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    /// <summary>
    /// Builds a Workbook which contains all the executed Procedures/vfTableData objects.
    /// </summary>
    public class VFHtmlWorkBookBuilder : VFObject
    {
        #region private fields

        private readonly List<VFTableData> m_TableDataList;

        private readonly string m_WorkBookName;

        private readonly string m_WorkBookPath;

        // the procedures html
        private string m_ProceduresHtml;

        // the menu that holds the procedures id and title
        private string m_WorkBookMenuHtml;

        #endregion

        #region public methods

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="tableDataList">A list of vfProceduresData</param>
        /// <param name="workbookPath">The full path including the workbook name of the file to write to.</param>
        public VFHtmlWorkBookBuilder(List<VFTableData> tableDataList, string workbookPath) : base(nameof(VFHtmlWorkBookBuilder))
        {
            // Validate input parameters before processing
            if (VFUtilities.IsNullOrEmpty(tableDataList))
            {
                // A null or empty list is rejected because StoreWorkBook reads the first element.
                throw new ArgumentException();
            }

            if (String.IsNullOrWhiteSpace(workbookPath))
                throw new DirectoryNotFoundException();

            // Initialize object properties from constructor parameters
            m_TableDataList = tableDataList;

            // Ensure workbook path has .html extension for consistency
            if (!workbookPath.EndsWith(".html"))
                workbookPath += ".html";

            // Extract and store workbook file name from full path
            m_WorkBookName = Path.GetFileName(workbookPath);

            // Store the complete workbook path for later file operations
            m_WorkBookPath = workbookPath;
        }

        /// <summary>
        /// Saves the Workbook.
        /// </summary>
        public void SaveWorkBook()
        {
            // Build both navigation menu and procedure content HTML first
            BuildHtml();
            
            // Then save the complete workbook to disk
            StoreWorkBook();
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Builds the Html file for the Workbook.
        /// </summary>
        internal void BuildHtml()
        {
            // Initialize the procedures HTML container
            m_ProceduresHtml = "";

            // Create StringWriter and HtmlTextWriter for generating workbook navigation menu
            using (StringWriter navigationMenu = new StringWriter())
            using (HtmlTextWriter writer = new HtmlTextWriter(navigationMenu))
            {
                writer.BeginRender();

                // Navigation menu container
                writer.RenderBeginTag(HtmlTextWriterTag.Ul);

                // Process each table data object to create menu items (reflects workbook structure)
                foreach (VFTableData tableData in m_TableDataList)
                {
                    // Create clickable menu item for each procedure
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    // Attributes are added before the tag they belong to is begun, so these two
                    // attach to the anchor tag and not to the list item.
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:void(0);");

                    // JavaScript function call to toggle procedure visibility (see template function ShowOnly)
                    string toggleVisibilityScript = "ShowOnly('" + tableData.NameForExportWithoutSpecialChars + "');";
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, toggleVisibilityScript, false);

                    // Menu link with procedure name as display text
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.WriteEncodedText(tableData.NameForExport);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                    writer.WriteLine();

                    // Generate and append HTML content for this procedure to procedures collection
                    BuildProcedureHtml(tableData);
                }

                writer.RenderEndTag();
                writer.EndRender();

                // Store completed navigation menu HTML for workbook assembly
                m_WorkBookMenuHtml = navigationMenu.ToString();
            }
        }

        /// <summary>
        /// Builds the collection of Procedure Html for the Workbook file.
        /// </summary>
        /// <param name="tableData"></param>
        private void BuildProcedureHtml(VFTableData tableData)
        {
            // Convert table data to HTML components for procedure display
            VFTableDataHtmlConverter converter = new VFTableDataHtmlConverter(tableData);
            // A new converter is made for each procedure, so no cached rows carry over from one
            // procedure to the next.
            converter.Render();

            // Load HTML template and populate it with procedure-specific data
            string procedureTemplate = Properties.Resources.ProcedureBodyTemplate;

            // Hold basic info for procedure header.
            // It is the 1st line containing e.g. start time, operator, ...
            procedureTemplate = procedureTemplate.Replace("[HEADER]", converter.HeaderHtml);

            // Sets the title of a procredure
            // It is the 2nd line containing the procedure's name.
            procedureTemplate = procedureTemplate.Replace("[TITLE]", converter.TitleHtml);

            // Sets the subtitle of a procredure, it is the 3rd line containing further details
            procedureTemplate = procedureTemplate.Replace("[SUBTITLE]", converter.SubTitleHtml);

            // Insert graph when enabled within the measurement procedure
            procedureTemplate = procedureTemplate.Replace("[GRAPH]", converter.GraphHtml);

            // Insert measurement results as images when available
            procedureTemplate = procedureTemplate.Replace("[IMAGES]", converter.ImagesHtml);

            // Create parameter table showing input values and metadata
            procedureTemplate = procedureTemplate.Replace("[PARAMETERSTABLE]", converter.ParamTableHtml);

            // Whole result table showing all measurement data columns
            procedureTemplate = procedureTemplate.Replace("[RESULTSTABLE]", converter.ResultsTableHtml);

            // Create the final procedure HTML wrapper and add to collection
            using (StringWriter writer = new StringWriter())
            using (HtmlTextWriter html = new HtmlTextWriter(writer))
            {
                html.BeginRender();
                html.AddAttribute(HtmlTextWriterAttribute.Class, "procedure");
                // This id is the target that the menu's ShowOnly call uses.
                html.AddAttribute(HtmlTextWriterAttribute.Id, tableData.NameForExportWithoutSpecialChars);
                html.RenderBeginTag(HtmlTextWriterTag.Div);
                html.Write(procedureTemplate);

                // Separation bar for single Procedure
                html.AddAttribute(HtmlTextWriterAttribute.Class, "procfooter");
                html.RenderBeginTag(HtmlTextWriterTag.Hr);
                html.RenderEndTag();

                html.RenderEndTag();
                html.EndRender();

                // Add construted HTML markup to procedures html
                m_ProceduresHtml += writer.ToString();
            }
        }

        /// <summary>
        /// Saves the the Workbook file to disk.
        /// </summary>
        internal void StoreWorkBook()
        {
            // Load the complete workbook HTML template containing all placeholders
            string workBookTemplate = Properties.Resources.WorkBookTemplate;

            // Replace template placeholders with actual workbook content
            workBookTemplate = workBookTemplate.Replace("[FIRSTPROCEDUREID]", m_TableDataList[0].NameForExportWithoutSpecialChars);
            // Removes every ".html" in the file name, not only the extension at the end.
            workBookTemplate = workBookTemplate.Replace("[HEADTITLE]", m_WorkBookName.Replace(".html", ""));
            workBookTemplate = workBookTemplate.Replace("[STYLESHEET]", Properties.Resources.StyleSheet);
            workBookTemplate = workBookTemplate.Replace("[LOGO1]", Properties.Resources.logo1.CreateHtmlImageSource());
            workBookTemplate = workBookTemplate.Replace("[LOGO2]", Properties.Resources.logo2.CreateHtmlImageSource());
            workBookTemplate = workBookTemplate.Replace("[PROCEDUREMENU]", m_WorkBookMenuHtml);
            // PROCEDURES is replaced last, so placeholder-like text inside the procedure markup is
            // not touched by the earlier replacements.
            workBookTemplate = workBookTemplate.Replace("[PROCEDURES]", m_ProceduresHtml);

            // Write the complete workbook HTML to the specified file path
            using (StreamWriter streamWriter = new StreamWriter(this.m_WorkBookPath))
            {
                streamWriter.Write(workBookTemplate);
            }
        }
        #endregion
    }
}
