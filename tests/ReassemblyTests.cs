/*
 * Feeds hand-built 64-byte input reports to WBP_Office and checks which commands it raises through
 * OnReceived. A scripted device answers every write with the same reports, whatever was written.
 * The reports cover a frame split over two reports, noise before a header, two frames in one
 * report and a bad checksum. The device raises the reports synchronously inside Write, and the
 * send uses wait −1, so every report has been handled by the time SendMessageAsync returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Connection;
using Connection.Class;
using Stubs;
using WBP_Office.SendMessage;
using Xunit;

namespace WBP_Office.Tests {
    /// <summary>
    /// 由 WBP_Office 重組 input report 中的 frame
    /// </summary>
    public class ReassemblyTests {
        /// <summary>
        /// 每次寫入都以設定好的 report 回覆
        /// </summary>
        private class ScriptedDevice : ConnectedDevice {
            public byte[][] Reports = new byte[0][];
            public override void Write(byte[] bytes) {
                foreach (byte[] report in Reports) {
                    Report(report);
                }
            }
        }

        /// <summary>
        /// The report has the form [0x00, length, data, zero padding] to 64 bytes, so data longer
        /// than 62 bytes gives a negative array size and throws.
        /// </summary>
        private static byte[] Report(params byte[] data) {
            return new byte[] { 0x00, (byte)data.Length }.Concat(data).Concat(new byte[64 - 2 - data.Length]).ToArray();
        }

        /// <summary>
        /// The length field is 10 (12 bytes before the checksum, minus 2), so the frame is 14 bytes
        /// long. Its data 24, 5, 6, 7, 8, 9 decodes to 2024-05-06 07:08:09.
        /// </summary>
        private static readonly byte[] TimeFrame = MonitorStandIn.Frame(0x0C, new byte[] { 0x00, 24, 5, 6, 7, 8, 9 });
        private static readonly byte[] FunctionFrame = MonitorStandIn.Frame(0x10, new byte[] { 0x81 });

        private static async Task<List<Command>> Exchange(params byte[][] reports) {
            ScriptedDevice device = new ScriptedDevice { Reports = reports };
            WBP_Office office = new WBP_Office("", device);
            List<Command> received = new List<Command>();
            office.OnReceived += received.Add;
            await office.SendMessageAsync(ToCommand.timeRead(), -1);
            return received;
        }

        [Fact]
        public async Task MessageSplitOverTwoReports() {
            // The first report ends after the two header bytes and the high length byte, so the
            // length itself is split across the reports.
            List<Command> received = await Exchange(Report(TimeFrame[..3]), Report(TimeFrame[3..]));
            Assert.Equal(new System.DateTime(2024, 5, 6, 7, 8, 9), Assert.Single(received).Data);
        }

        [Fact]
        public async Task NoiseBeforeTheHeaderIsSkipped() {
            // The noise holds a lone 0x4D not followed by 0x42. Skipping it shows the header must
            // match both bytes. The second exchange puts the noise in a report of its own.
            List<Command> received = await Exchange(Report(new byte[] { 0x69, 0x00, 0x4D, 0x00 }.Concat(TimeFrame).ToArray()));
            Assert.Equal(0x0C, Assert.Single(received).CMD);
            Assert.Equal(0x0C, Assert.Single(await Exchange(Report(0x69, 0x00), Report(TimeFrame))).CMD);
        }

        [Fact]
        public async Task TwoMessagesInOneReportAreBothHandedOn() {
            // The 8-byte function frame and the 14-byte time frame share one report and are
            // expected in their original order.
            List<Command> received = await Exchange(Report(FunctionFrame.Concat(TimeFrame).ToArray()));
            Assert.Equal(new byte[] { 0x10, 0x0C }, received.Select(x => x.CMD));
        }

        [Fact]
        public async Task BadChecksumResolvesNothingAndTheNextFrameStillDoes() {
            byte[] bad = (byte[])FunctionFrame.Clone();
            // Raising the last byte corrupts the low checksum byte while the length stays valid.
            bad[^1]++;
            Assert.Empty(await Exchange(Report(bad)));
            Assert.Equal(0x0C, Assert.Single(await Exchange(Report(bad), Report(TimeFrame))).CMD);
        }
    }
}
