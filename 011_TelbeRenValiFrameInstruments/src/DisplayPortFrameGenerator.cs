/*
 * Subclasses USB4_TBT3_FrameGenerator, adding no members, so all behaviour comes from the base
 * class.
 */
using System.Runtime;
using System.Security.Cryptography;

namespace TelbeRen.ValiFrame.Instruments
{
    public class DisplayPortFrameGenerator : USB4_TBT3_FrameGenerator
    {
        /// <summary>
        /// The body is empty, so construction only runs the base class's parameterless constructor.
        /// </summary>
        public DisplayPortFrameGenerator()
        {
             
        }
    }
}
