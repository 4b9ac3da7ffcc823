/*
 * Checks the DP AUX controller driver against a BER reader that it loads from the test output
 * folder, by reading the reader's DPCD byte array after each call or by setting bytes there before
 * a read. The indices are DPCD register addresses, so each assertion shows which bytes a call
 * writes and where. Each test calls Reader() first, because that call loads the reader and sets
 * the address that the first later call connects with. Other tests cover offline answers, a failed
 * connect, refused loads and an out-of-range lane.
 */
using System;
using System.IO;
using System.Reflection;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Devices;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class DpAuxTests
    {
        /// <summary>
        /// A new controller for each test, since xUnit builds a new class instance per test.
        /// </summary>
        readonly VFCustomDpAuxController aux = Plugin.Create<VFCustomDpAuxController>("015_TelbeRenValiFrameInstruments");

        /// <summary>Loads the reader as the example does and gives the stand-in it loaded.</summary>
        DpCustomBerReader Reader(string address = "127.0.0.1")
        {
            // Loading from the test output folder must succeed; the private field is then read
            // through reflection so that tests can set and check the reader's DPCD bytes directly.
            Assert.True(aux.LoadCustomBerReader(AppDomain.CurrentDomain.BaseDirectory));
            aux.Address = address;
            return (DpCustomBerReader)typeof(VFCustomDpAuxController).GetField("m_CustomBerReader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aux);
        }

        [Fact]
        public void ConnectsOnTheFirstCallAndAnswersOfflineWithDoNotConnect()
        {
            DpCustomBerReader reader = Reader();
            Assert.Null(reader.Address);
            Assert.False(aux.GetInterLaneAlignState());
            Assert.Equal("127.0.0.1", reader.Address);
            Assert.False(aux.IsOffline());
            // With DoNotConnect the controller is offline: the pattern write does not reach 0x10B,
            // and the status read gives six zero bytes even though 0x202 holds 0x77.
            aux.DoNotConnect = true;
            Assert.True(aux.IsOffline());
            aux.SetLinkQualityPattern12(DPAuxLinkQualityPattern12E.PRBS7);
            Assert.Equal(0, reader.Dpcd[0x10B]);
            reader.Dpcd[0x202] = 0x77;
            Assert.Equal(new byte[6], aux.ReadLinkDeviceStatusField128b132b());
        }

        [Fact]
        public void WritesLinkConfigurationAndEdpRate()
        {
            DpCustomBerReader reader = Reader();
            // HBR2 writes 20 (0x14) and HBR writes 10 (0x0A) into 0x100, and the lane count goes
            // to 0x101; a true last argument writes 3 into 0x115, while false leaves it at 0.
            aux.WriteLinkConfiguration(DPCD_DataRateIndicatorE.HBR2, 4, DPCD_ChannelCodingIndicatorE._8b10b, false);
            Assert.Equal(new byte[] { 20, 4 }, new[] { reader.Dpcd[0x100], reader.Dpcd[0x101] });
            Assert.Equal(0, reader.Dpcd[0x115]);
            aux.WriteLinkConfiguration(DPCD_DataRateIndicatorE.HBR, 2, DPCD_ChannelCodingIndicatorE._8b10b, true);
            Assert.Equal(new byte[] { 10, 2 }, new[] { reader.Dpcd[0x100], reader.Dpcd[0x101] });
            Assert.Equal(3, reader.Dpcd[0x115]);
        }

        [Fact]
        public void SetsTrainingAndLinkQualityPatterns()
        {
            DpCustomBerReader reader = Reader();
            // In 0x102, training pattern 2 gives 0x02 and pattern 1 gives 0x01, and a true last
            // argument adds 0x20, giving 0x21; link quality patterns sit two bits higher, 0x08 for
            // the symbol error rate pattern and 0x0C for PRBS7, so PRBS7 plus 0x20 gives 0x2C.
            aux.SetTrainingPattern(DPAuxTrainingPatternE.Training_Pattern_2_Symbol_Lock, false);
            Assert.Equal(0x02, reader.Dpcd[0x102]);
            aux.SetTrainingPattern(DPAuxTrainingPatternE.Training_Pattern_1_Frequency_Lock, true);
            Assert.Equal(0x21, reader.Dpcd[0x102]);
            aux.SetLinkQualityPattern(DPAuxLinkQualityPatternE.Symbol_Error_Rate_Pattern, false);
            Assert.Equal(0x08, reader.Dpcd[0x102]);
            aux.SetLinkQualityPattern(DPAuxLinkQualityPatternE.PRBS7, true);
            Assert.Equal(0x2C, reader.Dpcd[0x102]);
            // Without a lane, the pattern goes to all four lane bytes 0x10B to 0x10E (PRBS31 as
            // 0x38); with lane 2, only 0x10D, which is 0x10B plus 2, takes PRBS7 as 0x03.
            aux.SetLinkQualityPattern12(DPAuxLinkQualityPattern12E.PRBS31);
            aux.SetLinkQualityPattern12(DPAuxLinkQualityPattern12E.PRBS7, 2);
            Assert.Equal(new byte[] { 0x38, 0x38, 0x03, 0x38 }, new[] { reader.Dpcd[0x10B], reader.Dpcd[0x10C], reader.Dpcd[0x10D], reader.Dpcd[0x10E] });
        }

        [Fact]
        public void DrivesTheLanes()
        {
            DpCustomBerReader reader = Reader();
            // The first call writes 10 into each lane byte from 0x103 to 0x106; the 128b/132b call
            // with 2 and 5 then overwrites only the first two lanes with 5.
            aux.WriteTrainingLaneSet(4, 2, 1);
            aux.WriteTrainingLaneSet128b132b(DPAuxTrainingPatternE._128b132b_TPS1, 2, 5);
            Assert.Equal(new byte[] { 5, 5, 10, 10 }, new[] { reader.Dpcd[0x103], reader.Dpcd[0x104], reader.Dpcd[0x105], reader.Dpcd[0x106] });
        }

        [Fact]
        public void ReadsLaneStatesAndAlignment()
        {
            DpCustomBerReader reader = Reader();
            aux.WriteLinkConfiguration(DPCD_DataRateIndicatorE.HBR2, 4, DPCD_ChannelCodingIndicatorE._8b10b, false);
            // With pattern 1 set and no lane set written yet, lane 3 is not frequency locked and
            // the lanes are not aligned; after the lane set write the reader reports all four
            // lanes locked, with 0x77 in the status bytes for lanes 0-1 and 2-3 and the alignment
            // bit 0x01 in 0x204.
            aux.SetTrainingPattern(DPAuxTrainingPatternE.Training_Pattern_1_Frequency_Lock, false);
            Assert.False(aux.GetFrequencyLockState(3));
            Assert.False(aux.GetInterLaneAlignState());
            aux.WriteTrainingLaneSet(4, 0, 0);
            for (int lane = 0; lane < 4; lane++)
                Assert.True(aux.GetFrequencyLockState(lane) && aux.GetEqualizationState(lane) && aux.GetSymbolLockState(lane));
            Assert.True(aux.GetInterLaneAlignState());
            Assert.Equal(new byte[] { 0x77, 0x77, 0x01 }, new[] { reader.Dpcd[0x202], reader.Dpcd[0x203], reader.Dpcd[0x204] });
        }

        [Fact]
        public void EnablesReadsAndResetsErrorCountersPerLane()
        {
            DpCustomBerReader reader = Reader();
            aux.InitAuxController();
            // Enabling lane 1 makes its count read 0 even though its bytes held 7; a later 9 then
            // reads back as 9, so no earlier value is subtracted.
            reader.Dpcd[0x212] = 7;
            aux.EnableErrorCounter(1);
            Assert.Equal(0, aux.ReadErrorCounter(1));
            reader.Dpcd[0x212] = 9;
            // Each lane has two bytes from 0x210, low byte first, so lane 2 is at 0x214/0x215; the
            // top bit of the high byte is dropped, so 0x81 counts as 1 and the result is 1 * 256 +
            // 5 = 261.
            reader.Dpcd[0x214] = 5;
            reader.Dpcd[0x215] = 0x81;
            Assert.Equal(261, aux.ReadErrorCounter(2));
            // Resetting lane 2 clears both of its bytes and leaves lane 1 at 9.
            aux.ResetErrorCounter(2);
            Assert.Equal(new byte[2], new[] { reader.Dpcd[0x214], reader.Dpcd[0x215] });
            Assert.Equal(0, aux.ReadErrorCounter(2));
            Assert.Equal(9, aux.ReadErrorCounter(1));
        }

        [Fact]
        public void SetsSinkTestDownspreadPowerAndReadsAdjustAndStatus()
        {
            DpCustomBerReader reader = Reader();
            // A sink test on lane 2 writes 0xA0 to 0x270 (0x80 plus lane 2 as 0x20), down-spread
            // on writes 0x10 to 0x107, and power off writes 2 to 0x600.
            aux.SetPhySinkTestState(true, 2);
            aux.SetDownSpreadControlState(true);
            aux.SetDpPwrState(false);
            Assert.Equal(new byte[] { 0xA0, 0x10, 2 }, new[] { reader.Dpcd[0x270], reader.Dpcd[0x107], reader.Dpcd[0x600] });
            reader.Dpcd[0x206] = 0x12;
            reader.Dpcd[0x207] = 0x34;
            // Adjust requests hold two lanes per byte from 0x206, so 2 lanes read one byte and 4
            // lanes read two.
            Assert.Equal(new byte[] { 0x12 }, aux.ReadLaneAdjustRequest(2));
            Assert.Equal(new byte[] { 0x12, 0x34 }, aux.ReadLaneAdjustRequest(4));
            reader.Dpcd[0x202] = 0x77;
            // While online, the 128b/132b status field is the six bytes from 0x202 to 0x207.
            Assert.Equal(new byte[] { 0x77, 0, 0, 0, 0x12, 0x34 }, aux.ReadLinkDeviceStatusField128b132b());
        }

        [Fact]
        public void WritesAndReadsRawDpcd()
        {
            DpCustomBerReader reader = Reader();
            // The raw write fills consecutive bytes from the given address; the DPCD_AddressE
            // overload reads from a number cast to that enum in the same way.
            aux.DpcdWrite(0x2000u, new byte[] { 0xAB, 0x01, 0xFF });
            Assert.Equal(new byte[] { 0xAB, 0x01, 0xFF }, new[] { reader.Dpcd[0x2000], reader.Dpcd[0x2001], reader.Dpcd[0x2002] });
            Assert.Equal(new byte[] { 0xAB, 0x01 }, aux.DpcdRead(0x2000u, 2));
            Assert.Equal(new byte[] { 0xFF }, aux.DpcdRead((DPCD_AddressE)0x2002, 1));
        }

        [Fact]
        public void ReaderIsLoadedFromTheFolderGivenOnly()
        {
            // A path with no reader file beside it gives false and leaves CustomBerDllPath empty.
            Assert.False(aux.LoadCustomBerReader("empty\\plugin.dll"));
            Assert.Equal("", aux.CustomBerDllPath);
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // A file with the reader's name that holds the instruments assembly makes loading
            // throw VFAutomationException instead of returning false.
            File.Copy(typeof(VFArtekVariableIsi).Assembly.Location, Path.Combine(dir, "DpCustomBerReader.dll"));
            Assert.Throws<VFAutomationException>(() => aux.LoadCustomBerReader(dir + "\\plugin.dll"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ReaderThatCannotConnectFailsOnceThenAnswersOffline()
        {
            // An empty address cannot be connected to: the first call throws, and the calls after
            // it answer offline, here with frequency lock and alignment both true.
            Reader("");
            Exception e = Assert.ThrowsAny<Exception>(() => aux.GetFrequencyLockState(0));
            Assert.Contains("Could not connect to the custom BER reader", e.Message);
            Assert.True(aux.GetFrequencyLockState(0));
            Assert.True(aux.GetInterLaneAlignState());
        }

        [Fact]
        public void SinkTestLaneAboveThreeIsRefused()
        {
            DpCustomBerReader reader = Reader();
            // Lane 4 is refused, with the message on the inner exception, and 0x270 stays 0.
            Exception e = Assert.ThrowsAny<Exception>(() => aux.SetPhySinkTestState(true, 4));
            Assert.Equal("Lane 4 not supported!", e.InnerException.Message);
            Assert.Equal(0, reader.Dpcd[0x270]);
        }
    }
}
