/*
 * Holds the settings for a PCIe LTSSM test and writes them as attributes onto an XML config
 * element for an analyzer or a generator sequence. Version-neutral properties such as
 * GeneratorStartPreset route to per-generation backing properties by reading SpecVersion, so
 * SpecVersion decides which slot a read or write touches. Callers can ask
 * ShallAddLtssmConfigToSequence whether a sequence needs the element, then call SetAttributes.
 * That call writes only a capability attribute for an analyzer unless told to reuse the generator
 * settings. The generator path builds its attributes cumulatively, one block per generation up to
 * SpecVersion, and DutType, mapped to a product type, picks the DUT label and which start-preset
 * choice attribute is written.
 */
using System;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using System.Xml;


namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Stores one value per generation for presets and cursor flags. The unprefixed preset and
    /// cursor properties are views onto the slot for the current SpecVersion rather than separate
    /// storage.
    /// </summary>
    public class PCIeLtssmConfiguration : ILtssmConfiguration
    {
        public PCIeSpecVersionE SpecVersion { get; set; }
        public PCIeDutTypeE DutType { get; set; }
        /// <summary>
        /// Not stored: it is recomputed from DutType on every read, so a DutType outside the six
        /// mapped values makes this getter throw NotSupportedException.
        /// </summary>
        public PCIeProductTypeE ProductType {
            get {
                return ToProductType(DutType);
            }
        }

        /// <summary>
        /// Collapses the six DUT types into two product types. For example Device and AddInCard
        /// give GenericEndPoint, and System gives GenericRootComplex; any other value throws rather
        /// than falling back.
        /// </summary>
        public static PCIeProductTypeE ToProductType(PCIeDutTypeE dutType)
        {
            switch (dutType) {
                case PCIeDutTypeE.EndPoint:
                case PCIeDutTypeE.AddInCard:
                case PCIeDutTypeE.Device:
                    return PCIeProductTypeE.GenericEndPoint;
                case PCIeDutTypeE.Host:
                case PCIeDutTypeE.RootComplex:
                case PCIeDutTypeE.System:
                    return PCIeProductTypeE.GenericRootComplex;
                default:
                    throw new NotSupportedException();
            }
        }

        public int LaneNumber { get; set; }
        public int LinkNumber { get; set; }
        public PCIeLinkEqModeE LinkEqMode { get; set; }
        /// <summary>
        /// Routes to the Gen3, Gen4 or Gen5 slot by SpecVersion; V_6_0 is not a case here and
        /// throws, as Gen6GeneratorStartPreset has the PAM4 preset type and is reached only
        /// directly. A value set under V_4_0 lands in Gen4GeneratorStartPreset and is not seen
        /// after SpecVersion changes to V_3_0, where the getter returns the Gen3 slot (P4 by
        /// default).
        /// </summary>
        public PCIeTransmitterPresetE GeneratorStartPreset { 
            get {
                switch (SpecVersion) {
                    case PCIeSpecVersionE.V_3_0: return Gen3GeneratorStartPreset;
                    case PCIeSpecVersionE.V_4_0: return Gen4GeneratorStartPreset;
                    case PCIeSpecVersionE.V_5_0: return Gen5GeneratorStartPreset;
                    default: throw new NotSupportedException();
                }
            }
            set {
               switch (SpecVersion) {
                    case PCIeSpecVersionE.V_3_0: Gen3GeneratorStartPreset = value; break;
                    case PCIeSpecVersionE.V_4_0: Gen4GeneratorStartPreset = value; break;
                    case PCIeSpecVersionE.V_5_0: Gen5GeneratorStartPreset = value; break;
                    default:                     throw new NotSupportedException();
               }
            }
        }
        /// <summary>
        /// Same routing as GeneratorStartPreset: 3.0, 4.0 and 5.0 only, any other SpecVersion
        /// throws on both get and set.
        /// </summary>
        public PCIeTransmitterPresetE DutTxInitialPreset {
            get {
                switch (SpecVersion)
                {
                    case PCIeSpecVersionE.V_3_0: return Gen3DutTxInitialPreset;
                    case PCIeSpecVersionE.V_4_0: return Gen4DutTxInitialPreset;
                    case PCIeSpecVersionE.V_5_0: return Gen5DutTxInitialPreset;
                    default: throw new NotSupportedException();
                }
            }
            set {
               switch (SpecVersion) {
                    case PCIeSpecVersionE.V_3_0: Gen3DutTxInitialPreset = value; break;
                    case PCIeSpecVersionE.V_4_0: Gen4DutTxInitialPreset = value; break;
                    case PCIeSpecVersionE.V_5_0: Gen5DutTxInitialPreset = value; break;
                    default:                     throw new NotSupportedException();
               }
            }
        }

        /// <summary>
        /// Same routing again; note the generator output may replace the written target preset with
        /// "Cursor" when cursors are enabled for the current version.
        /// </summary>
        public PCIeTransmitterPresetE DutTxTargetPreset {
            get {
                switch (SpecVersion) {
                    case PCIeSpecVersionE.V_3_0: return Gen3DutTxTargetPreset;
                    case PCIeSpecVersionE.V_4_0: return Gen4DutTxTargetPreset;
                    case PCIeSpecVersionE.V_5_0: return Gen5DutTxTargetPreset;
                    default: throw new NotSupportedException();
                }
            }
            set {
               switch (SpecVersion) {
                    case PCIeSpecVersionE.V_3_0: Gen3DutTxTargetPreset = value; break;
                    case PCIeSpecVersionE.V_4_0: Gen4DutTxTargetPreset = value; break;
                    case PCIeSpecVersionE.V_5_0: Gen5DutTxTargetPreset = value; break;
                    default:                     throw new NotSupportedException();
               }
            }
        }
        /// <summary>
        /// Unlike the preset views this one also covers V_6_0, since every generation stores the
        /// flag as a plain bool. SetGeneratorAttributes reads it, so an unsupported SpecVersion
        /// throws there.
        /// </summary>
        public bool UseDutTxTargetCursors {
            get {
                switch (SpecVersion) {
                    case PCIeSpecVersionE.V_3_0: return Gen3UseDutTxTargetCursors;
                    case PCIeSpecVersionE.V_4_0: return Gen4UseDutTxTargetCursors;
                    case PCIeSpecVersionE.V_5_0: return Gen5UseDutTxTargetCursors;
                    case PCIeSpecVersionE.V_6_0: return Gen6UseDutTxTargetCursors;
                    default: throw new NotSupportedException();
                }
            }
            set {
               switch (SpecVersion) {
                    case PCIeSpecVersionE.V_3_0: Gen3UseDutTxTargetCursors = value; break;
                    case PCIeSpecVersionE.V_4_0: Gen4UseDutTxTargetCursors = value; break;
                    case PCIeSpecVersionE.V_5_0: Gen5UseDutTxTargetCursors = value; break;
                    case PCIeSpecVersionE.V_6_0: Gen6UseDutTxTargetCursors = value; break;
                    default:                     throw new NotSupportedException();
               }
            }
        }

        /// <summary>
        /// Gen3 slots are written by the generator path for every SpecVersion, not only 3.0, under
        /// unsuffixed attribute names.
        /// </summary>
        public PCIeTransmitterPresetE Gen3GeneratorStartPreset { get; set; }
        /// <summary>
        /// Has no version-routed view; it is written for all versions through
        /// DutRxPresetHintAttributeValue.
        /// </summary>
        public PCIeDutPresetHintE Gen3DutRxPresetHint { get; set; }
        public PCIeTransmitterPresetE Gen3DutTxInitialPreset { get; set; }
        public PCIeTransmitterPresetE Gen3DutTxTargetPreset { get; set; }
        public bool Gen3UseDutTxTargetCursors { get; set; }

        /// <summary>
        /// Only one of these two selections reaches the XML for a given DUT: the root-complex one
        /// for GenericRootComplex, the end-point one otherwise.
        /// </summary>
        public GeneratorStartPresetSelectionRootComplex Gen4GeneratorStartPresetSelectionRootComplex { get; set; }
        public GeneratorStartPresetSelectionEndPoint Gen4GeneratorStartPresetSelectionEndPoint { get; set; }
        /// <summary>
        /// Written with the "16" suffix whenever SpecVersion is 4.0 or later.
        /// </summary>
        public PCIeTransmitterPresetE Gen4GeneratorStartPreset { get; set; }
        public PCIeTransmitterPresetE Gen4DutTxInitialPreset { get; set; }
        public PCIeTransmitterPresetE Gen4DutTxTargetPreset { get; set; }
        public bool Gen4UseDutTxTargetCursors { get; set; }

        public GeneratorStartPresetSelectionRootComplex Gen5GeneratorStartPresetSelectionRootComplex { get; set; }
        public GeneratorStartPresetSelectionEndPoint Gen5GeneratorStartPresetSelectionEndPoint { get; set; }
        /// <summary>
        /// Written with the "32" suffix whenever SpecVersion is 5.0 or later.
        /// </summary>
        public PCIeTransmitterPresetE Gen5GeneratorStartPreset { get; set; }
        public PCIeTransmitterPresetE Gen5DutTxInitialPreset { get; set; }
        public PCIeTransmitterPresetE Gen5DutTxTargetPreset { get; set; }
        public bool Gen5UseDutTxTargetCursors { get; set; }

        public GeneratorStartPresetSelectionRootComplex Gen6GeneratorStartPresetSelectionRootComplex { get; set; }
        public GeneratorStartPresetSelectionEndPoint Gen6GeneratorStartPresetSelectionEndPoint { get; set; }
        /// <summary>
        /// Gen6 presets use the PAM4 preset type (Q values) and are written with the "64" suffix.
        /// </summary>
        public PCIePam4TransmitterPresetE Gen6GeneratorStartPreset { get; set; }
        public PCIePam4TransmitterPresetE Gen6DutTxInitialPreset { get; set; }
        public PCIePam4TransmitterPresetE Gen6DutTxTargetPreset { get; set; }
        public bool Gen6UseDutTxTargetCursors { get; set; }
        public bool Gen6UseFecDecoding { get; set; }
        public bool Gen6InversePreCoding { get; set; }


        /// <summary>
        /// When true, a generator sequence gets no LTSSM element (ShallAddLtssmConfigToSequence
        /// returns false) and SetAttributes writes nothing for it; analyzer output is unaffected.
        /// </summary>
        public bool OnlySkpOsFiltering { get; set; }
        /// <summary>
        /// When true, the analyzer receives the full generator attribute set instead of just its
        /// capability.
        /// </summary>
        public bool UseGeneratorSettingsForAnalyzer { get; set; }

        /// <summary>
        /// The three cursor values are written only when UseDutTxTargetCursors is true for the
        /// current SpecVersion, as plain integers with no range check in this class.
        /// </summary>
        public int DutTxTargetPreCursor { get; set; }
        public int DutTxTargetMainCursor { get; set; }
        public int DutTxTargetPostCursor { get; set; }

        /// <summary>
        /// These enums are serialized by their member names, so renaming a member changes the XML
        /// value written.
        /// </summary>
        public LtssmClockArchitectureE ClockArchitecture { get; set; }
        public LtssmTrainingPathE TrainingPath { get; set; }
        public PCIeSpeedChangeControlE SpeedChangeControl { get; set; }
        public bool CalibratedPresets { get; set; }


        /// <summary>
        /// Written by name as the triggerState attribute of generator output.
        /// </summary>
        public LtssmTriggerStateE LtssmTriggerState { get; set; }

        /// <summary>
        /// Defaults describe a 3.0 add-in card, which maps to GenericEndPoint. OnlySkpOsFiltering
        /// and UseGeneratorSettingsForAnalyzer are left at false, so both sequence types get their
        /// normal output.
        /// </summary>
        public PCIeLtssmConfiguration()
        {
            this.SpecVersion = PCIeSpecVersionE.V_3_0;
            this.DutType = PCIeDutTypeE.AddInCard;
            this.LtssmTriggerState = LtssmTriggerStateE.RecoveryEqualizationPhase3;
            this.LaneNumber = 0;
            this.LinkNumber = 0;
            this.LinkEqMode = PCIeLinkEqModeE.Full;
            this.Gen3GeneratorStartPreset = PCIeTransmitterPresetE.P4;
            this.Gen3DutRxPresetHint = PCIeDutPresetHintE.Reserved;
            this.Gen3DutTxInitialPreset = PCIeTransmitterPresetE.P0;
            this.Gen3DutTxTargetPreset = PCIeTransmitterPresetE.P0;
            this.Gen3UseDutTxTargetCursors = false;
            Gen4GeneratorStartPresetSelectionRootComplex = GeneratorStartPresetSelectionRootComplex.SystemBoard_Defined;
            Gen4GeneratorStartPresetSelectionEndPoint = GeneratorStartPresetSelectionEndPoint.User_Defined;
            this.Gen4GeneratorStartPreset = PCIeTransmitterPresetE.P4;
            this.Gen4DutTxInitialPreset = PCIeTransmitterPresetE.P0;
            this.Gen4DutTxTargetPreset = PCIeTransmitterPresetE.P0;
            this.Gen4UseDutTxTargetCursors = false;
            Gen5GeneratorStartPresetSelectionRootComplex = GeneratorStartPresetSelectionRootComplex.SystemBoard_Defined;
            Gen5GeneratorStartPresetSelectionEndPoint = GeneratorStartPresetSelectionEndPoint.User_Defined;
            this.Gen5GeneratorStartPreset = PCIeTransmitterPresetE.P4;
            this.Gen5DutTxInitialPreset = PCIeTransmitterPresetE.P0;
            this.Gen5DutTxTargetPreset = PCIeTransmitterPresetE.P0;
            this.Gen5UseDutTxTargetCursors = false;
            this.Gen6GeneratorStartPresetSelectionRootComplex = GeneratorStartPresetSelectionRootComplex.SystemBoard_Defined;
            this.Gen6GeneratorStartPresetSelectionEndPoint = GeneratorStartPresetSelectionEndPoint.User_Defined;
            // Gen6 defaults all three presets to Q4, while earlier generations start the generator
            // at P4 and the DUT at P0.
            this.Gen6GeneratorStartPreset = PCIePam4TransmitterPresetE.Q4;
            this.Gen6DutTxInitialPreset = PCIePam4TransmitterPresetE.Q4;
            this.Gen6DutTxTargetPreset = PCIePam4TransmitterPresetE.Q4;
            this.Gen6UseDutTxTargetCursors = false;
            this.Gen6UseFecDecoding = false;
            this.Gen6InversePreCoding = false;
            this.DutTxTargetPreCursor = 0;
            this.DutTxTargetMainCursor = 0;
            this.DutTxTargetPostCursor = 0;
            this.ClockArchitecture = LtssmClockArchitectureE.Common;
            this.TrainingPath = LtssmTrainingPathE.L0Recovery;
            this.SpeedChangeControl = PCIeSpeedChangeControlE.Bert;
            this.CalibratedPresets = false;
        }

        /// <summary>
        /// Fixed element name, the same for every SpecVersion.
        /// </summary>
        public string ElementName => "pcie3";

        /// <summary>
        /// Only the pairing of a generator sequence with OnlySkpOsFiltering returns false; analyzer
        /// and any other sequence type get true.
        /// </summary>
        public bool ShallAddLtssmConfigToSequence(M8000SequenceTypeE sequenceType)
        {
            if (sequenceType == M8000SequenceTypeE.Generator && OnlySkpOsFiltering) return false;
            return true;
        }

        /// <summary>
        /// The two checks are independent: a sequence type that is neither analyzer nor generator
        /// gets no attributes. For an analyzer with UseGeneratorSettingsForAnalyzer, the generator
        /// writer runs and supplies capability itself.
        /// </summary>
        public void SetAttributes(XmlElement configElement, M8000SequenceTypeE sequenceType)
        {
            if (sequenceType == M8000SequenceTypeE.Analyzer)
            {
                if (UseGeneratorSettingsForAnalyzer) SetGeneratorAttributes(configElement);
                else SetAnalyzerAttributes(configElement);
            }
            if (sequenceType == M8000SequenceTypeE.Generator && !OnlySkpOsFiltering)
            {
                SetGeneratorAttributes(configElement);
            }
        }

        /// <summary>
        /// Covers 3.0 through 6.0 explicitly; an unlisted version throws before any attribute is
        /// set, leaving the element untouched.
        /// </summary>
        private void SetAnalyzerAttributes(XmlElement configElement) {
            string specVersionStr;
            switch (SpecVersion)
            {
                case PCIeSpecVersionE.V_3_0: specVersionStr = "PCIe3"; break;
                case PCIeSpecVersionE.V_4_0: specVersionStr = "PCIe4"; break;
                case PCIeSpecVersionE.V_5_0: specVersionStr = "PCIe5"; break;
                case PCIeSpecVersionE.V_6_0: specVersionStr = "PCIe6"; break;
                default:                     throw new NotSupportedException();
            }
            configElement.SetAttribute("capability", specVersionStr);
        }
        
        /// <summary>
        /// Blocks stack by version: for V_5_0 it writes the unsuffixed Gen3 attributes, then the
        /// "16" Gen4 set, then the "32" Gen5 set. Capability is set only in the block whose version
        /// equals SpecVersion, giving "PCIe5" here.
        /// </summary>
        private void SetGeneratorAttributes(XmlElement configElement) {
            // Reading DutAttributeValue goes through ProductType, so an unmapped DutType throws
            // here before any attribute is written.
            configElement.SetAttribute("dut", DutAttributeValue);

            configElement.SetAttribute("triggerState", LtssmTriggerState.ToString());

            configElement.SetAttribute("lane", LaneNumber.ToString());
            configElement.SetAttribute("link", LinkNumber.ToString());
            configElement.SetAttribute("linkEQ", LinkEqMode.ToString());

            // Each block sets capability only on an exact version match, so exactly one block
            // names the capability for 3.0 to 6.0.
            if (SpecVersion == PCIeSpecVersionE.V_3_0)
            {
                configElement.SetAttribute("capability", "PCIe3");
            }
            // These Gen3 attributes are written unconditionally, which keeps them present in 4.0,
            // 5.0 and 6.0 output as well.
            configElement.SetAttribute("dutRxPresetHint", DutRxPresetHintAttributeValue);
            configElement.SetAttribute("generatorStartPreset", Gen3GeneratorStartPreset.ToString());
            configElement.SetAttribute("dutTxInitialPreset", Gen3DutTxInitialPreset.ToString());
            configElement.SetAttribute("dutTxTargetPreset", Gen3DutTxTargetPreset.ToString());

            // The >= test treats later enum values as later versions, so this block also runs for
            // 5.0 and 6.0.
            if (SpecVersion >= PCIeSpecVersionE.V_4_0)
            {
                if (SpecVersion == PCIeSpecVersionE.V_4_0)
                {
                    configElement.SetAttribute("capability", "PCIe4");
                }
                // Root complex DUTs get the system-board choice attribute; every other product
                // type gets the plain choice attribute.
                if (ProductType == PCIeProductTypeE.GenericRootComplex)
                {
                    configElement.SetAttribute("generatorSystemBoardDutStartPresetChoice16", Gen4GeneratorStartPresetSelectionRootComplex.ToString());
                }
                else 
                {
                    configElement.SetAttribute("generatorStartPresetChoice16", Gen4GeneratorStartPresetSelectionEndPoint.ToString());
                }
                configElement.SetAttribute("generatorStartPreset16", Gen4GeneratorStartPreset.ToString());
                configElement.SetAttribute("dutTxInitialPreset16", Gen4DutTxInitialPreset.ToString());
                configElement.SetAttribute("dutTxTargetPreset16", Gen4DutTxTargetPreset.ToString());
            }
            // Runs for 5.0 and 6.0, adding the "32" attribute set on top of the earlier blocks.
            if (SpecVersion >= PCIeSpecVersionE.V_5_0)
            {
                if (SpecVersion == PCIeSpecVersionE.V_5_0)
                {
                    configElement.SetAttribute("capability", "PCIe5");
                }
                if (ProductType == PCIeProductTypeE.GenericRootComplex)
                {
                    configElement.SetAttribute("generatorSystemBoardDutStartPresetChoice32", Gen5GeneratorStartPresetSelectionRootComplex.ToString());
                }
                else 
                {
                    configElement.SetAttribute("generatorStartPresetChoice32", Gen5GeneratorStartPresetSelectionEndPoint.ToString());
                }
                configElement.SetAttribute("generatorStartPreset32", Gen5GeneratorStartPreset.ToString());
                configElement.SetAttribute("dutTxInitialPreset32", Gen5DutTxInitialPreset.ToString());
                configElement.SetAttribute("dutTxTargetPreset32", Gen5DutTxTargetPreset.ToString());
            }
            // Only 6.0 and later reach here; the Gen6 presets are PAM4 values written with the
            // "64" suffix.
            if (SpecVersion >= PCIeSpecVersionE.V_6_0)
            {
                if (SpecVersion == PCIeSpecVersionE.V_6_0)
                {
                    configElement.SetAttribute("capability", "PCIe6");
                }
                if (ProductType == PCIeProductTypeE.GenericRootComplex)
                {
                    configElement.SetAttribute("generatorSystemBoardDutStartPresetChoice64", Gen6GeneratorStartPresetSelectionRootComplex.ToString());
                }
                else 
                {
                    configElement.SetAttribute("generatorStartPresetChoice64", Gen6GeneratorStartPresetSelectionEndPoint.ToString());
                }
                configElement.SetAttribute("generatorStartPreset64", Gen6GeneratorStartPreset.ToString());
                configElement.SetAttribute("dutTxInitialPreset64", Gen6DutTxInitialPreset.ToString());
                configElement.SetAttribute("dutTxTargetPreset64", Gen6DutTxTargetPreset.ToString());
            }

            // Suffix rule: "" for 3.0, "16" for 4.0, "32" for 5.0 and "64" for 6.0.
            string presetAttributeSuffix = "";
            // Picks the suffix of the current version's target-preset attribute; for example V_5_0
            // gives "32", so the cursor branch targets "dutTxTargetPreset32".
            if (SpecVersion == PCIeSpecVersionE.V_4_0) { presetAttributeSuffix = "16"; }
            else if (SpecVersion == PCIeSpecVersionE.V_5_0) { presetAttributeSuffix = "32"; }
            else if (SpecVersion >= PCIeSpecVersionE.V_6_0) { presetAttributeSuffix = "64"; }
            // SetAttribute replaces an existing attribute's value, so this overwrites the target
            // preset written above for the current version only with "Cursor". Lower-version
            // target presets keep their preset names, and the cursor attribute names carry no
            // suffix.
            if (UseDutTxTargetCursors)
            {
                configElement.SetAttribute("dutTxTargetPreset" + presetAttributeSuffix, "Cursor");
                configElement.SetAttribute("dutTxTargetPreCursor", DutTxTargetPreCursor.ToString() );
                configElement.SetAttribute("dutTxTargetMainCursor", DutTxTargetMainCursor.ToString());
                configElement.SetAttribute("dutTxTargetPostCursor", DutTxTargetPostCursor.ToString());
            }

            // These four attributes close every generator output regardless of version.
            configElement.SetAttribute("refClock", ClockArchitecture.ToString());
            configElement.SetAttribute("entryIntoLoopback", TrainingPath.ToString());
            configElement.SetAttribute("speedChangeControl", SpeedChangeControl.ToString());
            // Boolean ToString yields "True" or "False"; lowering it gives "true" or "false" in
            // the XML.
            configElement.SetAttribute("calibratedPresets", CalibratedPresets.ToString().ToLower());
        }

        /// <summary>
        /// Maps the two product types to the XML labels: GenericRootComplex becomes "SystemBoard",
        /// and GenericEndPoint becomes "AddInCard".
        /// </summary>
        private string DutAttributeValue {
            get {
                return (ProductType == PCIeProductTypeE.GenericRootComplex) ? "SystemBoard" : "AddInCard";
            }
        }
        /// <summary>
        /// Turns the Gen3 hint into its dB label, such as _8dB giving "-8 dB"; Reserved and any
        /// unlisted value fall to "Reserved" rather than throwing.
        /// </summary>
        private string DutRxPresetHintAttributeValue {
            get {
                switch (Gen3DutRxPresetHint)
                {
                    case PCIeDutPresetHintE._6dB : return "-6 dB";
                    case PCIeDutPresetHintE._7dB : return "-7 dB";
                    case PCIeDutPresetHintE._8dB : return "-8 dB";
                    case PCIeDutPresetHintE._9dB : return "-9 dB";
                    case PCIeDutPresetHintE._10dB: return "-10 dB";
                    case PCIeDutPresetHintE._11dB: return "-11 dB";
                    case PCIeDutPresetHintE._12dB: return "-12 dB";
                    default                      : return "Reserved";
                }
            }
        }
    }
}
