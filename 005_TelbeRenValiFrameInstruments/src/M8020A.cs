/*
 * Describes the M8020A to its VFAgM8000 base: the module types it accepts, a display name, and
 * offline option and identifier strings assembled from four module classes' static values.
 */
using System;
using TelbeRen.ValiFrame.Base;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    public class M8020A : VFAgM8000
    {
        protected override IEnumerable<Type> SupportedModuleTypes { get; } = new List<Type>() { typeof(M8041AModule), typeof(M8051AModule), typeof(M8062AModule), typeof(M8047AModule), typeof(M8047BModule), typeof(M8194AModule), typeof(M8195AModule), typeof(M8196AModule), typeof(M8054AModule)};
        protected override string OfflineOptions { get; } = $"(M1-{M8041AModule.OfflineOptions})(M2-{M8051AModule.OfflineOptions})(M3-{M8062AModule.OfflineOptions})(M4-{M8195AModule.OfflineOptions})";
        /// <summary>
        /// Each module's identifiers get a slot prefix by replacing "ModuleID." with M1 to M4, in
        /// the same slot order as the options string above.
        /// </summary>
        protected override string OfflineIdentifiers { get; } = $"({M8041AModule.OfflineIdentifiers.Replace("ModuleID.", "M1.")},{M8051AModule.OfflineIdentifiers.Replace("ModuleID.", "M2.")},{M8062AModule.OfflineIdentifiers.Replace("ModuleID.", "M3.")},{M8195AModule.OfflineIdentifiers.Replace("ModuleID.", "M4.")},)";

        public M8020A() : base("Keysight M8020A J-BERT")
        {
        }

        /// <summary>
        /// Passes both arguments unchanged to the base implementation.
        /// </summary>
        public override string GetTriggerInputSequenceChannelName(string channelIdentifier, string triggerHardwareIdentifier)
        {
            return base.GetTriggerInputSequenceChannelName(channelIdentifier, triggerHardwareIdentifier);
        }

    }
}
