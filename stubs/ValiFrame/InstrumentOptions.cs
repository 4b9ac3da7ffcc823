// Stand-in for the framework's instrument error check and instrument options: an instrument
// class declares the options it needs with InstrumentOptionAttribute.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class InstrumentOptionAttribute : Attribute
    {
        public InstrumentOptionAttribute(string option) { Option = option; }
        public string Option { get; }
    }

    public abstract partial class VFBaseInstrument
    {
        /// <summary>Asks the instrument for an error and throws it; the base instrument has no error query.</summary>
        public virtual void CheckForError() { }

        /// <summary>The options the instrument's class declares.</summary>
        public List<InstrumentOptionAttribute> GetInstrumentOptionAttributes()
        {
            return GetType().GetCustomAttributes(typeof(InstrumentOptionAttribute), true).Cast<InstrumentOptionAttribute>().ToList();
        }

        protected string ConvertOptionListToString(List<InstrumentOptionAttribute> options)
        {
            return string.Join(", ", options.Select(o => o.Option));
        }
    }
}
