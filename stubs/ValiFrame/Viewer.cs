// Stand-in for the framework's graph/table viewer interfaces, which a viewer plug-in implements
// and the host calls.
using System;
using System.Drawing;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Data
{
    /// <summary>When a view refreshes: once per table row, or on every entry.</summary>
    public enum DataTransferModeType { Row, Entry }

    public interface IVFGraphTableViewerFactory
    {
        Rectangle WindowPosition { get; set; }
        IVFGraphTableViewer CreateViewer(bool disableClosing = false);
        bool LoadViewer(string fileName);
        bool Show();
        bool Hide();
        bool Close();
    }

    public interface IVFGraphTableViewer
    {
        Rectangle WindowPosition { get; set; }
        IVFGraphTableView CreateView();
        bool Show();
        bool Hide();
        bool Close();
        bool Print(bool printGraphs, bool printTables);
        bool SaveTo(string fileName);
    }

    /// <summary>One table of a viewer; the host fills the VFTableData and tells the view.</summary>
    public interface IVFGraphTableView
    {
        Rectangle WindowPosition { get; set; }
        DataTransferModeType DataTransferMode { get; set; }
        bool Init(VFTableData table, bool importColumnData);
        bool Print(bool printGraph, bool printTable);
        bool SetParameter(string parameterName, string parameterValue);
        bool AddEntry(long columnID, string entry);
        bool AddEntry(long columnID, string entry, VFColor color);
        bool AddEntry(long columnID, VFValue entry);
        bool SetEntry(long columnID, int rowNumber, string entry);
        bool SetEntry(long columnID, int rowNumber, VFValue entry);
        bool SetX(VFValue x);
        bool AddY(long plotID, VFValue y);
        bool AddYdY(long plotID, VFUncertainValue y);
        bool AddXY(long plotID, VFValue x, VFValue y);
        bool AddXYdY(long plotID, VFValue x, VFUncertainValue y);
    }
}
