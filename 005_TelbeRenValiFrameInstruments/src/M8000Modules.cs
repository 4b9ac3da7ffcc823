namespace TelbeRen.ValiFrame.Instruments
{
    // The modules of the M8000-series mainframes. OfflineOptions is the option string a simulated
    // module reports (its type first); OfflineIdentifiers are its channels, prefixed "ModuleID."
    // for the mainframe to replace by the slot.

    public class M8041AModule
    {
        public static string OfflineOptions { get; } = "M8041A,C16,G16,0G3";
        public static string OfflineIdentifiers { get; } = "ModuleID.DataOut1,ModuleID.DataOut2,ModuleID.DataIn1,ModuleID.DataIn2,ModuleID.ClkGen,ModuleID.TrigOut,ModuleID.System";
    }

    public class M8051AModule
    {
        public static string OfflineOptions { get; } = "M8051A,C16,G16";
        public static string OfflineIdentifiers { get; } = "ModuleID.DataOut1,ModuleID.DataOut2,ModuleID.DataIn1,ModuleID.DataIn2";
    }

    public class M8062AModule
    {
        public static string OfflineOptions { get; } = "M8062A,C32,0G3";
        public static string OfflineIdentifiers { get; } = "ModuleID.DataOut1,ModuleID.DataIn1";
    }

    public class M8195AModule
    {
        public static string OfflineOptions { get; } = "M8195A,R65,002,16G";
        public static string OfflineIdentifiers { get; } = "ModuleID.DataOut1,ModuleID.DataOut2,ModuleID.DataOut3,ModuleID.DataOut4";
    }

    public class M8047AModule { }

    public class M8047BModule { }

    public class M8194AModule { }

    public class M8196AModule { }

    public class M8054AModule { }
}
