/*
 * Builds the drawable switch hardware for PCIe connection setups. Factories choose a frame or
 * module class from the switch model and, for 2100B modules, from the termination flag and switch
 * type. Each module builds its name from a prefix, its output count and its slot. It exposes
 * connection points looked up by name, "i1" for the input and "o1" to "oN" for the outputs, and
 * sets each point's preferred angle as it is read. SwitchModuleDifferentialPair builds a positive
 * and a negative module in consecutive slots and lays them side by side, so callers get paired SMA
 * points.
 */
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;
using System;
using System.ComponentModel;
using System.Drawing;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    /// <summary>
    /// Frame group for the 2100B switch model; it only hands its .vfi path and the root folder to
    /// Group, and PlaceElements positions nothing.
    /// </summary>
    public class SwitchFrameB : Group
    {
        public SwitchFrameB(string root)
            : base(@"Instruments\SwitchFrameB.vfi", root)
        {
        }

        public override void PlaceElements()
        {
            // No drawing, so no implementation needed.
        }
    }
    public class SwitchFrame : Group
    {
        public SwitchFrame(string root)
            : base(@"Instruments\SwitchFrame.vfi", root)
        {
        }

        public override void PlaceElements()
        {
            // No drawing, so no implementation needed.
        }
    }

    internal static class SwitchFrameFactory
    {
        /// <summary>
        /// Chooses the frame class from the switch model; any model other than 2100A and 2100B
        /// throws NotImplementedException, while SwitchModuleFactory throws NotSupportedException
        /// for the same case.
        /// </summary>
        internal static Group Get(SwitchModelE switchModel, string root)
        {
            switch (switchModel)
            {
                case SwitchModelE.BIT_2100A:
                    return new SwitchFrame(root);

                case SwitchModelE.BIT_2100B:
                    return new SwitchFrameB(root);

                default:
                    throw new NotImplementedException();
            }
        }
    }

    public class SwitchModuleDifferentialPair : Group
    {
        private readonly SwitchModule m_PositiveModule;
        private readonly SwitchModule m_NegativeModule;
        private readonly string m_Description;

        /// <summary>
        /// Creates the positive module in slotNumber and the negative one in slotNumber + 1, with
        /// "p" and "n" appended to the prefix. For prefix "Tx", slot 3 and SP4T on the 2100A model,
        /// the names become "TxpSP4TModule_Slot3" and "TxnSP4TModule_Slot4".
        /// </summary>
        public SwitchModuleDifferentialPair(PCIeSwitchTypeE switchType, SwitchModelE switchModel, bool terminated, string namePrefix, int slotNumber)
        {
            Name = namePrefix + "SwitchModuleDifferentialPair";

            m_Description = namePrefix + " Switch Modules";
            m_PositiveModule = SwitchModuleFactory.Get(switchType, switchModel, terminated, namePrefix + "p", slotNumber);
            m_NegativeModule = SwitchModuleFactory.Get(switchType, switchModel, terminated, namePrefix + "n", slotNumber + 1);

            m_DrawingObjects.Add(m_PositiveModule);
            m_DrawingObjects.Add(m_NegativeModule);
        }

        /// <summary>
        /// Builds a new SmaDifferentialPair on every read from the two modules' "i1" points;
        /// reading it also sets both points' preferred angle to 0 through SwitchModule.DataInput.
        /// </summary>
        public SmaDifferentialPair DataInput
        {
            get { return new SmaDifferentialPair(m_PositiveModule.DataInput, m_NegativeModule.DataInput); }
        }

        /// <summary>
        /// Pairs output i of both modules, where i is 1-based because the points are named from
        /// "o1" upward; each call also applies the module's angle override to both points.
        /// </summary>
        public SmaDifferentialPair DataOutput(int i)
        {
            return new SmaDifferentialPair(m_PositiveModule.DataOutput(i), m_NegativeModule.DataOutput(i));
        }

        public string Description
        {
            get { return m_Description; }
        }

        public override void PlaceElements()
        {
            // Puts the negative module at the positive module's right edge on the same top line
            // and sizes the group as two positive-module widths, which treats both modules as the
            // same size. Example: a 100 x 60 positive module places the negative one at x = 100
            // and gives bounds of 200 x 60.
            m_NegativeModule.SetLocation(m_PositiveModule.FinalBounds.Right, 0);
            SetBounds(new RectangleF(0, 0, m_PositiveModule.FinalSize.Width * 2, m_PositiveModule.FinalSize.Height));
        }
    }

    public static class SwitchModuleFactory
    {
        /// <summary>
        /// Chooses the module class from the switch model; the terminated flag is used only for
        /// 2100B, and any other model throws NotSupportedException.
        /// </summary>
        public static SwitchModule Get(PCIeSwitchTypeE switchType, SwitchModelE switchModel, bool terminated, string namePrefix, int slotNumber)
        {
            switch (switchModel)
            {
                case SwitchModelE.BIT_2100A:
                    return GetAModules(switchType, namePrefix, slotNumber);

                case SwitchModelE.BIT_2100B:
                    return GetBModules(switchType, terminated, namePrefix, slotNumber);

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 2100A modules take no termination parameter, and each one gets SetupCreator.RootFolder
        /// as its root.
        /// </summary>
        public static SwitchModule GetAModules(PCIeSwitchTypeE switchType, string namePrefix, int slotNumber)
        {
            switch (switchType)
            {
                case PCIeSwitchTypeE.SP4T:
                    return new SwitchModuleSP4T(SetupCreator.RootFolder, namePrefix, slotNumber);
                case PCIeSwitchTypeE.SP6T:
                    return new SwitchModuleSP6T(SetupCreator.RootFolder, namePrefix, slotNumber);
                case PCIeSwitchTypeE.SP8T:
                    return new SwitchModuleSP8T(SetupCreator.RootFolder, namePrefix, slotNumber);

                default:
                    throw new NotSupportedException();
            }
        }

        public static SwitchModule GetBModules(PCIeSwitchTypeE switchType, bool terminated, string namePrefix, int slotNumber)
        {
            switch (switchType)
            {
                case PCIeSwitchTypeE.SP4T:
                    // The cast to SwitchModule gives both branches of the conditional operator a
                    // common type, since the terminated and unterminated classes only share that
                    // base.
                    return terminated ? (SwitchModule)new SwitchModuleSP4TBTerminated(SetupCreator.RootFolder, namePrefix, slotNumber) : new SwitchModuleSP4TBUnterminated(SetupCreator.RootFolder, namePrefix, slotNumber);
                case PCIeSwitchTypeE.SP6T:
                    return terminated ? (SwitchModule)new SwitchModuleSP6TBTerminated(SetupCreator.RootFolder, namePrefix, slotNumber) : new SwitchModuleSP6TBUnterminated(SetupCreator.RootFolder, namePrefix, slotNumber);
                case PCIeSwitchTypeE.SP8T:
                    return terminated ? (SwitchModule)new SwitchModuleSP8TBTerminated(SetupCreator.RootFolder, namePrefix, slotNumber) : new SwitchModuleSP8TBUnterminated(SetupCreator.RootFolder, namePrefix, slotNumber);

                default:
                    throw new NotSupportedException();
            }
        }
    }

    public class SwitchModuleSP4TBTerminated : SwitchModule
    {
        private const int NumberOfOutputs = 4;

        public SwitchModuleSP4TBTerminated(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP4TBTerminatedModule_Slot.vfi", root, NumberOfOutputs, namePrefix, slotNumber)
        {
            // Runs after the base constructor has finished, then links "i1" with "o1" to "o4" in
            // both directions.
            InitializeFromVfiFile(NumberOfOutputs);
        }

    }

    public class SwitchModuleSP6T : SwitchModule
    {
        /// <summary>
        /// Unlike the .vfi-based modules, this passes a .vcd path and does not call
        /// InitializeFromVfiFile, so this constructor adds no possible connections.
        /// </summary>
        public SwitchModuleSP6T(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP6TModule_Slot.vcd", root, 6, namePrefix, slotNumber)
        {
        }

        /// <summary>
        /// Turns o5 to -90 and o6 to 90 when they are fetched; o1 to o4 keep whatever angle they
        /// already have.
        /// </summary>
        protected override void ChangePreferredAngle(VFConnectionPoint point)
        {
            if (point.Name == "o5") point.PreferredAngle = -90;
            else if (point.Name == "o6") point.PreferredAngle = 90;
        }
    }

    public abstract class SwitchModule : VFDrawingInstrument, IDescribable
    {
        protected string m_Description = "";

        public SwitchModule(string xml, string root, int numberOfOutputs, string namePrefix, int slotNumber)
            : base(xml, root)
        {
            // Example: 6 outputs, prefix "Rxn" and slot 2 give the switch name "SP6T", the name
            // "RxnSP6TModule_Slot2" and the description "SP6T Switch Module".
            string switchName = "SP" + numberOfOutputs + "T";
            Name = namePrefix + switchName + "Module_Slot" + slotNumber;
            m_Description = switchName + " Switch Module";
        }

        public VFConnectionPoint DataInput
        {
            get
            {
                // Every read sets the returned input point's preferred angle to 0, so this getter
                // changes the point it returns.
                VFConnectionPoint input = GetPointFromName("i1");
                input.PreferredAngle = 0;
                return input;
            }
        }

        public VFConnectionPoint DataOutput(int i)
        {
            // Outputs are looked up as "o" plus the 1-based index; the virtual hook then lets each
            // model adjust the angle of particular outputs.
            VFConnectionPoint output = GetPointFromName("o" + i);
            ChangePreferredAngle(output);
            return output;
        }

        protected virtual void ChangePreferredAngle(VFConnectionPoint point)
        {
        }

        public string Description
        {
            get { return m_Description; }
        }

        /// <summary>
        /// Produces text such as "o3 of SP4T Switch Module" from the point's name and this module's
        /// description.
        /// </summary>
        public string GetConnectorDescription(VFConnectionPoint connection)
        {
            return connection.Name + " of " + Description;
        }

        /// <summary>
        /// Adds the input and each output from 1 to numberOfOutputs to each other's possible
        /// connections; a count of 0 adds nothing, though reading DataInput still sets the input's
        /// angle to 0.
        /// </summary>
        protected void InitializeFromVfiFile(int numberOfOutputs)
        {
            VFConnectionPoint input = DataInput;
            for (int i = 1; i <= numberOfOutputs; i++)
            {
                VFConnectionPoint output = DataOutput(i);
                input.PossibleConnections.Add(output);
                output.PossibleConnections.Add(input);
            }
        }
    }

    public class SwitchModuleSP4T : SwitchModule
    {
        public SwitchModuleSP4T(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP4TModule_Slot.vcd", root, 4, namePrefix, slotNumber)
        {
        }

        /// <summary>
        /// Turns o3 to -90 and o4 to 90; o1 and o2 keep their angle.
        /// </summary>
        protected override void ChangePreferredAngle(VFConnectionPoint point)
        {
            if (point.Name == "o3") point.PreferredAngle = -90;
            else if (point.Name == "o4") point.PreferredAngle = 90;
        }
    }

    public class SwitchModuleSP6TBTerminated : SwitchModule
    {
        private const int NumberOfOutputs = 6;
        public SwitchModuleSP6TBTerminated(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP6TBTerminatedModule_Slot.vfi", root, NumberOfOutputs, namePrefix, slotNumber)
        {
            InitializeFromVfiFile(NumberOfOutputs);
        }
    }
    public class SwitchModuleSP6TBUnterminated : SwitchModule
    {
        private const int NumberOfOutputs = 6;

        public SwitchModuleSP6TBUnterminated(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP6TBUnterminatedModule_Slot.vfi", root, NumberOfOutputs, namePrefix, slotNumber)
        {
            InitializeFromVfiFile(NumberOfOutputs);
        }
    }
    public class SwitchModuleSP4TBUnterminated : SwitchModule
    {
        private const int NumberOfOutputs = 4;

        public SwitchModuleSP4TBUnterminated(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP4TBUnterminatedModule_Slot.vfi", root, NumberOfOutputs, namePrefix, slotNumber)
        {
            InitializeFromVfiFile(NumberOfOutputs);
        }
    }
    public class SwitchModuleSP8TBTerminated : SwitchModule
    {
        private const int NumberOfOutputs = 8;

        public SwitchModuleSP8TBTerminated(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP8TBTerminatedModule_Slot.vfi", root, NumberOfOutputs, namePrefix, slotNumber)
        {
            InitializeFromVfiFile(NumberOfOutputs);
        }
    }
    public class SwitchModuleSP8TBUnterminated : SwitchModule
    {
        private const int NumberOfOutputs = 8;

        public SwitchModuleSP8TBUnterminated(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP8TBUnterminatedModule_Slot.vfi", root, NumberOfOutputs, namePrefix, slotNumber)
        {
            InitializeFromVfiFile(NumberOfOutputs);
        }
    }
    public class SwitchModuleSP8T : SwitchModule
    {
        private const int NumberOfOutputs = 8;
        /// <summary>
        /// This 2100A SP8T module uses a .vfi path and calls InitializeFromVfiFile, unlike the SP4T
        /// and SP6T 2100A modules.
        /// </summary>
        public SwitchModuleSP8T(string root, string namePrefix, int slotNumber)
            : base(@"Instruments\SP8TModule_Slot.vfi", root, NumberOfOutputs, namePrefix, slotNumber)
        {
            InitializeFromVfiFile(NumberOfOutputs);
        }
    }
}
