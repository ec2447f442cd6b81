/*
 * Wraps one device handle for the bootloader. The constructor opens it with the method for the
 * given hardware type, and each call stores its result code in status, which getStatus returns and
 * where 0 means success. A type other than V1, V2 or V3 calls no open method and leaves status at
 * 0.
 */
using System;


namespace BootLoader
{
    internal unsafe partial class FTInterface
    {
        private bool connected;
        private string hwType;
        private uint status;
        private void* handle;
        private Byte[] data;

        public FTInterface(string type)
        {
            connected = false;
            hwType = type;
            if (type == "V1") status = FTOpenV1();
            if (hwType == "V2") status = FTOpenV2();
            if (hwType == "V3") status = FTOpenV3();
            if (status == 0)
            {
                connected = true;
                data = new Byte[65536];
            }
            else
            {
                connected = false;
            }
        }

        public uint FTClose()
        {
            uint stat = Module1.FT_Close(handle);
            status = stat;
            return stat;
        }

        public int getStatus()
        {
            return (int)status;
        }

        public int FTSetBreakOn()
        {
            uint stat = Module1.FT_SetBreakOn(handle);
            status = stat;
            return (int)stat;
        }

        public int FTSetBreakOff()
        {
            uint stat = Module1.FT_SetBreakOff(handle);
            status = stat;
            return (int)stat;
        }

        /// <summary>
        /// Returns the 65536-byte array itself, not a copy; it is null when opening failed.
        /// </summary>
        public byte[] getData()
        {
            return data;
        }
    }
}
