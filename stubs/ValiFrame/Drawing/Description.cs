// Stand-in for the framework's instruction text builder (TelbeRen.ValiFrame.Base.Drawing): lines
// in call order, as RTF, one colour per line kind. The colour table makes \cf1 black (neutral),
// \cf2 blue (differential), \cf3 orange (trigger and clock), \cf4 grey (termination), \cf7 purple.
using System.Text;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public interface IDescriptionBuilder
    {
        /// <summary>The lines so far, without the RTF header: what a parent appends.</summary>
        string Body { get; }
        void Append(string text);
        void AppendLine(string line);
        void AppendLineNeutral(string line);
        void AppendLineDifferential(string line);
        void AppendLineTrigger(string line);
        void AppendLineTermination(string line);
        void AppendDifferentialConnection(string from, string to);
        void AppendDifferentialConnection(string from, string to, string note);
        void AppendDifferentialConnection(ISmaDataTransmitter from, ISmaDataReceiver to);
        void AppendDifferentialConnection(ISmaDataTransmitter from, ISmaDataReceiver to, string note);
    }

    public class DescriptionBuilder : IDescriptionBuilder
    {
        private const string Header = @"{\rtf1\ansi\deff0{\colortbl ;\red0\green0\blue0;\red0\green0\blue255;\red255\green165\blue0;\red128\green128\blue128;\red255\green0\blue0;\red0\green128\blue0;\red128\green0\blue128;}";
        private readonly StringBuilder m_Body = new StringBuilder();

        public string Body { get { return m_Body.ToString(); } }

        /// <summary>Copies text as it is (another builder's body).</summary>
        public void Append(string text)
        {
            m_Body.Append(text);
        }

        /// <summary>A line in the default colour; null writes nothing.</summary>
        public void AppendLine(string line)
        {
            if (line != null)
                Line(0, line);
        }

        public void AppendLineNeutral(string line) { Line(1, line); }
        public void AppendLineDifferential(string line) { Line(2, line); }
        public void AppendLineTrigger(string line) { Line(3, line); }
        public void AppendLineTermination(string line) { Line(4, line); }

        public void AppendDifferentialConnection(string from, string to)
        {
            AppendDifferentialConnection(from, to, null);
        }

        /// <summary>"- Connect from to to.", followed by the note if there is one.</summary>
        public void AppendDifferentialConnection(string from, string to, string note)
        {
            AppendLineDifferential("- Connect " + from + " to " + to + "." + (note == null ? "" : " " + note));
        }

        public void AppendDifferentialConnection(ISmaDataTransmitter from, ISmaDataReceiver to)
        {
            AppendDifferentialConnection(from.DataOutputsDescription, to.DataInputsDescription, null);
        }

        public void AppendDifferentialConnection(ISmaDataTransmitter from, ISmaDataReceiver to, string note)
        {
            AppendDifferentialConnection(from.DataOutputsDescription, to.DataInputsDescription, note);
        }

        private void Line(int colour, string line)
        {
            m_Body.Append(@"\cf" + colour + " " + line + @"\par" + "\r\n");
        }

        /// <summary>The whole text as an RTF document.</summary>
        public override string ToString()
        {
            return Header + "\r\n" + m_Body + "}";
        }
    }
}
