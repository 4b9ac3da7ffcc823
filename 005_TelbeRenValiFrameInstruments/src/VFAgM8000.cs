using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Base of the M8000-series BERT mainframes: the modules in the slots (M1, M2, ...) and the
    /// channels they carry, named "slot.channel" (e.g. M1.DataOut1). Offline (DoNotConnect) the
    /// modules come from OfflineOptions, one "(Mn-options)" group per slot whose options start with
    /// the module type (e.g. M8041A), and the channels from OfflineIdentifiers.
    /// </summary>
    public abstract class VFAgM8000 : VFVisaInstrument
    {
        // Module type by slot, and the slot of each channel identifier.
        private readonly Dictionary<string, Type> m_modules = new Dictionary<string, Type>();
        private readonly Dictionary<string, string> m_channelSlots = new Dictionary<string, string>();

        protected VFAgM8000(string name) : base(name)
        {
        }

        /// <summary>Module types the mainframe accepts in its slots.</summary>
        protected abstract IEnumerable<Type> SupportedModuleTypes { get; }

        /// <summary>The simulated modules: "(M1-options)(M2-options)...".</summary>
        protected abstract string OfflineOptions { get; }

        /// <summary>The channel identifiers of the simulated modules: "(M1.DataOut1,M1.DataIn1,...)".</summary>
        protected abstract string OfflineIdentifiers { get; }

        protected override void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            base.ConnectSpecific(address, timeOut, queryIdentity, performReset);
            if (!DoNotConnect)
                return;
            m_modules.Clear();
            m_channelSlots.Clear();
            foreach (Match group in Regex.Matches(OfflineOptions, @"\((M\d+)-([^)]*)\)"))
            {
                string model = group.Groups[2].Value.Split(',')[0];
                Type type = SupportedModuleTypes.FirstOrDefault(t => t.Name == model + "Module");
                if (type == null)
                    throw new VFInstrumentException(Name + ": module " + model + " in slot " + group.Groups[1].Value + " is not supported");
                m_modules[group.Groups[1].Value] = type;
            }
            foreach (string identifier in OfflineIdentifiers.Trim('(', ')').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                m_channelSlots[identifier] = identifier.Substring(0, identifier.IndexOf('.'));
        }

        /// <summary>
        /// The name, in the sequence, of the trigger input on the module that carries the channel:
        /// that module's slot joined to the trigger's hardware identifier, e.g. "M1.TrigIn".
        /// </summary>
        public virtual string GetTriggerInputSequenceChannelName(string channelIdentifier, string triggerHardwareIdentifier)
        {
            string slot;
            if (!m_channelSlots.TryGetValue(channelIdentifier, out slot) || !m_modules.ContainsKey(slot))
                throw new VFInstrumentException(Name + ": no module carries the channel '" + channelIdentifier + "'");
            return slot + "." + triggerHardwareIdentifier;
        }
    }
}
