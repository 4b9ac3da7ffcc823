/*
 * Verifies the PCIe connection diagrams. Each test writes settings as "Member=value;" text, which
 * Config turns into the XML the generator reads, and PCIeConnections builds a VFConnectionSetup
 * from it. The result is checked through two flattened views: every wire as "from -> to colour",
 * collected recursively through instrument groups, and every instruction line cut out of the RTF
 * description. Other tests check wire end geometry, the lane-by-lane switch matrix, round-tripping
 * of the configuration, and the rejection of unsupported diagrams, generators and switch setups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class PCIeConnectionsTests
    {
        /// <summary>
        /// Appended to most settings, these channel names reappear in the generated instructions,
        /// for example "Use channel M1.DataOut1".
        /// </summary>
        const string Channels = "CoupledAwgOutputChannelIdentifiers=;DataGeneratorOutputChannelName=M1.DataOut1;DataGeneratorInputChannelName=M1.DataIn1;";

        /// <summary>The connection string for "Member=value;..." settings.</summary>
        internal static string Config(string settings)
        {
            // Empty entries are removed, so a trailing ';' is harmless. Each entry splits on '='
            // and only the first two pieces are used. Values are inserted unescaped, which lets
            // Lanes pass nested <boolean> elements straight into the XML.
            return "<PCIeConnectionConfiguration>" + string.Concat(settings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Split('=')).Select(s => "<" + s[0] + ">" + s[1] + "</" + s[0] + ">")) + "</PCIeConnectionConfiguration>";
        }

        internal static VFConnectionSetup Setup(string settings)
        {
            return new PCIeConnections(Path.GetTempPath()).CreateConnectionSetup(Config(settings));
        }

        /// <summary>Every wire, as "from -> to colour", through all groups.</summary>
        internal static List<string> Wires(IEnumerable<VFDrawingObject> objects)
        {
            // LineColor.Name yields colour names such as "Black" or "Orange".
            return Connections(objects).Select(wire => wire.From.Name + " -> " + wire.To.Name + " " + wire.LineColor.Name).ToList();
        }

        /// <summary>Every wire, through all groups.</summary>
        static IEnumerable<VFConnection> Connections(IEnumerable<VFDrawingObject> objects)
        {
            // Instruments are walked recursively through their child objects, depth first, keeping
            // drawing order. Connections with no From end are skipped, and every other object is
            // ignored.
            return objects.SelectMany(o => o is VFDrawingInstrument ? Connections(((VFDrawingInstrument)o).DrawingObjects)
                : o is VFConnection && ((VFConnection)o).From != null ? new[] { (VFConnection)o } : Enumerable.Empty<VFConnection>());
        }

        internal static string[] Lines(VFConnectionSetup setup)
        {
            // The lazy match takes the text between each "\cfN " colour switch and the next \par,
            // so every instruction comes out as its own line. Any RTF codes inside it, such as \b,
            // are kept.
            return Regex.Matches(setup.Description, @"\\cf\d+ (.*?)\\par").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void CalibrationThroughCbbAndClbWiresGeneratorTraceBoardsAndScope()
        {
            VFConnectionSetup setup = Setup("DataGeneratorType=JBERT_M8020A;Version=Gen3;DiagramType=Calibration;DsoMode=Direct_1AndDirect_2;ChannelMode=Long_Channel;BoardSetup=CBB_CLB;" + Channels);
            Assert.Equal(new[]
            {
                "Out -> Long Data In+ Black", "Out -> Long Data In- Black",
                "Back Data Out+ -> Rx+ Blue", "Back Data Out- -> Rx- Blue", "Tx+ -> Ch1 Purple", "Tx- -> Ch3 Purple",
            }, Wires(setup.DrawingObjects));
            Assert.Equal(new[]
            {
                "- Use channel M1.DataOut1 of the M8020A as data output and M1.DataIn1 as data input.",
                "- Mount the N9398C blocking capacitors to DATA OUT and DATA OUT BAR of M8020A.",
                "- Connect the N9398C blocking capacitors to Long Data In+ and Long Data In- of N4915A-014 ISI Channel.",
                "- Connect Back Data Out+ and Back Data Out- of N4915A-014 ISI Channel to Rx+ and Rx- of Compliance Base Board Gen.3.",
                "- Plug the Compliance Load Board Gen.3 into the Compliance Base Board Gen.3.",
                "- Connect Tx+ and Tx- of Compliance Load Board Gen.3 to Ch1 and Ch3 of the DSAZ634A Oscilloscope. Use a 1m long phase matched Huber+Suhner SF104 cable pair (or equivalent).",
                "- Terminate all connectors as indicated.",
            }, Lines(setup));
            // This setup uses no picture.
            Assert.Equal("", setup.ImageName);
        }

        [Fact]
        public void CalibrationThroughChainedM8048ATracesDescribesTheJumper()
        {
            VFConnectionSetup setup = Setup("DataGeneratorType=JBERT_M8020A;Version=Gen3;DiagramType=Calibration;DsoMode=Direct_1;ChannelMode=Long_Channel;BoardSetup=CBB_CLB;PCIe3IsiTrace=M8048A_002;M8048AIsiChannel=Ch2_9inch;" + Channels);
            // Skip(2) passes over the two wires from the generator, and the next three wires
            // include the black jumper between the two chained trace sections.
            Assert.Equal(new[] { "14.4'' Back D+ -> 16.1'' Back D+ Black", "14.4'' Back D- -> 16.1'' Back D- Black", "16.1'' D+ -> Rx+ Blue" }, Wires(setup.DrawingObjects).Skip(2).Take(3));
            Assert.Equal(new[]
            {
                "- Connect the N9398C blocking capacitors to 14.4'' D+ and 14.4'' D- of M8048A ISI Channels.",
                "- Connect 14.4'' Back D+ and 14.4'' Back D- to 16.1'' Back D+ and 16.1'' Back D- of M8048A ISI Channels",
                "- Connect 16.1'' D+ and 16.1'' D- of M8048A ISI Channels to Rx+ and Rx- of Compliance Base Board Gen.3.",
            }, Lines(setup).Skip(2).Take(3));
        }

        [Fact]
        public void DirectCalibrationWiresGeneratorToScopeProbe()
        {
            VFConnectionSetup setup = Setup("DataGeneratorType=JBERT_M8040A;Version=Gen3;DiagramType=Calibration;DsoMode=Differential_1;BoardSetup=Asic_DUT_Cal_No_Replica;PCIe3IsiTrace=M8041A_0G5;" + Channels);
            // In Differential_1 scope mode the generator is wired to the probe inputs of scope
            // channel 1, not to direct channel inputs.
            Assert.Equal(new[] { "Out -> Ch1 Probe+ Blue", "Out -> Ch1 Probe- Blue" }, Wires(setup.DrawingObjects));
            Assert.Contains("- Connect the N9398F/G blocking capacitors to Ch1 Probe+ and Ch1 Probe- of the DSAZ634A Oscilloscope. Use the same Huber + Suhner PCI SF102E/11SK/11PC24/914mm or M8046A - 802 cable pair (or equivalent) that will be connected to the Rx lanes in the Rx tests.", Lines(setup));
        }

        [Fact]
        public void RxEndPointTestWiresClockTraceBoardAndPower()
        {
            VFConnectionSetup setup = Setup("DataGeneratorType=JBERT_M8040A;Version=Gen4;DiagramType=RxTest;BoardSetup=CBB_DUT;ClockMode=TrigRef;PCIe4IsiTrace=HwTrace;PCIe45HwIsiTraceNumber=3;PCIeProductType=GenericEndPoint;" + Channels);
            Assert.Equal(new[]
            {
                "Clk Out -> M8046A Clk In Orange", "Link Out -> M8046A Link In Orange",
                "Tx+ -> Rx+ Black", "Tx- -> Rx- Black",
                "Out -> Ref Clk+ Orange", "Out -> Ref Clk- Orange", "Out -> Rx+ Blue", "Out -> Rx- Blue",
                "Tx+ -> M1.DataIn1+ Black", "Tx- -> M1.DataIn1- Black", "Power Out -> Power Black",
            }, Wires(setup.DrawingObjects));
            string[] lines = Lines(setup);
            // The first line is about attenuators on the M8040A trigger outputs, used in TrigRef
            // clock mode.
            Assert.Equal("- Mount -6dB Attenuators to TRIG OUT and TRIG OUT BAR of the M8040A", lines[0]);
            // Skip(7) leaves the last five lines, which cover the trace, the board plug-in, the
            // fixture and the termination.
            Assert.Equal(new[]
            {
                "- Connect the N9398F/G blocking capacitors to Rx+ and Rx- of Var. ISI Pair No. 3.",
                "- Plug the AddIn Card DUT Gen.4 into the Compliance Base Board Gen.4.",
                "- Connect Tx+ and Tx- of Var. ISI Pair No. 3 to Rx+ and Rx- of test fixture.",
                "- Connect Tx+ and Tx- of test fixture to M8040A Data Inputs.",
                "- Terminate all connectors as indicated.",
            }, lines.Skip(7));
        }

        [Fact]
        public void RxRootComplexTestWithExternalClockWiresClockToTheDividersAndKeepsTheGeneratorText()
        {
            VFConnectionSetup setup = Setup("DataGeneratorType=JBERT_M8020A;Version=Gen3;DiagramType=RxTest;BoardSetup=CLB_DUT;PCIe3IsiTrace=M8041A_0G5;UseExtRefClkSource=true;UsePowerSwitch=true;PowerSwitchChannel=2;PCIeProductType=GenericRootComplex;" + Channels);
            List<string> wires = Wires(setup.DrawingObjects);
            // With an external reference clock, the first six wires run the clock source and the
            // power switch through the dividers to the fixture.
            Assert.Equal(new[] { "Clk Out+ -> In Black", "Clk Out- -> In Black", "Port 4 -> Ref Clk In Black", "Power In -> Power Out 2 Black", "Ref Clk+ -> Out Black", "Ref Clk- -> Out Black" }, wires.Take(6));
            // The fixture's power wire is drawn last.
            Assert.Equal("Power Out -> Power Black", wires.Last());
            Assert.Equal(new[]
            {
                "- Connect the reference clock input ports of test fixture to the Output of the Power Dividers.",
                "- Connect CLK OUT and CLK OUT BAR of the External Clock Source to the Power Dividers.",
                "- Use channel M1.DataOut1 of the M8020A as data output and M1.DataIn1 as data input.",
                "- Mount the N9398C blocking capacitors to DATA OUT and DATA OUT BAR of M8020A.",
                "- Connect Positive Output of the Power Dividers to M8020A REF CLK IN",
                "- Connect the N9398C blocking capacitors to Rx+ and Rx- of test fixture.",
                "- Plug the Compliance Load Board Gen.3 into the System DUT Gen 3.",
                "- Connect Tx+ and Tx- of test fixture to M8020A Data Inputs.",
                "- Connect Channel 2 of the Power Switch to the Power Supply",
                "- Terminate all connectors as indicated.",
            }, Lines(setup));
        }

        [Fact]
        public void LinkEqualizationTxTestWiresBothDividersToDutScopeAndGenerator()
        {
            VFConnectionSetup setup = Setup("DataGeneratorType=JBERT_M8020A;Version=Gen3;DiagramType=LinkEqTxTest;DsoMode=Direct_1AndDirect_2;BoardSetup=CBB_DUT;PCIe3IsiTrace=M8041A_0G5;IsEqTxTest=true;PCIeProductType=GenericEndPoint;UsePowerSwitch=true;PowerSwitchChannel=3;" + Channels);
            Assert.Equal(new[]
            {
                "Power In -> Power Out 3 Black", "Out -> In Black", "Out -> In Black", "Tx+ -> Port 4 Black", "Tx- -> Port 4 Black",
                "Secondary Out -> Ch1 Black", "Secondary Out -> Ch3 Black", "Secondary Out -> Ch2 Black", "Secondary Out -> Ch4 Black",
                "Out -> M1.DataIn1+ Black", "Out -> M1.DataIn1- Black", "Out -> Rx+ Black", "Out -> Rx- Black", "Power Out -> Power Black",
                "Out -> Ref Clk+ Orange", "Out -> Ref Clk- Orange", "Ctrl A Out -> Aux Trig In Orange",
            }, Wires(setup.DrawingObjects));
            // Skip(3).Take(9) picks out the divider, scope, attenuator and power switch lines of
            // the Tx link equalization setup.
            Assert.Equal(new[]
            {
                "- Connect the N9398C blocking capacitors to the inputs of the Rx 11636B Power Dividers.",
                "- Connect Tx+ and Tx- of test fixture to the inputs of the Tx 11636B or M8045A-803 Power Dividers.",
                "- Connect the secondary outputs of the Rx 11636B Power Dividers to Ch1 and Ch3 of the DSAZ634A Oscilloscope.",
                "- Connect the secondary outputs of the Tx 11636B or M8045A-803 Power Dividers to Ch2 and Ch4 of the DSAZ634A Oscilloscope.",
                "- Connect the outputs of the Tx 11636B or M8045A-803 Power Dividers to M8020A Data Inputs.",
                "- Mount -3dB Attenuators to the outputs of the Rx 11636B Power Dividers.",
                "- Mount Blocking Capacitors to the -3dB Attenuators",
                "- Connect the Blocking Capacitors to Rx+ and Rx- of test fixture.",
                "- Connect Channel 3 of the Power Switch to the Power Supply",
            }, Lines(setup).Skip(3).Take(9));
            // The regex keeps the RTF bold codes \b and \b0 around this line, so they are part of
            // the expected text.
            Assert.Equal(@"\b - Connect the M8020A Ctrl A Output to the Aux Trig In of the DSAZ634A Oscilloscope.\b0", Lines(setup)[15]);
        }

        [Theory]
        [InlineData("Version=Gen2;DiagramType=Calibration;BoardSetup=CBBR_CBB_CLB;", "- Plug the Compliance Load Board Gen.2 into the Compliance Base Board Gen.2")]
        [InlineData("Version=Gen2;DiagramType=RxTest;BoardSetup=CBBR_CBB_DUT;PCIeProductType=GenericEndPoint;", "- Plug the AddIn Card DUT Gen.2 (Device under Test) into the Compliance Base Board Gen.2")]
        [InlineData("Version=Gen2;DiagramType=RxTest;BoardSetup=CBBR_CBB_DUT;PCIeProductType=GenericEndPoint;RxSwitchModuleType=SP4T;", "- Connect Switch Rx+ and Rx- Outputs to Rx+ and Rx- of Compliance Base Board Gen.2.")]
        [InlineData("Version=Gen2;DiagramType=Calibration;BoardSetup=CBB_CLB;ChannelMode=Long_Channel;M8048AIsiChannel=Ch2_9inch;", "- Connect Back 9.4'' D+ and 9.4'' D- of M8048A ISI Channels to Rx+ and Rx- of Compliance Base Board Gen.2.")]
        [InlineData("Version=Gen4;DiagramType=Calibration;BoardSetup=Asic_DUT_Cal;PCIe45AsicFixture=SigPCIe4Cem;", "- Connect PCI-SIG Rev. 4 CEM Fixture Kit to ASIC replica channel.")]
        [InlineData("Version=Gen5;DiagramType=Calibration;BoardSetup=Asic_DUT_Cal;PCIe45AsicFixture=Generic;PCIe45HwIsiTraceNumber=3;RxSwitchModuleType=SP4T;", "- Connect CEM Connector Board with Lane No. 3 to Switch Rx+ and Rx- Inputs.")]
        [InlineData("Version=Gen4;DiagramType=Calibration;BoardSetup=CBB_CLB;PCIe45HwIsiTraceNumber=3;PCIe45MockTraceNumber=5;RxSwitchModuleType=SP4T;", "- Connect Tx+ and Tx- of Var. ISI Pair No. 3 to Switch Rx+ and Rx- Inputs.")]
        public void BoardSetupsDescribeTheirBoardsAndWireToWhereThePointsAre(string settings, string line)
        {
            // Each case adds its settings to an M8020A base with Direct_1 scope mode and the
            // shared channel names.
            VFConnectionSetup setup = Setup("DataGeneratorType=JBERT_M8020A;DsoMode=Direct_1;" + settings + Channels);
            Assert.Contains(line, Lines(setup));
            foreach (VFConnection wire in Connections(setup.DrawingObjects))
            {
                var end = wire.FinalPoints.Last();
                // A wire must end within 0.01 of its target, measured as |dx| + |dy|; an offset of
                // (0.004, 0.005) gives 0.009 and passes. The target's name is the failure message.
                Assert.True(Math.Abs(end.X - wire.To.FinalLocation.X) + Math.Abs(end.Y - wire.To.FinalLocation.Y) < 0.01, wire.To.Name);
            }
        }

        static string Lanes(int enabled)
        {
            // Builds 16 <boolean> entries, the first `enabled` of them true; Lanes(2) gives two
            // true values followed by fourteen false.
            return "EnabledLanes=" + string.Concat(Enumerable.Range(0, 16).Select(i => "<boolean>" + (i < enabled ? "true" : "false") + "</boolean>")) + ";";
        }

        /// <summary>
        /// Shared switch settings without module types, so each test must add those itself.
        /// </summary>
        const string Switch = "IsSwitchConnection=true;BoardSetup=CBB_CLB;CalibrationBoardType=AddInCard;RxSwitchModel=BIT_2100B;";

        [Fact]
        public void SwitchMatrixWiresOnePairPerEnabledLane()
        {
            VFConnectionSetup setup = Setup(Switch + "RxSwitchModuleType=SP4T;TxSwitchModuleType=SP4T;" + Lanes(4));
            List<string> wires = Wires(setup.DrawingObjects);
            // Four lanes give 4 × 2 Rx wires, 2 into the Rx switch, 4 × 2 Tx wires and 2 out of
            // the Tx switch, which is 20.
            Assert.Equal(20, wires.Count);
            Assert.Equal(new[] { "o1 -> Rxp0 Black", "o1 -> Rxn0 Black", "o2 -> Rxp1 Black" }, wires.Take(3));
            // Indexes 8 and 9 feed the Rx switch input, and the Tx lane wires start at index 10.
            Assert.Equal(new[] { "Datap -> i1 Black", "Datan -> i1 Black", "Txp0 -> o1 Black" }, wires.Skip(8).Take(3));
            Assert.Equal(new[] { "i1 -> Datap Black", "i1 -> Datan Black" }, wires.Skip(18));
            string[] lines = Lines(setup);
            Assert.Equal(10, lines.Length);
            // The fourth lane's line shows connectors numbered from 1 and channels from 0.
            Assert.Equal("- Connect Connector 4 of Rx Switch Modules to Channel 3 of CBB Rx.", lines[3]);
            Assert.Equal("- Connect Rx IN to Input of Rx Switch Modules", lines[4]);
            Assert.Equal("- Connect Channel 0 of CLB Tx to Connector 1 of Tx Switch Modules.", lines[5]);
            Assert.Equal("- Connect Output of Tx Switch Modules to TX OUT", lines[9]);
        }

        [Fact]
        public void AsicCalibrationSwitchWiresOutputOneToTheScope()
        {
            VFConnectionSetup setup = Setup("IsSwitchConnection=true;BoardSetup=Asic_DUT_Cal;RxSwitchModel=BIT_2100A;RxSwitchModuleType=SP6T;TxSwitchModuleType=SP8T;");
            // The ASIC calibration switch draws only the input pair and output 1 to the scope,
            // with no lane wiring.
            Assert.Equal(new[] { "Datap -> i1 Black", "Datan -> i1 Black", "o1 -> Datap Black", "o1 -> Datan Black" }, Wires(setup.DrawingObjects));
            Assert.Equal(new[] { "- Connect RX IN to Input of Rx Switch Modules.", "- Connect Channel 1 of Rx Switch Modules to Scope." }, Lines(setup));
        }

        [Fact]
        public void SwitchSetupsNeedModuleTypesAndEnoughOutputs()
        {
            // Without module types the setup is refused.
            Assert.Throws<NotSupportedException>(() => Setup(Switch + Lanes(1)));
            // Five lanes need a fifth output, o5, which an SP4T module does not have, so its name
            // appears in the message.
            var e = Assert.Throws<ArgumentException>(() => Setup(Switch + "RxSwitchModuleType=SP4T;TxSwitchModuleType=SP4T;" + Lanes(5)));
            Assert.Contains("'o5'", e.Message);
        }

        [Fact]
        public void ConfigurationStringGivesBackTheSameSettings()
        {
            var config = PCIeConnectionConfiguration.FromString(Config("DataGeneratorType=JBERT_M8040A;Version=Gen4;BoardSetup=CBB_DUT;PCIe45HwIsiTraceNumber=3;RedriverIdentifier=M3;" + Channels));
            // Changed after parsing, so the round trip must also write back the lane array.
            config.EnabledLanes[2] = true;
            PCIeConnectionConfiguration back = PCIeConnectionConfiguration.FromString(config.ToString());
            Assert.Equal(config.ToString(), back.ToString());
            Assert.Equal(PCIeConnections_VersionE.Gen4, back.Version);
            Assert.Equal(3, back.PCIe45HwIsiTraceNumber);
            // UseRedriver reads true even though only RedriverIdentifier was given.
            Assert.True(back.EnabledLanes[2] && back.UseRedriver);
        }

        [Fact]
        public void UnsupportedDiagramsAndGeneratorsAreRefused()
        {
            // The factory refuses the TxTest diagram type outright.
            Assert.Throws<NotSupportedException>(() => SetupGroupFactory.Get(new PCIeConnectionConfiguration { DiagramType = ConnectionDiagramTypeE.TxTest }));
            // The obsolete generator types do not even read back, so the default settings (JBERT_B) are drawn.
            var e = Assert.Throws<NotImplementedException>(() => Setup("DataGeneratorType=JBERT_B;Version=Gen3;DiagramType=RxTest;BoardSetup=CBB_DUT;" + Channels));
            // The exception message is the generator type name.
            Assert.Equal("JBERT_B", e.Message);
        }
    }
}
