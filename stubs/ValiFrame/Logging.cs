// Stand-in for the framework's logging: entries go to standard error with their level.
using System;

namespace TelbeRen.ValiFrame.Logging
{
    public class VFLogEntry
    {
        public DateTime Time = DateTime.Now;
        public string Level = "";
        public string Text = "";
    }

    public partial class VFLogger
    {
        public static VFLogger Instance { get; } = new VFLogger();

        private void Write(string level, string text)
        {
            Console.Error.WriteLine(level + ": " + text);
        }

        public void Internal(string text) { Write("Internal", text); }
        public void Internal(string text, Exception e) { Write("Internal", text + " " + e); }
        public void Tracing(string text) { Write("Tracing", text); }
        public void Progress(string text) { Write("Progress", text); }
        public void Critical(string text) { Write("Critical", text); }
        public void Critical(Exception e) { Write("Critical", e.ToString()); }
        public void Critical(string text, Exception e) { Write("Critical", text + " " + e); }
    }
}
