using System;
using System.Threading;


namespace BootLoader
{
    internal unsafe partial class FTInterface
    {
        /// <summary>
        /// The hardware versions differ only in the baud rate of the cable.
        /// </summary>
        public uint FTOpenV1()
        {
            return FTOpen(19200);
        }

        public uint FTOpenV2()
        {
            return FTOpen(57600);
        }

        public uint FTOpenV3()
        {
            return FTOpen(115200);
        }

        /// <summary>
        /// Opens the first FTDI device into handle and sets its baud rate.
        /// </summary>
        private uint FTOpen(uint baudRate)
        {
            void* h;
            uint stat = Module1.FT_Open(0, &h);
            if (stat == 0)
            {
                handle = h;
                stat = Module1.FT_SetBaudRate(handle, baudRate);
            }
            return stat;
        }

        public int FTWrite(byte[] buffer, int length)
        {
            uint written;
            fixed (byte* p = buffer)
            {
                status = Module1.FT_Write(handle, p, (uint)length, &written);
            }
            return (int)status;
        }

        /// <summary>
        /// Number of bytes waiting to be read, 0 when the driver call fails.
        /// </summary>
        public int BytesOnPort()
        {
            uint waiting;
            if (Module1.FT_GetQueueStatus(handle, &waiting) != 0)
            {
                return 0;
            }
            return (int)waiting;
        }

        /// <summary>
        /// Reads into data until no byte has come for timeout ms and returns the count; -12345 when
        /// a driver call fails.
        /// </summary>
        public int FTRead(int timeout)
        {
            int count = 0;
            uint waiting, read;
            DateTime last = DateTime.Now;

            while (count < data.Length && (DateTime.Now - last).TotalMilliseconds < timeout)
            {
                if (Module1.FT_GetQueueStatus(handle, &waiting) != 0)
                {
                    return -12345;
                }
                if (waiting == 0)
                {
                    Thread.Sleep(1);
                    continue;
                }
                fixed (byte* p = &data[count])
                {
                    if (Module1.FT_Read(handle, p, Math.Min(waiting, (uint)(data.Length - count)), &read) != 0)
                    {
                        return -12345;
                    }
                }
                count += (int)read;
                last = DateTime.Now;
            }
            return count;
        }
    }
}
