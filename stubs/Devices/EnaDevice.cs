// Stand-in for an ENA network analyser (E50xx) serving SCPI on a TCP socket: the command tree the
// driver uses, settings kept by header (what a command sets, its query returns), an error queue
// for :SYST:ERR?, a simulated sweep (FDAT, two values per point), limits, markers, statistics,
// calibration-kit slots and an in-memory file store with block transfer both ways.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace TelbeRen.ValiFrame.Devices
{
    public class EnaDevice : TcpDevice
    {
        // Header (short form, # for a numeric suffix), kind of value, default. Kinds: n number,
        // b ON/OFF, w word, s quoted string, f quoted name of a stored file, l list of numbers,
        // e event without value, q query only.
        const string Tree = @"*IDN q Keysight Technologies,E5071C,MY46100001,B.13.10|*OPT q 480,TDR,008,010|*OPC q 1|*RST e|SYST:ERR q
SERV:SWE:FREQ:MIN q 300000|SERV:SWE:FREQ:MAX q 20000000000|SYST:BEEP:WARN:STAT b|SYST:BEEP:COMP:STAT b|DISP:CCL e
CALC#:PAR:COUN n 4|CALC#:PAR#:DEF w S11|CALC#:PAR#:SEL e|SENS#:SWE:POIN n 201|SENS#:SWE:TYPE w LIN|SENS#:FREQ:DATA q
SENS#:FREQ:STAR n 300000|SENS#:FREQ:STOP n 20000000000|SENS#:FREQ:CENT n|SENS#:FREQ:SPAN n|SENS#:BAND:RES n 70000
SOUR#:POW:LEV:IMM:AMPL n 0|CALC#:FORM w MLOG|CALC#:TRAC#:FORM w MLOG|CALC#:SEL:TRAN:TIME:STAT b|CALC#:SEL:CONV:STAT b
CALC#:TRAC#:TRAN:TIME:STAR n -1E-08|CALC#:TRAC#:TRAN:TIME:STOP n 1E-08|INIT#:CONT b 1|TRIG:SEQ:SOUR w INT|TRIG:SEQ:SING e
DISP:ENAB b 1|DISP:UPD:IMM e|DISP:WIND#:ACT e|DISP:MAX b|DISP:WIND#:MAX b|DISP:SPL w D1|DISP:WIND#:SPL w D1|DISP:FSIG b 1
DISP:WIND#:TITL:DATA s|DISP:WIND#:TITL:STAT b|DISP:WIND#:TRAC#:Y:SCAL:RLEV n|DISP:WIND#:TRAC#:Y:SCAL:PDIV n 10
DISP:WIND#:TRAC#:Y:SCAL:RPOS n 5|DISP:WIND#:Y:DIV n 10|DISP:SKEY:STAT b 1|DISP:WIND#:ANN:MARK:SING b
CALC#:TRAC#:DATA:FDAT l|CALC#:TRAC#:MARK#:X n|CALC#:TRAC#:MARK#:Y q|CALC#:TRAC#:MARK#:STAT b|CALC#:TRAC#:MARK#:ACT e
CALC#:TRAC#:MARK#:FUNC:TYPE w MAX|CALC#:TRAC#:MARK#:FUNC:TARG n|CALC#:TRAC#:MARK#:FUNC:TTR w BOTH|CALC#:TRAC#:MARK#:FUNC:TRAC b
CALC#:TRAC#:MARK#:FUNC:EXEC e|CALC#:TRAC#:MARK:COUP b 1|CALC#:MARK:FUNC:DOM b|CALC#:MARK:FUNC:DOM:STAR n|CALC#:MARK:FUNC:DOM:STOP n
CALC#:TRAC#:LIM:STAT b|CALC#:TRAC#:LIM:DISP:STAT b|CALC#:TRAC#:LIM:DATA l 0|CALC#:TRAC#:LIM:FAIL q|CALC#:TRAC#:LIM:REP:ALL q
CALC#:TRAC#:MST b|CALC#:TRAC#:MST:DATA q|CALC#:TRAC#:EQU:STAT b|CALC#:TRAC#:EQU:TEXT s|SENS#:CORR:STAT b
SENS#:CORR:COLL:ECAL:SOLT# l|SENS#:CORR:COLL:METH:SOLT# l|SENS#:CORR:COLL:METH:TRL# l|SENS#:CORR:COLL:METH:RESP:THRU l
SENS#:CORR:COLL:OPEN n|SENS#:CORR:COLL:SHOR n|SENS#:CORR:COLL:LOAD n|SENS#:CORR:COLL:THRU l|SENS#:CORR:COLL:TRLT l
SENS#:CORR:COLL:TRLR n|SENS#:CORR:COLL:TRLL l|SENS#:CORR:COLL:SUBC n 1|SENS#:CORR:COLL:SAVE e|SENS#:CORR:COLL:SIMP:SAVE e
SENS#:CORR:EXT:STAT b|SENS#:CORR:EXT:AUTO:CONF w CSPN|SENS#:CORR:EXT:AUTO:PORT# b|SENS#:CORR:EXT:AUTO:MEAS w OPEN
SENS#:CORR:EXT:PORT#:TIME n|SENS#:CORR:COLL:CKIT n 1|SENS#:CORR:COLL:CKIT:RES e|SENS#:CORR:COLL:CKIT:LAB s
SENS#:CORR:COLL:CKIT:STAN#:LAB s|SENS#:CORR:COLL:CKIT:STAN#:TYPE w NONE|SENS#:CORR:COLL:CKIT:STAN#:DEL n
SENS#:CORR:COLL:CKIT:STAN#:Z# n 50|SENS#:CORR:COLL:CKIT:STAN#:LOSS n|SENS#:CORR:COLL:CKIT:STAN#:FMIN n
SENS#:CORR:COLL:CKIT:STAN#:FMAX n 999000000000|SENS#:CORR:COLL:CKIT:STAN#:CHAR w COAX|SENS#:CORR:COLL:CKIT:STAN#:LTYP w FIX
SENS#:CORR:COLL:CKIT:ORD:SEL n 1|SENS#:CORR:COLL:CKIT:ORD:OPEN l|SENS#:CORR:COLL:CKIT:ORD:SHOR l|SENS#:CORR:COLL:CKIT:ORD:LOAD l
SENS#:CORR:COLL:CKIT:ORD:THRU l|SENS#:CORR:COLL:CKIT:ORD:TRLT l|SENS#:CORR:COLL:CKIT:ORD:TRLR n|SENS#:CORR:COLL:CKIT:ORD:TRLL l
CALC#:FSIM:STAT b|CALC#:FSIM:BAL:PAR#:STAT b|CALC#:FSIM:BAL:DEV w BBAL|CALC#:FSIM:BAL:TOP:BBAL l 1,3,2,4|CALC#:FSIM:BAL:TOP:SBAL l 1,2,3
CALC#:FSIM:BAL:TOP:PROP:STAT b|CALC#:FSIM:BAL:PAR#:BBAL:DEF w SDD11|CALC#:FSIM:BAL:PAR#:SBAL:DEF w SSS11
CALC#:FSIM:SEND:ZCON:STAT b|CALC#:FSIM:SEND:ZCON:PORT#:REAL n 50|CALC#:FSIM:SEND:DEEM:STAT b|CALC#:FSIM:SEND:DEEM:PORT#:USER:FIL f
CALC#:FSIM:SEND:DEEM:PORT# w NONE|CALC#:FSIM:EMB:TYPE w A|CALC#:FSIM:EMB:NETW#:TYPE w NONE|CALC#:FSIM:EMB:NETW#:FIL f
CALC#:FSIM:EMB:STAT b|CALC#:FSIM:SEND:PMC:STAT b|CALC#:FSIM:SEND:PMC:PORT# w NONE|CALC#:FSIM:SEND:PMC:PORT#:USER:FIL f
MMEM:STOR:SNP:FORM w AUTO|MMEM:STOR:SNP:TYPE:S#P l 1,2|MMEM:STOR:SNP s|MMEM:STOR:STYP w STAT|MMEM:STOR:STAT s|MMEM:LOAD:STAT f
MMEM:STOR:CKIT# s|MMEM:LOAD:CKIT# f|MMEM:STOR:IMAG s|MMEM:CAT q|MMEM:MDIR s|MMEM:DEL s|MMEM:TRAN s";

        static readonly Dictionary<string, string[]> Headers = Tree.Split('|', '\n').Select(h => h.Trim().Split(new[] { ' ' }, 3))
            .ToDictionary(h => h[0], h => h);
        static readonly CultureInfo C = CultureInfo.InvariantCulture;
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        const long Capacity = 1000000000;

        /// <summary>Every command and query received, in order, without block data.</summary>
        public readonly List<string> Received = new List<string>();
        /// <summary>Set values by header with its numbers, e.g. SENS1:FREQ:STAR.</summary>
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        /// <summary>The file store by upper-case path with backslashes, e.g. D:\CAL\A.STA.</summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly HashSet<string> Directories = new HashSet<string> { "D:" };
        private readonly Queue<string> m_errors = new Queue<string>();

        public EnaDevice(int port) : base(port)
        {
        }

        /// <summary>devices ena [PORT]: default 5025.</summary>
        public static void Run(string[] args)
        {
            EnaDevice device = new EnaDevice(args.Length > 0 ? int.Parse(args[0]) : 5025);
            Console.WriteLine("ENA on TCPIP0::127.0.0.1::" + device.Port + "::SOCKET");
        }

        protected override void Session(TcpClient client)
        {
            using (client)
            using (NetworkStream network = client.GetStream())
            {
                Stream stream = new BufferedStream(network);
                try
                {
                    string line;
                    byte[] block;
                    while ((line = ReadLine(stream, out block)) != null)
                    {
                        byte[] reply;
                        try { reply = Execute(line.Trim(), block); }
                        catch (Exception) { reply = Error(-200, "Execution error"); }
                        if (reply != null)
                        {
                            network.Write(reply.Concat(new[] { (byte)'\n' }).ToArray(), 0, reply.Length + 1);
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>One line up to its line feed; a #NLEN block outside quotes is taken out whole.</summary>
        private static string ReadLine(Stream stream, out byte[] block)
        {
            StringBuilder line = new StringBuilder();
            block = null;
            bool quoted = false;
            int c;
            while ((c = stream.ReadByte()) >= 0)
            {
                if (c == '\n')
                    return line.ToString();
                if (c == '"')
                    quoted = !quoted;
                // A #0 header, which IEEE 488.2 reads as an indefinite block running to the end of
                // the message, gives an empty block here, and the bytes after it become command
                // text; #H, #Q and #B numbers are also taken as block headers.
                if (c == '#' && !quoted)
                {
                    int digits = stream.ReadByte() - '0', length = 0;
                    for (int i = 0; i < digits; i++)
                        length = length * 10 + stream.ReadByte() - '0';
                    block = new byte[length];
                    for (int read = 0, n = 1; read < length && n > 0; read += n)
                        n = stream.Read(block, read, length - read);
                    continue;
                }
                line.Append((char)c);
            }
            return null;
        }

        /// <summary>Runs one command or query; returns the reply of a query, null otherwise.</summary>
        public byte[] Execute(string line, byte[] block)
        {
            lock (this)
            {
                Received.Add(line);
                // Each line is treated as a single command: several joined by ';', which SCPI
                // allows in one message, end in an error here rather than each running in turn.
                int space = line.IndexOf(' ');
                string header = space < 0 ? line : line.Substring(0, space);
                string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
                bool query = header.EndsWith("?");
                string key = Normalize(header.TrimEnd('?'));
                // The header must match a tree entry node for node. A default node that SCPI lets
                // a sender leave out gives -113 here, such as SEQ in TRIG:SEQ:SING. So does an
                // omitted numeric suffix, which SCPI takes as 1.
                string pattern = key == null ? null : Regex.Replace(key, "[0-9]+", "#");
                string[] entry;
                if (pattern == null || !Headers.TryGetValue(pattern, out entry) || (query ? entry[1] == "e" : entry[1] == "q"))
                    return Error(-113, "Undefined header");
                if (pattern.StartsWith("SENS#:CORR:COLL:CKIT:") && pattern != "SENS#:CORR:COLL:CKIT:RES")
                    key = "KIT" + Get(key.Substring(0, key.IndexOf(":CKIT:") + 5)) + ":" + key;
                if (query)
                {
                    string reply = Query(pattern, key, arg, entry);
                    return reply == null ? null : Latin1.GetBytes(reply);
                }
                if (pattern == "MMEM:TRAN")
                    arg = arg.TrimEnd(',');
                string value = Parse(entry[1], arg);
                if (value == null || (pattern == "MMEM:TRAN") != (block != null))
                    return Error(-104, "Data type error");
                if (entry[1] == "f" && !Files.ContainsKey(FilePath(value)))
                    return Error(-256, "File name not found");
                return Set(pattern, key, value, block);
            }
        }

        /// <summary>Upper case, short form of each node (first four letters, three before a vowel).</summary>
        private static string Normalize(string header)
        {
            List<string> nodes = new List<string>();
            foreach (string node in header.TrimStart(':').Split(':'))
            {
                Match m = Regex.Match(node.ToUpperInvariant(), @"^(\*?[A-Z]+(?:[0-9]+[A-Z]+)*)([0-9]*)$");
                if (!m.Success)
                    return null;
                string name = m.Groups[1].Value;
                // Any node longer than its short form is cut to that short form, so a misspelt
                // long form such as FREQUANCY is accepted as FREQ, where SCPI accepts only the
                // exact short or long form.
                if (name.Length > 4)
                    name = name.Substring(0, "AEIOU".IndexOf(name[3]) >= 0 ? 3 : 4);
                nodes.Add(name + m.Groups[2].Value);
            }
            return string.Join(":", nodes);
        }

        /// <summary>The value in its stored form, or null when the kind cannot take it.</summary>
        private static string Parse(string kind, string arg)
        {
            double number;
            Func<string, bool> isNumber = v => double.TryParse(v, NumberStyles.Float, C, out number) && !double.IsNaN(number) && !double.IsInfinity(number);
            switch (kind)
            {
                // Only a plain decimal number is accepted; the MIN and MAX keywords, which SCPI
                // numeric parameters allow, give -104 here.
                case "n": return isNumber(arg) ? arg : null;
                case "l": return arg.Split(',').All(isNumber) ? arg : null;
                case "b":
                    string b = arg.ToUpperInvariant();
                    return b == "ON" || b == "1" ? "1" : b == "OFF" || b == "0" ? "0" : null;
                case "w": return Regex.IsMatch(arg, "^[A-Za-z][A-Za-z0-9_]*$") ? arg.ToUpperInvariant() : null;
                case "s":
                // Only double quotes delimit a string here; IEEE 488.2 also allows single quotes,
                // which give -104.
                case "f": return Regex.IsMatch(arg, "^\"[^\"]*\"$") ? arg : null;
                default: return arg.Length == 0 ? "" : null;
            }
        }

        private byte[] Set(string pattern, string key, string value, byte[] block)
        {
            string[] n = Numbers(key);
            switch (pattern)
            {
                case "*RST": Settings.Clear(); break;
                // A single trigger fills every trace of the active channel with the simulated
                // sweep before the command returns. *OPC? answers a fixed 1, where the analyser
                // answers only once its sweep has ended.
                case "TRIG:SEQ:SING":
                    string c = Get("ACT");
                    for (int t = 1; t <= int.Parse(Get("CALC" + c + ":PAR:COUN")); t++)
                        Settings["CALC" + c + ":TRAC" + t + ":DATA:FDAT"] = Measure(c);
                    break;
                case "DISP:WIND#:ACT": Settings["ACT"] = n[0]; break;
                case "SENS#:FREQ:STAR":
                case "SENS#:FREQ:STOP":
                    Settings[key] = value;
                    string start = "SENS" + n[0] + ":FREQ:STAR", stop = "SENS" + n[0] + ":FREQ:STOP";
                    if (Num(start) > Num(stop))
                        Settings[pattern.EndsWith("STAR") ? stop : start] = value;
                    break;
                case "SENS#:FREQ:CENT":
                case "SENS#:FREQ:SPAN":
                    double low = Num("SENS" + n[0] + ":FREQ:STAR"), high = Num("SENS" + n[0] + ":FREQ:STOP");
                    double centre = pattern.EndsWith("CENT") ? double.Parse(value, C) : (low + high) / 2;
                    double span = pattern.EndsWith("SPAN") ? double.Parse(value, C) : high - low;
                    Settings["SENS" + n[0] + ":FREQ:STAR"] = (centre - span / 2).ToString("R", C);
                    Settings["SENS" + n[0] + ":FREQ:STOP"] = (centre + span / 2).ToString("R", C);
                    break;
                case "CALC#:TRAC#:MARK#:FUNC:EXEC":
                    double[] y = Primary(n[0], n[1]);
                    // Any search type not starting with MIN finds the maximum; the analyser's peak
                    // and target searches are not modelled.
                    double extreme = Get(key.Replace("EXEC", "TYPE")).StartsWith("MIN") ? y.Min() : y.Max();
                    Settings[key.Replace("FUNC:EXEC", "X")] = Frequencies(n[0])[Array.IndexOf(y, extreme)].ToString("R", C);
                    break;
                case "SENS#:CORR:COLL:SAVE":
                // Saving a calibration only turns correction on: no error terms are computed from
                // the standards, and the simulated traces do not change.
                case "SENS#:CORR:COLL:SIMP:SAVE": Settings["SENS" + n[0] + ":CORR:STAT"] = "1"; break;
                case "SENS#:CORR:COLL:CKIT:RES":
                    foreach (string k in Settings.Keys.Where(k => k.StartsWith("KIT" + Get(key.Replace(":RES", "")) + ":")).ToList())
                        Settings.Remove(k);
                    break;
                // A state file here holds the settings as key=value lines, not the analyser's own
                // state format, and loading one replaces every setting with its lines.
                case "MMEM:STOR:STAT": return Store(value, Encoding.UTF8.GetBytes(Dump("")));
                case "MMEM:LOAD:STAT": Restore(value, ""); break;
                case "MMEM:STOR:CKIT#": return Store(value, Encoding.UTF8.GetBytes(Dump("KIT" + n[0] + ":")));
                case "MMEM:LOAD:CKIT#": Restore(value, "KIT" + n[0] + ":"); break;
                case "MMEM:STOR:IMAG": return Store(value, Screen());
                case "MMEM:STOR:SNP": return Store(value, Encoding.ASCII.GetBytes(Touchstone()));
                case "MMEM:TRAN": return Store(value, block);
                case "MMEM:MDIR":
                    string dir = FilePath(value);
                    if (!Directories.Contains(Parent(dir)))
                        return Error(-256, "File name not found");
                    Directories.Add(dir);
                    break;
                case "MMEM:DEL":
                    string path = FilePath(value);
                    if (!Files.Remove(path) && !Directories.Remove(path))
                        return Error(-256, "File name not found");
                    break;
                default:
                    if (value.Length > 0)
                        Settings[key] = value;
                    break;
            }
            return null;
        }

        private string Query(string pattern, string key, string arg, string[] entry)
        {
            string[] n = Numbers(key);
            switch (pattern)
            {
                case "SYST:ERR": return m_errors.Count > 0 ? m_errors.Dequeue() : "+0,\"No error\"";
                case "SENS#:FREQ:CENT": return ((Num("SENS" + n[0] + ":FREQ:STAR") + Num("SENS" + n[0] + ":FREQ:STOP")) / 2).ToString("R", C);
                case "SENS#:FREQ:SPAN": return (Num("SENS" + n[0] + ":FREQ:STOP") - Num("SENS" + n[0] + ":FREQ:STAR")).ToString("R", C);
                case "SENS#:FREQ:DATA": return Join(Frequencies(n[0]));
                case "CALC#:TRAC#:DATA:FDAT": return Trace(n[0], n[1]);
                case "CALC#:TRAC#:MARK#:Y":
                    double[] f = Frequencies(n[0]), d = Values(Trace(n[0], n[1]));
                    double x = Num(key.Replace(":Y", ":X"));
                    int i = Array.IndexOf(f, f.OrderBy(v => Math.Abs(v - x)).First());
                    return Join(new[] { d[2 * i], d[2 * i + 1] });
                case "CALC#:TRAC#:LIM:FAIL":
                    double[,] limits = Limits(n[0], n[1]);
                    double[] y = Primary(n[0], n[1]);
                    return Get(key.Replace("FAIL", "STAT")) == "1" && y.Where((v, j) => v > limits[j, 0] || v < limits[j, 1]).Any() ? "1" : "0";
                case "CALC#:TRAC#:LIM:REP:ALL":
                    double[,] l = Limits(n[0], n[1]);
                    return Join(Enumerable.Range(0, l.Length).Select(j => l[j / 2, j % 2]).Select(v => double.IsInfinity(v) ? 0 : v));
                case "CALC#:TRAC#:MST:DATA":
                    double[] p = Primary(n[0], n[1]);
                    double mean = p.Average();
                    return Join(new[] { mean, Math.Sqrt(p.Average(v => (v - mean) * (v - mean))), p.Max() - p.Min() });
                case "MMEM:CAT":
                    string dir = FilePath(arg);
                    if (!Directories.Contains(dir))
                        return "\"0,0\"";
                    var files = Files.Where(e => Parent(e.Key) == dir).Select(e => new { Name = e.Key, Type = "", Size = e.Value.Length })
                        .Concat(Directories.Where(e => Parent(e) == dir).Select(e => new { Name = e, Type = "DIR", Size = 0 })).ToList();
                    long used = Files.Values.Sum(v => (long)v.Length);
                    return "\"" + used + "," + (Capacity - used) + string.Concat(files.Select(e => "," + e.Name.Substring(dir.Length + 1) + "," + e.Type + "," + e.Size)) + "\"";
                case "MMEM:TRAN":
                    byte[] data;
                    if (Parse("s", arg) == null || !Files.TryGetValue(FilePath(arg), out data))
                    {
                        Error(-256, "File name not found");
                        return null;
                    }
                    string length = data.Length.ToString(C);
                    return "#" + length.Length + length + Latin1.GetString(data);
                // A setting's query returns the text it was set with, so 1E9 stays 1E9, where the
                // analyser answers in its own number format.
                default: return Get(key);
            }
        }

        private byte[] Error(int code, string text)
        {
            m_errors.Enqueue(code + ",\"" + text + "\"");
            return null;
        }

        /// <summary>The value set under the key, else the default of its header.</summary>
        private string Get(string key)
        {
            string value;
            if (Settings.TryGetValue(key, out value))
                return value;
            if (key == "ACT")
                return "1";
            string[] entry = Headers[Regex.Replace(Regex.Replace(key, "^KIT[0-9]+:", ""), "[0-9]+", "#")];
            return entry.Length > 2 ? entry[2] : entry[1] == "s" ? "\"\"" : entry[1] == "n" || entry[1] == "b" ? "0" : "";
        }

        private double Num(string key) { return double.Parse(Get(key), C); }
        private static double[] Values(string list) { return list.Split(',').Select(v => double.Parse(v, C)).ToArray(); }
        private static string Join(IEnumerable<double> values) { return string.Join(",", values.Select(v => v.ToString("R", C))); }
        private static string[] Numbers(string key) { return Regex.Matches(key, "[0-9]+").Cast<Match>().Select(m => m.Value).ToArray(); }

        /// <summary>The stimulus points: a linear sweep from start to stop.</summary>
        private double[] Frequencies(string channel)
        {
            int points = (int)Num("SENS" + channel + ":SWE:POIN");
            double start = Num("SENS" + channel + ":FREQ:STAR"), stop = Num("SENS" + channel + ":FREQ:STOP");
            return Enumerable.Range(0, points).Select(i => points == 1 ? start : start + (stop - start) * i / (points - 1)).ToArray();
        }

        /// <summary>A simulated measurement: 0.5 dB loss per GHz, with a zero secondary value.</summary>
        private string Measure(string channel)
        {
            return Join(Frequencies(channel).SelectMany(f => new[] { -0.5 * f / 1e9, 0 }));
        }

        private string Trace(string channel, string trace)
        {
            string data;
            return Settings.TryGetValue("CALC" + channel + ":TRAC" + trace + ":DATA:FDAT", out data) ? data : Measure(channel);
        }

        private double[] Primary(string channel, string trace)
        {
            return Values(Trace(channel, trace)).Where((v, i) => i % 2 == 0).ToArray();
        }

        /// <summary>Upper and lower limit at each point from the limit table (n, then type, f1, f2, r1, r2 per segment).</summary>
        private double[,] Limits(string channel, string trace)
        {
            double[] f = Frequencies(channel), table = Values(Get("CALC" + channel + ":TRAC" + trace + ":LIM:DATA"));
            double[,] limits = new double[f.Length, 2];
            for (int i = 0; i < f.Length; i++)
            {
                limits[i, 0] = double.PositiveInfinity;
                limits[i, 1] = double.NegativeInfinity;
                for (int s = 0; s < (int)table[0]; s++)
                {
                    double type = table[1 + 5 * s], f1 = table[2 + 5 * s], f2 = table[3 + 5 * s], r1 = table[4 + 5 * s], r2 = table[5 + 5 * s];
                    if ((type == 1 || type == 2) && f[i] >= f1 && f[i] <= f2)
                        limits[i, (int)type - 1] = f2 == f1 ? r1 : r1 + (r2 - r1) * (f[i] - f1) / (f2 - f1);
                }
            }
            return limits;
        }

        private static string FilePath(string quoted)
        {
            string path = Regex.Replace(quoted.Trim('"').Replace('/', '\\'), @"\\+", "\\").TrimEnd('\\').ToUpperInvariant();
            return path.Contains(":") ? path : "D:\\" + path;
        }

        private static string Parent(string path)
        {
            return path.Contains("\\") ? path.Substring(0, path.LastIndexOf('\\')) : "";
        }

        private byte[] Store(string quoted, byte[] data)
        {
            string path = FilePath(quoted);
            if (!Directories.Contains(Parent(path)))
                return Error(-256, "File name not found");
            Files[path] = data;
            return null;
        }

        /// <summary>Settings under the prefix as "key=value" lines, the prefix left out.</summary>
        private string Dump(string prefix)
        {
            return string.Concat(Settings.Where(e => e.Key.StartsWith(prefix)).Select(e => e.Key.Substring(prefix.Length) + "=" + e.Value + "\n"));
        }

        private void Restore(string quoted, string prefix)
        {
            foreach (string k in Settings.Keys.Where(k => k.StartsWith(prefix)).ToList())
                Settings.Remove(k);
            foreach (string line in Encoding.UTF8.GetString(Files[FilePath(quoted)]).Split('\n').Where(l => l.Contains("=")))
                Settings[prefix + line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
        }

        /// <summary>The screen as a PNG: the active channel's first trace over its sweep.</summary>
        private byte[] Screen()
        {
            double[] y = Primary(Get("ACT"), "1");
            using (Bitmap bitmap = new Bitmap(400, 300))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (MemoryStream png = new MemoryStream())
            {
                g.Clear(Color.Black);
                double min = y.Min(), range = Math.Max(y.Max() - min, 1e-9);
                PointF[] points = y.Select((v, i) => new PointF(10 + 380f * i / Math.Max(y.Length - 1, 1), (float)(290 - 280 * (v - min) / range))).ToArray();
                if (points.Length > 1)
                    g.DrawLines(Pens.Yellow, points);
                bitmap.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        /// <summary>A Touchstone file of the active channel: frequency and the first trace's two values per point.</summary>
        private string Touchstone()
        {
            string c = Get("ACT");
            double[] f = Frequencies(c), d = Values(Trace(c, "1"));
            // Each point holds one pair from the first trace, whatever ports
            // MMEM:STOR:SNP:TYPE:S2P names, where a two-port Touchstone file from the analyser
            // holds all four S-parameters.
            return "! ports " + Get("MMEM:STOR:SNP:TYPE:S2P") + "\n# HZ S " + Get("MMEM:STOR:SNP:FORM") + " R 50\n"
                + string.Concat(f.Select((v, i) => Join(new[] { v, d[2 * i], d[2 * i + 1] }).Replace(',', ' ') + "\n"));
        }
    }
}
