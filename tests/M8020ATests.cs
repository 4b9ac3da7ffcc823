/*
 * Checks, without a live instrument, how the bit error ratio tester driver maps a data channel
 * name to the trigger input of the module carrying it, and that a channel on a module absent from
 * the simulated set is rejected with its name in the message.
 */
using System;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class M8020ATests
    {
        static M8020A Offline()
        {
            M8020A bert = Plugin.Create<M8020A>("005_TelbeRenValiFrameInstruments");
            // The flag is set before Connect, so Connect runs with it already on.
            bert.DoNotConnect = true;
            bert.Connect("TCPIP0::127.0.0.1::5025::SOCKET", TimeSpan.FromSeconds(5), true, false);
            return bert;
        }

        [Fact]
        public void TriggerInputOfTheModuleCarryingTheChannel()
        {
            M8020A bert = Offline();
            Assert.Equal("M1.TrigIn", bert.GetTriggerInputSequenceChannelName("M1.DataOut1", "TrigIn"));
            // Only the module prefix, M4, is kept; the output number after the dot plays no part.
            Assert.Equal("M4.TrigIn", bert.GetTriggerInputSequenceChannelName("M4.DataOut2", "TrigIn"));
        }

        [Fact]
        public void ChannelOnNoSimulatedModuleIsAnError()
        {
            var e = Assert.Throws<VFInstrumentException>(() => Offline().GetTriggerInputSequenceChannelName("M5.DataOut1", "TrigIn"));
            Assert.Contains("M5.DataOut1", e.Message);
        }
    }
}
