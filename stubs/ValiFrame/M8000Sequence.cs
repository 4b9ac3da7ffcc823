// Stand-in for the framework's BERT (M8000 family) driver types that the PCIe product layer
// names: the sequence types and the LTSSM element contract, and the analyzer types of the
// frame-generator contract, which appear only as parameter and return types.
using System.Xml;

namespace TelbeRen.ValiFrame.Instruments
{
    public enum M8000SequenceTypeE
    {
        Generator,
        Analyzer,
    }

    /// <summary>Writes the LTSSM configuration element of a generator or analyzer sequence.</summary>
    public interface ILtssmConfiguration
    {
        string ElementName { get; }
        bool ShallAddLtssmConfigToSequence(M8000SequenceTypeE sequenceType);
        void SetAttributes(XmlElement configElement, M8000SequenceTypeE sequenceType);
    }

    public enum M8000CdrControlE
    {
    }

    public enum M8000ClkMultLoopBandwidthE
    {
    }

    public enum M8000RjLowPassFilterTypeE
    {
    }

    public class AnalyzerState
    {
    }

    public class EqualizationSettings
    {
    }

    public enum SignalPolarityType
    {
    }

    public class ErrorRatioMeasurementResult
    {
    }

    /// <summary>An oscilloscope input channel.</summary>
    public enum ScopeSourceE
    {
        Channel1,
        Channel2,
        Channel3,
        Channel4,
    }
}
