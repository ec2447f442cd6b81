using System;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace BootLoader
{
    internal partial class BootLoaderClass
    {
        /// <summary>
        /// Opens the log and the device, then reads the hex file; CONSTRUCT is "OK" when all went
        /// well and holds the error otherwise.
        /// </summary>
        public BootLoaderClass(string hexFile, string hwType, BackgroundWorker bw)
        {
            this.bw = bw;
            this.hwType = hwType;
            t_start = DateTime.Now;

            // Written through, so the log is complete whichever step fails.
            log_file = new StreamWriter("btl_log.txt", true);
            log_file.AutoFlush = true;

            buf_out = new byte[5];
            packet = new byte[3840 + 10];

            usb = new FTInterface(hwType);
            try
            {
                stream = new StreamReader(hexFile);
                hex = new HexFile(3840, stream);
                CONSTRUCT = "OK";
            }
            catch (Exception ex)
            {
                CONSTRUCT = ex.Message;
                log(null, 0, "BTL: CHYBA PRI CTENI HEX SOUBORU: " + CONSTRUCT);
            }
        }

        /// <summary>
        /// Writes one line: the time, the text and the first length bytes of data in hex.
        /// </summary>
        private void log(byte[] data, int length, string text)
        {
            dt = DateTime.Now;
            StringBuilder line = new StringBuilder(dt.ToString("HH:mm:ss.fff") + " " + text);
            for (int i = 0; i < length; i++)
            {
                line.Append(" " + data[i].ToString("X2"));
            }
            log_file.WriteLine(line.ToString());
        }

        /// <summary>
        /// Closes the device, the hex file and the log; a second call does no harm.
        /// </summary>
        public void ReleaseResources()
        {
            usb.FTClose();
            if (stream != null)
            {
                stream.Close();
            }
            // btl_status closes the log when the device is not connected.
            if (log_file.BaseStream != null)
            {
                t_stop = DateTime.Now;
                log(null, 0, "BTL: DOBA BEHU " + Convert.ToString((t_stop - t_start).TotalSeconds) + " s");
                log_file.Close();
            }
        }
    }
}
