/*
 * Turns a VFGraphData into a ZedGraph GraphPane and renders it as an image. The constructor first
 * styles an empty pane with a hidden border, a right-hand legend, light grey grids and
 * anti-aliased fonts. SetGraph then sets each axis type before its scale and label and fills in
 * the curves, and AdjustGraphSize finally widens the pane for legend text and a visible Y2 axis.
 * The pane rectangle is rebuilt from four position and size fields, so SetGraphPosition and
 * SetGraphSize each keep the other's values. GetChartAsImage and GetChartAsString build a graph at
 * 15 pane units per millimetre and return it as an Image or as a Base64 GIF string.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using System.Drawing;
using System.Drawing.Imaging;

using ZedGraph;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    public class VFGraphZedGraph
    {
        private int m_GraphXPos;
        private int m_GraphYPos;
        /// <summary>
        /// Starting pane size. AdjustGraphSize adds the legend and Y2 allowance to this width once
        /// during construction, and SetGraphSize later overwrites both values outright, discarding
        /// that allowance.
        /// </summary>
        private int m_GraphWidth = 600;
        private int m_GraphHeight = 500;
        private readonly VFGraphData m_GraphData;
        private readonly GraphPane m_GraphPane;


        /// <summary>
        /// Styling runs before the null check, so a null graphData throws only after the pane is
        /// built. SetGraph must come before AdjustGraphSize because the width allowance reads the
        /// curve labels and the Y2 visibility that SetGraph sets.
        /// </summary>
        public VFGraphZedGraph(VFGraphData graphData)
        {
            // Initialize the chart control and set the look and feel.
            m_GraphPane = new GraphPane();
            ConfigureDefaultLook();

            if (graphData == null)
            {
                throw new Exception("Null VFGraphData");
            }
            m_GraphData = graphData;

            SetGraph();
            AdjustGraphSize();
        }

        private void AdjustGraphSize()
        {
            // Let the graph dynamically size to its shown data
            m_GraphPane.Chart.IsRectAuto = true;

            // Allow that fonts may be scaled to match the required width and height of the graph
            m_GraphPane.IsFontsScaled = true;

            // Find the longest text in the Line Items
            int longestCurveText = 0;
            // With no curves the factor stays 0. For example, a longest label of 10 characters
            // with a legend font size of 12 gives 10 × 12 × 0.7 = 84, so the default width of 600
            // becomes 684 before any Y2 space is added.
            foreach (CurveItem curve in m_GraphPane.CurveList)
            {
                if (curve.Label.Text.Length > longestCurveText)
                    longestCurveText = curve.Label.Text.Length;
            }

            // Create a factor based on the length of the text and the size of the chosen font
            float textHorizontalSizeFactor = longestCurveText * m_GraphPane.Legend.FontSpec.Size * 0.7f;

            // Add the Y2 space (if visible) using the calculated factor
            if (m_GraphPane.Y2Axis.IsVisible)
            {
                // The Y2 space is measured by rendering the whole pane once to a temporary image,
                // so this step costs a full draw; image and graphics are released afterwards.
                using (Image image = m_GraphPane.GetImage())
                using (Graphics graphics = Graphics.FromImage(image))
                    textHorizontalSizeFactor += m_GraphPane.Y2Axis.CalcSpace(
                    graphics, m_GraphPane,
                    1.0f, out _);
            }

            // Actually increase the size of the chart
            m_GraphWidth += (int)textHorizontalSizeFactor;

            // Update the graph
            m_GraphPane.Rect = new RectangleF(m_GraphXPos, m_GraphYPos, m_GraphWidth, m_GraphHeight);
        }

        /// <summary>
        /// Axis limits are the stored start and end values times the axis multiplier, so MinStart 2
        /// with Multiplier 1000 gives a scale minimum of 2000.
        /// </summary>
        private void SetGraph()
        {
            double xMin = m_GraphData.XAxis.MinStart.Value * m_GraphData.XAxis.Multiplier;
            double xMax = m_GraphData.XAxis.MaxEnd.Value * m_GraphData.XAxis.Multiplier;

            double y1Min = m_GraphData.Y1Axis.MinStart.Value * m_GraphData.Y1Axis.Multiplier;
            double y1Max = m_GraphData.Y1Axis.MaxEnd.Value * m_GraphData.Y1Axis.Multiplier;

            double y2Min = 0;
            double y2Max = 0;

            AxisType xScale = ScaleTranslator(m_GraphData.XAxis.Scale);
            AxisType y1Scale = ScaleTranslator(m_GraphData.Y1Axis.Scale);

            // The types are set before the scales because SetXAxisScale and SetYAxisScale branch
            // on the axis type: log axes take the limits as given, while linear axes get rounded
            // limits and computed steps.
            SetXAxisType(xScale);
            SetYAxisType(y1Scale);

            SetXAxisScale(xMin, xMax);
            SetXAxisLabel(m_GraphData.XAxis.Label);

            SetYAxisScale(y1Min, y1Max);
            SetYAxisLabel(m_GraphData.Y1Axis.Label);

            // Without a Y2 axis in the data, y2Min and y2Max stay 0 and the Y2 axis visibility is
            // left at the pane default. AdjustGraphSize adds Y2 space only when that flag is set.
            if (m_GraphData.Y2Axis != null)
            {
                y2Min = m_GraphData.Y2Axis.MinStart.Value * m_GraphData.Y2Axis.Multiplier;
                y2Max = m_GraphData.Y2Axis.MaxEnd.Value * m_GraphData.Y2Axis.Multiplier;

                AxisType y2Scale = ScaleTranslator(m_GraphData.Y2Axis.Scale);
                SetY2AxisType(y2Scale);
                SetY2AxisScale(y2Min, y2Max);
                SetY2AxisLabel(m_GraphData.Y2Axis.Label);

                m_GraphPane.Y2Axis.IsVisible = true;
            }

            // Curves are added after every axis is configured, so the AxisChange calls in the type
            // setters run on an empty curve list.
            PopulateWithData();
        }

        private void PopulateWithData()
        {
            m_GraphPane.YAxis.Type = ScaleTranslator(m_GraphData.Y1Axis.Scale);

            //Add the Y1Axis lines
            foreach (VFPlotData plotItem in m_GraphData.Y1PlotList)
            {
                LineItem lineItem = CreateLineItem(plotItem);
                m_GraphPane.CurveList.Add(lineItem);
            }

            if (m_GraphData.Y2Axis != null)
            {
                m_GraphPane.Y2Axis.Type = ScaleTranslator(m_GraphData.Y2Axis.Scale);

                //Add the Y2Axis lines
                foreach (VFPlotData plotItem in m_GraphData.Y2PlotList)
                {
                    LineItem lineItem = CreateLineItem(plotItem);
                    // Flags the curve to be plotted against the right-hand Y2 scale instead of the
                    // Y1 scale.
                    lineItem.IsY2Axis = true;
                    m_GraphPane.CurveList.Add(lineItem);
                }
            }
        }

        /// <summary>
        /// Moves the pane while keeping the current width and height, including any width allowance
        /// from AdjustGraphSize.
        /// </summary>
        public void SetGraphPosition(int xPos, int yPos)
        {
            m_GraphXPos = xPos;
            m_GraphYPos = yPos;
            m_GraphPane.Rect = new RectangleF(m_GraphXPos, m_GraphYPos, m_GraphWidth, m_GraphHeight);
        }

        /// <summary>
        /// Replaces the size outright, so the legend and Y2 allowance added in the constructor is
        /// lost. The static chart helpers rely on this to get an exact pane size.
        /// </summary>
        public void SetGraphSize(int width, int height)
        {
            m_GraphWidth = width;
            m_GraphHeight = height;
            m_GraphPane.Rect = new RectangleF(m_GraphXPos, m_GraphYPos, m_GraphWidth, m_GraphHeight);
        }

        public void SetBorderVisible(bool visible)
        {
            m_GraphPane.Border.IsVisible = visible;
        }
        public void SetBorderStyle(System.Drawing.Drawing2D.DashStyle style)
        {
            m_GraphPane.Border.Style = style;
        }

        public void SetBorderWidth(float width)
        {
            m_GraphPane.Border.Width = width;
        }

        /// <summary>
        /// Runs in the constructor before any data is read, while the rectangle still holds 0, 0,
        /// 600, 500.
        /// </summary>
        private void ConfigureDefaultLook()
        {
            // Setup the graph
            m_GraphPane.Rect = new RectangleF(m_GraphXPos, m_GraphYPos, m_GraphWidth, m_GraphHeight);

            //Set the colors of standard items. Fonts and size is controlled by the containing control and form.
            SetBorderVisible(false);
            SetLegend();
            SetGrid();

            // Setup some graphics improvements
            ActivateAntiAlias();
        }

        /// <summary>
        /// Only the legend and the X and Y1 scale fonts are switched to anti-aliasing; the Y2 scale
        /// and the axis titles keep their current setting.
        /// </summary>
        public void ActivateAntiAlias()
        {
            // Setup some graphics improvements
            m_GraphPane.Legend.FontSpec.IsAntiAlias = true;
            m_GraphPane.XAxis.Scale.FontSpec.IsAntiAlias = true;
            m_GraphPane.YAxis.Scale.FontSpec.IsAntiAlias = true;
        }

        /// <summary>
        /// Any scale value other than Linear or Logarithmic falls back to a linear axis, so the
        /// scale setters always see either Log or Linear.
        /// </summary>
        private AxisType ScaleTranslator(ScaleType scaleType)
        {
            switch (scaleType)
            {
                case ScaleType.Linear:
                    return AxisType.Linear;
                case ScaleType.Logarithmic:
                    return AxisType.Log;
                default:
                    break;
            }
            return AxisType.Linear;
        }

        /// <summary>
        /// Cross maps to ZedGraph's diagonal XCross and TriangleUp maps to Triangle; any unlisted
        /// marker falls back to a square.
        /// </summary>
        private SymbolType MarkerTranslator(MarkerType markerSymbol)
        {
            switch (markerSymbol)
            {
                case MarkerType.Circle:
                    return SymbolType.Circle;
                case MarkerType.Cross:
                    return SymbolType.XCross;
                case MarkerType.HorizontalDash:
                    return SymbolType.HDash;
                case MarkerType.None:
                    return SymbolType.None;
                case MarkerType.Plus:
                    return SymbolType.Plus;
                case MarkerType.Square:
                    return SymbolType.Square;
                case MarkerType.TriangleUp:
                    return SymbolType.Triangle;
                default:
                    return SymbolType.Square;
            }
        }

        private System.Drawing.Drawing2D.DashStyle LineStyleTranslator(LineStyleType lineStyle)
        {
            switch (lineStyle)
            {
                case LineStyleType.Solid:
                    return System.Drawing.Drawing2D.DashStyle.Solid;
                case LineStyleType.DashDot:
                    return System.Drawing.Drawing2D.DashStyle.DashDot;
                case LineStyleType.Dashed:
                    return System.Drawing.Drawing2D.DashStyle.Dash;
                case LineStyleType.Dotted:
                    return System.Drawing.Drawing2D.DashStyle.Dot;
                case LineStyleType.NoLine:
                    // Only the style mapping is done here; CreateLineItem hides a NoLine line.
                    return System.Drawing.Drawing2D.DashStyle.Solid;
                default:
                    return System.Drawing.Drawing2D.DashStyle.Solid;
            }
        }

        /// <summary>
        /// Thin, Normal, Bold and Strong become pen widths 1 to 4, and unlisted values are drawn at
        /// the Normal width of 2.
        /// </summary>
        private float LineThicknessTranslator(LineThicknessType thickness)
        {
            switch (thickness)
            {
                case LineThicknessType.Thin:
                    return 1.0f;
                case LineThicknessType.Normal:
                    return 2.0f;
                case LineThicknessType.Bold:
                    return 3.0f;
                case LineThicknessType.Strong:
                    return 4.0f;
                default:
                    return 2.0f;
            }
        }

        /// <summary>
        /// Each call renders the pane into a new Image that the caller must dispose, as
        /// GetChartAsString does.
        /// </summary>
        public System.Drawing.Image GetImage()
        {
            return m_GraphPane.GetImage();
        }

        private void SetLegend()
        {
            Legend legend = m_GraphPane.Legend;

            legend.Position = LegendPos.Right;

            //Remove the black border around the legend
            legend.Border.IsVisible = false;

        }

        /// <summary>
        /// AxisChange recomputes the pane's automatic ranges and layout for the new type before the
        /// explicit limits are written.
        /// </summary>
        private void SetXAxisType(AxisType type)
        {
            //Must be called before SetXScale()
            m_GraphPane.XAxis.Type = type;

            // Reset the ranges
            m_GraphPane.AxisChange();
        }

        private void SetYAxisType(AxisType type)
        {
            //Must be called before SetYScale()
            m_GraphPane.YAxis.Type = type;

            // Reset the ranges
            m_GraphPane.AxisChange();
        }

        private void SetY2AxisType(AxisType type)
        {
            //Must be called before SetY2Scale()
            m_GraphPane.Y2Axis.Type = type;

            // Reset the ranges
            m_GraphPane.AxisChange();
        }

        /// <summary>
        /// Limits are first clamped into the float range. A log axis takes them as given. A linear
        /// axis rounds the minimum down and the maximum up with VFMath.Round, and derives its steps
        /// from the clamped span: 0 to 10 gives a major step of 2, a minor step of 0.4 and tics
        /// based at 0. A span below 0.25 rounds the major step, and so the minor step, to 0.
        /// </summary>
        private void SetXAxisScale(double min, double max)
        {
            Axis axis = m_GraphPane.XAxis;

            // Clamp numbers so ZedGraph doesn't break
            min = ClampToFloatLimits(min);
            max = ClampToFloatLimits(max);

            if (axis.Type == AxisType.Log)
            {
                axis.Scale.Min = min;
                axis.Scale.Max = max;
            }
            else if (axis.Type == AxisType.Linear)
            {
                axis.Scale.Min = VFMath.Round(min, 4, RoundingDirectionE.Floor);
                axis.Scale.Max = VFMath.Round(max, 4, RoundingDirectionE.Ceiling);

                axis.Scale.MajorStep = Math.Round((max - min) / 5, 1);
                axis.Scale.MinorStep = axis.Scale.MajorStep / 5;

                axis.Scale.BaseTic = min;
            }
        }

        private void SetYAxisScale(double min, double max)
        {
            SetYAxisScale(m_GraphPane.YAxis, min, max);
        }
        private void SetY2AxisScale(double min, double max)
        {
            SetYAxisScale(m_GraphPane.Y2Axis, min, max);
        }

        /// <summary>
        /// Shared by the Y1 and Y2 axes. The rules match the X axis, but the span is divided into
        /// ten: 0 to 10 gives a major step of 1 and a minor step of 0.2, and a span below 0.5
        /// rounds the major step to 0.
        /// </summary>
        private void SetYAxisScale(Axis yAxis, double min, double max)
        {
            // Clamp numbers so ZedGraph doesn't break
            min = ClampToFloatLimits(min);
            max = ClampToFloatLimits(max);

            if (yAxis.Type == AxisType.Log)
            {
                yAxis.Scale.Min = min;
                yAxis.Scale.Max = max;
            }
            else if (yAxis.Type == AxisType.Linear)
            {
                yAxis.Scale.Min = VFMath.Round(min, 4, RoundingDirectionE.Floor);
                yAxis.Scale.Max = VFMath.Round(max, 4, RoundingDirectionE.Ceiling);

                yAxis.Scale.MajorStep = Math.Round((max - min) / 10, 1);
                yAxis.Scale.MinorStep = yAxis.Scale.MajorStep / 5;

                yAxis.Scale.BaseTic = min;
            }
        }
        /// <summary>
        /// Builds one legend entry named after the plot, with X and Y arrays read from the plot's
        /// own columns. The line keeps the plot's width and dash style but is hidden for NoLine,
        /// which leaves only the markers. Markers are filled with the plot color and drawn at size
        /// 6 with a one-unit black border.
        /// </summary>
        private LineItem CreateLineItem(VFPlotData plotItem)
        {
            SymbolType markerSymbol = MarkerTranslator(plotItem.Marker);
            double[] x = GetXAxisValues(plotItem);
            double[] y = GetYAxisValues(plotItem);

            var lineItem = new LineItem(plotItem.Name, x, y, plotItem.PlotColor, markerSymbol);

            var myLine = lineItem.Line;
            myLine.IsSmooth = false;
            myLine.IsAntiAlias = true;
            myLine.Width = LineThicknessTranslator(plotItem.LineThickness);
            myLine.Style = LineStyleTranslator(plotItem.LineStyle);
            myLine.IsVisible = plotItem.LineStyle != LineStyleType.NoLine;

            // Fill the symbols with the plot color
            lineItem.Symbol.Fill = new Fill(plotItem.PlotColor);

            // Make the symbols smaller
            lineItem.Symbol.Size = 6;
            lineItem.Symbol.Border.Color = Color.Black;
            lineItem.Symbol.Border.Width = 1;

            return lineItem;
        }
		
		/// <summary>
		/// The array has one slot per Y entry. Entries equal to the formatter's NotApplicable,
		/// Invalid or EmptyString values become NaN instead of being scaled. Every other entry is
		/// multiplied by the Y column's own multiplier, not by an axis multiplier as the X values
		/// are.
		/// </summary>
		private double[] GetYAxisValues(VFPlotData plotItem)
        {
            double[] yValues = new double[plotItem.YColumn.EntryList.Count];

            for (int i = 0; i < plotItem.YColumn.EntryList.Count; i++)
            {
                if (VFParameter.Formatter.NotApplicable == (double)plotItem.YColumn.EntryList[i])
                {
                    yValues[i] = double.NaN;
                    continue;
                }
                else if (VFParameter.Formatter.Invalid == (double)plotItem.YColumn.EntryList[i])
                {
                    yValues[i] = double.NaN;
                    continue;
                }
                else if (VFParameter.Formatter.EmptyString == (double)plotItem.YColumn.EntryList[i])
                {
                    yValues[i] = double.NaN;
                    continue;
                }
                yValues[i] = (double)plotItem.YColumn.EntryList[i] * plotItem.YColumn.Multiplier;
            }

            return yValues;
        }

        private double[] GetXAxisValues(VFPlotData plotItem)
        {
            double[] xValues = new double[plotItem.XColumn.EntryList.Count];
            for (int i = 0; i < plotItem.XColumn.EntryList.Count; i++)
            {
                if (plotItem.XColumn.EntryType == ColumnEntryType.Numeric)
                {
                    xValues[i] = (double)plotItem.XColumn.EntryList[i] * m_GraphData.XAxis.Multiplier;
                }
                else
                {
                    xValues[i] = Convert.ToDouble(plotItem.XColumn.EntryList[i]) * m_GraphData.XAxis.Multiplier;
                }
            }

            return xValues;
        }

        /// <summary>
        /// Bounds each scale limit by float.MinValue and float.MaxValue through VFMath.Clamp before
        /// it reaches the ZedGraph scale.
        /// </summary>
        private static double ClampToFloatLimits(double value)
        {
            return VFMath.Clamp(value, float.MinValue, float.MaxValue);
        }

        /// <summary>
        /// Only the X and Y1 major grids are turned on. DashOff 0 leaves no gap between dashes, so
        /// the grey lines draw solid.
        /// </summary>
        private void SetGrid()
        {
            MajorGrid xGrid = m_GraphPane.XAxis.MajorGrid;
            xGrid.IsVisible = true;
            xGrid.Color = Color.LightGray;
            xGrid.PenWidth = 2;
            xGrid.DashOff = 0;

            MajorGrid yGrid = m_GraphPane.YAxis.MajorGrid;
            yGrid.IsVisible = true;
            yGrid.Color = Color.LightGray;
            yGrid.PenWidth = 2;
            yGrid.DashOff = 0;
        }

        /// <summary>
        /// Title text is set as given and drawn non-bold; the Y and Y2 setters below do the same
        /// for their axes.
        /// </summary>
        private void SetXAxisLabel(string label)
        {
            AxisLabel axisLabel = m_GraphPane.XAxis.Title;
            axisLabel.Text = label;
            axisLabel.FontSpec.IsBold = false;
        }

        private void SetYAxisLabel(string label)
        {
            AxisLabel axisLabel = m_GraphPane.YAxis.Title;
            axisLabel.Text = label;
            axisLabel.FontSpec.IsBold = false;
        }

        private void SetY2AxisLabel(string label)
        {
            AxisLabel axisLabel = m_GraphPane.Y2Axis.Title;
            axisLabel.Text = label;
            axisLabel.FontSpec.IsBold = false;
        }

        /// <summary>
        /// The cast binds before the multiply, so fractional millimetres are dropped first: 100.9
        /// by 50.5 mm gives a 1500 by 750 pane. The returned Image belongs to the caller.
        /// </summary>
        public static Image GetChartAsImage(float widthInMm, float heightInMm, VFGraphData graphData,
            bool useRigidBoundaries, string title, string subtitle)
        {
            var graph = new VFGraphZedGraph(graphData);
            graph.SetGraphSize((int)widthInMm * 15, (int)heightInMm * 15);
            return graph.GetImage();
        }

        /// <summary>
        /// Renders as GetChartAsImage does, saves the image as GIF into a memory stream and returns
        /// its bytes as Base64. For example, 80 by 60 mm gives a 1200 by 900 image.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "This is a reviewed exception where the Image is needed outside the using-clause.")]
        public static string GetChartAsString(float widthInMm, float heightInMm, VFGraphData graphData, 
            bool useRigidBoundaries, bool showUncertainties, string title, string subtitle)
        {
            var graph = new VFGraphZedGraph(graphData);
            graph.SetGraphSize((int)widthInMm * 15, (int)heightInMm * 15);

            string imageString;

            using (var ms = new System.IO.MemoryStream())
            {
                // GetImage renders a fresh image on each call, released once it is saved.
                using (Image image = graph.GetImage())
                    image.Save(ms, ImageFormat.Gif);
                // ToArray reads the stream after the image has been disposed but before the stream
                // is, so the whole GIF is captured.
                imageString = Convert.ToBase64String(ms.ToArray());
            }
            
            return imageString;
        }
    }
}
