/*
 * Exercises the network analyzer driver against an in-process simulated instrument, so every test
 * runs without hardware. xUnit builds a new instance per test, so each test gets its own
 * simulator, driver connection and temporary folder path. Tests verify behaviour in three ways:
 * through the driver's own getters, by reading the value the simulator stored under a SCPI header,
 * or by comparing the exact command log in ena.Received. Dispose tears down in reverse order of
 * setup.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TelbeRen.ValiFrame.Devices;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class E50xxTests : IDisposable
    {
        /// <summary>
        /// The simulator is given 0 here, and the constructor connects to whatever port it then
        /// reports in ena.Port.
        /// </summary>
        readonly EnaDevice ena = new EnaDevice(0);
        /// <summary>
        /// The driver comes from Plugin.Create by its plugin identifier string rather than from a
        /// constructor call.
        /// </summary>
        readonly VFAgE50xx vna = Plugin.Create<VFAgE50xx>("014_TelbeRenValiFrameInstruments");
        /// <summary>
        /// Only the path is built here; it ends in a separator so tests can append file names
        /// directly, and only tests that need it create the folder.
        /// </summary>
        readonly string pc = Path.Combine(Path.GetTempPath(), "e50xx-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public E50xxTests()
        {
            // The simulator's port is put into a raw socket resource string on the loopback
            // address, with a 5 second timeout.
            vna.Connect("TCPIP0::127.0.0.1::" + ena.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
        }

        /// <summary>
        /// The driver disconnects while the simulator is still listening. The folder is deleted
        /// recursively, and only if a test created it.
        /// </summary>
        public void Dispose()
        {
            vna.Disconnect();
            ena.Dispose();
            if (Directory.Exists(pc))
                Directory.Delete(pc, true);
        }

        /// <summary>
        /// Returns the simulator's stored text for a header, so assertions compare strings, with
        /// booleans stored as "1" and enum values in full upper case.
        /// </summary>
        string Set(string key) { return ena.Settings[key]; }

        /// <summary>
        /// Under de-DE the decimal separator is a comma, so any number the driver formats or parses
        /// with the current culture would change or break inside job. The finally block restores
        /// the culture even when an assertion in job throws.
        /// </summary>
        static void InCommaCulture(Action job)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { job(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void IdentityOptionsAndLimits()
        {
            Assert.Equal("E5071C", vna.Model);
            Assert.StartsWith("Keysight Technologies,E5071C,", vna.GetProductInfo());
            Assert.Equal("480,TDR,008,010", vna.GetOptionsInstalled());
            Assert.Equal(300000, vna.GetInstrumentMinFrequency());
            Assert.Equal(20e9, vna.GetInstrumentMaxFrequency());
            // Received logs every command since the simulator started, connect included. This
            // exact list therefore also proves that none of these calls sent anything extra, such
            // as an error query.
            Assert.Equal(new[] { "*IDN?", "*IDN?", "*OPT?", ":SERV:SWE:FREQ:MIN?", ":SERV:SWE:FREQ:MAX?" }, ena.Received);
        }

        [Fact]
        public void SweepAndStimulus()
        {
            vna.SetParameterCount(1, 2);
            vna.SetParameterType(1, 2, EnaSingleEndedFrequencyParamE.S21);
            vna.SetFrequencySweepRange(1, 1e9, 3e9, SweepE.LOGarithmic, 11);
            // The centre of 1 GHz to 3 GHz is (1e9 + 3e9) / 2 = 2e9.
            Assert.Equal(2e9, vna.GetFrequencyCenter(1));
            vna.SetFrequencySpan(1, 1e9);
            // A 1 GHz span around the unchanged 2 GHz centre gives a start of 2e9 - 0.5e9 and a
            // stop of 2e9 + 0.5e9.
            Assert.Equal(1.5e9, vna.GetFrequencyStart(1));
            Assert.Equal(2.5e9, vna.GetFrequencyStop(1));
            vna.SetBandwidthResolution(1, 1000);
            Assert.Equal(1000, vna.GetBandwidthResolution(1));
            vna.SetPowerLevel(1, -5);
            vna.SetResultFormat(1, 2, EnaFreqResultFormatE.PHASe);
            vna.SetTransformationTimeState(1, true);
            vna.SetTimeStart(1, 2, -2e-9);
            Assert.Equal(-2e-9, vna.GetTimeStart(1, 2));
            // Enum arguments are stored under their full upper-case names, for example LOGarithmic
            // becomes "LOGARITHMIC", and true becomes "1".
            Assert.Equal(new[] { "2", "S21", "11", "LOGARITHMIC", "-5", "PHASE", "1" }, new[] { "CALC1:PAR:COUN", "CALC1:PAR2:DEF", "SENS1:SWE:POIN",
                "SENS1:SWE:TYPE", "SOUR1:POW:LEV:IMM:AMPL", "CALC1:TRAC2:FORM", "CALC1:SEL:TRAN:TIME:STAT" }.Select(Set));
        }

        [Fact]
        public void TriggerAndSingleSweep()
        {
            vna.SetFrequencySweepRange(1, 1e9, 3e9, SweepE.LINear, 3);
            vna.SetInitiateChannel(1, false);
            vna.SetTriggerSource(EnaTriggerSourceE.BUS);
            vna.SetSingleTrigger();
            // Skip(9) drops the commands sent before SetInitiateChannel. The rest shows that each
            // setter is followed by :SYST:ERR?, and that switching continuous mode off and the
            // single trigger each end with *OPC?.
            Assert.Equal(new[] { ":INIT1:CONT OFF", ":SYST:ERR?", "*OPC?", ":TRIG:SEQ:SOUR BUS", ":SYST:ERR?", ":TRIG:SEQ:SING", ":SYST:ERR?", "*OPC?" }, ena.Received.Skip(9));
            // The simulator fills trace 1 on the single sweep: three points give six numbers, two
            // per point.
            Assert.Equal("-0.5,0,-1,0,-1.5,0", Set("CALC1:TRAC1:DATA:FDAT"));
            Assert.Equal("BUS", Set("TRIG:SEQ:SOUR"));
        }

        [Fact]
        public void Display()
        {
            vna.SetTitle(2, "Insertion loss");
            vna.SetDisplaySplit(EnaSplitModeE.D1_2);
            vna.SetChannelSplit(2, EnaSplitModeE.D12_34);
            vna.SetRefDivisionLine(2, 1, -20);
            vna.SetScaleDivision(2, 1, 5);
            vna.SetRefPosition(2, 1, 8);
            vna.SetNumberDivisions(2, 12);
            vna.SetActiveChannel(2);
            vna.SetChannelMax(true);
            // Setting a title stores it quoted and also switches the title state on ("1").
            Assert.Equal(new[] { "\"Insertion loss\"", "1", "D1_2", "D12_34", "-20", "5", "8", "12", "2", "1" }, new[] { "DISP:WIND2:TITL:DATA", "DISP:WIND2:TITL:STAT",
                "DISP:SPL", "DISP:WIND2:SPL", "DISP:WIND2:TRAC1:Y:SCAL:RLEV", "DISP:WIND2:TRAC1:Y:SCAL:PDIV", "DISP:WIND2:TRAC1:Y:SCAL:RPOS", "DISP:WIND2:Y:DIV", "ACT", "DISP:MAX" }.Select(Set));
        }

        [Fact]
        public void TraceDataAndAxes()
        {
            vna.SetFrequencySweepRange(1, 1e9, 2e9, SweepE.LINear, 3);
            // Six values for three points, so each point carries a pair of numbers.
            vna.SetTraceData(1, 1, new[] { -1.5, 0, -2.25, 0.5, -3, 1 });
            Assert.Equal("-1.5,0,-2.25,0.5,-3,1", Set("CALC1:TRAC1:DATA:FDAT"));
            Assert.Equal(new[] { -1.5, 0, -2.25, 0.5, -3, 1 }, vna.GetTraceData(1, 1));
            // Three linear points from 1 GHz to 2 GHz are spaced (2e9 - 1e9) / 2 = 0.5e9 apart.
            Assert.Equal(new[] { 1e9, 1.5e9, 2e9 }, vna.GetChannelFrequency(1));
            Assert.Equal(new[] { -1e-8, 0, 1e-8 }, vna.GetChannelTime(1, 1));
            // Repeating under de-DE checks that the text sent and parsed still uses dots, with
            // commas only as value separators.
            InCommaCulture(() =>
            {
                vna.SetTraceData(1, 1, new[] { -1.5, 0, -2.25, 0.5, -3, 1 });
                Assert.Equal("-1.5,0,-2.25,0.5,-3,1", Set("CALC1:TRAC1:DATA:FDAT"));
                Assert.Equal(new[] { -1.5, 0, -2.25, 0.5, -3, 1 }, vna.GetTraceData(1, 1));
                vna.SetTimeStart(1, 1, -2.5e-9);
                // The simulator keeps the exact text sent, so this pins down exponent form with a
                // dot.
                Assert.Equal("-2.5E-09", Set("CALC1:TRAC1:TRAN:TIME:STAR"));
            });
        }

        [Fact]
        public void MarkersAndSearch()
        {
            vna.SetFrequencySweepRange(1, 1e9, 2e9, SweepE.LINear, 3);
            vna.SetTraceData(1, 1, new[] { -1.5, 0, -0.5, 0.5, -3, 1 });
            vna.SetMarkerState(1, 1, 2, true);
            vna.SetMarkerValueX(1, 1, 2, 2e9);
            // 2 GHz is the third of the three points, so the marker reads the third pair, (-3, 1).
            Assert.Equal(new[] { -3.0, 1 }, vna.GetMarkerValueY(1, 1, 2));
            vna.SetMarkerSearchType(1, 1, 2, EnaMarkerSearchTypeE.MAXimum);
            vna.ExecuteMarkerSearch(1, 1, 2);
            // The first values are -1.5, -0.5 and -3. The maximum, -0.5, sits at the second point,
            // 1.5 GHz.
            Assert.Equal(1.5e9, vna.GetMarkerValueX(1, 1, 2));
            vna.SetMarkerSearchRangeValues(1, 1e9, 1.2e9);
            // The search range start and stop are sent as whole numbers, with no exponent.
            Assert.Equal(new[] { "1", "MAXIMUM", "1000000000", "1200000000" }, new[] { "CALC1:TRAC1:MARK2:STAT", "CALC1:TRAC1:MARK2:FUNC:TYPE",
                "CALC1:MARK:FUNC:DOM:STAR", "CALC1:MARK:FUNC:DOM:STOP" }.Select(Set));
        }

        [Fact]
        public void MaskLimitTest()
        {
            vna.SetFrequencySweepRange(1, 1e9, 3e9, SweepE.LINear, 3);
            vna.SetTraceData(1, 1, new[] { -1.0, 0, -2, 0, -3, 0 });
            // The first number is the segment count, 2, followed by five values per segment: type,
            // start and stop frequency, start and stop value. Segment 1 is type 1 from 0 down to
            // -2; segment 2 is type 2, flat at -4.
            vna.SetMaskLimit(1, 1, new[] { 2, 1, 1e9, 3e9, 0, -2, 2, 1e9, 3e9, -4, -4 });
            Assert.Equal("2,1,1000000000,3000000000,0,-2,2,1000000000,3000000000,-4,-4", Set("CALC1:TRAC1:LIM:DATA"));
            // Read back as a 5-by-count matrix with one column per segment, in the same five-value
            // order.
            Assert.Equal(new double[,] { { 1, 2 }, { 1e9, 1e9 }, { 3e9, 3e9 }, { 0, -4 }, { -2, -4 } }, vna.GetMaskLimit(1, 1));
            vna.SetLimitTestState(1, 1, true);
            // The trace's first values are -1, -2 and -3. The type-1 line at those frequencies is
            // 0, -1 and -2, and the type-2 line is -4, so every point lies between them.
            Assert.True(vna.GetLimitTestResult(1, 1));
            // Per point, the type-1 value then the type-2 value, interpolated along the segments:
            // (0, -4), (-1, -4), (-2, -4).
            Assert.Equal(new double[] { 0, -4, -1, -4, -2, -4 }, vna.GetLimitPoints(1, 1));
            vna.SetMaskLimit(1, 1, new[] { 1, 2, 1e9, 3e9, -2.5, -2.5 });
            // A single type-2 segment flat at -2.5: the third point's -3 is below it, so the test
            // fails.
            Assert.False(vna.GetLimitTestResult(1, 1));
            // Row 3 of column 0 is the segment's start value, parsed correctly even under a comma
            // culture.
            InCommaCulture(() => Assert.Equal(-2.5, vna.GetMaskLimit(1, 1)[3, 0]));
        }

        [Fact]
        public void Calibration()
        {
            vna.RunVnaEcal(1, 2);
            vna.Set4PortSOLTCal(1);
            vna.Set4PortSOLTOpen(1, 3);
            vna.Set4PortSOLTThru(1, 1, 2);
            vna.Set4PortTRLLine(1, 3, 4);
            vna.Set4PortSubClass(1, 2);
            Assert.True(vna.CalculateCalCoefficients(1));
            vna.FreqThruCal(2, 1, 2);
            vna.FreqThruCalSave(2);
            vna.SetPortExtensionState(1, true);
            Assert.Equal(0, vna.GetPortExtesionValue(1, 1));
            // ECAL and the 4-port SOLT method store their port lists. Computing the coefficients
            // turns correction on for channel 1, and the thru calibration on channel 2 leaves
            // channel 2's correction on.
            Assert.Equal(new[] { "1,2", "1,2,3,4", "3", "1,2", "3,4", "2", "1", "1", "1" }, new[] { "SENS1:CORR:COLL:ECAL:SOLT2", "SENS1:CORR:COLL:METH:SOLT4",
                "SENS1:CORR:COLL:OPEN", "SENS1:CORR:COLL:THRU", "SENS1:CORR:COLL:TRLL", "SENS1:CORR:COLL:SUBC", "SENS1:CORR:STAT", "SENS2:CORR:STAT", "SENS1:CORR:EXT:STAT" }.Select(Set));
            // The simulator upper-cases file paths and joins folder and file with a backslash.
            vna.SaveCalibration(@"D:\VF\Cal", "cal1.sta");
            Assert.Contains(@"D:\VF\CAL\CAL1.STA", ena.Files.Keys);
            vna.SetPointCount(1, 11);
            vna.SetCorrectionState(1, false);
            vna.LoadCalibration(@"D:\VF\Cal", "cal1.sta");
            // The saved state had 201 points and correction on. Loading it overrides the 11 points
            // and the correction switch-off made after saving.
            Assert.Equal(201, vna.GetPointCount(1));
            Assert.Equal("1", Set("SENS1:CORR:STAT"));
        }

        [Fact]
        public void CalKitsByNumberAndName()
        {
            // Kit setters that follow act on the selected kit, which is why their headers carry
            // the KIT5 prefix.
            vna.SelectCalKit(1, 5);
            vna.SetCalKitName(1, "MyKit");
            vna.SetCalKitStandardLabel(1, 3, "Open3");
            vna.SetCalKitStandardType(1, 3, EnaCalKitStandardTypeE.OPEN);
            vna.SetCalKitOffsetZ0(1, 3, 75);
            vna.SelectCalKit(1, 1);
            Assert.Equal("\"\"", vna.GetCalKitName(1));
            // Selecting by name ignores case: "mykit" finds kit 5, named "MyKit", and returns
            // true.
            Assert.True(vna.SelectCalKit(1, "mykit"));
            Assert.Equal("\"MyKit\"", vna.GetCalKitName(1));
            Assert.Equal("Open3", vna.GetCalKitStandardLabel(1, 3));
            // The label "Open3" is resolved to standard number 3 and written as the pair "1,3".
            vna.SetCalKitOpen(1, 2, 1, "Open3");
            Assert.Equal(new[] { "5", "2", "1,3", "OPEN", "75" }, new[] { "SENS1:CORR:COLL:CKIT", "KIT5:SENS1:CORR:COLL:CKIT:ORD:SEL",
                "KIT5:SENS1:CORR:COLL:CKIT:ORD:OPEN", "KIT5:SENS1:CORR:COLL:CKIT:STAN3:TYPE", "KIT5:SENS1:CORR:COLL:CKIT:STAN3:Z0" }.Select(Set));
            vna.ExportCalKit(1, "MyKit", @"D:\Kits", "my.ckx");
            vna.ImportCalKit(7, @"D:\Kits", "my.ckx");
            // Exporting kit "MyKit" and importing the file into kit 7 carries its name across.
            Assert.Equal("\"MyKit\"", Set("KIT7:SENS1:CORR:COLL:CKIT:LAB"));
            Assert.False(vna.SelectCalKit(1, "Other"));
        }

        [Fact]
        public void FixtureSimulatorDeEmbeddingAndMatching()
        {
            Directory.CreateDirectory(pc);
            // A minimal Touchstone header is enough content to transfer and load.
            File.WriteAllText(pc + "fix.s2p", "# HZ S RI R 50\n");
            vna.TransferFileToENA(pc, @"D:\", "fix.s2p");
            vna.SetFSimulatorState(1, true);
            vna.SetFSimulatorBalanceDevice(1, EnaBalanceDeviceE.BBALanced);
            vna.SetFSimulatorBalancedTopology(1, new double[] { 1, 3, 2, 4 });
            vna.SetFrequencyParam(1, 1, EnaFrequencyParamE.SDD21);
            vna.SetZConversionRealImp(1, 2, 100);
            vna.LoadDeEmbeddingFile(1, 1, @"D:\", "fix.s2p");
            vna.SetFSimDeEmbeddingTopology(1, EnaEmbedTopologyE.B);
            vna.SetPortMatchingType(1, 2, EnaPortMatchingTypeE.SLPC);
            // Topology numbers are written as a comma list. Loading a de-embedding file stores its
            // quoted path and switches port 1 to USER de-embedding. The expected path uses
            // Path.Combine, not a literal, so it matches the separator the host platform adds.
            Assert.Equal(new[] { "1", "BBALANCED", "1,3,2,4", "SDD21", "100", "\"" + Path.Combine(@"D:\", "fix.s2p") + "\"", "USER", "B", "SLPC" }, new[] { "CALC1:FSIM:STAT", "CALC1:FSIM:BAL:DEV",
                "CALC1:FSIM:BAL:TOP:BBAL", "CALC1:FSIM:BAL:PAR1:BBAL:DEF", "CALC1:FSIM:SEND:ZCON:PORT2:REAL", "CALC1:FSIM:SEND:DEEM:PORT1:USER:FIL",
                "CALC1:FSIM:SEND:DEEM:PORT1", "CALC1:FSIM:EMB:TYPE", "CALC1:FSIM:SEND:PMC:PORT2" }.Select(Set));
        }

        [Fact]
        public void FilesAndScreenImages()
        {
            Directory.CreateDirectory(pc);
            // Includes 0 and 255 so that a text-mode transfer would corrupt the bytes.
            File.WriteAllBytes(pc + "data.bin", new byte[] { 0, 10, 35, 200, 255 });
            vna.CreateDirectory(@"D:\A\B");
            Assert.Contains(@"D:\A\B", ena.Directories);
            vna.TransferFileToENA(pc, @"D:\A\B", "data.bin");
            // The listing names the file in upper case.
            Assert.Equal("\"5,999999995,DATA.BIN,,5\"", vna.GetDirectoryInfo(@"D:\A\B"));
            Assert.True(vna.TransferFileToPC(@"D:\A\B", pc + "back", "data.bin"));
            // The copy lands in a "back" subfolder of the temporary folder, and every byte must
            // survive the round trip.
            Assert.Equal(new byte[] { 0, 10, 35, 200, 255 }, File.ReadAllBytes(pc + "back/data.bin"));
            vna.SetDeEmbeddingPorts(1, 1, 3);
            Assert.Equal("1,3", Set("MMEM:STOR:SNP:TYPE:S2P"));
            using (Image trace = vna.GetTraceImage(1, 1, "trace"))
                Assert.Equal(400, trace.Width);
            Assert.NotNull(vna.GetChannelImage(1, "chan"));
            // Taking the channel image leaves the display's maximize setting off as its
            // second-to-last command.
            Assert.Equal(":DISP:MAX OFF", ena.Received[ena.Received.Count - 2]);
            using (Image shot = vna.TransferImageToPC(1, @"D:\", pc, "screen.png"))
                Assert.Equal(300, shot.Height);
            using (Image saved = Image.FromFile(pc + "screen.png"))
                Assert.Equal(300, saved.Height);
            // The screen image copied to the PC leaves no file in the simulator, while the trace
            // image file from GetTraceImage remains.
            Assert.DoesNotContain(@"D:\SCREEN.PNG", ena.Files.Keys);
            Assert.Contains(@"D:\TRACE.PNG", ena.Files.Keys);
        }

        [Fact]
        public void StatisticsAndEquations()
        {
            vna.SetPointCount(1, 4);
            vna.SetTraceData(1, 2, new[] { 1.0, 0, 3, 0, 1, 0, 3, 0 });
            vna.SetStatisticsState(1, 2, true);
            // The first values 1, 3, 1, 3 fit a mean of 2, a population standard deviation of 1
            // and a peak-to-peak of 2.
            Assert.Equal(new[] { 2.0, 1, 2 }, vna.GetStatisticsData(1, 2));
            vna.SetEquationEditorText(1, 2, "S21/S11");
            vna.SetEquationEditorState(1, 2, true);
            Assert.Equal(new[] { "1", "\"S21/S11\"", "1" }, new[] { "CALC1:TRAC2:MST", "CALC1:TRAC2:EQU:TEXT", "CALC1:TRAC2:EQU:STAT" }.Select(Set));
        }

        [Fact]
        public void InstrumentErrorsReachTheCaller()
        {
            // The simulator rejects the missing state file with error -256, and its code reaches
            // the caller inside a VFInstrumentException.
            var e = Assert.Throws<VFInstrumentException>(() => vna.LoadCalibration(@"D:\VF\Cal", "missing.sta"));
            Assert.Contains("-256", e.Message);
            // Assert.Throws matches the exact type, so this failure must surface as a plain
            // Exception whose message names the file.
            var wrapped = Assert.Throws<Exception>(() => vna.LoadDeEmbeddingDiffFile(1, 1, @"D:\", "fix.s4p"));
            Assert.Equal("Failed to read file 'fix.s4p'", wrapped.Message);
        }
    }
}
