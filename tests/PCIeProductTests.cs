/*
 * Exercises the PCIe product's helper types through their public members, building inputs in
 * memory and asserting exact outputs. The LTSSM tests turn a PCIeLtssmConfiguration into an XML
 * element through the Ltssm helper. The equalization test converts between presets,
 * pre-shoot/de-emphasis pairs and coefficient triples in both directions. The lane test drives one
 * PCIeLaneChannelMapping through initialization, redefinition, a refused change and a reset, in
 * that order. The licence test changes the static ProgramInformation.ProductGroup, and the
 * remaining tests use stubs of the RX interfaces, the PCIe 6 result records with Json.NET, and the
 * scope connection mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Instruments.PCIeShared;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class PCIeProductTests
    {
        /// <summary>
        /// Creates the element from a fresh XmlDocument without appending it; OuterXml still
        /// renders the detached element, so each call yields an independent element named by the
        /// configuration and filled for the given sequence type.
        /// </summary>
        static XmlElement Ltssm(PCIeLtssmConfiguration config, M8000SequenceTypeE type)
        {
            XmlElement element = new XmlDocument().CreateElement(config.ElementName);
            config.SetAttributes(element, type);
            return element;
        }

        [Fact]
        public void LtssmElementForGeneratorAndAnalyzer()
        {
            var config = new PCIeLtssmConfiguration();
            // A default configuration writes the full attribute set for the generator, whereas the
            // analyzer element gets only the capability attribute.
            Assert.Equal("<pcie3 dut=\"AddInCard\" triggerState=\"RecoveryEqualizationPhase3\" lane=\"0\" link=\"0\" linkEQ=\"Full\" capability=\"PCIe3\" dutRxPresetHint=\"Reserved\" generatorStartPreset=\"P4\" dutTxInitialPreset=\"P0\" dutTxTargetPreset=\"P0\" refClock=\"Common\" entryIntoLoopback=\"L0Recovery\" speedChangeControl=\"Bert\" calibratedPresets=\"false\" />",
                Ltssm(config, M8000SequenceTypeE.Generator).OuterXml);
            Assert.Equal("<pcie3 capability=\"PCIe3\" />", Ltssm(config, M8000SequenceTypeE.Analyzer).OuterXml);
            // Host maps to GenericRootComplex, and in the PCIe 6.0 element below the same Host is
            // written as dut="SystemBoard".
            Assert.Equal(PCIeProductTypeE.GenericRootComplex, PCIeLtssmConfiguration.ToProductType(PCIeDutTypeE.Host));

            // With Gen6UseDutTxTargetCursors set, dutTxTargetPreset64 becomes "Cursor" and the
            // three cursor values are written as attributes, while dutTxTargetPreset32 keeps its
            // default P0.
            config = new PCIeLtssmConfiguration { SpecVersion = PCIeSpecVersionE.V_6_0, DutType = PCIeDutTypeE.Host, Gen6UseDutTxTargetCursors = true,
                DutTxTargetPreCursor = 2, DutTxTargetMainCursor = 20, DutTxTargetPostCursor = 4 };
            XmlElement gen6 = Ltssm(config, M8000SequenceTypeE.Generator);
            Assert.Equal("SystemBoard", gen6.GetAttribute("dut"));
            Assert.Equal("PCIe6", gen6.GetAttribute("capability"));
            Assert.Equal("SystemBoard_Defined", gen6.GetAttribute("generatorSystemBoardDutStartPresetChoice64"));
            Assert.Equal("Cursor", gen6.GetAttribute("dutTxTargetPreset64"));
            Assert.Equal("P0", gen6.GetAttribute("dutTxTargetPreset32"));
            // Joins the three cursor attributes with commas so one comparison checks all of them;
            // 2, 20 and 4 come back unchanged.
            Assert.Equal("2,20,4", gen6.GetAttribute("dutTxTargetPreCursor") + "," + gen6.GetAttribute("dutTxTargetMainCursor") + "," + gen6.GetAttribute("dutTxTargetPostCursor"));

            // Setting OnlySkpOsFiltering makes ShallAddLtssmConfigToSequence answer false for the
            // generator, and SetAttributes then writes no attribute at all, leaving an empty
            // element.
            config.OnlySkpOsFiltering = true;
            Assert.False(config.ShallAddLtssmConfigToSequence(M8000SequenceTypeE.Generator));
            Assert.False(Ltssm(config, M8000SequenceTypeE.Generator).HasAttributes);
        }

        [Fact]
        public void LtssmElementRefusesSpecVersionBelow3()
        {
            var config = new PCIeLtssmConfiguration { SpecVersion = PCIeSpecVersionE.V2_0 };
            // For spec 2.0 ShallAddLtssmConfigToSequence still answers true, so the refusal
            // appears only when the element is built, for analyzer and generator alike.
            Assert.True(config.ShallAddLtssmConfigToSequence(M8000SequenceTypeE.Analyzer));
            Assert.Throws<NotSupportedException>(() => Ltssm(config, M8000SequenceTypeE.Analyzer));
            Assert.Throws<NotSupportedException>(() => Ltssm(config, M8000SequenceTypeE.Generator));
        }

        [Fact]
        public void EqualizationConversions()
        {
            // Pre-shoot 0 with de-emphasis -4.0 gives P2; 0.03 with -3.0 still gives P1, so a
            // small offset is accepted, while 0.1 with -3.5 matches no preset and gives null
            // rather than throwing.
            Assert.Equal(PCIeTransmitterPresetE.P2, PCIeEqualization.ToPreset(0, -4.0));
            Assert.Equal(PCIeTransmitterPresetE.P1, PCIeEqualization.ToPreset(0.03, -3.0));
            Assert.Null(PCIeEqualization.ToPreset(0.1, -3.5));
            // The four-argument overload returns a PAM4 preset, and Q6 survives a round trip
            // through its pre-shoot/de-emphasis values.
            Assert.Equal(PCIePam4TransmitterPresetE.Q1, PCIeEqualization.ToPreset(0, 1.6, 0, 0.05));
            Assert.Equal(PCIePam4TransmitterPresetE.Q6, PCIeEqualization.ToPresetPam4(PCIeEqualization.ToPreShootAndDeEmphasis(PCIePam4TransmitterPresetE.Q6)));
            // The strict string form returns the preset name on a match and "PX" when the pair
            // matches none, instead of null.
            Assert.Equal("P8", PCIeEqualization.ToPresetStringStrict(3.5, -3.5));
            Assert.Equal("PX", PCIeEqualization.ToPresetStringStrict(1, -1));
            PreShootDeEmphasis p7 = PCIeEqualization.ToPreShootAndDeEmphasis(PCIeTransmitterPresetE.P7);
            Assert.Equal(new[] { 3.5, -6.0 }, new[] { p7.PreShoot, p7.DeEmphasis });

            // P1 as coefficients is 0, 53, 11 and that triple maps back to P1; P7 is checked
            // through coefficients, then pre-shoot/de-emphasis, then back to a preset.
            CoefficientsUInt p1 = PCIeEqualization.ToCoefficients(PCIeTransmitterPresetE.P1);
            Assert.Equal(new uint[] { 0, 53, 11 }, new[] { p1.PreCursor, p1.Cursor, p1.PostCursor });
            var coefficients = new EqCoefficients(0, 53, 11);
            Assert.Equal(PCIeTransmitterPresetE.P1, PCIeEqualization.ToPreset(coefficients));
            Assert.Equal(PCIeTransmitterPresetE.P7, PCIeEqualization.ToPreset(PCIeEqualization.ToPreShootAndDeEmphasis(PCIeEqualization.ToCoefficients(PCIeTransmitterPresetE.P7))));
            // EqCoefficients prints as a tuple, as C_ plus underscore-joined values for file
            // names, and reports a Resolution of 64; equality is by value, since a second instance
            // with the same triple compares equal.
            Assert.Equal("(0, 53, 11) C_0_53_11 64", coefficients + " " + coefficients.ToFileString() + " " + coefficients.Resolution);
            Assert.Equal(coefficients, new EqCoefficients(0, 53, 11));
        }

        [Fact]
        public void LaneMappingInHiddenArrays()
        {
            var ids = new List<string> { "M1.DataOut1", "M1.DataOut2" };
            var mapping = new PCIeLaneChannelMapping();
            // After Initialize(true), InitializeIfEmpty fills the map from the two lists: lane 0
            // resolves to the first generator and the first analyzer identifier.
            mapping.Initialize(true);
            mapping.InitializeIfEmpty(ids, new List<string> { "M1.DataIn1" });
            Assert.Equal("M1.DataOut1", mapping.GetGeneratorChannelIdentifierMappedToLane(0, ids));
            Assert.Equal("M1.DataIn1", mapping.GetAnalyzerChannelIdentifierMappedToLane(0, ids));

            // Lanes 0 and 2 share channel A. For lane 2 the other lanes carry A and B; A equals
            // lane 2's own channel and is dropped, leaving just B.
            mapping.DefineLaneToGeneratorChannelIdentifierMapping(new Dictionary<int, string> { { 0, "A" }, { 1, "B" }, { 2, "A" } });
            Assert.Equal("A", mapping.GetGeneratorChannelIdentifierMappedToLane(2, ids));
            Assert.Equal(new[] { "B" }, mapping.GetGeneratorChannelIdentifiersMappedToOtherLanes(2, ids));
            // The test does not name the parameter type, so the parameters are read as dynamic;
            // the second holds the generator identifiers ordered by lane, and every parameter is
            // NotVisible.
            var stored = mapping.UserParameters.Cast<dynamic>().ToList();
            Assert.Equal(new[] { "A", "B", "A" }, (string[])stored[1].Value);
            Assert.All(stored, p => Assert.Equal(VFAccessRights.NotVisible, (VFAccessRights)p.AccessRights.Values));

            // A lane missing from the map throws a plain Exception naming that lane.
            var e = Assert.Throws<Exception>(() => mapping.GetGeneratorChannelIdentifierMappedToLane(5, ids));
            Assert.Equal("Could not find lane 5 defined in channel mapping", e.Message);
            // Without the PCIeMultiChannel licence a third distinct channel is refused and the map stays.
            e = Assert.Throws<Exception>(() => mapping.DefineLaneToGeneratorChannelIdentifierMapping(new Dictionary<int, string> { { 0, "A" }, { 1, "B" }, { 2, "C" } }));
            Assert.StartsWith("Maximum number of channels exceeded", e.Message);
            Assert.Equal("A", mapping.GetGeneratorChannelIdentifierMappedToLane(2, ids));

            // Initialize(false) drops the defined map: lane 2 now resolves to the first identifier
            // in ids instead of A, and one analyzer channel is still counted.
            mapping.Initialize(false);
            Assert.Equal("M1.DataOut1", mapping.GetGeneratorChannelIdentifierMappedToLane(2, ids));
            Assert.Equal(1, mapping.GetNumberOfConfiguredAnalyzerChannels());
        }

        [Fact]
        public void EveryLicenceGateRefusesWithoutLicence()
        {
            // Besides the two named groups the loop tries the undefined value 99, so an unknown
            // group must refuse every feature too; ProductGroup is static and keeps 99 after the
            // test.
            foreach (ProductGroupE group in new[] { ProductGroupE.MultiLane, ProductGroupE.IQ_Care_Infiniium, (ProductGroupE)99 })
            {
                ProgramInformation.ProductGroup = group;
                // Walks every defined spec version with every interface, and every data rate with
                // every test type, so an enum value added later is covered without editing the
                // test.
                foreach (PCIeSpecVersionE version in Enum.GetValues(typeof(PCIeSpecVersionE)))
                {
                    Assert.False(PCIeFeatures.IsSpecVersionAvailable(version));
                    foreach (PCIeInterfaceTypeE iface in Enum.GetValues(typeof(PCIeInterfaceTypeE)))
                        Assert.False(PCIeFeatures.IsInterfaceAvailable(iface, version));
                }
                foreach (DataRateE rate in Enum.GetValues(typeof(DataRateE)))
                {
                    Assert.False(PCIeFeatures.IsDataRateAvailable(rate));
                    foreach (PCIeTestTypeE type in Enum.GetValues(typeof(PCIeTestTypeE)))
                        Assert.False(PCIeFeatures.IsFeatureAvailable(rate, type));
                }
                Assert.False(PCIeFeatures.IsAnyFeatureAvailable() || PCIeFeatures.IsBerReaderAvailable() || PCIeFeatures.IsRxSwitchAvailable() || PCIeFeatures.IsMultiChannelAvailable());
                // The power switch needs a licence on MultiLane only; IQ_Care_Infiniium always has it.
                Assert.Equal(group == ProductGroupE.IQ_Care_Infiniium, PCIeFeatures.IsPowerSwitchAvailable());
            }
        }

        /// <summary>
        /// Stub procedure that converts a jitter value by dividing it by 1e12 and records the five
        /// arguments of the underlying call, returning a fixed 7e-12 so the test can see the result
        /// passed straight through.
        /// </summary>
        class Procedure : IRxTestProcedure
        {
            public double[] Received;
            public double GetJitterValueInSeconds(VFValue jitter) { return jitter.Value / 1e12; }
            public double GetMaxSinusoidalJitterInSeconds(double frequency, double rj, double sjSecondTone, double spur, double sscDeviation)
            {
                Received = new[] { frequency, rj, sjSecondTone, spur, sscDeviation };
                return 7e-12;
            }
        }

        /// <summary>
        /// Stub jitter settings; the test sets only RandomJitter,
        /// SecondToneSinusoidalJitterAmplitude, SinSpur and SSCDeviation, and the rest stay at
        /// their defaults.
        /// </summary>
        class Jitter : IRxTestJitter
        {
            public VFValue SinusoidalJitterAmplitude { get; set; }
            public VFValue SinusoidalJitterFrequency { get; set; }
            public VFValue SecondToneSinusoidalJitterAmplitude { get; set; }
            public VFValue RandomJitter { get; set; }
            public VFValue SinSpur { get; set; }
            public BerMeasurement BerMeasurement { get; set; }
            public VFEnum<M8000RjLowPassFilterTypeE> RjLowPassFilter { get; set; }
            public VFEnum<JitterAdjustmentModeE> JitterAdjustmentMode { get; set; }
            public VFBoolean UseComplianceImpairments { get; set; }
            public VFBoolean EnableImpairmentsDuringLoopbackTraining { get; set; }
            public double SSCDeviation { get; set; }
            public double GetMinSpecLimit(double xValue) { return 0; }
            public void OnJitterAdjustmentModeChanged(object sender, EventArgs e) { }
            public bool Initialize() { return true; }
        }

        [Fact]
        public void RxTestHelpers()
        {
            var jitter = new Jitter { RandomJitter = new VFValue(1), SecondToneSinusoidalJitterAmplitude = new VFValue(2), SinSpur = new VFValue(3), SSCDeviation = 4e-15 };
            var procedure = new Procedure();
            // The two-argument overload, which Procedure does not define, takes its values from
            // the jitter object: 1, 2 and 3 pass through GetJitterValueInSeconds as 1e-12, 2e-12
            // and 3e-12, SSCDeviation 4e-15 passes unchanged, and 3e6 arrives as the frequency.
            Assert.Equal(7e-12, procedure.GetMaxSinusoidalJitterInSeconds(jitter, 3e6));
            Assert.Equal(new[] { 3e6, 1e-12, 2e-12, 3e-12, 4e-15 }, procedure.Received);

            // With a first argument of 1e12, no errors give Green, 50 errors at 5e-11 give Green2
            // and at 2e-3 give Red; a first argument of 0 gives DarkRed even with the inputs of
            // the Green2 case.
            Assert.Same(VFColor.CellColor.Green, PCIeRxTestProcedures.GetCellColorFromBer(1e12, 0, 0, 0));
            Assert.Same(VFColor.CellColor.Green2, PCIeRxTestProcedures.GetCellColorFromBer(1e12, 50, 5e-11, 0));
            Assert.Same(VFColor.CellColor.DarkRed, PCIeRxTestProcedures.GetCellColorFromBer(0, 50, 5e-11, 0));
            Assert.Same(VFColor.CellColor.Red, PCIeRxTestProcedures.GetCellColorFromBer(1e12, 50, 2e-3, 0));

            // One and zero errors print as a count with singular or plural, 11 errors print the
            // BER with three significant digits, and a first argument of 0 prints "no sync".
            Assert.Equal("BER: 1 Error", PCIeRxTestProcedures.GetFormattedBerResult(1e12, 1, 1e-12));
            Assert.Equal("BER: 0 Errors", PCIeRxTestProcedures.GetFormattedBerResult(1e12, 0, 0));
            Assert.Equal("BER: 1.23e-4", PCIeRxTestProcedures.GetFormattedBerResult(1e12, 11, 0.000123));
            Assert.Equal("BER: no sync", PCIeRxTestProcedures.GetFormattedBerResult(0, 11, 0.000123));
        }

        [Fact]
        public void Pcie6RecordsByColumnAndJson()
        {
            // Unset fields are NaN: GetValue returns NaN and Json.NET writes it as the string
            // "NaN". GetValue takes display column names such as "Eye Height", which differ from
            // the JSON property names.
            var eye = new PCIe6EyeHeightEyeWidthResult { EyeHeight = 0.012 };
            Assert.Equal(new[] { "CTLE", "Vertical Scaling", "Eye Height", "Eye Width" }, eye.ColumnNames);
            Assert.Equal(0.012, eye.GetValue("Eye Height"));
            Assert.True(double.IsNaN(eye.GetValue("Eye Width")));
            Assert.Equal("{\"EyeHeight\":0.012,\"EyeWidth\":\"NaN\",\"UsedCtle\":\"NaN\",\"VerticalScale\":\"NaN\"}", JsonConvert.SerializeObject(eye));

            // The constructor takes Dmsi, Sj and VDiff in that order, as the JSON shows, and the
            // column for Sj is named "SJ".
            var pre = new PCIe6PreComplianceSetValues(0.1, 0.2, 0.8);
            Assert.Equal("{\"Dmsi\":0.1,\"Sj\":0.2,\"VDiff\":0.8}", JsonConvert.SerializeObject(pre));
            Assert.Equal(0.2, pre.GetValue("SJ"));
            // The compliance record has eight columns; TraceNo is read through the "Trace" column
            // and PreShoot2 through "Pre-Shoot 2".
            var compliance = new PCIe6ComplianceSetValues { TraceNo = 3, PreShoot2 = -1.6 };
            Assert.Equal(new[] { 3, -1.6 }, new[] { compliance.GetValue("Trace"), compliance.GetValue("Pre-Shoot 2") });
            Assert.Equal(8, compliance.ColumnNames.Count());

            // An unknown column throws ArgumentException whose message is just the requested name;
            // each record type accepts only its own columns, so a name valid for another record is
            // refused too.
            Assert.Equal("Width", Assert.Throws<ArgumentException>(() => eye.GetValue("Width")).Message);
            Assert.Throws<ArgumentException>(() => pre.GetValue("Trace"));
            Assert.Throws<ArgumentException>(() => compliance.GetValue("Eye Height"));
        }

        [Fact]
        public void ScopeConnectionMapping()
        {
            // A differential probe on channel 3 yields channel 3 first and channel 1 second, with
            // the diagram enum Differential_3.
            Assert.Equal(new[] { ScopeSourceE.Channel3, ScopeSourceE.Channel1 }, DsoConnection.ToScopeSourceEnums(ConnectionE.Channel_3_Differential_Probe));
            Assert.Equal(PCIeConnections_DsoModeE.Differential_3, DsoConnection.ToConnectionDiagramEnum(ConnectionE.Channel_3_Differential_Probe));
            Assert.True(DsoConnection.IsDifferential(ConnectionE.Channel_3_Differential_Probe));
            // Direct channels 1 and 2 keep their order; RealEdge counts as direct and uses
            // channels 1 and 3.
            Assert.Equal(new[] { ScopeSourceE.Channel1, ScopeSourceE.Channel2 }, DsoConnection.ToScopeSourceEnums(ConnectionE.Chan_1_2_Direct_Connect));
            Assert.Equal(PCIeConnections_DsoModeE.Direct_1_2ChDso, DsoConnection.ToConnectionDiagramEnum(ConnectionE.Chan_1_2_Direct_Connect));
            Assert.True(DsoConnection.IsDirect(ConnectionE.RealEdge));
            Assert.Equal(new[] { ScopeSourceE.Channel1, ScopeSourceE.Channel3 }, DsoConnection.ToScopeSourceEnums(ConnectionE.RealEdge));

            // The undefined value 5 makes both conversions throw a plain Exception rather than
            // fall back to a default.
            Assert.Throws<Exception>(() => DsoConnection.ToScopeSourceEnums((ConnectionE)5));
            Assert.Throws<Exception>(() => DsoConnection.ToConnectionDiagramEnum((ConnectionE)5));
        }
    }
}
