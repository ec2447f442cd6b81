/*
 * Stand-in for the FTDI D2XX driver (FTD2XX.dll) and the robot on its cable, neither of which can
 * be had here. Built with gcc into stubs/libFTD2XX.so; it has just the functions that
 * src/BootLoader/Module1.cs declares, and plays one robot with 64 KiB of flash whose bootloader
 * follows the frames that BootLoaderClass sends.
 */
#include <string.h>

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2

#define FLASH_SIZE 0x10000
#define ROW 64

static const char boot_text[] = "#BOOT_MODE#";

static unsigned char flash[FLASH_SIZE];
static unsigned char frame[4096];
static unsigned char answer[4 * FLASH_SIZE];
static unsigned int frame_len, answer_head, answer_tail, text_seen;
static int device, is_open, in_boot, in_frame, escaped, break_on;

static int valid(void *handle)
{
    return is_open && handle == &device;
}

static void send(unsigned char b)
{
    if (answer_tail < sizeof answer)
        answer[answer_tail++] = b;
}

/* Runs a whole frame: the command, three address bytes (low first), then what the command takes. */
static void run_frame(void)
{
    unsigned int address = frame[1] | frame[2] << 8 | frame[3] << 16;
    unsigned int i, n;

    switch (frame[0]) {
    case 0x01: /* read: bytes 5 and 6 are the length, low first */
        n = frame[5] | frame[6] << 8;
        send(0x0F);
        for (i = address; i < address + n && i < FLASH_SIZE; i++) {
            if (flash[i] == 0x0F || flash[i] == 0x04 || flash[i] == 0x05)
                send(0x05);
            send(flash[i]);
        }
        send(0);
        send(0);
        send(0x04);
        return;
    case 0x08: /* back to the firmware, not answered */
        in_boot = 0;
        return;
    case 0x03: /* erase: byte 5 rows just below the address */
        n = frame[5] * ROW;
        for (i = address > n ? address - n : 0; i < address && i < FLASH_SIZE; i++)
            flash[i] = 0xFF;
        break;
    case 0x04: /* write: byte 5 rows from byte 6, programmed as flash is */
        n = frame[5] * ROW;
        address -= address % ROW;
        for (i = 0; i < n && 6 + i < frame_len && address + i < FLASH_SIZE; i++)
            flash[address + i] &= frame[6 + i];
        break;
    }
    send(0x0F);
    send(frame[0]);
    send(0);
    send(0);
    send(0x04);
}

static void receive(unsigned char b)
{
    if (!in_boot) {
        /* The firmware watches for the text that a break then turns into boot mode. */
        if (text_seen < sizeof boot_text - 1)
            text_seen = b == (unsigned char)boot_text[text_seen] ? text_seen + 1 : b == '#';
        return;
    }
    if (escaped) {
        escaped = 0;
    } else if (b == 0x05) {
        escaped = 1;
        return;
    } else if (b == 0x0F) {
        in_frame = 1;
        frame_len = 0;
        send(0x0F);
        return;
    } else if (b == 0x04) {
        if (in_frame)
            run_frame();
        in_frame = 0;
        return;
    }
    if (in_frame && frame_len < sizeof frame)
        frame[frame_len++] = b;
}

unsigned int FT_Open(int deviceNumber, void **handle)
{
    if (deviceNumber != 0)
        return FT_DEVICE_NOT_FOUND;
    memset(flash, 0xFF, sizeof flash);
    answer_head = answer_tail = text_seen = 0;
    in_boot = in_frame = escaped = break_on = 0;
    is_open = 1;
    *handle = &device;
    return FT_OK;
}

unsigned int FT_Close(void *handle)
{
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    is_open = 0;
    return FT_OK;
}

unsigned int FT_SetBaudRate(void *handle, unsigned int baudRate)
{
    (void)baudRate;
    return valid(handle) ? FT_OK : FT_INVALID_HANDLE;
}

unsigned int FT_Write(void *handle, unsigned char *buffer, unsigned int bytesToWrite, unsigned int *bytesWritten)
{
    unsigned int i;

    if (!valid(handle))
        return FT_INVALID_HANDLE;
    for (i = 0; i < bytesToWrite; i++)
        receive(buffer[i]);
    *bytesWritten = bytesToWrite;
    return FT_OK;
}

unsigned int FT_Read(void *handle, unsigned char *buffer, unsigned int bytesToRead, unsigned int *bytesReturned)
{
    unsigned int n;

    if (!valid(handle))
        return FT_INVALID_HANDLE;
    n = answer_tail - answer_head;
    if (n > bytesToRead)
        n = bytesToRead;
    memcpy(buffer, answer + answer_head, n);
    answer_head += n;
    if (answer_head == answer_tail)
        answer_head = answer_tail = 0;
    *bytesReturned = n;
    return FT_OK;
}

unsigned int FT_GetQueueStatus(void *handle, unsigned int *bytesWaiting)
{
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    *bytesWaiting = answer_tail - answer_head;
    return FT_OK;
}

unsigned int FT_SetBreakOn(void *handle)
{
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    break_on = 1;
    return FT_OK;
}

unsigned int FT_SetBreakOff(void *handle)
{
    if (!valid(handle))
        return FT_INVALID_HANDLE;
    /* A break after the text puts the robot into its bootloader. */
    if (break_on && text_seen == sizeof boot_text - 1) {
        in_boot = 1;
        in_frame = escaped = 0;
    }
    break_on = 0;
    text_seen = 0;
    return FT_OK;
}
