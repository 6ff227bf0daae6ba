/*
 * Stand-in for the battery bootloader's native DLLs (FlashFsm.dll, AppCtrl.dll, SerialUart.dll),
 * which drive a device that can't be had here. It holds only the functions that
 * Branelia.DiagnosticTool.Bootloader/src/Interop/NativeMethods.cs declares, cdecl, same signatures.
 * No device is flashed: an upload reads the firmware file through and reports its progress.
 * Built by the tests project with gcc into libbootloader_stub.so; Mono finds it through the
 * dllmap in Branelia.DiagnosticTool.Bootloader.dll.config.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

/* FlashDll_Ret_e and AppCtrl_Ret_e as the Bootloader part declares them */
enum { FLASHDLL_RET_OK = 0, FLASHDLL_RET_ERR_FILE_OPEN = 1, FLASHDLL_RET_ERR_FILE_NOT_FOUND = 2,
       FLASHDLL_RET_ERR_UPLOAD = 3, FLASHDLL_RET_ERR_POWER = 4 };
enum { APPCTRL_RET_OK = 0, APPCTRL_RET_ERR = 1, APPCTRL_RET_ERR_NULLPOINTER = 2 };

typedef struct {
    char port[256];
    volatile unsigned char progress;
} uart_handle;

void *SerialUart_allocHandle(const char *port, unsigned short reset_pin, unsigned int baudrate,
                             int handshake, int read_mode, int write_mode, int parity, int log_level)
{
    uart_handle *h = calloc(1, sizeof *h);
    if (h && port)
        strncpy(h->port, port, sizeof h->port - 1);
    return h;
}

void SerialUart_freeHandle(void *ctx)
{
    free(ctx);
}

int FlashDll_init(void *ctx, unsigned int timeout_ms)
{
    return ctx ? FLASHDLL_RET_OK : FLASHDLL_RET_ERR_UPLOAD;
}

int FlashDll_deinit(void *ctx)
{
    return FLASHDLL_RET_OK;
}

int FlashDll_upload(void *ctx, const char *path_firmware_hex)
{
    uart_handle *h = ctx;
    struct timespec pause = { 0, 2000000 };
    long size, done = 0;
    char block[512];
    size_t n;
    FILE *f;

    if (!h)
        return FLASHDLL_RET_ERR_UPLOAD;
    h->progress = 0;
    if (!path_firmware_hex || access(path_firmware_hex, F_OK) != 0)
        return FLASHDLL_RET_ERR_FILE_NOT_FOUND;
    f = fopen(path_firmware_hex, "rb");
    if (!f)
        return FLASHDLL_RET_ERR_FILE_OPEN;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    while ((n = fread(block, 1, sizeof block, f)) > 0) {
        done += (long)n;
        h->progress = (unsigned char)(size > 0 ? done * 100 / size : 100);
        nanosleep(&pause, NULL);
    }
    if (ferror(f)) {
        fclose(f);
        return FLASHDLL_RET_ERR_FILE_OPEN;
    }
    fclose(f);
    h->progress = 100;
    return FLASHDLL_RET_OK;
}

int FlashDll_power(void *ctx, int behaviour, unsigned int timeout_ms)
{
    return ctx ? FLASHDLL_RET_OK : FLASHDLL_RET_ERR_POWER;
}

unsigned char FlashDll_getProgress(void *ctx)
{
    return ctx ? ((uart_handle *)ctx)->progress : 0;
}

int AppCtrl_startBootloader(void *ctx, unsigned int timeout_ms)
{
    return ctx ? APPCTRL_RET_OK : APPCTRL_RET_ERR_NULLPOINTER;
}

int AppCtrl_startApplication(void *ctx, unsigned int timeout_ms)
{
    return ctx ? APPCTRL_RET_OK : APPCTRL_RET_ERR_NULLPOINTER;
}
