/*
 * Checks the command-line entry and its helpers. Main is run with too few and with enough
 * arguments while the console is captured. Languages is checked with its English table and with a
 * file it loads, and AdvForm with a picture generated on the spot.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace lannobex.Tests
{
    public class LannobexTests
    {
        [Fact]
        public void Main_flashes_and_prints_the_result_in_english()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Output is captured so the usage, progress and result texts can be searched, and
            // finally restores the console even when an assertion fails.
            Console.SetOut(output);
            try
            {
                // With fewer than two arguments Main prints the usage line and returns 1 before
                // creating the worker.
                Assert.Equal(1, Program.Main(new string[] { "data/flash.hex" }));
                Assert.Equal(0, Program.Main(new string[] { "data/flash.hex", "V3" }));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Usage: lannobex.exe", output.ToString());
            // Main prints the progress text followed by the percentage and a % sign on each
            // report.
            Assert.Contains("Loading firmware 100 %", output.ToString());
            Assert.Contains("The firmware was loaded into the robot.", output.ToString());
        }

        [Fact]
        public void Languages_gives_texts_with_quotes_and_line_breaks_and_a_missing_key_as_itself()
        {
            Languages texts = new Languages("English");
            Assert.Equal("Error 4: the firmware read back from the robot differs from the hex file.", texts.text("result4"));
            Assert.Equal("result7", texts.text("result7"));

            string own = Path.GetTempFileName();
            // The text holds a # line, a value with an inner apostrophe and a second =, and a
            // value with a backslash-n sequence and a tilde.
            File.WriteAllText(own, "# breaks\nquote='the robot's id=7'\nbreaks='one\\ntwo~three'\n");
            texts.loadLanguage(own);
            Assert.Equal("the robot's id=7", texts.text("quote"));
            // Per the assertions, backslash-n becomes a newline and a tilde becomes a space and a
            // newline.
            Assert.Equal("one" + Environment.NewLine + "two " + Environment.NewLine + "three", texts.text("breaks"));
        }

        [Fact]
        public void AdvForm_shows_the_picture_as_its_background()
        {
            string picture = Path.Combine(Path.GetTempPath(), "lannobex-banner.png");
            using (Bitmap bitmap = new Bitmap(40, 20))
            {
                bitmap.Save(picture, ImageFormat.Png);
            }
            using (AdvForm banner = new AdvForm(picture))
            {
                // BackgroundImage keeps the picture's own pixel size.
                Assert.Equal(new Size(40, 20), banner.BackgroundImage.Size);
            }
        }
    }
}
