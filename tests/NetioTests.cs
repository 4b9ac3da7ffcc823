/*
 * Drives the power switch plugin against NetioDevice, a local simulator on port 1234 that checks a
 * user name and password. Addresses take the form "host;user;password". The tests cover switching
 * outlets, timing out against a listener that never answers, a malformed address and a wrong
 * password.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TelbeRen.ValiFrame.Devices;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, so this class never competes for port
    /// 1234 with other classes in the same collection.
    /// </summary>
    [Collection("port 1234")]
    public class NetioTests
    {
        /// <summary>
        /// Each call creates a fresh, unconnected driver.
        /// </summary>
        static IVFPowerSwitch Netio()
        {
            return Plugin.Create<IVFPowerSwitch>("002_TelbeRenValiFrameInstruments");
        }

        [Fact]
        public void SwitchesAndReadsOutlets()
        {
            using (NetioDevice device = new NetioDevice(1234, "admin", "secret"))
            {
                IVFPowerSwitch netio = Netio();
                netio.Connect("127.0.0.1;admin;secret", TimeSpan.FromSeconds(5), true, false);
                Assert.Equal(4, netio.GetNumberOfChannels());
                netio.SetState(2, true);
                netio.SetState(4, true);
                // The driver numbers outlets from 1, while device.Outlets is zero-based, so
                // outlets 2 and 4 are indexes 1 and 3.
                Assert.Equal(new[] { false, true, false, true }, device.Outlets);
                Assert.True(netio.GetState(4));
                netio.SetState(4, false);
                Assert.False(netio.GetState(4));
                Assert.False(device.Outlets[3]);
            }
        }

        [Fact]
        public void SilentDeviceTimesOut()
        {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 1234);
            silent.Start();
            try
            {
                // The listener accepts connections but never replies, so Connect has to give up
                // after its 1 second timeout. It runs on a task so that Wait can bound the test at
                // 10 seconds.
                Task connect = Task.Run(() => Netio().Connect("127.0.0.1;admin;secret", TimeSpan.FromSeconds(1), true, false));
                // Wait wraps the exception thrown by Connect in an AggregateException.
                Assert.Throws<AggregateException>(() => connect.Wait(10000));
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void AddressWithoutAllThreePartsIsRefused()
        {
            // Only two of the three semicolon-separated parts are given.
            var e = Assert.Throws<VFInstrumentConnectionException>(() => Netio().Connect("127.0.0.1;admin", TimeSpan.FromSeconds(5), true, false));
            Assert.Contains("required parts", e.Message);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (new NetioDevice(1234, "admin", "secret"))
            {
                var e = Assert.ThrowsAny<Exception>(() => Netio().Connect("127.0.0.1;admin;wrong", TimeSpan.FromSeconds(5), true, false));
                // The device's refusal, with 504, must appear in whatever exception Connect
                // throws.
                Assert.Contains("504", e.Message);
            }
        }
    }
}
