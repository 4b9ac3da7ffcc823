// Stand-in for an Artek CLE1000 variable ISI channel: its SCPI dialogue, lines ending in "\n", on
// one end of a pseudo-terminal pair (socat -d -d pty,raw,echo=0,link=A pty,raw,echo=0,link=B);
// the driver opens the other end as its serial port.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace TelbeRen.ValiFrame.Devices
{
    public class ArtekIsiDevice : IDisposable
    {
        public const double MaxIsi = 200e-12;
        public double Isi;
        public bool Output, Remote;
        public readonly Queue<string> Errors = new Queue<string>();
        private readonly FileStream m_in, m_out;

        public ArtekIsiDevice(string port)
        {
            m_in = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            m_out = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>devices artekisi PTY: serves on the pty end PTY.</summary>
        public static void Run(string[] args)
        {
            new ArtekIsiDevice(args[0]);
            Console.WriteLine("Artek ISI channel on " + args[0]);
        }

        public void Dispose()
        {
            m_in.Dispose();
            m_out.Dispose();
        }

        private void Serve()
        {
            try
            {
                StringBuilder line = new StringBuilder();
                int c;
                while ((c = m_in.ReadByte()) >= 0)
                {
                    if (c != '\n')
                        line.Append((char)c);
                    else
                    {
                        Answer(line.ToString().Trim());
                        line.Clear();
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        private void Answer(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            // SCPI headers are case-insensitive, in long or short form.
            string header = words[0].ToUpper().Replace("OUTPUT", "OUTP").Replace("SYSTEM", "SYST").Replace("STATE", "STAT").Replace("ERROR", "ERR");
            string arg = words.Length > 1 ? words[1].Trim().ToUpper() : null;
            double value;
            // The identity reply is fixed, so every instance reports the same model, serial and
            // firmware, where each real unit reports its own.
            if (header == "*IDN?")
                Send("Artek,CLE1000,CLE1000-0421,1.07");
            else if (header == "SYST:ERR?")
                Send(Errors.Count > 0 ? Errors.Dequeue() : "0,\"NO ERROR\"");
            else if (header == "SYST:REM" || header == "SYST:LOC")
                Remote = header == "SYST:REM";
            else if (header == "OUTP:ISI?")
                Send(Isi.ToString("R", CultureInfo.InvariantCulture));
            else if (header == "OUTP:ISI" && double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                if (value > MaxIsi)
                    Errors.Enqueue("-222,\"Data out of range\"");
                else
                    Isi = value;
            }
            else if (header == "OUTP:ISI:STAT" && (arg == "ON" || arg == "OFF"))
                Output = arg == "ON";
            else
                Errors.Enqueue("-113,\"Undefined header\"");
        }

        private void Send(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text + "\n");
            m_out.Write(bytes, 0, bytes.Length);
            m_out.Flush();
        }
    }
}
