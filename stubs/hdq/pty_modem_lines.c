/*
 * Stand-in for the modem lines (DTR, RTS) of the HDQ adapter's serial port, for runs against the
 * pseudo-terminal of stubs/hdq. A pseudo-terminal has no modem lines: the kernel answers TIOCMGET
 * and TIOCMSET on it with ENOTTY, and Mono's serial code (6.8) then fails SerialPort.Open.
 * Preloaded (LD_PRELOAD) into the test process, this keeps the lines' state itself when the
 * kernel has none; every other ioctl goes through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    static int lines;
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)arg = lines;
        else
            lines = *(int *)arg;
        result = 0;
    }
    return result;
}
