using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Devices;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>The ISI channel on a socat pty pair: the driver opens end A, the device serves end B.</summary>
    public sealed class ArtekIsiTests : IDisposable
    {
        /// <summary>
        /// Started only on first use, by the remote case, and shared by every test after that; the
        /// port it returns is what that case puts into VFRemoting.Port.
        /// </summary>
        static readonly Lazy<int> RemoteServerPort = new Lazy<int>(() => RemoteServerDevice.Start(0));
        /// <summary>
        /// A random folder per test keeps the pty links of different tests apart; Dispose deletes
        /// it.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly Process m_socat;
        readonly ArtekIsiDevice m_device;

        public ArtekIsiTests()
        {
            // Process.Start throws if socat is not on the PATH.
            Directory.CreateDirectory(m_dir);
            // socat links a pty before making it raw: wait until it is transferring.
            m_socat = Process.Start(new ProcessStartInfo("socat", "-d -d pty,raw,echo=0,link=" + Pty("A") + " pty,raw,echo=0,link=" + Pty("B")) { UseShellExecute = false, RedirectStandardError = true });
            // With -d -d socat writes its notices to standard error, and the loop drops them up to
            // the transfer notice; if socat exits first, ReadLine gives null and the constructor
            // throws.
            while (!m_socat.StandardError.ReadLine().Contains("starting data transfer loop"))
            {
            }
            m_device = new ArtekIsiDevice(Pty("B"));
        }

        public void Dispose()
        {
            // socat is stopped and waited for before the device and the folder holding the links
            // go.
            m_socat.Kill();
            m_socat.WaitForExit();
            m_device.Dispose();
            Directory.Delete(m_dir, true);
        }

        string Pty(string end)
        {
            return Path.Combine(m_dir, end);
        }

        static VFArtekVariableIsi Isi()
        {
            return Plugin.Create<VFArtekVariableIsi>("004_TelbeRenValiFrameInstruments");
        }

        /// <summary>
        /// Runs once locally and once through the remote server, with the same checks in both.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void IdentifiesSetsIsiAndOutputLocallyAndRemotely(bool remote)
        {
            string address = Pty("A");
            if (remote)
            {
                // VFRemoting.Port is static, so the value stays set for later tests;
                // LocalPortAfterAFailedRemoteConnect sets its own.
                VFRemoting.Port = RemoteServerPort.Value;
                address += "@127.0.0.1";
            }
            VFArtekVariableIsi isi = Isi();
            isi.Connect(address, TimeSpan.FromSeconds(5), true, false);
            Assert.Equal(new[] { "Artek", "CLE1000", "CLE1000-0421", "1.07" }, new[] { isi.Company, isi.Model, isi.SerialNumber, isi.Revision });
            Assert.True(m_device.Remote);
            isi.SetIsi(1.5e-11);
            Assert.Equal(1.5e-11, m_device.Isi);
            // Reading the value back through the driver's generic query checks the device's answer
            // as well as its stored state.
            Assert.Equal(1.5e-11, isi.QueryDouble("ISI", "OUTP:ISI?"));
            isi.SetOutput(true);
            Assert.True(m_device.Output);
            isi.Disconnect();
            Assert.False(m_device.Remote);
            Assert.False(isi.Connected);
        }

        [Fact]
        public void DeviceErrorsBecomeInstrumentExceptions()
        {
            VFArtekVariableIsi isi = Isi();
            isi.Connect(Pty("A"), TimeSpan.FromSeconds(5), true, false);
            // An unknown command comes back as the more specific exception type with the device's
            // -113 error; an out-of-range value comes back as a plain VFInstrumentException whose
            // message is the driver name and the device's raw reply, line feed included.
            var unknown = Assert.Throws<VFInstrumentCommandNotSupportedException>(() => isi.SendCommand("OUTP:ISI:MODE FAST"));
            Assert.Contains("Instrument Command Not Supported (-113,", unknown.Message);
            var range = Assert.Throws<VFInstrumentException>(() => isi.SetIsi(3e-10));
            Assert.Equal(isi.Name + ": '-222,\"Data out of range\"\n'", range.Message);
            // The rejected value leaves the device's ISI at its start value of 0.
            Assert.Equal(0, m_device.Isi);
            isi.Disconnect();
        }

        [Fact]
        public void LocalPortAfterAFailedRemoteConnect()
        {
            // Port 0 lets the OS pick a free loopback port; stopping the listener leaves nothing
            // there, so the remote connect below fails.
            TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            VFRemoting.Port = ((IPEndPoint)unused.LocalEndpoint).Port;
            unused.Stop();
            VFArtekVariableIsi isi = Isi();
            Assert.ThrowsAny<Exception>(() => isi.Connect(Pty("A") + "@127.0.0.1", TimeSpan.FromSeconds(1), true, false));
            // The same driver then opens end A locally, so the failed remote attempt does not stop
            // it from using the pty.
            isi.Connect(Pty("A"), TimeSpan.FromSeconds(1), true, false);
            isi.SetIsi(1.5e-11);
            Assert.Equal(1.5e-11, m_device.Isi);
            isi.Disconnect();
            Assert.False(m_device.Remote);
        }

        [Fact]
        public void AutodetectWithoutTheChannelFails()
        {
            // The socat pty pair does not count as the channel, so autodetection fails with the
            // message checked below.
            var e = Assert.ThrowsAny<Exception>(() => Isi().Connect("autodetect", TimeSpan.FromSeconds(5), true, false));
            Assert.StartsWith("Could not autodetect virtual serial port, please make sure the Artek Variable ISI Channel CLE1000 is connected", e.Message);
        }
    }
}
