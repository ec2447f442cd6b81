/*
 * Runs BootLoaderClass end to end against the device in stubs/ and checks HexFile on its own.
 * Flash gives the loader a progress-reporting worker and requires a clean btl_status before Run.
 * The hex test feeds an in-memory Intel hex text with 64-byte blocks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using BootLoader;
using Xunit;

// The stand-in robot in stubs/ is one device, and every run appends to btl_log.txt.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lannobex.Tests
{
    public class BootLoaderTests
    {
        /// <summary>
        /// Returns Run's result only after btl_status has returned 0, so a failing status check
        /// fails the test instead of returning a code.
        /// </summary>
        private static int Flash(string hexFile, string hwType, List<int> progress)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.ProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);
            using (BootLoaderClass btl = new BootLoaderClass(hexFile, hwType, bw))
            {
                Assert.Equal(0, btl.btl_status());
                return btl.Run();
            }
        }

        [Fact]
        public void Run_loads_the_hex_file_into_the_robot()
        {
            // The loader opens the log for appending, so deleting it first leaves only this run's
            // lines for the text check.
            File.Delete("btl_log.txt");
            List<int> progress = new List<int>();

            Assert.Equal(0, Flash("data/flash.hex", "V3", progress));

            // Only the last report is checked, so any earlier percentages pass.
            Assert.Equal(100, progress[progress.Count - 1]);
            Assert.Contains("BootLoad process looks OK", File.ReadAllText("btl_log.txt"));
        }

        [Fact]
        public void Run_fails_on_a_missing_hex_file_and_an_unknown_hardware_type()
        {
            List<int> progress = new List<int>();

            // Flash still asserts btl_status is 0 here, so a missing hex file must surface as
            // Run's -1 and not in the status check.
            Assert.Equal(-1, Flash("data/missing.hex", "V3", progress));
            Assert.Equal(1, Flash("data/flash.hex", "V9", progress));
        }

        [Fact]
        public void HexFile_serves_padded_blocks_and_the_start_packet()
        {
            // The configuration bytes at 0x300000 lie past the image and must not land at 0.
            string text = ":050000000102030405EC\n:10004000101112131415161718191A1B1C1D1E1F38\n"
                + ":020000040030CA\n:080000002122232425262728D4\n:00000001FF\n";
            // Records put 01..05 at 0, 16 bytes at 0x40 and, after the extended-address record for
            // 0x0030, eight bytes at 0x300000.
            HexFile hex = new HexFile(64, new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text))));

            byte[] first = hex.getNextPacketData();
            // The first four image bytes are replaced in the first packet, while the fifth byte
            // and the 0xFF padding after it are kept.
            Assert.Equal(new byte[] { 0x81, 0xEF, 0x7E, 0xF0, 0x05, 0xFF }, new List<byte>(first).GetRange(0, 6));
            byte[] second = hex.getNextPacketData();
            // The second 64-byte block starts at 0x40, so its 16 bytes fill indexes 0 to 15.
            Assert.Equal(0x1F, second[15]);
            Assert.Equal(0xFF, second[16]);
            Assert.Equal(0xFF, second[63]);
            // Null marks the end of the blocks, and the call after it starts over at the first
            // block.
            Assert.Null(hex.getNextPacketData());
            Assert.Equal(first, hex.getNextPacketData());

            byte[] start = hex.getStartPacketData();
            // The four replaced bytes reappear at the end of the start packet, just after a 0xFF.
            Assert.Equal(new byte[] { 0xFF, 1, 2, 3, 4 }, new List<byte>(start).GetRange(59, 5));
            Assert.Equal(0xFF, start[0]);

            byte[] read = (byte[])hex.getDATA().Clone();
            read[1] = 0;
            read[70] = 0;
            // Changing one byte in each block gives 2, and the first eight bytes alone hold one
            // change, giving 1.
            Assert.Equal(2, hex.checkData(read, read.Length));
            Assert.Equal(1, hex.checkData(new List<byte>(read).GetRange(0, 8).ToArray(), 8));
        }
    }
}
