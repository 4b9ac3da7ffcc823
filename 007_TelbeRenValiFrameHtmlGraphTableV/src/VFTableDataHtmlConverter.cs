using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Base;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    /// <summary>
    /// Converts a VFTableData object into its Html represenation.
    /// </summary>
    public class VFTableDataHtmlConverter
    {
        #region Html placeholders

        // the section in the Workbook template for procedures
        internal const string ProcedureBody = "[PROCEDUREBODY]";

        // the id of the first vfData in the Workbook
        internal const string FirstProcedureId = "[FIRSTPROCEDUREID]";

        // the head title of the HTML document
        internal const string HeadTitle = "[HEADTITLE]";

        // the html element that holds the ValiFrame CSS
        internal const string Stylesheet = "[STYLESHEET]";

        // the source for logo1 image
        internal const string Logo1 = "[LOGO1]";

        // the source for logo2 image
        internal const string Logo2 = "[LOGO2]";

        // the HTML markup to create the Workbook menu
        internal const string ProcedureMenu = "[PROCEDUREMENU]";

        // the HTML markup collection of the VFTableData objects
        internal const string Procedures = "[PROCEDURES]";

        // Used for the ProcedureSelectionMenu html element
        internal const string ProcedureTitle = "[PROCEDURE TITLE]";

        /* ---------ProcedureBodyTemplate placeholders---------*/

        // the 1st row in the VFTableData object
        internal const string Header = "[HEADER]";

        // the 2nd row in the VFTableData object
        internal const string Title = "[TITLE]";

        // the 3rd row in the VFTableData object
        internal const string SubTitle = "[SUBTITLE]";

        // the 4th row in the VFTableData object where the graph should show
        internal const string Graph = "[GRAPH]";

        // the images collection
        internal const string Images = "[IMAGES]";

        // the key/names to parameters. used for columns in the output
        internal const string ParametersTable = "[PARAMETERSTABLE]";

        // the name/result to parameters
        internal const string ResultsTable = "[RESULTSTABLE]";

        #endregion

        #region private fields

        /// <summary>
        /// Never null after construction, because the constructor throws on a null argument.
        /// </summary>
        private readonly VFTableData m_TableData;

        /// <summary>
        /// Holds rendered rows that are complete in every column, in row order, so a later Render
        /// call can reuse them instead of rebuilding them.
        /// </summary>
        private readonly List<string> m_CachedTableRows = new List<string>();

        #endregion

        #region public properties

        /// <summary>
        /// Empty until Render runs, so a caller reading the properties before rendering gets empty
        /// markup rather than null.
        /// </summary>
        public string HeaderHtml { get; private set; } = "";

        public string TitleHtml { get; private set; } = "";

        public string SubTitleHtml { get; private set; } = "";

        public string ParamTableHtml { get; private set; } = "";

        public string GraphHtml { get; private set; } = "";

        public string ImagesHtml { get; private set; } = "";

        public string ResultsTableHtml { get; private set; } = "";

        #endregion

        #region public methods

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="tableData">The VFTableData object to Html render.</param>
        public VFTableDataHtmlConverter(VFTableData tableData)
        {
            // A null table would otherwise only fail later, inside one of the Build methods.
            m_TableData = tableData ?? throw new Exception("Invalid VFTableData!");
        }

        /// <summary>
        /// Renders the VFTableData object as Html.
        /// </summary>
        public void Render()
        {
            // Each step fills only its own property and none reads another's, so the order here
            // does not matter.
            BuildTitlesHtml();
            BuildGraphHtml();
            BuildImagesHtml();
            BuildParamTableHtml();
            BuildResultsTableHtml();
        }

        #endregion

        #region private methodes

        internal void BuildTitlesHtml()
        {
            // Header and footer share one line, separated by a tab; a missing entry encodes to an
            // empty string, so the tab is still written.
            HeaderHtml = HttpUtility.HtmlEncode((string)m_TableData.ParameterHashTable["<Header>"]) +
                         "\t" +
                         HttpUtility.HtmlEncode((string)m_TableData.ParameterHashTable["<Footer>"]);

            // TitleHtml and SubTitleHtml keep their previous value when the source is null; they
            // are never reset to empty here.
            if (m_TableData.Title != null)
                TitleHtml = HttpUtility.HtmlEncode(m_TableData.Title);

            if (m_TableData.SubTitle != null)
                SubTitleHtml = HttpUtility.HtmlEncode(m_TableData.SubTitle);
        }

        internal void BuildGraphHtml()
        {
            string imageSource;

            // Clears output left from an earlier Render so a procedure whose graph was turned off
            // shows none.
            if (!m_TableData.UseGraph)
            {
                GraphHtml = "";
                return;
            }

            VFGraphZedGraph graph = new VFGraphZedGraph(m_TableData.Graph);

            using (Image image = graph.GetImage())
            using (StringWriter sw = new StringWriter())
            using (HtmlTextWriter writer = new HtmlTextWriter(sw))
            {
                writer.BeginRender();

                // The picture is embedded as an inline source, so the report file stays
                // self-contained without separate image files.
                imageSource = image.CreateHtmlImageSource();

                writer.AddAttribute(HtmlTextWriterAttribute.Src, imageSource);
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();

                writer.EndRender();
                GraphHtml = sw.ToString();
            }
        }

        internal void BuildImagesHtml()
        {
            string imageSource;

            // With no files attached, nothing is written at all, not even an empty container.
            if (m_TableData.ImageFilePaths.Count == 0)
            {
                ImagesHtml = "";
                return;
            }

            // Initialize the HTML container for images using StringWriter for efficient string building
            using (StringWriter sw = new StringWriter())
            using (HtmlTextWriter writer = new HtmlTextWriter(sw))
            {
                writer.BeginRender();

                // Process each image file path and render it as an HTML img element
                foreach (string imagePath in m_TableData.ImageFilePaths)
                {
                    // Load the image from the file system
                    using (Image image = Image.FromFile(imagePath))
                    {
                        // Convert the image to a data URL format for HTML embedding
                        imageSource = image.CreateHtmlImageSource();
                        // The source is computed while the file is still open, and the Image is
                        // disposed before the tag is written; only the attribute string is kept.
                        writer.AddAttribute(HtmlTextWriterAttribute.Src, imageSource);
                    }

                    // Render the complete HTML img element with the encoded source
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                }

                writer.EndRender();
                ImagesHtml = sw.ToString();
            }
        }

        internal void BuildParamTableHtml()
        {
            // Initialize the HTML container for the parameters table using StringWriter for efficient string building
            using (StringWriter sw = new StringWriter())
            using (HtmlTextWriter writer = new HtmlTextWriter(sw))
            {
                writer.BeginRender();
                // Only create the table if there are parameters to display
                if (m_TableData.ParameterNameList.Count > 0)
                {
                    // Start the HTML table element
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "parameters");
                    writer.RenderBeginTag(HtmlTextWriterTag.Table);

                    // Iterate through each parameter name in the collection
                    foreach (string header in m_TableData.ParameterNameList)
                    {
                        // Skip special system parameters that shouldn't be displayed to user, because they are
                        // already displayed in the header row
                        if (header == "<Header>" || header == "<Footer>") continue;

                        // Render a new table row for this parameter
                        writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                        // Create the parameter name cell (left side) with nowrap style
                        writer.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "nowrap");
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        writer.WriteEncodedText(header);
                        writer.RenderEndTag();

                        // Create the parameter value cell (right side)
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        // Apostrophes are removed from the value before encoding, while the
                        // parameter name in the left cell keeps them.
                        writer.WriteEncodedText(((string)m_TableData.ParameterHashTable[header]).Replace("'", ""));
                        writer.RenderEndTag();

                        // Close the table row
                        writer.RenderEndTag();
                    }

                    // Close the table element
                    writer.RenderEndTag();
                }

                writer.EndRender();
                ParamTableHtml = sw.ToString();
            }
        }

        /// <summary>
        /// Cached rows are written first and then the remaining rows are appended, so the table
        /// keeps row order only while the cache is a prefix of the rows.
        /// </summary>
        internal void BuildResultsTableHtml()
        {
            int totalRows;
            int completedRows;

            // Initialize the HTML container for the results table using StringWriter for efficient string building
            using (StringWriter sw = new StringWriter())
            using (HtmlTextWriter writer = new HtmlTextWriter(sw))
            {
                writer.BeginRender();

                // Start the HTML table element with appropriate styling class
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "result");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);

                // Centered Table: https://stackoverflow.com/a/21280274
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "centered");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                // Create table header row from column metadata
                foreach (VFColumnData column in m_TableData.ColumnList)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width,
                        $"{column.DisplayedCharactersLimit * 8}px");
                    writer.RenderBeginTag(HtmlTextWriterTag.Th);
                    writer.WriteEncodedText(column.Label);
                    writer.RenderEndTag();
                }

                writer.RenderEndTag();

                // Render cached table rows first for performance optimization
                writer.Write(string.Join("", m_CachedTableRows.ToArray()));

                // Calculate total rows needed based on the longest column data
                totalRows = GetTotalRows();
                // Get the number of rows that are complete for all columns
                completedRows = GetCompletedRows();

                // Build and render any new rows that haven't been processed yet
                for (int i = m_CachedTableRows.Count; i < totalRows; i++)
                {
                    // Generate HTML for the current row using all column data
                    string tableRow = CreateNewHtmlRow(i);

                    // Render the newly created table row to the output stream
                    writer.Write(tableRow);

                    // Cache completed rows for future use if they exist for all columns
                    if (i < completedRows)
                        m_CachedTableRows.Add(tableRow);
                }

                writer.RenderEndTag();

                writer.EndRender();
                ResultsTableHtml = sw.ToString();
            }
        }

        /// <summary>
        /// Returns the length of the shortest column, which is 0 when there are no columns.
        /// </summary>
        private int GetCompletedRows()
        {
            // Get the number of rows that are complete for all columns
            return m_TableData.ColumnList
                .Cast<VFColumnData>()
                .Select(column => column.EntryList.Count)
                .DefaultIfEmpty(0)
                .Min();
        }

        /// <summary>
        /// Builds one tr element. Colours are looked up in a flat list laid out row by row, so the
        /// cell at column c of row r uses index columns × r + c.
        /// </summary>
        private string CreateNewHtmlRow(int row)
        {
            // Utility function to create hex color string
            Func<VFColor, string> makeHexColor = color =>
            {
                int R = color.Value.R;
                int G = color.Value.G;
                int B = color.Value.B;
                return "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
            };

            // Utility function for color mapping
            // Passed -> green
            // Incomplete -> yellow
            // Failed -> red
            Func<string, string> mapColor = cellContents =>
            {
                // Map common cell content to its corresponding color
                Dictionary<string, VFColor> colorMap = new Dictionary<string, VFColor>
                {
                    { "Passed", VFColor.CorporateIdentity.Green },
                    { "Incomplete", VFColor.CorporateIdentity.Yellow1 },
                    { "Failed", VFColor.CorporateIdentity.Red1 }
                };
                // Throws KeyNotFoundException for any text other than Passed, Incomplete or
                // Failed, and for a null entry.
                return makeHexColor(colorMap[cellContents]);
            };
            
            // Calculate the starting index for this row across all columns
            int tableCellIndex = m_TableData.ColumnList.Count * row;

            StringWriter sw = new StringWriter();
            using (HtmlTextWriter writer = new HtmlTextWriter(sw))
            {
                // Start a new table row in the HTML output
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                // Render one cell per column
                foreach (VFColumnData column in m_TableData.ColumnList)
                {
                    // Initialize color string for this cell
                    string colorStr = "";

                    // Process color information if available and applicable
                    if (m_TableData.ColourList.Count > 0 && m_TableData.ColourList.Count > tableCellIndex)
                    {
                        // A cell past the end of the colour list simply gets no background colour.
                        VFColor color = (VFColor)m_TableData.ColourList[tableCellIndex];
                        // Only convert to hex if the color is not transparent (meaning it has a specific color)
                        if (color.Value != System.Drawing.Color.Transparent)
                        {
                            colorStr = makeHexColor(color);
                        }
                    }

                    // Handle cell rendering based on data availability and type

                    // Check if this row exists in the current column
                    if (column.EntryList.Count <= row)
                    {
                        // No data for this cell - render empty table cell
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        // The cell index still advances for an empty cell, which keeps the colour
                        // lookup and the summary parity aligned.
                        writer.RenderEndTag();
                    }
                    else
                    {
                        // Apply color styling if available
                        if (!VFUtilities.IsNullOrEmpty(colorStr))
                            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, colorStr);

                        // Special handling for even-numbered columns in summary tables (description vs value pairs)
                        if (m_TableData.IsSummary)
                        {
                            // Parity is taken from the flat cell index, not from the column
                            // position, so with an odd number of columns the label and value roles
                            // alternate from row to row.
                            if (tableCellIndex % 2 == 0) // Even index = description/label column
                            {
                                // Left-align descriptive text for better readability
                                writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "left");
                            }
                            else
                            {
                                // Odd index = value column holding a status indicator
                                string text = column.EntryList[row] as string;

                                // Apply color coding according to the status value
                                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, mapColor(text));
                            }
                        }

                        // Begin the actual table cell content
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);

                        // Determine how to format the cell content based on its data type
                        switch (column.EntryType)
                        {
                            case ColumnEntryType.String:
                                {
                                    string entryStr = (string)column.EntryList[row];

                                    // HYPERLINK text becomes an in-page link that calls ShowOnly
                                    // with the target name, rather than navigating anywhere.
                                    if (entryStr.Contains("HYPERLINK"))
                                    {
                                        // Extract URL from "url" attribute
                                        string[] hyperLink = CleanHyperlink(entryStr);

                                        writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:void(0);");
                                        // The target is JavaScript-string encoded because the
                                        // onclick attribute is written without HTML encoding.
                                        string toggleVisibilityScript = "ShowOnly('" + HttpUtility.JavaScriptStringEncode(hyperLink[0]) + "');";
                                        writer.AddAttribute(HtmlTextWriterAttribute.Onclick, toggleVisibilityScript, false);
                                        writer.RenderBeginTag(HtmlTextWriterTag.A);
                                        writer.WriteEncodedText(hyperLink[1]);
                                        writer.RenderEndTag();
                                    }
                                    else
                                    {
                                        // Render plain text content with line breaks converted to HTML
                                        entryStr = HttpUtility.HtmlEncode(entryStr).Replace("\n", "<br/>");
                                        // The text is HTML-encoded first, so the br tags inserted
                                        // afterwards are the only markup in the cell.
                                        writer.Write(entryStr);
                                    }
                                    break;
                                }
                            case ColumnEntryType.Number:
                                {
                                    // Retrieve formatting parameters for numeric display
                                    double multiplier = column.Multiplier;
                                    int precision = column.DisplayedPrecision;

                                    // Apply multiplier and format number according to specified precision
                                    double convertedDataValue = (double)column.EntryList[row] * multiplier;

                                    // The sentinel check uses the raw, unmultiplied value, so a
                                    // multiplier cannot turn a sentinel into an ordinary number.
                                    VFValue dataValue = new VFValue((double)column.EntryList[row]);
                                    if(dataValue.Value.Equals(VFParameter.Formatter.NotApplicable) ||
                                        dataValue.Value.Equals(VFParameter.Formatter.Invalid) ||
                                        dataValue.Value.Equals(VFParameter.Formatter.EmptyString))
                                    {
                                        writer.WriteEncodedText(dataValue.ToString());
                                        break;
                                    }

                                    // Write the final formatted numeric value to the table cell
                                    if (column.Unit == UnitType.kg)
                                    {
                                        // Scientific notation with three decimals
                                        writer.WriteEncodedText(convertedDataValue.ToString("E3"));
                                    }
                                    else
                                    {
                                        // Fixed-point notation with the column's displayed precision
                                        writer.WriteEncodedText(convertedDataValue.ToString("F" + precision.ToString()));
                                    }
                                    break;
                                }
                            case ColumnEntryType.Mixed:
                                {
                                    string entryStr = (string)column.EntryList[row];
                                    // Mixed entries are written unencoded, so any markup they
                                    // contain is passed straight into the report.
                                    writer.Write(entryStr);
                                    break;
                                }
                            default:
                                // Every ColumnEntryType needs its own case here; a new type fails
                                // at render time instead of producing a blank cell.
                                throw new Exception(
                                    "EntryType not defined! Please add the required code to generate the HTML for this EntryType!");
                        }

                        // Close the table cell after content is rendered
                        writer.RenderEndTag();
                    }

                    // Move to the next cell index for the next column in this row
                    tableCellIndex++;
                }

                // Close the table row
                writer.RenderEndTag();
            }
            // Return the completed HTML string representing this table row
            return sw.ToString();
        }

        /// <summary>
        /// Returns the length of the longest column, which is 0 when there are no columns. Shorter
        /// columns are padded with empty cells.
        /// </summary>
        private int GetTotalRows()
        {
            // Calculate the maximum number of rows across all columns
            // This determines how many rows the table should have
            return m_TableData.ColumnList
                    .Cast<VFColumnData>()
                    .Select(column => column.EntryList.Count)
                    .DefaultIfEmpty(0)
                    .Max();
        }

        /// <summary>
        /// Extracts and cleans hyperlink data from HTML link attributes.
        /// Parses the URL and target name from HYPERLINK attributes.
        /// </summary>
        /// <param name="hyperLinkValue">The raw hyperlink string value containing HYPERLINK attributes.</param>
        /// <returns>An array of hyperlink components where [0] = target name, [1] = link text.</returns>
        private static string[] CleanHyperlink(string hyperLinkValue)
        {
            // Input format is: text containing '#', then the target, optionally followed by '!'
            // and more text, then a comma, then the link text.
            string[] res = { "", "" };

            // Format like: target, linktext
            string[] urlName = hyperLinkValue.Split(',');

            // Process and validate the parsed result, containing two items for target name and link text on display
            if (urlName.Length == 2)
            {
                // Extract and clean the target name (first part before comma)
                int start = urlName[0].IndexOf('#');
                if (start != -1)
                {
                    // Drops everything up to and including the first '#'. Without a '#', the
                    // target stays empty.
                    res[0] = urlName[0].Remove(0, start + 1);
                }

                // Clean up the target name by removing any exclamation mark suffixes
                int end = res[0].IndexOf('!');
                if (end != -1)
                {
                    // e.g. module ! procedure line 100 gets clean as module
                    res[0] = res[0].Remove(end, res[0].Length - end);
                }

                // Extract the clean link text/display name (second part after comma)
                char[] trimChars = { '"', ')', '\\' };
                // e.g. get procedure name from <ref> ! procedure line 100
                res[1] = urlName[1].Trim(trimChars);
            }
            else
            {
                // Handle unexpected formats that don't match our expected hyperlink pattern
                throw new Exception("More than two item after a split was not expected!");
            }

            return res;
        }
        #endregion
    }
}
