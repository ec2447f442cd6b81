/*
 * Declares the FTD2XX.dll exports that FTInterface calls. Handles are passed as void pointers and
 * buffers as byte pointers, so callers must pin managed arrays with fixed for the whole call and
 * keep the handle that FT_Open produced for every later call.
 */
using System;
using System.Runtime.InteropServices;

namespace BootLoader
{
    /// <summary>
    /// Calls into the FTDI D2XX driver; every call returns the driver's status, 0 when it went OK.
    /// </summary>
    internal static unsafe class Module1
    {
        /// <summary>
        /// FT_Open writes the new handle through the pointer, and FTOpen keeps that handle only
        /// when the returned status is 0.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern uint FT_Open(int deviceNumber, void** handle);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_Close(void* handle);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_SetBaudRate(void* handle, uint baudRate);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_Write(void* handle, byte* buffer, uint bytesToWrite, uint* bytesWritten);

        /// <summary>
        /// FTRead caps bytesToRead by both the queued count and the room left in its buffer.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern uint FT_Read(void* handle, byte* buffer, uint bytesToRead, uint* bytesReturned);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_GetQueueStatus(void* handle, uint* bytesWaiting);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_SetBreakOn(void* handle);

        [DllImport("FTD2XX.dll")]
        public static extern uint FT_SetBreakOff(void* handle);
    }
}
