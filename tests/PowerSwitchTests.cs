/*
 * Drives two power switch plug-ins against local test-double devices, All4076Device and
 * SynaccessDevice, each built with a user and password and exposing the port it serves on and its
 * outlet states. Every test loads a plug-in through Connect, which connects with an address of the
 * form host:port;user;password and a five-second timeout. The tests then compare the device's
 * outlet array with the channels switched and check the exact error texts for bad addresses,
 * refused logins and failed switching.
 */
using System;
using TelbeRen.ValiFrame.Devices;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class PowerSwitchTests
    {
        static IVFPowerSwitch Connect(string plugin, string address)
        {
            IVFPowerSwitch power = Plugin.Create<IVFPowerSwitch>(plugin);
            power.Connect(address, TimeSpan.FromSeconds(5), true, false);
            return power;
        }

        /// <summary>
        /// Assembly names of the two plug-ins, which Plugin.Create loads from the test's base
        /// directory.
        /// </summary>
        const string All4076 = "006_TelbeRenValiFrameInstruments", Synaccess = "008_TelbeRenValiFrameInstruments";

        [Fact]
        public void All4076SwitchesAndReadsOutlets()
        {
            using (All4076Device device = new All4076Device(0, "admin", "secret"))
            {
                IVFPowerSwitch power = Connect(All4076, "127.0.0.1:" + device.Port + ";admin;secret");
                Assert.Equal(6, power.GetNumberOfChannels());
                // Channels are numbered from 1: switching 2 and 6 turns on Outlets[1] and
                // Outlets[5] of the six outlets.
                power.SetState(2, true);
                power.SetState(6, true);
                Assert.Equal(new[] { false, true, false, false, false, true }, device.Outlets);
                Assert.True(power.GetState(6));
                Assert.False(power.GetState(3));
            }
        }

        [Fact]
        public void All4076RefusesBadAddressWrongPasswordAndDeviceErrors()
        {
            using (All4076Device device = new All4076Device(0, "admin", "secret"))
            {
                // An address lacking the password is refused while parsing and a wrong password by
                // the device; channel 7 on the six-outlet device puts the device's own error code
                // and text into the message.
                var e = Assert.Throws<Exception>(() => Connect(All4076, "127.0.0.1:" + device.Port + ";admin"));
                Assert.Contains("does not contain all the required parts", e.Message);
                e = Assert.Throws<Exception>(() => Connect(All4076, "127.0.0.1:" + device.Port + ";admin;wrong"));
                Assert.EndsWith(" Invalid username or password.", e.Message);
                IVFPowerSwitch power = Connect(All4076, "127.0.0.1:" + device.Port + ";admin;secret");
                e = Assert.Throws<Exception>(() => power.SetState(7, true));
                Assert.Equal("Failed to enable channel 7. Error 1: 'invalid id'", e.Message);
            }
        }

        [Fact]
        public void SynaccessSwitchesAndReadsOutlets()
        {
            using (SynaccessDevice device = new SynaccessDevice(0, "admin", "secret"))
            {
                IVFPowerSwitch power = Connect(Synaccess, "127.0.0.1:" + device.Port + ";admin;secret");
                Assert.Equal(5, power.GetNumberOfChannels());
                power.SetState(1, true);
                power.SetState(4, true);
                Assert.Equal(new[] { true, false, false, true, false }, device.Outlets);
                // GetStates lists outlets from highest to lowest: with outlets 1 and 4 on, outlet
                // 5 comes first and outlet 1 last, giving "01001".
                Assert.Equal("01001", ((VFSynaccessNP)power).GetStates());
                Assert.True(power.GetState(4));
                Assert.False(power.GetState(2));
            }
        }

        [Fact]
        public void SynaccessRefusedLoginAndFailedSwitch()
        {
            // The login command carries user and password separated by spaces, so the device
            // refuses a password holding one although the basic authentication passes.
            using (SynaccessDevice device = new SynaccessDevice(0, "admin", "top secret"))
            {
                var e = Assert.Throws<ApplicationException>(() => Connect(Synaccess, "127.0.0.1:" + device.Port + ";admin;top secret"));
                Assert.Equal("Could not connect to Synaccess NP. Details: Login on Synaccess NP failed.", e.Message);
            }
            using (SynaccessDevice device = new SynaccessDevice(0, "admin", "secret"))
            {
                IVFPowerSwitch power = Connect(Synaccess, "127.0.0.1:" + device.Port + ";admin;secret");
                // A failed switch raises ApplicationException naming the channel and leaves every
                // outlet off.
                var e = Assert.Throws<ApplicationException>(() => power.SetState(7, true));
                Assert.Equal("Setting channel 7 on Synaccess NP to ON failed.", e.Message);
                Assert.DoesNotContain(true, device.Outlets);
            }
        }
    }
}
